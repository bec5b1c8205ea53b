// rClient's DBModule: the client catalog <ClientDB>\backup.mdb. Global.intDBType enumSQLite reads and writes the
// file through Mono.Data.Sqlite (the code's Jet SQL put into SQLite by the Data stand-in's translator),
// enumSQLServer through SqlClient (the stand-in) on the DBServer/DBName/DBUser/DBPass of the Settings key. A missing catalog
// file is created with the tables the installer shipped and the first Preferences row of a new install, and beside it the
// engine's TempDB templates.
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;

namespace rClient
{
    public class DBModule
    {
        /// <summary>The columns of Catalog, in backup.mdb and in the TempDB transaction databases (the engine moves rows between them).</summary>
        private const string CatalogColumns = "[DateStamp] DateTime,[SetNameID] Long,[Extension] Text(50),[File] Memo,[Restore] Bit DEFAULT 0,[Delete] Bit DEFAULT 0,[Status] Long,[Attributes] Text(255),[Filename] Memo,[StoreMethod] Long,[StoreName] Memo,[LongPathID] Long,[OrigSize] Number,[PrepSize] Number,[TrfResult] Long,[PrepResult] Long,[Patch] Long,[FullPFolder] Memo,[SubFolder] Memo,[EncryptMethod] Long,[Plugin] Text(255),[ModifiedDate] DateTime,[PatchName] Memo,[DependentFolder] Memo,[DependentSN] Text(100),[BackupLocation] Memo,[LPathID] Long,[FileIndex] Long,[PatchResult] Number,[PartialPurge] Text(1),[FileVersion] Text(50),[ProcessStage] Text(1),[Split] Bit DEFAULT 0,[DrateRelModule] Long,[RStatus] Long,[SplitCount] Long DEFAULT 0,[CloudBackupLocation] Text(50),[S3ID] Long,[DBXID] Long,[ODID] Long,[GDID] Long,[OneDriveFileID] Text(255),[GoogleDriveFileID] Text(255),[BBCatID] Long,[BBChunkCount] Long,[OneDriveDownloadFileID] Text(150),[HyperVCatID] Long,[ExchFileName] Memo,[BBOrigName] Memo";

        /// <summary>The tables of a TempDB transaction database (TempDB\tempDB.mdb, which the engine copies for each batch), besides Catalog_Temp.</summary>
        private static readonly string[] TransactionTables = new[]
        {
            "CREATE TABLE [Catalog]([ID] Autoincrement," + CatalogColumns + ")",
            "CREATE TABLE [BackupAuditLog]([ID] Autoincrement,[DateStamp] DateTime,[SetNameID] Long,[Extension] Text(50),[File] Memo,[Retry] Bit,[Status] Long,[CatalogID] Long,[Attributes] Text(255),[Filename] Memo,[Exception] Memo,[ExcepCode] Long)",
            "CREATE TABLE [Split_Data]([SplitID] Autoincrement,[CatID] Long,[SplitName] Text(255),[StoreName] Text(255),[SplitSize] Number,[SplitType] Text(5),[CreatedDate] Text(30),[RStatus] Long,[GoogleDriveFileID] Text(255),[OneDriveFileID] Text(255))",
            "CREATE TABLE [LongPaths]([PathID] Autoincrement,[LongPath] Memo)",
            "CREATE TABLE [Patch]([SetNameID] Long,[CatalogID] Long,[FileName] Memo,[BasePatchName] Memo,[PatchCount] Long,[PatchStatus] Long,[LastBaseName] Memo)",
        }.Concat(JetDates("Catalog", "DateStamp", "ModifiedDate")).Concat(JetDates("BackupAuditLog", "DateStamp")).ToArray();

