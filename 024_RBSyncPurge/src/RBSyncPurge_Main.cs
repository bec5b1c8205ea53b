/*
 * Declares part of the RBSyncPurge class: cloud-transfer settings and credentials, purge-policy
 * values held in static properties, working lists, and a routine that gathers orphaned file
 * versions for the current backup set. That routine reads catalog rows with Status 3 for
 * BackupSet_Info.SetNameID, either through a stored procedure or through SQL text built for the
 * active database type. The rows land in the lstFileVersions field, and examine_Orphan_File is
 * called only when at least one row came back. Failures are logged and swallowed, so callers
 * continue without any signal.
 */
#region "Libraries"
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO;
using Delimon.Win32.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;



using VelreVel;

using File = System.IO.File;
using FileInfo = Delimon.Win32.IO.FileInfo;
using StreamReader = System.IO.StreamReader;
using StreamWriter = System.IO.StreamWriter;
using DirectoryInfo = Delimon.Win32.IO.DirectoryInfo;
using Directory = Delimon.Win32.IO.Directory;
using Path = Delimon.Win32.IO.Path;
#endregion

namespace RBSyncPurge
{
    public partial class RBSyncPurge
    {
        #region "Variables"
        public String Dropbox_AccessKey;
        public String Dropbox_SecretKey;

        public String Dropbox_RedirectUri;
        public String Dropbox_RefreshToken;
        public String Dropbox_AccessToken;

        public String GoogleDriveFileID;
        public String OneDriveFileID;

        public string SyncRenamePrefix { get; set; }


        public String rbAWSRegionEndpoint;
        public String rbAWSAccessKey;
        public String rbAWSSecretKey;
        public String rbAWSBucketName;

        public string GoogleDriveJasonName;
        public string GoogleDriveRootFolderID;

        protected LogWriter log = null;
        private Schedule Sch_Prop = new Schedule();
        private FTPClient objFtp = new FTPClient();

        private int lengthcmdArgs = 0;

        private List<Files_List> lstFiles = new List<Files_List>();

        private List<Files_Collection> lstFilesColl = new List<Files_Collection>();

        private List<File_Versions> lstFileVersions = new List<File_Versions>();

        private List<Perm_Versions> lstPermVersions = new List<Perm_Versions>();

        private DataTable dtBackupAuditInfo = new DataTable();
        private DataTable dtSchedule_Info = new DataTable();

        private Stopwatch sw1 = new Stopwatch();

        /// <summary>
        /// Default chunk size, equal to 50 × 1024 × 1024; public, so callers may override it before
        /// a transfer.
        /// </summary>
        public int Dropbox_ChunkSize = 52428800;
        private bool IsDropboxTransfer = false;
        public int Dropbox_Timeout = 0;
        public int Dropbox_RetryCount = 5;

        private List<gDrive_Info> gDriveList = new List<gDrive_Info>();
        /// <summary>
        /// Static, so every instance reads and writes the same FTP user name through this property.
        /// </summary>
        public static string FtpUsernName
        {
            get { return sFtpUsernName; }
            set { sFtpUsernName = value; }
        }

        public static bool Is_OnlyServer { get; set; }

        public string BackupProgressStatus { get; set; }

        //S3
        public bool IsS3Transfer { get; set; } = false;
        public bool IsGoogleDriveTransfer { get; set; } = false;
        public bool IsOneDriveTransfer { get; set; } = false;

        private string STATUS_MESSAGE { get; set; }
        /// <summary>
        /// The static properties from here down are shared by all instances of the class, so a
        /// value set while one set is processed stays visible to the next until overwritten.
        /// </summary>
        private static int PType { get; set; }
        private static bool KLV_Enabled { get; set; }
        private static bool MAX_Limit_Exceeded { get; set; }
        private static string SetName { get; set; }
        private static string sBackupDateDisplay { get; set; }
        private static int iBackupSetCounter { get; set; }
        private List<string> Purged_Extns = new List<string>();
        private List<string> Purged_Extns_BackupAudit = new List<string>();

        private List<string> Purged_Extns_BackupAudit_Non_KLV = new List<string>();
        private static string PermExt { get; set; }

        private static int BUType { get; set; } // Backup Type
        private static int SyncMethod { get; set; }

        private static int Purge_KLV_Versions_To_Keep { get; set; }
        private static int Purge_Sets_To_Keep { get; set; }
        private static int Purge_Days_To_Keep { get; set; }
        private static bool Purge_If_Deleted { get; set; }
        private static short Purge_Location { get; set; }
        private static bool Is_SET_Eligible { get; set; }
        private static bool Is_Eligible { get; set; }
        private static bool Is_FILE_Eligible { get; set; }
        private static string Backup_Location { get; set; }
        private INIFile ini_Culture = null;
        private static long Upd_CatID { get; set; }
        private static string Upd_Extension { get; set; }
        private static string Upd_Storename { get; set; }
        private static long Patch_CatID { get; set; }
        private static long lngMaxSyncTransactions { get; set; }
        private static int intPurgeMinutes { get; set; }
        #endregion

        #region "Interface Variable"
        /// <summary>
        /// Three fields are declared in one statement, each starting as an empty string rather than
        /// null.
        /// </summary>
        string sSync1 = string.Empty, sSync2 = string.Empty, sSync3 = string.Empty;
        #endregion

