/*
 * Wraps SQL Server stored procedures behind plain C# calls. Four reader methods run a procedure
 * and map each result row into a Files_List or File_Versions object; six writer methods run a
 * procedure and return the int it reports through an @affectedcount output parameter. Each call
 * builds, opens and releases its own connection from DBConn.ConnectionString, so the methods share
 * no state beyond DBConn and log, and this file imposes no call order on them. The readers do
 * nothing unless DBConn.DB_Type is 1, while the writers never check it. No exception leaves these
 * methods: failures are logged, and callers get 0 or whatever rows were read before the failure.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using Delimon.Win32.IO;

namespace RBSyncPurge
{
    public partial class RBSyncPurge
    {
        private int Update_Catalog_Plugin_Stored_Procedure(int iSetNameID)
        {
            log.WriteLog("Calling Update_Catalog_Plugin_Stored_Procedure()...", LOG3, DEBUG_LOG, "SP");
            int iAffectedRows = 0;
            try
            {
                SqlConnection sql_conn = new SqlConnection();
                sql_conn.ConnectionString = DBConn.ConnectionString;
                sql_conn.Open();
                SqlCommand sql_cmd = new SqlCommand("Update_Catalog_Plugin", sql_conn);
                // A CommandTimeout of 0 makes ADO.NET wait without limit, so a long-running
                // procedure blocks this thread rather than timing out into the catch below.
                sql_cmd.CommandTimeout = 0;
                sql_cmd.Parameters.AddWithValue("@SetNameID", iSetNameID);
                sql_cmd.CommandType = CommandType.StoredProcedure;
                // The output parameter must be added before execution so SQL Server has a slot to
                // return @affectedcount into; the procedure is expected to declare an OUTPUT
                // parameter with this exact name.
                SqlParameter parameter = new SqlParameter("@affectedcount", SqlDbType.Int);
                parameter.Direction = ParameterDirection.Output;
                sql_cmd.Parameters.Add(parameter);
                try
                {
                    sql_cmd.ExecuteNonQuery();
                    // The output value is only read after ExecuteNonQuery finishes. If the
                    // procedure leaves @affectedcount NULL, the value is DBNull, Convert.ToInt32
                    // throws InvalidCastException, the catch below logs it, and the method returns
                    // 0.
                    iAffectedRows = Convert.ToInt32(sql_cmd.Parameters["@affectedcount"].Value);
                }
                catch (Exception ex)
                {
                    // This inner catch covers execution and conversion only, so after a procedure
                    // error control still reaches the Dispose and Close calls below; the "(0)" tag
                    // in the message separates it from the outer "(2)" handler.
                    log.WriteLog("Excp(Update_Catalog_Plugin_Stored_Procedure(0)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
                }
                // The command is released first, then the connection is closed and disposed,
                // returning it to the pool before the result is handed back.
                sql_cmd.Dispose();
                sql_conn.Close();
                sql_conn.Dispose();
            }
            catch (Exception ex)
            {
                // Reached when building or opening the connection fails, for example with a bad
                // connection string or an unreachable server; iAffectedRows is still 0 here.
                log.WriteLog("Excp(Update_Catalog_Plugin_Stored_Procedure(2)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
            }
            return iAffectedRows;
        }

        /// <summary>
        /// Returns file name pairs for one set filtered by PurgeExt, reading from one of two
        /// procedures chosen by iType. The list starts empty and is returned even on failure, so
        /// callers see an empty or partial list instead of an exception.
        /// </summary>
        public List<Files_List> get_Files_List_Stored_Procedure(int iSetNameID, string PurgeExt, int iType)
        {
            log.WriteLog("Calling get_Files_List_Backupsets_Info_Stored_Procedure()...", LOG3, DEBUG_LOG, "SP");
            List<Files_List> lstFiles_List = new List<Files_List>();
            try
            {
                // Only when DB_Type is 1 is any SQL run; for any other value the method skips
                // straight to returning the empty list.
                if (DBConn.DB_Type == 1)
                {
                    SqlConnection sql_conn = new SqlConnection();
                    sql_conn.ConnectionString = DBConn.ConnectionString;
                    sql_conn.Open();
                    SqlCommand sql_cmd;
                    // Any nonzero iType, not only 1, falls to get_Files_List_Days; for example
                    // iType 2 still calls the Days procedure.
                    if (iType == 0 ) //backupsets
                        sql_cmd = new SqlCommand("get_Files_List_Backupsets", sql_conn);
                    else
                        sql_cmd = new SqlCommand("get_Files_List_Days", sql_conn);
                    sql_cmd.CommandType = CommandType.StoredProcedure;
                    sql_cmd.CommandTimeout = 0;
                    sql_cmd.Parameters.AddWithValue("@SetNameId", iSetNameID);
                    sql_cmd.Parameters.AddWithValue("@PurgeExt", PurgeExt);
                    try
                    {
                        // Rows are streamed one at a time with Read(), so the list grows as rows
                        // arrive and only one row's values are held while mapping.
                        SqlDataReader sql_rdr = sql_cmd.ExecuteReader();                        
                        while (sql_rdr.Read())
                        {                            
                            // Each row has its own try, so a row that fails to map, such as one
                            // where a named column is absent from the result, is logged and
                            // skipped while the loop moves on to the next row.
                            try
                            {
                                string strFile = "", strLPName = "";
                                // A column that is NULL or converts to an empty string leaves the
                                // field at "", so both DB NULL and an empty value reach Files_List
                                // as "".
                                if (!sql_rdr["Filename"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["Filename"]) != "") strFile = Convert.ToString(sql_rdr["Filename"]);
                                if (!sql_rdr["LPFilename"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["LPFilename"]) != "") strLPName = Convert.ToString(sql_rdr["LPFilename"]);
                                // Files_List is built positionally as (Filename, LPFilename);
                                // swapping these arguments would compile but pair the wrong
                                // values.
                                lstFiles_List.Add(new Files_List(strFile, strLPName));
                            }
                            catch (Exception ex)
                            {
                                log.WriteLog("Excp(get_Files_List_Backupsets_Info_Stored_Procedure(0)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Catches failures of ExecuteReader or of Read() itself; any rows added
                        // before the failure stay in the list and are still returned.
                        log.WriteLog("Excp(get_Files_List_Backupsets_Info_Stored_Procedure(1)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
                    }
                    sql_cmd.Dispose();
                    sql_conn.Close();
                    sql_conn.Dispose();
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(get_Files_List_Backupsets_Info_Stored_Procedure(2)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
            }
            // The returned list may hold fewer rows than the procedure produced, because rows that
            // threw while mapping were dropped after logging.
            return lstFiles_List;
        }
                
        /// <summary>
        /// Returns every version row that get_File_Versions_Info reports for one file within a set,
        /// identified by the combined name, the file part, the folder and a file type code. Each
        /// row becomes a File_Versions with 24 fields, and any column that is NULL or empty keeps
        /// the default set at the start of that row.
        /// </summary>
        public List<File_Versions> get_FileVersions_Stored_Procedure(int iSetNameID, string sFileName, string sFile, string sFolder, int iType)
        {
            log.WriteLog("Calling get_FileVersions_Stored_Procedure()...", LOG3, DEBUG_LOG, "SP");
            List<File_Versions> lstFileVersions = new List<File_Versions>();
            try
            {
                if (DBConn.DB_Type == 1)
                {
                    SqlConnection sql_conn = new SqlConnection();
                    sql_conn.ConnectionString = DBConn.ConnectionString;
                    sql_conn.Open();
                    SqlCommand sql_cmd = new SqlCommand("get_File_Versions_Info", sql_conn);
                    sql_cmd.CommandType = CommandType.StoredProcedure;
                    sql_cmd.CommandTimeout = 0;
                    // These five values are passed exactly as given; the procedure receives them
                    // under the names @SetnameID, @sFilename, @sFile, @sFolder and @iFileType.
                    sql_cmd.Parameters.AddWithValue("@SetnameID", iSetNameID);
                    sql_cmd.Parameters.AddWithValue("@sFilename", sFileName);
                    sql_cmd.Parameters.AddWithValue("@sFile", sFile);
                    sql_cmd.Parameters.AddWithValue("@sFolder", sFolder);
                    sql_cmd.Parameters.AddWithValue("@iFileType", iType);
                    try
                    {
                        SqlDataReader sql_rdr = sql_cmd.ExecuteReader();                        
                        while (sql_rdr.Read())
                        {                            
                            try
                            {
                                // Defaults are reset for every row because the variables are
                                // declared inside the loop; a NULL in one row can therefore never
                                // carry over a value left by the row before it.
                                long lngCatID = 0; string strFilename = "", strExt = ""; string strLPFilename = ""; long lngLPathID = 0; string strStoreName = ""; long lngPrepSize = 0; string strSubFolderName = ""; string sCloudBackupLocation = "";
                                string sBackupLocation = ""; string sBasePatchName = "";
                                string sFullPPathName = "", sPatchName = "", sIsFullPatch = "0", strDependentFolder = "";
                                bool bSplit = false; long lngSplitCount = 0; string sGoogleDriveFileID = ""; string sOneDriveFileID = "";
                                int iS3ID = 0; int iGDID = 0; int iODID = 0; int iDBXID = 0;
                                // When DateStamp is NULL or empty the version is stamped with the
                                // time of this read, in UTC, instead of being left at
                                // DateTime.MinValue.
                                DateTime dtDateStamp = DateTime.UtcNow;
                                if (!sql_rdr["CatID"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["CatID"]) != "") lngCatID = Convert.ToInt64(sql_rdr["CatID"]);
                                if (!sql_rdr["Filename"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["Filename"]) != "") strFilename = Convert.ToString(sql_rdr["Filename"]);
                                if (!sql_rdr["Extension"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["Extension"]) != "") strExt = Convert.ToString(sql_rdr["Extension"]);
                                if (!sql_rdr["LPFilename"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["LPFilename"]) != "") strLPFilename = Convert.ToString(sql_rdr["LPFilename"]);
                                if (!sql_rdr["LPathID"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["LPathID"]) != "") lngLPathID = Convert.ToInt64(sql_rdr["LPathID"]);
                                if (!sql_rdr["Storename"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["Storename"]) != "") strStoreName = Convert.ToString(sql_rdr["Storename"]);
                                if (!sql_rdr["PrepSize"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["PrepSize"]) != "") lngPrepSize = Convert.ToInt64(sql_rdr["PrepSize"]);
                                if (!sql_rdr["SubFolder"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["SubFolder"]) != "") strSubFolderName = Convert.ToString(sql_rdr["SubFolder"]);
                                if (!sql_rdr["BackupLocation"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["BackupLocation"]) != "") sBackupLocation = Convert.ToString(sql_rdr["BackupLocation"]);
                                // DateTime values read from SQL come back with Kind Unspecified,
                                // which ToUniversalTime treats as local time; for example 10:00
                                // read on a machine at UTC+2 becomes 08:00 UTC.
                                if (!sql_rdr["DateStamp"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["DateStamp"]) != "") dtDateStamp = Convert.ToDateTime(sql_rdr["DateStamp"]).ToUniversalTime();
                                // Patch is kept as a string; when NULL or empty it stays "0"
                                // rather than "".
                                if (!sql_rdr["Patch"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["Patch"]) != "") sIsFullPatch = Convert.ToString(sql_rdr["Patch"]);
                                if (!sql_rdr["PatchName"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["PatchName"]) != "") sPatchName = Convert.ToString(sql_rdr["PatchName"]);
                                if (!sql_rdr["FullPFolder"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["FullPFolder"]) != "") sFullPPathName = Convert.ToString(sql_rdr["FullPFolder"]);
                                if (!sql_rdr["BasePatchName"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["BasePatchName"]) != "") sBasePatchName = Convert.ToString(sql_rdr["BasePatchName"]);
                                if (!sql_rdr["DependentFolder"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["DependentFolder"]) != "") strDependentFolder = Convert.ToString(sql_rdr["DependentFolder"]);
                                // Only a true value is copied, which gives the same result as
                                // copying whatever value is present, since the default is already
                                // false.
                                if (!sql_rdr["Split"].Equals(System.DBNull.Value) && Convert.ToBoolean(sql_rdr["Split"])) bSplit = Convert.ToBoolean(sql_rdr["Split"]);
                                // SplitCount is tested with Convert.ToBoolean, which is true for
                                // any nonzero number, so 3 is copied as 3 while 0 or NULL leaves
                                // the count at 0.
                                if (!sql_rdr["SplitCount"].Equals(System.DBNull.Value) && Convert.ToBoolean(sql_rdr["SplitCount"])) lngSplitCount = Convert.ToInt64(sql_rdr["SplitCount"]);
                                if (!sql_rdr["CloudBackupLocation"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["CloudBackupLocation"]) != "") sCloudBackupLocation = Convert.ToString(sql_rdr["CloudBackupLocation"]);
                                if (!sql_rdr["S3ID"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["S3ID"]) != "") iS3ID = Convert.ToInt32(sql_rdr["S3ID"]);
                                if (!sql_rdr["ODID"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["ODID"]) != "") iODID = Convert.ToInt32(sql_rdr["ODID"]);
                                if (!sql_rdr["GDID"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["GDID"]) != "") iGDID = Convert.ToInt32(sql_rdr["GDID"]);
                                if (!sql_rdr["DBXID"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["DBXID"]) != "") iDBXID = Convert.ToInt32(sql_rdr["DBXID"]);
                                if (!sql_rdr["OneDriveFileID"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["OneDriveFileID"]) != "") sOneDriveFileID = Convert.ToString(sql_rdr["OneDriveFileID"]);
                                if (!sql_rdr["GoogleDriveFileID"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["GoogleDriveFileID"]) != "") sGoogleDriveFileID = Convert.ToString(sql_rdr["GoogleDriveFileID"]);
                                // The File_Versions constructor is positional and its order
                                // differs from the read order above: S3ID, GDID, ODID, DBXID, then
                                // GoogleDriveFileID before OneDriveFileID. Any new field must be
                                // inserted at the matching constructor position.
                                lstFileVersions.Add(new File_Versions(lngCatID, strFilename, strExt, lngLPathID, strLPFilename, strStoreName, lngPrepSize, strSubFolderName, sBackupLocation, dtDateStamp, sIsFullPatch, sPatchName, sFullPPathName, sBasePatchName, strDependentFolder, bSplit, lngSplitCount, sCloudBackupLocation, iS3ID, iGDID, iODID, iDBXID, sGoogleDriveFileID, sOneDriveFileID));
                            }
                            catch (Exception ex)
                            {
                                // A mapping failure in one column, such as a value Convert.ToInt64
                                // cannot parse, drops the whole row rather than only that field.
                                log.WriteLog("Excp(get_FileVersions_Stored_Procedure(0)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");                                
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        log.WriteLog("Excp(get_FileVersions_Stored_Procedure(1)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");                        
                    }
                    sql_cmd.Dispose();
                    sql_conn.Close();
                    sql_conn.Dispose();
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(get_FileVersions_Stored_Procedure(2)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
            }
            return lstFileVersions;
        }
        
        /// <summary>
        /// Returns File_Versions rows for a whole set filtered by extension, using
        /// get_File_Versions_Info_Non_KLV. The column mapping and defaults match
        /// get_FileVersions_Stored_Procedure field for field, so a change to one mapping should be
        /// made in both.
        /// </summary>
        public List<File_Versions> get_File_Versions_Info_Non_KLV_Stored_Procedure(int iSetNameID, string sPurgeExt)
        {
            log.WriteLog("Calling get_File_Versions_Info_Non_KLV_Stored_Procedure()...", LOG3, DEBUG_LOG, "SP");
            List<File_Versions> lstFileVersions = new List<File_Versions>();
            try
            {
                if (DBConn.DB_Type == 1)
                {
                    SqlConnection sql_conn = new SqlConnection();
                    sql_conn.ConnectionString = DBConn.ConnectionString;
                    sql_conn.Open();
                    SqlCommand sql_cmd = new SqlCommand("get_File_Versions_Info_Non_KLV", sql_conn);
                    sql_cmd.CommandType = CommandType.StoredProcedure;
                    sql_cmd.CommandTimeout = 0;
                    sql_cmd.Parameters.AddWithValue("@SetnameID", iSetNameID);
                    // Unlike the per-file lookup, this procedure takes only the set and the
                    // extension, so one call can return versions of many files.
                    sql_cmd.Parameters.AddWithValue("@sExt", sPurgeExt);
                    try
                    {
                        SqlDataReader sql_rdr = sql_cmd.ExecuteReader();                        
                        while (sql_rdr.Read())
                        {                            
                            try
                            {
                                // The same per-row defaults apply here: 0 for numbers, "" for
                                // text, "0" for Patch, false for Split and the current UTC time
                                // for DateStamp.
                                long lngCatID = 0; string strFilename = "", strExt = ""; string strLPFilename = ""; long lngLPathID = 0; string strStoreName = ""; long lngPrepSize = 0; string strSubFolderName = ""; string sCloudBackupLocation = "";
                                string sBackupLocation = ""; string sBasePatchName = "";
                                string sFullPPathName = "", sPatchName = "", sIsFullPatch = "0", sDependentFolder = "";
                                bool bSplit = false; long lngSplitCount = 0; string sGoogleDriveFileID = ""; string sOneDriveFileID = "";
                                int iS3ID = 0; int iGDID = 0; int iODID = 0; int iDBXID = 0;
                                DateTime dtDateStamp = DateTime.UtcNow;
                                if (!sql_rdr["CatID"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["CatID"]) != "") lngCatID = Convert.ToInt64(sql_rdr["CatID"]);
                                if (!sql_rdr["Filename"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["Filename"]) != "") strFilename = Convert.ToString(sql_rdr["Filename"]);
                                if (!sql_rdr["Extension"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["Extension"]) != "") strExt = Convert.ToString(sql_rdr["Extension"]);
                                if (!sql_rdr["LPFilename"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["LPFilename"]) != "") strLPFilename = Convert.ToString(sql_rdr["LPFilename"]);
                                if (!sql_rdr["LPathID"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["LPathID"]) != "") lngLPathID = Convert.ToInt64(sql_rdr["LPathID"]);
                                if (!sql_rdr["Storename"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["Storename"]) != "") strStoreName = Convert.ToString(sql_rdr["Storename"]);
                                if (!sql_rdr["PrepSize"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["PrepSize"]) != "") lngPrepSize = Convert.ToInt64(sql_rdr["PrepSize"]);
                                if (!sql_rdr["SubFolder"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["SubFolder"]) != "") strSubFolderName = Convert.ToString(sql_rdr["SubFolder"]);
                                if (!sql_rdr["BackupLocation"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["BackupLocation"]) != "") sBackupLocation = Convert.ToString(sql_rdr["BackupLocation"]);
                                if (!sql_rdr["DateStamp"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["DateStamp"]) != "") dtDateStamp = Convert.ToDateTime(sql_rdr["DateStamp"]).ToUniversalTime();
                                if (!sql_rdr["Patch"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["Patch"]) != "") sIsFullPatch = Convert.ToString(sql_rdr["Patch"]);
                                if (!sql_rdr["PatchName"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["PatchName"]) != "") sPatchName = Convert.ToString(sql_rdr["PatchName"]);
                                if (!sql_rdr["FullPFolder"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["FullPFolder"]) != "") sFullPPathName = Convert.ToString(sql_rdr["FullPFolder"]);
                                if (!sql_rdr["BasePatchName"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["BasePatchName"]) != "") sBasePatchName = Convert.ToString(sql_rdr["BasePatchName"]);
                                if (!sql_rdr["DependentFolder"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["DependentFolder"]) != "") sDependentFolder = Convert.ToString(sql_rdr["DependentFolder"]);
                                // Split and SplitCount use the same Boolean test as the per-file
                                // reader, so a SplitCount of 0 and a NULL SplitCount both end up
                                // as 0.
                                if (!sql_rdr["Split"].Equals(System.DBNull.Value) && Convert.ToBoolean(sql_rdr["Split"])) bSplit = Convert.ToBoolean(sql_rdr["Split"]);
                                if (!sql_rdr["SplitCount"].Equals(System.DBNull.Value) && Convert.ToBoolean(sql_rdr["SplitCount"])) lngSplitCount = Convert.ToInt64(sql_rdr["SplitCount"]);
                                if (!sql_rdr["CloudBackupLocation"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["CloudBackupLocation"]) != "") sCloudBackupLocation = Convert.ToString(sql_rdr["CloudBackupLocation"]);
                                if (!sql_rdr["S3ID"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["S3ID"]) != "") iS3ID = Convert.ToInt32(sql_rdr["S3ID"]);
                                if (!sql_rdr["ODID"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["ODID"]) != "") iODID = Convert.ToInt32(sql_rdr["ODID"]);
                                if (!sql_rdr["GDID"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["GDID"]) != "") iGDID = Convert.ToInt32(sql_rdr["GDID"]);
                                if (!sql_rdr["DBXID"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["DBXID"]) != "") iDBXID = Convert.ToInt32(sql_rdr["DBXID"]);
                                if (!sql_rdr["OneDriveFileID"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["OneDriveFileID"]) != "") sOneDriveFileID = Convert.ToString(sql_rdr["OneDriveFileID"]);
                                if (!sql_rdr["GoogleDriveFileID"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["GoogleDriveFileID"]) != "") sGoogleDriveFileID = Convert.ToString(sql_rdr["GoogleDriveFileID"]);
                                // The constructor argument order here must stay identical to the
                                // one in get_FileVersions_Stored_Procedure, since both build the
                                // same File_Versions type from the same columns.
                                lstFileVersions.Add(new File_Versions(lngCatID, strFilename, strExt, lngLPathID, strLPFilename, strStoreName, lngPrepSize, strSubFolderName, sBackupLocation, dtDateStamp, sIsFullPatch, sPatchName, sFullPPathName, sBasePatchName, sDependentFolder, bSplit, lngSplitCount, sCloudBackupLocation, iS3ID, iGDID, iODID, iDBXID, sGoogleDriveFileID, sOneDriveFileID));
                            }
                            catch (Exception ex)
                            {
                                log.WriteLog("Excp(get_File_Versions_Info_Non_KLV_Stored_Procedure(0)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");                                
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        log.WriteLog("Excp(get_File_Versions_Info_Non_KLV_Stored_Procedure(1)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");                        
                    }
                    sql_cmd.Dispose();
                    sql_conn.Close();
                    sql_conn.Dispose();
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(get_File_Versions_Info_Non_KLV_Stored_Procedure(2)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
            }
            return lstFileVersions;
        }

        /// <summary>
        /// Returns file name pairs for one set from get_Files_For_Purge_If_Deleted, filtered by
        /// PurgeExt. It follows the same flow as get_Files_List_Stored_Procedure, but with a single
        /// fixed procedure and no type switch.
        /// </summary>
        public List<Files_List> get_Files_For_Purge_If_Deleted_Stored_Procedure(int iSetNameID, string PurgeExt)
        {
            log.WriteLog("Calling get_Files_For_Purge_If_Deleted_Stored_Procedure()...", LOG3, DEBUG_LOG, "SP");
            List<Files_List> lstFiles_List = new List<Files_List>();
            try
            {
                // For any DB_Type other than 1 no connection is opened and an empty list is
                // returned.
                if (DBConn.DB_Type == 1)
                {
                    SqlConnection sql_conn = new SqlConnection();
                    sql_conn.ConnectionString = DBConn.ConnectionString;
                    sql_conn.Open();
                    SqlCommand sql_cmd = new SqlCommand("get_Files_For_Purge_If_Deleted", sql_conn);
                    sql_cmd.CommandType = CommandType.StoredProcedure;
                    sql_cmd.CommandTimeout = 0;
                    sql_cmd.Parameters.AddWithValue("@SetNameId", iSetNameID);
                    sql_cmd.Parameters.AddWithValue("@PurgeExt", PurgeExt);
                    try
                    {
                        SqlDataReader sql_rdr = sql_cmd.ExecuteReader();                        
                        while (sql_rdr.Read())
                        {
                            try
                            {
                                string strFile = "", strLPName = "";
                                if (!sql_rdr["Filename"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["Filename"]) != "") strFile = Convert.ToString(sql_rdr["Filename"]);
                                if (!sql_rdr["LPFilename"].Equals(System.DBNull.Value) && Convert.ToString(sql_rdr["LPFilename"]) != "") strLPName = Convert.ToString(sql_rdr["LPFilename"]);
                                // As in the other file-list reader, a NULL or empty Filename or
                                // LPFilename is stored as "" rather than skipped, so a row with
                                // both columns empty still adds an entry.
                                lstFiles_List.Add(new Files_List(strFile, strLPName));
                            }
                            catch (Exception ex)
                            {
                                log.WriteLog("Excp(get_Files_For_Purge_If_Deleted_Stored_Procedure(0)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        log.WriteLog("Excp(get_Files_For_Purge_If_Deleted_Stored_Procedure(1)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
                    }
                    sql_cmd.Dispose();
                    sql_conn.Close();
                    sql_conn.Dispose();
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(get_Files_For_Purge_If_Deleted_Stored_Procedure(2)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
            }
            return lstFiles_List;
        }
        
        private int Remove_FTP_Directory_Stored_Procedure(int iSetNameID, string PurgeExt)
        {
            log.WriteLog("Calling Remove_FTP_Directory_Stored_Procedure()...", LOG3, DEBUG_LOG, "SP");
            int iAffectedRows = 0;
            DataSet dsResult = new DataSet();
            try
            {
                SqlConnection sql_conn = new SqlConnection();
                sql_conn.ConnectionString = DBConn.ConnectionString;
                sql_conn.Open();
                SqlCommand sql_cmd = new SqlCommand("Remove_FTP_Directory", sql_conn);
                sql_cmd.CommandTimeout = 0;
                sql_cmd.Parameters.AddWithValue("@SetNameID", iSetNameID);
                sql_cmd.Parameters.AddWithValue("@PurgeExt", PurgeExt);
                sql_cmd.CommandType = CommandType.StoredProcedure;
                SqlParameter parameter = new SqlParameter("@affectedcount", SqlDbType.Int);
                parameter.Direction = ParameterDirection.Output;
                sql_cmd.Parameters.Add(parameter);
                try
                {
                    // ExecuteScalar's return value is discarded; only the output parameter is
                    // used, and it is populated once the call has completed.
                    sql_cmd.ExecuteScalar();
                    iAffectedRows = Convert.ToInt32(sql_cmd.Parameters["@affectedcount"].Value);
                }
                catch (Exception ex)
                {
                    log.WriteLog("Excp(Remove_FTP_Directory_Stored_Procedure(0)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
                }
                sql_cmd.Dispose();
                sql_conn.Close();
                sql_conn.Dispose();
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(Remove_FTP_Directory_Stored_Procedure(2)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
            }
            return iAffectedRows;
        }
        
        private int Remove_BackupAudit_Entry_Non_KLV_Stored_Procedure(int iSetNameID, string PurgeExt)
        {
            log.WriteLog("Calling Remove_FTP_Directory_Stored_Procedure()...", LOG3, DEBUG_LOG, "SP");
            int iAffectedRows = 0;
            DataSet dsResult = new DataSet();
            try
            {
                SqlConnection sql_conn = new SqlConnection();
                sql_conn.ConnectionString = DBConn.ConnectionString;
                sql_conn.Open();
                SqlCommand sql_cmd = new SqlCommand("Remove_BackupAudit_Entry_Non_KLV", sql_conn);
                sql_cmd.CommandTimeout = 0;
                sql_cmd.Parameters.AddWithValue("@SetNameID", iSetNameID);
                sql_cmd.Parameters.AddWithValue("@PurgeExt", PurgeExt);
                sql_cmd.CommandType = CommandType.StoredProcedure;
                SqlParameter parameter = new SqlParameter("@affectedcount", SqlDbType.Int);
                parameter.Direction = ParameterDirection.Output;
                sql_cmd.Parameters.Add(parameter);
                try
                {
                    // As in Remove_FTP_Directory_Stored_Procedure, the scalar result is ignored
                    // and a NULL @affectedcount turns into an InvalidCastException that is logged,
                    // leaving the method's return value at 0.
                    sql_cmd.ExecuteScalar();
                    iAffectedRows = Convert.ToInt32(sql_cmd.Parameters["@affectedcount"].Value);
                }
                catch (Exception ex)
                {
                    log.WriteLog("Excp(Remove_FTP_Directory_Stored_Procedure(0)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
                }
                sql_cmd.Dispose();
                sql_conn.Close();
                sql_conn.Dispose();
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(Remove_FTP_Directory_Stored_Procedure(2)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
            }
            return iAffectedRows;
        }

        private int Update_Catalog_Records_Stored_Procedure(string sCloudBkupLoc, string sBkupLoc, long lngCatID, string sStorename)
        {
            log.WriteLog("Calling Update_Catalog_Records_Stored_Procedure()...", LOG3, DEBUG_LOG, "SP");
            int iAffectedRows = 0;
            try
            {
                SqlConnection sql_conn = new SqlConnection();
                sql_conn.ConnectionString = DBConn.ConnectionString;
                sql_conn.Open();
                SqlCommand sql_cmd = new SqlCommand("Update_Catalog_Records", sql_conn);
                sql_cmd.CommandTimeout = 0;
                sql_cmd.Parameters.AddWithValue("@sCloudBkupLoc", sCloudBkupLoc);
                sql_cmd.Parameters.AddWithValue("@sBkupLoc", sBkupLoc);
                // lngCatID is a long, so AddWithValue sends it as a 64-bit bigint value; the
                // procedure is expected to accept this type for @lngCatID.
                sql_cmd.Parameters.AddWithValue("@lngCatID", lngCatID);
                sql_cmd.Parameters.AddWithValue("@sStorename", sStorename);
                sql_cmd.CommandType = CommandType.StoredProcedure;
                SqlParameter parameter = new SqlParameter("@affectedcount", SqlDbType.Int);
                parameter.Direction = ParameterDirection.Output;
                sql_cmd.Parameters.Add(parameter);
                try
                {
                    sql_cmd.ExecuteNonQuery();
                    iAffectedRows = Convert.ToInt32(sql_cmd.Parameters["@affectedcount"].Value);
                }
                catch (Exception ex)
                {
                    log.WriteLog("Excp(Update_Catalog_Records_Stored_Procedure(0)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
                }
                sql_cmd.Dispose();
                sql_conn.Close();
                sql_conn.Dispose();
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(Update_Catalog_Records_Stored_Procedure(2)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
            }
            return iAffectedRows;
        }

        private int Delete_Catalog_Records_Stored_Procedure(long lngCatID, string sStorename, string sExt, int SetNameID, int iType)
        {
            log.WriteLog("Calling Delete_Catalog_Records_Stored_Procedure()...", LOG3, DEBUG_LOG, "SP");
            int iAffectedRows = 0;
            try
            {
                SqlConnection sql_conn = new SqlConnection();
                sql_conn.ConnectionString = DBConn.ConnectionString;
                sql_conn.Open();
                SqlCommand sql_cmd = new SqlCommand("Delete_Catalog_Records", sql_conn);
                sql_cmd.CommandTimeout = 0;
                sql_cmd.Parameters.AddWithValue("@lngCatID", lngCatID);
                sql_cmd.Parameters.AddWithValue("@sStorename", sStorename);
                sql_cmd.Parameters.AddWithValue("@sExt", sExt);
                sql_cmd.Parameters.AddWithValue("@SetNameID", SetNameID);
                // iType is forwarded unchanged; any meaning of its values lies in the procedure,
                // not in this method.
                sql_cmd.Parameters.AddWithValue("@iType", iType);
                sql_cmd.CommandType = CommandType.StoredProcedure;
                SqlParameter parameter = new SqlParameter("@affectedcount", SqlDbType.Int);
                parameter.Direction = ParameterDirection.Output;
                sql_cmd.Parameters.Add(parameter);
                try
                {
                    sql_cmd.ExecuteNonQuery();
                    iAffectedRows = Convert.ToInt32(sql_cmd.Parameters["@affectedcount"].Value);
                }
                catch (Exception ex)
                {
                    log.WriteLog("Excp(Delete_Catalog_Records_Stored_Procedure(0)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
                }
                sql_cmd.Dispose();
                sql_conn.Close();
                sql_conn.Dispose();
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(Delete_Catalog_Records_Stored_Procedure(2)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
            }
            return iAffectedRows;
        }        

        /// <summary>
        /// Runs Delete_LongPaths256_Records for one LPathID and extension. The LPathID value is the
        /// same one the version readers above store from the LPathID column, defaulting to 0 when
        /// that column was NULL.
        /// </summary>
        private int Delete_LongPaths256_Records_Stored_Procedure(long lngLPathID, string sExt)
        {
            log.WriteLog("Calling Delete_LongPaths256_Records_Stored_Procedure()...", LOG3, DEBUG_LOG, "SP");
            int iAffectedRows = 0;
            try
            {
                SqlConnection sql_conn = new SqlConnection();
                sql_conn.ConnectionString = DBConn.ConnectionString;
                sql_conn.Open();
                SqlCommand sql_cmd = new SqlCommand("Delete_LongPaths256_Records", sql_conn);
                sql_cmd.CommandTimeout = 0;
                sql_cmd.Parameters.AddWithValue("@lngLPathID", lngLPathID);
                sql_cmd.Parameters.AddWithValue("@sExt", sExt);
                sql_cmd.CommandType = CommandType.StoredProcedure;
                SqlParameter parameter = new SqlParameter("@affectedcount", SqlDbType.Int);
                parameter.Direction = ParameterDirection.Output;
                sql_cmd.Parameters.Add(parameter);
                try
                {
                    // ExecuteNonQuery's own row count is ignored here as in the other writers;
                    // only the value the procedure assigns to @affectedcount reaches the caller.
                    sql_cmd.ExecuteNonQuery();
                    iAffectedRows = Convert.ToInt32(sql_cmd.Parameters["@affectedcount"].Value);
                }
                catch (Exception ex)
                {
                    log.WriteLog("Excp(Delete_LongPaths256_Records_Stored_Procedure(0)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
                }
                sql_cmd.Dispose();
                sql_conn.Close();
                sql_conn.Dispose();
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(Delete_LongPaths256_Records_Stored_Procedure(2)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
            }
            // A return of 0 covers both "the procedure reported nothing deleted" and "the call
            // failed", so callers that need to tell these apart must check the logs.
            return iAffectedRows;
        }        
    }    
}