        /// <summary>Jet stores the date text that the programs write into a date column (the client's dialogs MM/dd/yyyy, HH:mm..., the engine
        /// DateTime.Now.ToString()) as a date: so do these columns of the table, on insert and on update, so that their readers compare and order dates.</summary>
        private static string[] JetDates(string table, params string[] columns)
        {
            string set = "UPDATE [" + table + "] SET " + string.Join(", ", columns.Select(c => "[" + c + "] = JETDATE([" + c + "])")) + " WHERE rowid = NEW.rowid; END";
            return new[]
            {
                "CREATE TRIGGER [" + table + "_insert] AFTER INSERT ON [" + table + "] BEGIN " + set,
                "CREATE TRIGGER [" + table + "_update] AFTER UPDATE OF " + string.Join(", ", columns.Select(c => "[" + c + "]")) + " ON [" + table + "] BEGIN " + set,
            };
        }

        /// <summary>The tables of the installer's backup.mdb (createtable adds the later ones to an older catalog): what the client, the engine, purge,
        /// transfer, restore, delete and DR read and write, with the columns RBDBConvert copies; then the first Preferences row of an install.</summary>
        private static readonly string[] Schema = TransactionTables.Concat(new[]
        {
            "CREATE TABLE [Preferences]([ServerURL] Memo,[FTPURL] Memo,[FTPPort] Text(50),[FTPLogin] Memo,[FTPPassword] Memo,[UserLogin] Memo,[UserPassword] Memo,[Authentication] Memo,[EncryptPW] Memo,[EncryptMethod] Text(50),[OverridePW] Memo,[HowHeard] Text(255),[TempPath] Memo,[PatchRefPath] Memo,[FIBTempPath] Memo,[Timeout] Text(50),[SetsOnServer] Text(50),[AutoRun] Text(50),[AutoFilter] Text(50),[Advanced] Text(50),[ThreatEnabled] Text(50),[Modem] Text(255),[ModemType] Text(50),[EntryName] Memo,[DialUp1] Text(255),[DialUp2] Text(255),[Prefix] Text(50),[UsePrefix] Text(50),[Areacode] Text(50),[UseAreacode] Text(50),[Firstname] Text(255),[Lastname] Text(255),[Company] Text(255),[Address1] Text(255),[Address2] Text(255),[City] Text(255),[State] Text(255),[ZipCode] Text(50),[Country] Text(255),[Telephone] Text(50),[Fax] Text(50),[EMail] Text(255),[WS_AccessKey] Text(255),[WS_SecretKey] Text(255),[WS_BucketName] Text(255),[WS_Region] Text(255),[S3_AccessKey] Text(255),[S3_SecretKey] Text(255),[S3_BucketName] Text(255),[S3_Region] Text(255),[GD_AccessKey] Text(255),[OD_AccessKey] Text(255),[OD_SecretKey] Text(255),[Dropbox_AccessKey] Text(255),[Dropbox_SecretKey] Text(255),[Dropbox_RedirectUri] Text(255),[Avgbps] Number DEFAULT 0,[Version] Text(255),[NGVersion] Text(50),[LMFLock] Text(100),[MaintExpired] Long,[AVGPurge] Long,[ThreatDumbUpdatedDate] Text(255),[ThreatDumbCheckedDate] Text(255),[EncCheck] Long,[UserStatus] Long DEFAULT 0)",
            "CREATE TABLE [SetNames]([ID] Autoincrement,[Name] Text(255),[PType] Long,[BUType] Long DEFAULT 1,[AutoSelect] Long,[SQLInstance] Text(255),[SQLUser] Text(255),[SQLPass] Text(255),[RStatus] Long,[DStatus] Long,[PSQLInstance] Text(255),[PSQLPort] Text(255),[PSQLUser] Text(255),[PSQLPass] Text(255),[MySQLInstance] Text(255),[MySQLPort] Text(255),[MySQLUser] Text(255),[MySQLPass] Text(255),[OneDriveClientID] Memo,[OneDriveClientSecret] Memo,[OneDriveTenantID] Memo,[OneDriveUserID] Memo,[ODAccessToken] Memo,[IsOneDriveCorporateAccount] Text(50),[OneDriveUserRootFolder] Text(255),[OneDriveSharePointSiteID] Text(255))",
            "CREATE TABLE [BackupSet]([ID] Autoincrement,[SetNameID] Long,[FilePath] Memo,[FileName] Memo,[FileExt] Text(255),[Type] Long,[Status] Long,[NTFSFileName] Memo,[Permanent] Text(1),[Temp_Status] Long)",
            "CREATE TABLE [Schedule]([ID] Autoincrement,[SetNameID] Long,[Frequency] Long,[Every] Bit,[First] Bit,[Second] Bit,[Third] Bit,[Fourth] Bit,[Fifth] Bit,[Sun] Bit,[Mon] Bit,[Tue] Bit,[Wed] Bit,[Thu] Bit,[Fri] Bit,[Sat] Bit,[SetDate] DateTime,[StartTime] DateTime,[ServerTime] DateTime,[Window] Long,[BackupWindow] Long,[StoreMethod] Long,[SetsOnServer] Long,[Permanent] Bit,[PurgeDays] Long,[SizeLimit] Number,[CompLevel] Text(50),[EncryptMethod] Text(50),[PatchNumber] Long,[PatchThreshold] Long,[PatchMode] Long,[Shutdown] Long,[UseTaskScheduler] Bit,[WindowsUserName] Text(255),[WindowsPassword] Text(255),[SchedulerFlags] Text(50),[FileSelection] Long,[KLVersion] Long,[RepeatTaskevery] Text(50),[Foradurationof] Text(50),[StopAllrunningtasks] Text(50),[Stoptaskifitrunslongerthan] Text(50),[PurgeDeleted] Long,[NETReady] Text(50),[BackupLocation] Memo,[Purge] Text(50),[CntCTD] Text(50),[Suspended] Text(50),[Split] Bit,[ThresholdSize] Long,[ChunkSize] Long,[CloudBackupLocation] Text(255),[Forcefull] Text(50),[ImageType] Text(50),[Partitioning] Text(50),[ImageMode] Text(50))",
            "CREATE TABLE [BackupAudit]([ID] Autoincrement,[SetNameID] Long,[Extension] Text(50),[DateStamp] DateTime,[StartTimeStamp] DateTime,[Status] Long,[Selected] Long,[SelectedBytes] Number,[Prepared] Long,[PreparedBytes] Number,[Transferred] Long,[TransferredBytes] Number,[Skipped] Long,[SkippedBytes] Number,[NotStored] Long,[NotStoredBytes] Number,[Warnings] Long,[Permanent] Bit,[Attributes] Text(255),[SubFolder] Text(255),[HostRcdID] Long,[ThreatStatus] Long,[Plugins] Text(255),[ExchBackupType] Long)",
            "CREATE TABLE [CloudDrive]([CloudID] Autoincrement,[CloudType] Long,[SetID] Long,[AccessKey] Text(255),[SecretKey] Text(255),[BucketName] Text(255),[Region] Text(255),[RootFolder] Text(255),[VersionNo] Text(255),[Status] Long,[CreatedDate] DateTime,[UpdatedDate] DateTime,[GDriveJsonFile] Memo,[GDriveJsonText] Memo,[Dropbox_RedirectUri] Text(255),[Dropbox_RefreshToken] Memo,[Dropbox_AccessToken] Memo)",
            "CREATE TABLE [PauseSchedule]([ID] Autoincrement,[SetNameID] Long,[RescheduleDate] DateTime,[Frequency] Long,[Periods] Text(255),[Days] Text(255),[Break1] Bit,[Break1Pause] DateTime,[Break1Resume] DateTime,[Break2] Bit,[Break2Pause] DateTime,[Break2Resume] DateTime,[Status] Bit,[CreationDate] DateTime,[UpdatedDate] DateTime)",
            "CREATE TABLE [LongPaths256]([LPathID] Autoincrement,[SourceFolder] Memo,[SourceFile] Memo,[DestFolder] Memo,[DestFile] Memo,[SetNameID] Long,[Extension] Text(10))",
            "CREATE TABLE [BBCatalog]([BBCatID] Autoincrement,[DateStamp] DateTime,[FileName] Memo,[SetNameID] Long,[FileCount] Long,[FileSize] Number,[Status] Long,[LastBaseName] Memo)",
            "CREATE TABLE [HyperVCatalog]([HyperVCatID] Autoincrement,[StartDateStamp] DateTime,[EndDateStamp] DateTime,[HyperVName] Memo,[SetNameID] Long,[FileCount] Long,[FullRefID] Long,[FileSize] Number,[IsDifferential] Bit DEFAULT 0,[Status] Long)",
            "CREATE TABLE [ErrorHandling]([ID] Autoincrement,[DateStamp] DateTime,[SetNameID] Long,[ErrorMsg] Memo,[ErrorCode] Text(255),[Status] Long)",
            "CREATE TABLE [RSplit]([RSplitID] Autoincrement,[BBCatID] Long,[SplitName] Memo,[SplitSize] Number,[Status] Long)",
            // the demo key until registration, AES 128 (the one method the retail build offers), the temp folders beside the catalog
            "INSERT INTO [Preferences]([EncryptPW],[EncryptMethod],[Timeout],[TempPath],[PatchRefPath],[FIBTempPath]) VALUES ('DEMO','5','90',@p0,@p0,@p0)",
        }).Concat(JetDates("Schedule", "SetDate", "StartTime", "ServerTime"))
            .Concat(JetDates("PauseSchedule", "RescheduleDate", "Break1Pause", "Break1Resume", "Break2Pause", "Break2Resume", "CreationDate", "UpdatedDate"))
            .Concat(JetDates("BackupAudit", "DateStamp", "StartTimeStamp")).Concat(JetDates("BBCatalog", "DateStamp")).ToArray();

