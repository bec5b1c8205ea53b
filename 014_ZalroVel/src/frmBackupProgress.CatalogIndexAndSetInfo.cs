/*
 * Sets up the Catalog table and its insert procedure in the backup database and loads the current
 * backup set's settings before a backup runs. Catalog changes go through RBScanningDAL as plain
 * SQL strings, most of them built in the shared sQuery field. Check_CatalogIndexON reports whether
 * the Catalog index is disabled and Rebuild_CatalogIndex turns it back on. drop_StoredProcedure
 * must run before add_StoredProcedure because CREATE PROCEDURE fails when the procedure already
 * exists. get_BackupSet_Info copies one SetNames row into BackupSet_Info, decrypting the stored
 * database credentials on the way.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.IO;
using System.Management;
using RBSysLibNet82;

namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        #region Functions

        #region Rebuild Catalog Index

        /// <summary>
        /// Rebuilds the Catalog filename/store-name/extension/set index, showing progress in the
        /// status label and tool strip only while isTransCompleted is true. Any exception ends the
        /// method, so bDisableIndex is left unchanged.
        /// </summary>
        private void Rebuild_CatalogIndex()
        {
             try
            {
                if (isTransCompleted)
                {
                    this.StatuslblBackup.Text = "Catalog index rebuilding...";
                    this.UpdateToolStripStatus("Catalog index rebuilding...");
                }
                // Repaints the form so the new status text is visible before the blocking ALTER
                // INDEX call holds the UI thread.
                this.Refresh();

                //Rebuild Index
                log.WriteLog("REBUILD Index Start", LOG0, SESSION_LOG, "S");
                // In SQL Server, REBUILD also re-enables an index that was disabled, so this is
                // the step that undoes a disabled state found by Check_CatalogIndexON.
                sQuery = "ALTER INDEX [IDX_Catalog_Filename_Storename_Ext_SetID] ON [Catalog] REBUILD";
                RBScanningDAL.InsertUpdateQuery(sQuery);
                // Reached only when InsertUpdateQuery returned without throwing, so the flag
                // records a rebuild that completed.
                bDisableIndex = true;
                log.WriteLog("REBUILD Index end", LOG0, SESSION_LOG, "S");

                // Clears the status text under the same isTransCompleted condition that set it.
                if (isTransCompleted)
                {
                    this.StatuslblBackup.Text = "";
                    this.UpdateToolStripStatus("");
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Returns the number of disabled indexes with the Catalog index name on the Catalog table.
        /// For example, a disabled index gives 1, while an enabled or missing index gives 0. A
        /// failed query also gives 0, so an error reads the same as "not disabled".
        /// </summary>
        private int Check_CatalogIndexON()
        {
            int result = 0;
            try
            {
                // Joins sys.indexes to sys.objects so that only the index on the table named
                // Catalog is counted, not a same-named index on another table.
                sQuery = "Select Count(*) from sys.indexes Inner join sys.objects " +
                        "on sys.objects.object_id = sys.indexes.object_id where sys.indexes.is_disabled = 1 " +
                        "And sys.indexes.name = 'IDX_Catalog_Filename_Storename_Ext_SetID' And sys.objects.name = 'Catalog'";
                DataTable dtable = new DataTable();
                dtable = RBScanningDAL.get_Data(sQuery, "CatalogIndex");

                if (dtable != null && dtable.Rows.Count > 0)
                {
                    // Treats an empty first cell as 0 rather than letting Convert.ToInt32 throw on
                    // an empty string.
                    if (string.IsNullOrEmpty(dtable.Rows[0].ItemArray[0].ToString()))
                    {
                        result = 0;
                    }
                    else
                    {
                        result = Convert.ToInt32(dtable.Rows[0].ItemArray[0].ToString());
                    }
                }

                // Disposes the table inside its own try so a dispose error cannot replace the
                // result already computed.
                try { dtable.Dispose(); }
                catch (Exception ex) { }
            }
            catch (Exception ex)
            {
            }

            return result;
        }
        #endregion

        /// <summary>
        /// Drops Catalog_Insert_SP so add_StoredProcedure can recreate it. If the procedure does
        /// not exist, the DROP fails and the error goes no further than this method.
        /// </summary>
        private void drop_StoredProcedure()
        {
            try
            {
                sQuery = "DROP PROCEDURE [dbo].[Catalog_Insert_SP]";
                RBScanningDAL.InsertUpdateQuery(sQuery);
            }
            catch (Exception ex)
            {
            }
        }

        private void add_StoredProcedure()
        {
            try
            {
                //Create Procedure
                // A failed insert raises its error again from the CATCH, so the caller sees the
                // failure rather than a null @Id after a call that seemed to succeed.
                sQuery = "CREATE PROCEDURE [dbo].[Catalog_Insert_SP] ( \r\n                    @Id bigint out,   \r\n                    @_DateStamp datetime = null,\r\n                    @_SetNameID int,\r\n                    @_Extension varchar(5) = null,  \r\n                    @_File nvarchar(255)= null,\r\n                    @_Restore bit,\r\n                    @_Status int = null,\r\n                    @_Attributes nvarchar(255)= null,\r\n                    @_Filename nvarchar(255)= null,\r\n                    @_StoreMethod int = null,\r\n                    @_StoreName nvarchar(255)= null,\r\n                    @_LongPathID int = null,\r\n                    @_OrigSize bigint = null,\r\n                    @_PrepSize bigint = null,\r\n                    @_PrepResult bigint = null,\r\n                    @_TrfResult bigint = null,\r\n                    @_EncryptMethod int = null,\r\n                    @_SubFolder varchar(15) = null,\r\n                    @_Patch bigint = null,\r\n                    @_PatchName nvarchar(255) = null,\r\n                    @_FullPFolder varchar(10) = null,\r\n                    @_Plugin varchar(100) = null,\r\n                    @_BackupLocation varchar(4) = null,\r\n                    @_DependentFolder varchar(15) = null,\r\n                    @_DependentSN varchar(100) = null,\r\n                    @_ModifiedDate datetime = null,\r\n                    @_PatchResult bigint = null,\r\n                    @_LPathID bigint = null,\r\n                    @_PartialPurge varchar(1) = null,\r\n                    @_ProcessStage varchar(1) = null,\r\n                    @_FileIndex int = null,\r\n                    @_FileVersion nvarchar(50) = null,\r\n                    @_Split bit,\r\n                    @_DrateRelModule int = null,\r\n                    @_SplitCount bigint = null,\r\n                    @_CloudBackupLocation varchar(50) = null,\r\n                    @_S3ID int = null,\r\n                    @_ODID int = null,\r\n                    @_GDID int = null,\r\n                    @_DBXID int = null,\r\n                    @_OneDriveFileID  varchar(255) = null,\r\n                    @_GoogleDriveFileID  varchar(255) = null,\r\n                    @_BBCatID bigint = null,\r\n                    @_OneDriveDownloadFileID varchar(150) = null\r\n                    ) AS BEGIN \r\n                    BEGIN TRY\r\n                    SET NOCOUNT ON; INSERT INTO [Catalog] ([DateStamp], [SetNameID], [Extension], [File], [Restore], [Status], [Attributes], [Filename], [StoreMethod], [StoreName], [LongPathID], [OrigSize], [PrepSize], [PrepResult], [TrfResult], [EncryptMethod], [SubFolder], [Patch], [PatchName], [FullPFolder], [Plugin], [BackupLocation], [DependentFolder], [DependentSN], [ModifiedDate], [PatchResult], [LPathID], [PartialPurge], [ProcessStage], [FileIndex], [FileVersion], [Split], [DrateRelModule], [SplitCount], [CloudBackupLocation], [S3ID], [ODID], [GDID], [DBXID], [OneDriveFileID], [GoogleDriveFileID], [BBCatID], [OneDriveDownloadFileID])\r\n                    VALUES  \r\n                    (@_DateStamp, @_SetNameID, @_Extension, @_File, @_Restore, @_Status, @_Attributes, @_Filename, @_StoreMethod, @_StoreName, @_LongPathID, @_OrigSize, @_PrepSize, @_PrepResult, @_TrfResult, @_EncryptMethod, @_SubFolder, @_Patch, @_PatchName, @_FullPFolder, @_Plugin, @_BackupLocation, @_DependentFolder, @_DependentSN, @_ModifiedDate, @_PatchResult, @_LPathID, @_PartialPurge, @_ProcessStage, @_FileIndex, @_FileVersion, @_Split, @_DrateRelModule, @_SplitCount, @_CloudBackupLocation, @_S3ID, @_ODID, @_GDID, @_DBXID, @_OneDriveFileID, @_GoogleDriveFileID, @_BBCatID, @_OneDriveDownloadFileID) \r\n                    SET @Id = scope_Identity() \r\n                    END TRY\r\n\t\t\t\t\tBEGIN CATCH\r\n\t\t\t\t\tDECLARE @ErrMsg nvarchar(2048)\r\n\t\t\t\t\tSET @ErrMsg = ERROR_MESSAGE()\r\n\t\t\t\t\tRAISERROR('%s', 16, 1, @ErrMsg)\r\n\t\t\t\t\tEND CATCH \r\n                    END";
              
                // RAISERROR in the procedure passes the caught message as the argument to '%s', so
                // percent signs inside that message are not read as format codes.
                RBScanningDAL.InsertUpdateQuery(sQuery);
            }
            catch (Exception ex)
            {
            }
        }
        
        #region Manage Records

        /// <summary>
        /// Adds the ProcessStage column to Catalog when it is absent, then sets it to "4" on the
        /// rows already there. Reading TOP 1 is enough, because only the column list of the result
        /// is checked.
        /// </summary>
        private void add_ProcessStage()
        {
            DataTable dt = new DataTable();
            try
            {
                sQuery = "SELECT Top 1 * FROM [Catalog]";
                dt = RBScanningDAL.get_Data(sQuery, "Catalog");

                // A null from CheckColumnExists is treated as "column missing". An existing column
                // therefore leaves both the schema and its data untouched.
                if (dt != null && RBScanningDAL.CheckColumnExists(dt, "ProcessStage") == null)
                {   RBScanningDAL.AddFieldsWithDefault("Catalog", "ProcessStage", "Text(1)", "Varchar(1)", "");
                    // The backfill has its own try so a failed update is logged without undoing
                    // the column add. The success message below is still written after such a
                    // failure.
                    try
                    {   RBScanningDAL.UpdateFieldsWithDefault("Catalog", "ProcessStage", "4");
                    }
                    catch (Exception ex) { log.WriteLog("Error(add_ProcessStage) - " + ex.Message.ToString(), LOG3, SESSION_LOG, "S"); }
                    log.WriteLog("Column ProcessStage added successfully to Catalog table.", LOG0, SESSION_LOG, "");
                }

                try { dt.Dispose(); }
                catch (Exception ex) { }
            }
            catch (Exception ex)
            {
                log.WriteLog("Error(add_ProcessStage) - " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
            }
        }

        /// <summary>
        /// Runs a caller-built statement and writes it to the session log before executing. The
        /// parameter hides the sQuery field, so the shared query text is not overwritten.
        /// </summary>
        private void UpdateDBTableRecords(string sQuery)
        {
            try
            {
                log.WriteLog("UpdateDBTableRecords() sQuery - " + sQuery.ToString(), LOG0, SESSION_LOG, "S");
                RBScanningDAL.InsertUpdateQuery(sQuery);
            }
            catch (Exception ex)
            {
                // Both failure lines are written at LOG0, the same level as the normal trace, so
                // the statement and its error message sit next to each other in the log.
                log.WriteLog("Error(UpdateDBTableRecords) sQuery - " + sQuery.ToString(), LOG0, SESSION_LOG, "S");
                log.WriteLog("Error(UpdateDBTableRecords) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "S");
            }
        }
        #endregion

        #region BindBackupSets - SQL

        /// <summary>
        /// Loads the SetNames row whose ID is BackupSet_Info.SetNameID into BackupSet_Info. When no
        /// row matches, the existing BackupSet_Info values stay as they were.
        /// </summary>
        public void get_BackupSet_Info()
        {
             DataTable dt = new DataTable();
             try
             {
                 // The ID is appended straight into the SQL text, so SetNameID must hold a numeric
                 // value for the query to parse.
                 dt = RBScanningDAL.get_Data("SELECT * FROM SetNames WHERE ID = " + BackupSet_Info.SetNameID, "BackupSet");
                 if (dt != null)
                 {
                     if (dt.Rows.Count > 0)
                     {
                         BackupSet_Info.BackupSetName = Convert.ToString(dt.Rows[0]["Name"]);
                         if (BackupSet_Info.BackupSetName == "Full Image Backup")
                         {
                             BackupSet_Info.BMR = true;
                         }
                         else
                         {
                             BackupSet_Info.BMR = false;
                         }
                         try
                         {
                             // BMR is reset here and set only for PType 3. If the PType column is
                             // missing or cannot be converted, BMR stays false and the catch logs
                             // whatever PType held before.
                             BackupSet_Info.BMR = false;
                             BackupSet_Info.PType = Convert.ToInt16(dt.Rows[0]["PType"]);
                             if (BackupSet_Info.PType == 3) //3 is BMR Ptype
                             {
                                 BackupSet_Info.BMR = true;   
                             }
                         }
                         catch (Exception ex)
                         {
                             if (BackupSet_Info.PType == 0)
                             { log.WriteLog("PType - Default", LOG0, SESSION_LOG, "S"); }
                             else if (BackupSet_Info.PType == 1)
                             { log.WriteLog("PType - VMBackup", LOG0, SESSION_LOG, "S"); }
                             else if (BackupSet_Info.PType == 2)
                             {
                                 log.WriteLog("PType - HyperV", LOG0, SESSION_LOG, "S");
                             }
                             else if (BackupSet_Info.PType == 3)
                             { 
                                 log.WriteLog("PType - BMR", LOG0, SESSION_LOG, "S");
                             }
                         }
                         // BUType and AutoSelect sit outside the inner try blocks, so a missing or
                         // null column here throws to the outer catch and skips the credential
                         // reads below.
                         BackupSet_Info.BackupType = Convert.ToInt16(dt.Rows[0]["BUType"]);
                         BackupSet_Info.AutoSelect = Convert.ToBoolean(dt.Rows[0]["AutoSelect"]);

                         BackupSet_Info.SQL_Instance = Convert.ToString(dt.Rows[0]["SQLInstance"]);
                         BackupSet_Info.SQL_User = Convert.ToString(dt.Rows[0]["SQLUser"]);
                         BackupSet_Info.SQL_Pass = Convert.ToString(dt.Rows[0]["SQLPass"]);
                         BackupSet_Info.BackupAudit = false;

                         // User names and passwords are kept encrypted in SetNames. Each one is
                         // read as-is and then replaced in BackupSet_Info by its decrypted form.
                         cCryptoSys eCryt = new cCryptoSys();
                         BackupSet_Info.SQL_User = eCryt.stringDecrypt(BackupSet_Info.SQL_User, "DECRYPTION_KEY_PLACEHOLDER");
                         BackupSet_Info.SQL_Pass = eCryt.stringDecrypt(BackupSet_Info.SQL_Pass, "DECRYPTION_KEY_PLACEHOLDER");


                         try
                         {
                             // The PostgreSQL fields have their own try, so when those columns are
                             // absent the MySQL fields are still read. In that case any PSQL
                             // values set earlier are kept.
                             try
                             {
                                 BackupSet_Info.PSQL_Instance = Convert.ToString(dt.Rows[0]["PSQLInstance"]);
                                 BackupSet_Info.PSQL_User = Convert.ToString(dt.Rows[0]["PSQLUser"]);
                                 BackupSet_Info.PSQL_Pass = Convert.ToString(dt.Rows[0]["PSQLPass"]);
                                 BackupSet_Info.PSQL_Port = Convert.ToString(dt.Rows[0]["PSQLPort"]);
                                 BackupSet_Info.PSQL_User = eCryt.stringDecrypt(BackupSet_Info.PSQL_User, "DECRYPTION_KEY_PLACEHOLDER");
                                 BackupSet_Info.PSQL_Pass = eCryt.stringDecrypt(BackupSet_Info.PSQL_Pass, "DECRYPTION_KEY_PLACEHOLDER");
                             }
                             catch { }
                             // A failure anywhere in the MySQL block stops the remaining MySQL
                             // assignments, so some of these fields may be filled while others
                             // keep their earlier values.
                             BackupSet_Info.MySQL_Instance = Convert.ToString(dt.Rows[0]["MySQLInstance"]);
                             BackupSet_Info.MySQL_User = Convert.ToString(dt.Rows[0]["MySQLUser"]);
                             BackupSet_Info.MySQL_Pass = Convert.ToString(dt.Rows[0]["MySQLPass"]);
                             BackupSet_Info.MySQL_Port = Convert.ToString(dt.Rows[0]["MySQLPort"]);
                             BackupSet_Info.MySQL_User = eCryt.stringDecrypt(BackupSet_Info.MySQL_User, "DECRYPTION_KEY_PLACEHOLDER");
                             BackupSet_Info.MySQL_Pass = eCryt.stringDecrypt(BackupSet_Info.MySQL_Pass, "DECRYPTION_KEY_PLACEHOLDER");
                         }
                         catch { }
                     }

                     // Runs even when no row matched, in which case it uses whatever BackupType
                     // was already in BackupSet_Info. Type 4 (differential) calls
                     // add_LastBaseName.
                     try
                     {
                         if (BackupSet_Info.BackupType == 4)		//==4 diff
                         {
                             add_LastBaseName();
                         }
                     }
                     catch { }
                 }

                 try { dt.Dispose(); }
                 catch (Exception ex) { }
             }
             catch (Exception ex)
             {
                 log.WriteLog("Error(get_BackupSet_Info) - " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
             }
             // The outer catch logs at LOG3, the error level used by add_ProcessStage.
             dt = null;
        }

        /// <summary>
        /// Fills dsBackupSet with the set's SetNames rows using a parameterized query, then clears
        /// its tables and disposes it before returning.
        /// </summary>
        private void BindBackupSets_SQL()
        {
            try
            {
                string squery = "SELECT * FROM SetNames WHERE SetNameID = @SetNameID";

                using (SqlConnection conn = new SqlConnection(sConnString_SQLDB))
                {
                    SqlCommand cmd = new SqlCommand(squery, conn);
                    // AddWithValue takes the SQL type from the runtime type of SetNameID.
                    cmd.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                    conn.Open();
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    try
                    {
                        da.Fill(dsBackupSet, "BackupSets");
                        if (dsBackupSet != null)
                        {
                            int i = dsBackupSet.Tables[0].Rows.Count;
                        }
                    }
                    catch (Exception ex)
                    {
                        log.WriteLog("Error - " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
                    }

                    // Clears the filled tables whether or not Fill succeeded, so no rows from this
                    // query stay in dsBackupSet afterwards.
                    dsBackupSet.Tables.Clear();
                    da.Dispose();
                    conn.Close();
                    conn.Dispose();

                    try { dsBackupSet.Dispose(); }
                    catch (Exception ex) { }
                }
            }
            catch (Exception ex)
            { }
        }
        #endregion

        #endregion
    }
}