        #region "Functions"
        //Constructor
        public RBSyncPurge()
        {
            try
            {

            }
            catch (Exception Ex)
            {
                log.WriteLog("Excp(RBSyncPurge) - " + Ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
            }
        }
        
        /// <summary>
        /// Defaults to false until a caller sets it.
        /// </summary>
        public bool IsRenameInSync { get; set; } = false;

        #region Sync operations Orphan Versions
        /// <summary>
        /// Fills lstFileVersions with catalog rows marked Status 3 for the current backup set, then
        /// passes control to examine_Orphan_File when the result is non-empty.
        /// </summary>
        private void get_Orphan_File_Versions_Info()
        {
            try
            {

                log.WriteLog("Calling get_Orphan_File_Versions_Info()...", LOG3, DEBUG_LOG, "SP");
                String lvQry = String.Empty;

                // The stored-procedure path is taken only when DB_Type is 1 and IsStoredProcedure
                // is set; every other combination builds SQL text below.
                if (DBConn.DB_Type == 1 && DBConn.IsStoredProcedure)
                {
                    // Empties the old list object before the field is pointed at the new result,
                    // so any other holder of the old reference also sees it empty.
                    lstFileVersions.Clear();
                    lstFileVersions = get_Orphan_File_Versions_Info_Stored_Procedure(BackupSet_Info.SetNameID);
                }
                else
                {
                    if (DBConn.DB_Type == 0) // MS Access
                    {
                        // Access (Jet) SQL requires multiple joins to be nested in parentheses.
                        // LPFilename joins the long-path folder and file with a single backslash.
                        // Rows are restricted to this set, ID above 0 and Status 3, and ordered
                        // with the highest ID first. SetNameID is concatenated directly into the
                        // query text.
                        lvQry = " SELECT [ID] AS CatID, C.[Filename], C.[Extension], C.LPathID, (L.[SourceFolder] + '\\' + L.[SourceFile]) AS LPFilename, C.[Storename], C.[CloudBackupLocation], C.[S3ID], C.[ODID], C.[GDID], C.[DBXID], C.[OneDriveFileID], C.[GoogleDriveFileID],  C.PrepSize, C.[SubFolder], C.BackupLocation, C.[DateStamp], [Patch], [PatchName], [FullPFolder], [BasePatchName], [DependentFolder], C.[Split], C.[SplitCount]  FROM (([Catalog] C  LEFT JOIN LongPaths256 L ON L.SetNameID = C.SetNameID AND C.LPathID = L.LPathID)  LEFT JOIN Patch P ON P.SetNameID = C.SetNameID AND P.CatalogID = C.[ID])  WHERE C.SetNameID = " + BackupSet_Info.SetNameID + " AND C.[ID] > 0" +
                                "  AND (C.[Status] = 3)  ORDER BY C.[ID] DESC";
                    }
                    else
                    {
                        // Used for any DB_Type other than 0, including 1 when stored procedures
                        // are off; it selects the same columns, with the joins written without the
                        // Access parentheses.
                        lvQry = " SELECT [ID] AS CatID, C.[Filename], C.[Extension], C.LPathID, (L.SourceFolder + '\\' + L.SourceFile) AS LPFilename, C.Storename, C.[CloudBackupLocation], C.[S3ID], C.[ODID], C.[GDID], C.[DBXID], C.[OneDriveFileID], C.[GoogleDriveFileID],  C.PrepSize, C.[SubFolder], C.BackupLocation, C.[DateStamp], [Patch], [PatchName], [FullPFolder], [BasePatchName], [DependentFolder],C.[Split],C.[SplitCount]  FROM [Catalog] C  LEFT OUTER JOIN LongPaths256 L ON L.SetNameID = C.SetNameID AND C.LPathID = L.LPathID  LEFT JOIN Patch P ON P.SetNameID = C.SetNameID AND P.CatalogID = C.[ID]  WHERE C.SetNameID = " + BackupSet_Info.SetNameID + " AND C.[ID] > 0" +
                                "  AND (C.[Status] = 3)  ORDER BY C.[ID] DESC";
                    }

                    // The full query text is logged at LOG3 so the exact SQL can be reproduced.
                    log.WriteLog("get_Orphan_File_Versions_Info() QUERY: " + lvQry, LOG3, DEBUG_LOG, "SP");

                    lstFileVersions.Clear();
                    // The DAL result replaces the list outright and may be null, which the next
                    // check handles.
                    lstFileVersions = RBSyncPurgeDAL.get_FileVersions(lvQry);
                }
                // Null and empty results are logged with different messages; only a list with one
                // or more rows reaches examine_Orphan_File.
                if (lstFileVersions != null)
                {
                    log.WriteLog("get_Orphan_File_Versions_Info() lstFileVersions.Count: " + lstFileVersions.Count, LOG3, DEBUG_LOG, "SP");
                    if (lstFileVersions.Count > 0)
                    {
                        examine_Orphan_File();
                    }
                    else log.WriteLog("Orphan File count is zero", LOG0, DEBUG_LOG, "SP");
                }
                else log.WriteLog("No Orphan file found", LOG0, DEBUG_LOG, "SP");
            }
            catch (Exception Ex)
            {
                // Any exception, including one raised inside examine_Orphan_File, ends here: only
                // its message is logged at LOG0, and the method returns normally.
                log.WriteLog("Excp(get_Orphan_File_Versions_Info()) - " + Ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
            }
        }
        #endregion

        #endregion
    }
}