        /// <summary>The installer's TempDB templates beside the catalog: tempDB.mdb (a transaction database) and DBTemp.mdb (the list of them).</summary>
        private static readonly (string File, string[] Tables)[] Templates =
        {
            ("tempDB.mdb", TransactionTables.Concat(new[] { "CREATE TABLE [Catalog_Temp]([ID] Autoincrement,[CatID] Long," + CatalogColumns + ")" })
                .Concat(JetDates("Catalog_Temp", "DateStamp", "ModifiedDate")).ToArray()),
            ("DBTemp.mdb", new[] { "CREATE TABLE [DBNames]([ID] Autoincrement,[DBName] Text(255),[DateStamp] DateTime,[SetNameID] Long,[Extension] Text(10),[RecordsCount] Long,[Status] Text(2))" }
                .Concat(JetDates("DBNames", "DateStamp")).ToArray()),
        };

        public static string CatalogPath => Common.AppendBS(Global.ClientDB) + "backup.mdb";

        private static DbConnection Open()
        {
            if (Global.intDBType == (int)enumDBType.enumSQLServer)
            {
                RBCommon.RKey r = new RBCommon.RKey();
                string p = Global.REMOTE_BACKUP_SETTINGS;
                string user = r.GetRegKeyValue(p, "DBUser", ""), pass = r.GetRegKeyValue(p, "DBPass", "");
                // RBDBConvert writes no user for a Windows login: integrated security unless both are set (as Zalrovel connects)
                SqlConnection sc = new SqlConnection("Data Source=" + r.GetRegKeyValue(p, "DBServer", "") + ";Initial Catalog=" + r.GetRegKeyValue(p, "DBName", "") +
                    (user != "" && pass != "" ? ";User ID=" + user + ";Password=" + pass : ";Integrated Security=SSPI"));
                sc.Open();
                return sc;
            }
            string file = DataStandIn.Engine.LocalPath(CatalogPath);
            if (!File.Exists(file))
            {
                string dir = Path.GetDirectoryName(Path.GetFullPath(file)), tempDB = Path.Combine(dir, "TempDB");
                Create(file, Schema, Path.Combine(dir, "Temp"));
                // the first Preferences row names Temp as the DrateRel reference path: its DrateRel folder, as Preferences makes it
                // (the SQL Server catalog's BACKUP DATABASE writes the catalog copy there)
                Directory.CreateDirectory(Path.Combine(dir, "Temp", "DrateRel"));
                Directory.CreateDirectory(tempDB);
                foreach (var t in Templates)
                    if (!File.Exists(Path.Combine(tempDB, t.File))) Create(Path.Combine(tempDB, t.File), t.Tables);
            }
            return DataStandIn.Engine.Open(file, false);
        }

        private static void Create(string file, string[] tables, params object[] values)
        {
            using (SqliteConnection c = DataStandIn.Engine.Open(file, false))
                foreach (string sql in tables)
                    using (DbCommand cmd = Command(c, sql, sql.Contains("@p0") ? values : new object[0])) cmd.ExecuteNonQuery();
        }

        private static DbCommand Command(DbConnection c, string sql)
        {
            if (c is SqliteConnection)
                return new SqliteCommand(DataStandIn.Engine.Translate(sql, true, false, out _), (SqliteConnection)c);
            return new SqlCommand(sql, (SqlConnection)c);
        }

        private static DbCommand Command(DbConnection c, string sql, params object[] values)
        {
            DbCommand cmd = Command(c, sql);
            for (int i = 0; i < values.Length; i++)
            {
                DbParameter p = cmd.CreateParameter();
                p.ParameterName = "@p" + i;
                p.Value = values[i] ?? DBNull.Value;
                cmd.Parameters.Add(p);
            }
            return cmd;
        }

        internal static DataTable Query(string sql, params object[] values)
        {
            using (DbConnection c = Open())
            using (DbCommand cmd = Command(c, sql, values))
            using (DbDataReader r = cmd.ExecuteReader())
            {
                // a reader without key information (as Jet and SQL Server give it) sets no constraints: SQLite marks
                // every key column unique, so a join that repeats a row of one table (ErrorHandling x SetNames) failed
                DataTable dt = new DataSet { EnforceConstraints = false }.Tables.Add();
                dt.Load(r);
                return dt;
            }
        }

        internal static int Execute(string sql, params object[] values)
        {
            using (DbConnection c = Open())
            using (DbCommand cmd = Command(c, sql, values))
                return cmd.ExecuteNonQuery();
        }

        public DataTable get_Data(string strSQL)
        {
            try
            {
                return Query(strSQL);
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(get_Data) " + ex.Message + " : " + strSQL, 0, 0);
                return null;
            }
        }

        /// <summary>get_Data for BackupAudit rows, with DateStamp as a date.</summary>
        public DataTable get_Data_BackupAudit(string strSQL)
        {
            DataTable dt = get_Data(strSQL);
            if (dt == null || !dt.Columns.Contains("DateStamp") || dt.Columns["DateStamp"].DataType == typeof(DateTime)) return dt;
            DataTable typed = dt.Clone();
            typed.Columns["DateStamp"].DataType = typeof(DateTime);
            foreach (DataRow r in dt.Rows)
                typed.ImportRow(r);
            return typed;
        }

        public int update_Data(string strSQL)
        {
            try
            {
                return Execute(strSQL);
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(update_Data) " + ex.Message + " : " + strSQL, 0, 0);
                return -1;
            }
        }

        public string get_Scalar(string strSQL)
        {
            DataTable dt = get_Data(strSQL);
            return dt != null && dt.Rows.Count > 0 && dt.Columns.Count > 0 ? Convert.ToString(dt.Rows[0][0]) : "";
        }

        /// <summary>The table's columns, or null when it does not exist.</summary>
        private static DataColumnCollection Columns(string sTable)
        {
            try
            {
                return Query("SELECT * FROM [" + sTable + "] WHERE 1 = 0").Columns;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static bool CheckTableExists(string sTable) => Columns(sTable) != null;

        public static bool CheckColumnExists(string sTable, string sColumn)
        {
            DataColumnCollection cols = Columns(sTable);
            return cols != null && cols.Contains(sColumn);
        }

        /// <summary>Adds the column when the table lacks it: sJetType on the local catalog, sSQLType on SQL Server.</summary>
        public static bool AddFields(string sTable, string sColumn, string sJetType, string sSQLType)
        {
            if (CheckColumnExists(sTable, sColumn)) return false;
            string type = Global.intDBType == (int)enumDBType.enumSQLServer ? sSQLType : sJetType;
            return new DBModule().update_Data("ALTER TABLE [" + sTable + "] ADD [" + sColumn + "] " + type) >= 0;
        }

        public static void UpdateFieldsWithDefault(string sTable, string sColumn, object oDefault)
        {
            Execute("UPDATE [" + sTable + "] SET [" + sColumn + "] = @p0 WHERE [" + sColumn + "] IS NULL", oDefault);
        }

        /// <summary>Reads the first Preferences row into Global.objdtPreferences and Preferences (credentials decrypted).</summary>
        public static void LoadPreferences()
        {
            try
            {
                Global.objdtPreferences = Query("SELECT * FROM [Preferences]");
                if (Global.objdtPreferences.Rows.Count == 0) return;
                DataRow r = Global.objdtPreferences.Rows[0];
                Func<string, string> s = n => r.Table.Columns.Contains(n) && r[n] != DBNull.Value ? Convert.ToString(r[n]) : "";
                Func<string, string> d = n => Crypto.StringCheckAndDecrypt(s(n));
                Preferences.ServerURL = d("ServerURL");
                Preferences.FTPURL = d("FTPURL");
                Preferences.FTPLogin = d("FTPLogin");
                Preferences.FTPPassword = d("FTPPassword");
                Preferences.UserLogIn = d("UserLogin");
                Preferences.UserPassword = d("UserPassword");
                Preferences.Authentication = d("Authentication");
                Preferences.EncryptPW = d("EncryptPW");
                Preferences.OverridePW = d("OverridePW");
                Preferences.EntryName = d("EntryName");
                Func<string, int> i = n => int.TryParse(s(n), out int v) ? v : 0;
                Func<string, bool> b = n => s(n) == "1" || s(n) == "-1" || s(n).ToLower() == "true";
                Preferences.FTPPort = s("FTPPort");
                Preferences.EncryptMethod = i("EncryptMethod");
                Preferences.ENC_CHECK = i("EncCheck");
                // the Preferences dialog saves the lock code as [HowHeard] (frmpreferences.SavePreferences.cs)
                Preferences.LockFeature = s("HowHeard");
                Preferences.TempPath = s("TempPath");
                Preferences.PatchRefPath = s("PatchRefPath");
                Preferences.FIBTempPath = s("FIBTempPath");
                Preferences.Timeout = i("Timeout");
                Preferences.AutoRun = b("AutoRun");
                Preferences.AutoFilter = b("AutoFilter");
                Preferences.Advanced = b("Advanced");
                Preferences.ThreatEnabled = i("ThreatEnabled");
                Preferences.Modem = s("Modem");
                Preferences.ModemType = i("ModemType");
                Preferences.DialUp1 = s("DialUp1");
                Preferences.DialUp2 = s("DialUp2");
                Preferences.Prefix = s("Prefix");
                Preferences.UsePrefix = b("UsePrefix");
                Preferences.Areacode = s("Areacode");
                Preferences.UseAreacode = b("UseAreacode");
                Preferences.Firstname = s("Firstname");
                Preferences.Lastname = s("Lastname");
                Preferences.Company = s("Company");
                Preferences.Address1 = s("Address1");
                Preferences.Address2 = s("Address2");
                Preferences.City = s("City");
                Preferences.State = s("State");
                Preferences.ZipCode = s("ZipCode");
                Preferences.Country = s("Country");
                Preferences.Telephone = s("Telephone");
                Preferences.Fax = s("Fax");
                Preferences.EMail = s("EMail");
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(LoadPreferences) " + ex.Message, 0, 0);
            }
        }

        /// <summary>The sets for the combo: SetID, SetName, PType.</summary>
        public static void EnumcboBackupSets(ref DataTable dt, long lngSetID, bool bAll)
        {
            try
            {
                DataTable rows = Query("SELECT [ID] AS [SetID], [Name] AS [SetName], [PType] FROM [SetNames] ORDER BY [Name]");
                // the combo's values are the sets' ids as the callers give them (int)
                dt = new DataTable();
                dt.Columns.Add("SetID", typeof(int));
                dt.Columns.Add("SetName", typeof(string));
                dt.Columns.Add("PType", typeof(string));
                foreach (DataRow r in rows.Rows)
                    dt.Rows.Add(Convert.ToInt32(r["SetID"]), Convert.ToString(r["SetName"]), r["PType"] == DBNull.Value ? "" : Convert.ToInt32(r["PType"]).ToString());
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(EnumcboBackupSets) " + ex.Message, 0, 0);
            }
        }

        /// <summary>
        /// The set to load: lngSetID when it exists, else the first set (0 when there is none), with its selection loaded
        /// (Global.lstCBUSetItem), as LoadBackupSet shows it: after a delete the callers load the set this gives.
        /// </summary>
        public static int StartupSet(int lngSetID)
        {
            DataTable dt = Query("SELECT [ID] FROM [SetNames] ORDER BY CASE WHEN [ID] = @p0 THEN 0 ELSE 1 END, [ID]", lngSetID);
            int id = dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0][0]) : 0;
            LoadGlobalArray(id);
            return id;
        }

        public static int GetCBUType(int lngSetID)
        {
            DataTable dt = Query("SELECT [BUType] FROM [SetNames] WHERE [ID] = @p0", lngSetID);
            return dt.Rows.Count > 0 && dt.Rows[0][0] != DBNull.Value ? Convert.ToInt32(dt.Rows[0][0]) : 0;
        }

        /// <summary>The set's schedule Suspended flag ("True"/"False", as the schedule dialog saves it).</summary>
        public static string IsSuspended(int lngSetID)
        {
            DataTable dt = Query("SELECT [Suspended] FROM [Schedule] WHERE [SetNameID] = @p0", lngSetID);
            return dt.Rows.Count > 0 ? Convert.ToString(dt.Rows[0][0]) : "";
        }

        /// <summary>Loads the set's BackupSet rows into Global.lstCBUSetItem, with its AutoSelect and type. The WILDCARDS rows
        /// (Preferences' exclusion masks, Status 0) stay out of the selection, as the engine's selection readers leave them:
        /// SaveBUItems deletes a Status-0 item that is not USER_TYPE.</summary>
        public static void LoadGlobalArray(int lngSetID)
        {
            Global.lstCBUSetItem.Clear();
            CBUSet.SetID = lngSetID;
            CBUSet.BUType = GetCBUType(lngSetID);
            DataTable dt = Query("SELECT [AutoSelect] FROM [SetNames] WHERE [ID] = @p0", lngSetID);
            CBUSet.AutoSelect = dt.Rows.Count > 0 && dt.Rows[0][0] != DBNull.Value && Convert.ToInt32(dt.Rows[0][0]) != 0;
            foreach (DataRow r in Query("SELECT [ID], [FilePath], [FileName], [FileExt], [Type], [Status] FROM [BackupSet] WHERE [SetNameID] = @p0 AND [FilePath] <> 'WILDCARDS' ORDER BY [ID]", lngSetID).Rows)
                CBUSet.BUItemLoad(Convert.ToInt32(r["ID"]), Convert.ToString(r["FilePath"]), Convert.ToString(r["FileName"]), Convert.ToString(r["FileExt"]),
                    r["Type"] == DBNull.Value ? 0 : Convert.ToInt32(r["Type"]), r["Status"] == DBNull.Value ? 0 : Convert.ToInt32(r["Status"]));
        }

        /// <summary>Writes the set's selection (CBUSet.SaveBUItems) and its backup type (SetNames.BUType, 1 incremental to 4 DrateRel; PType is the set type); the set is then clean.</summary>
        public static void SaveSet(int lngSetID, int intBUType, bool bSchedule)
        {
            CBUSet.SaveBUItems(lngSetID);
            Execute("UPDATE [SetNames] SET [BUType] = @p0 WHERE [ID] = @p1", intBUType, lngSetID);
            Global.IsDirty = false;
        }

        public static void SaveAutoSelect(int lngSetID, bool bOn)
        {
            Execute("UPDATE [SetNames] SET [AutoSelect] = @p0 WHERE [ID] = @p1", bOn ? 1 : 0, lngSetID);
        }

        /// <summary>The number of plug-in items (FilePath ADDED_PLUGINS) the set holds.</summary>
        public static int OpenBackupSetTable(int lngSetID)
        {
            DataTable dt = Query("SELECT COUNT(*) FROM [BackupSet] WHERE [SetNameID] = @p0 AND [FilePath] = 'ADDED_PLUGINS'", lngSetID);
            return Convert.ToInt32(dt.Rows[0][0]);
        }
        /// <summary>
        /// The set's unfinished backup, which Resume Last continues: catalog rows still to send (Status 0) and the transaction
        /// databases a stopped engine session leaves in TempDB (&lt;set&gt;_&lt;ext&gt;_backup_*.mdb; Zalrovel R resumes them, Cancel Last deletes them).
        /// </summary>
        public static int ResumeSet(int lngSetID, bool bAsk)
        {
            string sTempDB = Common.AppendBS(Global.ClientDB) + "TempDB";
            int iSessions = Directory.Exists(sTempDB) ? Directory.GetFiles(sTempDB, lngSetID + "_*.mdb").Length : 0;
            if (!CheckTableExists("Catalog")) return iSessions;
            return iSessions + Convert.ToInt32(Query("SELECT COUNT(*) FROM [Catalog] WHERE [SetNameID] = @p0 AND [Status] = 0", lngSetID).Rows[0][0]);
        }

        /// <summary>Drops the set's unfinished catalog rows, so no resume is offered.</summary>
        public static void CancelResumeBackup(int lngSetID)
        {
            if (CheckTableExists("Catalog")) Execute("DELETE FROM [Catalog] WHERE [SetNameID] = @p0 AND [Status] = 0", lngSetID);
        }

        /// <summary>True when chunk (split) rows of a backup are left in Split_Data.</summary>
        public static bool CheckSplitDataExist()
        {
            if (!CheckTableExists("Split_Data")) return false;
            return Convert.ToInt32(Query("SELECT COUNT(*) FROM [Split_Data]").Rows[0][0]) > 0;
        }

        /// <summary>The set's PostgreSQL and MySQL server logins (SetNames PSQL*/MySQL*) into Global; false when the set has none.</summary>
        public static bool LoadParameters(int lngSetID)
        {
            if (!CheckColumnExists("SetNames", "PSQLInstance")) return false;
            DataTable dt = Query("SELECT * FROM [SetNames] WHERE [ID] = @p0", lngSetID);
            if (dt.Rows.Count == 0) return false;
            DataRow r = dt.Rows[0];
            Func<string, string> s = n => r[n] == DBNull.Value ? "" : Crypto.StringCheckAndDecrypt(Convert.ToString(r[n]));
            Global.PSQLDBServer = s("PSQLInstance");
            Global.PSQLDBPort = s("PSQLPort");
            Global.PSQLDBUsername = s("PSQLUser");
            Global.PSQLDBPassword = s("PSQLPass");
            Global.MySQLDBServer = s("MySQLInstance");
            Global.MySQLDBPort = s("MySQLPort");
            Global.MySQLDBUsername = s("MySQLUser");
            Global.MySQLDBPassword = s("MySQLPass");
            return Global.PSQLDBServer != "" || Global.MySQLDBServer != "";
        }

        /// <summary>The set's SQL Server plug-in login (SetNames, as frmSqlServerLogin keeps it) into Global; false when none is stored.</summary>
        public static bool LoadSQLParameters(int lngSetID)
        {
            DataTable dt = Query("SELECT [SQLInstance], [SQLUser], [SQLPass] FROM [SetNames] WHERE [ID] = @p0", lngSetID);
            Func<string, string> s = n => dt.Rows.Count == 0 || dt.Rows[0][n] == DBNull.Value ? "" : Convert.ToString(dt.Rows[0][n]);
            Global.SQLDBServer = s("SQLInstance");
            Global.SQLDBUsername = Crypto.StringDecrypt(s("SQLUser"), true);
            Global.SQLDBPassword = Crypto.StringDecrypt(s("SQLPass"), true);
            return Global.SQLDBServer != "";
        }

        /// <summary>The empty set list the schedule dialog's combo binds: SetID, SetName, BUType, PType.</summary>
        public static DataTable CreateBackSetTable()
        {
            DataTable dt = new DataTable();
            foreach (string c in new[] { "SetID", "SetName", "BUType", "PType" })
                dt.Columns.Add(c);
            return dt;
        }
    }
}
