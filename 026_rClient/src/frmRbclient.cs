/*
 * Brings the catalog database schema up to date for the main backup client form, checks for SQL
 * Server instances, sets control positions and captions from a language INI file, sets which menus
 * are visible at startup, and runs one WMI query. createtable branches on Global.intDBType: 0 runs
 * Access/Jet-style DDL (Autoincrement, Memo, Number) and 1 runs SQL Server DDL (IDENTITY,
 * nvarchar, dbo). Both branches then add two Preferences columns. Each table or column is created
 * only after an existence check reports it missing, so running again on a current database adds
 * nothing. createtable, LoadSQLInstances, AddColumnsFor_PSQL_And_MySQL and PreWork catch
 * exceptions and pass the message to Logs.WriteLog instead of rethrowing, so their callers get no
 * error signal.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Data.SqlClient;
using MySql.Data.MySqlClient;
using Microsoft.VisualBasic;
using Microsoft.Win32;
using System.Text;
using System.Security.Cryptography;

namespace rClient
{
    public partial class frmRbclient : Form
    {
        /// <summary>
        /// Creates any missing catalog tables and columns for the active database type. Table
        /// creation goes through DB.update_Data with a full CREATE TABLE string. Columns are added
        /// through DBModule.AddFields, whose third argument uses Access type names and whose fourth
        /// uses SQL Server type names. Apart from the two view calls at the end of the SQL Server
        /// branch, every step is guarded by CheckTableExists or CheckColumnExists.
        /// </summary>
        private void createtable()
        {
            string cmdText = "";
            string cmdTexta = "";
            // An instance is needed only for update_Data; the existence checks and AddFields are
            // called statically on DBModule.
            DBModule DB = new DBModule();
            // This outer try covers everything, including the Preferences blocks below. If any
            // call in the type-specific branches throws, control jumps to the final catch, and
            // every later step is skipped, including EncCheck and UserStatus.
            try
            {
                // Access/Jet branch: only the BBCatalog, ErrorHandling and HyperVCatalog tables
                // are ensured here. None of the SQL Server branch's column upgrades run for this
                // type.
                if (Global.intDBType == 0)
                {
                    if (!DBModule.CheckTableExists("BBCatalog"))
                    {
                        // In this dialect FileName is Memo and FileSize is Number, where the SQL
                        // Server version uses nvarchar(1000) and BIGINT.
                        cmdTexta = "CREATE TABLE [BBCatalog]([BBCatID] Autoincrement,[DateStamp] DateTime,[FileName] Memo,[SetNameID] Number,[FileCount] Number,[FileSize] Number,[Status] Number)";
                        int retValue = DB.update_Data(cmdTexta);
                    }
                    if (!DBModule.CheckTableExists("ErrorHandling"))
                    {
                        cmdTexta = "CREATE TABLE [ErrorHandling]([ID] Autoincrement,[DateStamp] DateTime,[SetNameID] Number,[ErrorCode] Text(255),[ErrorMsg] Memo,[Status] Number)";
                        int ret = DB.update_Data(cmdTexta);
                    }
                    if (!DBModule.CheckTableExists("HyperVCatalog"))
                    {
                        // FileSize is Double here, while the SQL Server HyperVCatalog stores it as
                        // BIGINT; IsDifferential is a Bit flag in both.
                        cmdTexta = "CREATE TABLE [HyperVCatalog]([HyperVCatID] Autoincrement,[StartDateStamp] DateTime,[EndDateStamp] DateTime,[HyperVName] Memo,[SetNameID] Number,[FileCount] Number,[FullRefID] Number,[FileSize] Double,[IsDifferential] Bit,[Status] Number)";
                        int retvalue1 = DB.update_Data(cmdTexta);
                    }
                }
                else if (Global.intDBType == 1)
                {
                    // SQL Server branch: each created table gets a BIGINT or int IDENTITY(1,1)
                    // column as its primary key, except BTemp.
                    if (!DBModule.CheckTableExists("HyperVCatalog"))
                    {
                        cmdTexta = "CREATE TABLE [HyperVCatalog]([HyperVCatID] [BIGINT] IDENTITY(1,1) NOT NULL,[StartDateStamp] [datetime] NULL,[EndDateStamp] [datetime] NULL,[HyperVName] nvarchar(1000) NULL,[SetNameID] [int] NULL,[FileCount] [BIGINT] NULL,[FullRefID] [BIGINT] NULL,[FileSize] [BIGINT] NULL,[IsDifferential] [BIT] NULL DEFAULT(0),[Status] [int] NULL,PRIMARY KEY (HyperVCatID)) ON [PRIMARY]";
                        int retvalue1 = DB.update_Data(cmdTexta);
                    }
                    if (!DBModule.CheckTableExists("BBCatalog"))
                    {
                        cmdTexta = "CREATE TABLE [dbo].[BBCatalog]([BBCatID] [BIGINT] IDENTITY(1,1) NOT NULL,[DateStamp] [datetime] NULL,[FileName] nvarchar(1000) NULL,[SetNameID] [int] NULL,[FileCount] [int] NULL,[FileSize] [BIGINT] NULL,[Status] [int] NULL,PRIMARY KEY (BBCatID)) ON [PRIMARY]";
                        int retvalue11 = DB.update_Data(cmdTexta);
                    }
                    // BCatalogDflt is only altered, never created, by this method, so its two
                    // columns are added only when the table already exists.
                    if (DBModule.CheckTableExists("BCatalogDflt"))
                    {
                        if (!DBModule.CheckColumnExists("BCatalogDflt", "BBCatID"))
                        {
                            // BBCatID is added as bigint, the same width as the BBCatID identity
                            // column of BBCatalog created just above.
                            DBModule.AddFields("BCatalogDflt", "BBCatID", "Number", "bigint");
                        }
                        if (!DBModule.CheckColumnExists("BCatalogDflt", "BBOrigName"))
                        {
                            // BBOrigName gets nvarchar(1000), the same size as BBCatalog.FileName.
                            DBModule.AddFields("BCatalogDflt", "BBOrigName", "Memo", "[nvarchar](1000)");
                        }

                    }
                    if (!DBModule.CheckTableExists("ErrorHandling"))
                    {
                        cmdTexta = "CREATE TABLE [ErrorHandling]([ID] [bigint] IDENTITY(1,1) NOT NULL, [DateStamp] [datetime] NULL,[SetNameID] [int] NULL,[ErrorCode] nvarchar(255),[ErrorMsg] nvarchar(MAX),[Status] [int] NULL,PRIMARY KEY (ID)) ON [PRIMARY]";
                        int retvalue2 = DB.update_Data(cmdTexta);
                    }
                    // BTemp is created without a PRIMARY KEY clause; SNo is an identity column but
                    // not a declared key.
                    if (!DBModule.CheckTableExists("BTemp"))
                    {
                        cmdTexta = "CREATE TABLE [dbo].[BTemp]( [SNo] [bigint] IDENTITY(1,1) NOT NULL,  [DBName] [varchar](50) NULL,  [TableName] [varchar](50) NULL,  [ID_From] [bigint] NULL,  [ID_To] [bigint] NULL,  [RecordsCount] [bigint] NULL,  [RecordsSize] [bigint] NULL,  [Status] [int] NULL,  [SetID][int] NULL,  [Extension] [varchar](10) NULL ) ON [PRIMARY]";
                        int retValue1 = DB.update_Data(cmdTexta);
                    }
                    if (!DBModule.CheckTableExists("Pauseschedule"))
                    {
                        // Every PauseSchedule column is NOT NULL, so any insert into this table
                        // must supply all fourteen non-identity columns.
                        cmdText = "CREATE TABLE [dbo].[PauseSchedule]([ID] [bigint] IDENTITY(1,1) NOT NULL,[SetNameID] [int] NOT NULL,[RescheduleDate] [datetime] NOT NULL,[Frequency] [int] NOT NULL,[Periods] [VARCHAR](255) NOT NULL,[Days] [VARCHAR](255) NOT NULL,[Break1] [bit] NOT NULL,[Break1Pause] [datetime] NOT NULL,[Break1Resume] [datetime] NOT NULL,[Break2] [bit] NOT NULL,[Break2Pause] [datetime] NOT NULL,[Break2Resume] [datetime] NOT NULL,[Status] [bit] NOT NULL,[CreationDate] [datetime] NOT NULL,[UpdatedDate] [datetime] NOT NULL,PRIMARY KEY (ID)) ON [PRIMARY]";
                        int ret1 = DB.update_Data(cmdText);
                    }
                    if (!DBModule.CheckTableExists("Split_Data"))
                    {
                        // CatID declares a FOREIGN KEY to Catalog(ID), so this CREATE only
                        // succeeds on a database that already has a Catalog table keyed by ID.
                        // Each CatID value must then match an existing Catalog row or be NULL.
                        cmdText = "CREATE TABLE [dbo].[Split_Data]([SplitID] [BIGINT] IDENTITY(1,1) NOT NULL,[CatID] [BIGINT] NULL FOREIGN KEY REFERENCES Catalog(ID),[SplitName] nvarchar(255) NULL,[StoreName] nvarchar(255) NULL,[SplitSize] [BIGINT] NULL,[SplitType] Varchar(5) NULL,[CreatedDate] varchar(30) NULL,[GoogleDriveFileID] nvarchar(255) NULL,[OneDriveFileID] nvarchar(255) NULL,PRIMARY KEY (SplitID)) ON [PRIMARY]";
                        int retSplit = DB.update_Data(cmdText);
                    }
                    // Adds a bit column Split to Catalog, the same table the Split_Data foreign
                    // key refers to.
                    if (!DBModule.CheckColumnExists("Catalog", "Split"))
                    {
                        if (Global.intDBType == 0)
                        {
                            DBModule.AddFields("Catalog", "Split", "bit", "bit");                            
                        }
                        else if (Global.intDBType == 1)
                        {
                            DBModule.AddFields("Catalog", "Split", "bit", "bit");
                        }
                    }
                    // A newly created CloudDrive table already has every column, including the
                    // Dropbox token columns. The checks that follow add columns only to a
                    // CloudDrive table that exists without them.
                    if (!DBModule.CheckTableExists("CloudDrive"))
                    {
                        cmdText = "CREATE TABLE [dbo].[CloudDrive]([CloudID] [int] IDENTITY(1,1) NOT NULL,[CloudType] [int] NOT NULL,[SetID] [int] NOT NULL,[AccessKey] [VARCHAR](255) NOT NULL,[SecretKey] [VARCHAR](255) NULL,[BucketName] [VARCHAR](255) NULL,[Region] [VARCHAR](255) NULL,[RootFolder] [VARCHAR](255) NULL,[VersionNo] [VARCHAR](255) NULL,[Status] [int] NOT NULL,[CreatedDate] [datetime] NULL,[UpdatedDate] [datetime] NULL,[GDriveJsonFile] [VARCHAR](1500) NULL,[GDriveJsonText] [VARCHAR](1500) NULL,[Dropbox_RedirectUri] [VARCHAR](255) NULL,[Dropbox_RefreshToken] [VARCHAR](MAX) NULL,[Dropbox_AccessToken] [VARCHAR](MAX) NULL,PRIMARY KEY (CloudID)) ON [PRIMARY]";
                        int ret2 = DB.update_Data(cmdText);
                    }
                    // Each CloudDrive column is checked and added on its own, so a table missing
                    // only some of them gains just those.
                    if (!DBModule.CheckColumnExists("CloudDrive", "CreatedDate"))
                    {
                        if (Global.intDBType == 1)
                        {
                            DBModule.AddFields("CloudDrive", "CreatedDate", "datetime", "datetime");
                        }
                    }
                    if (!DBModule.CheckColumnExists("CloudDrive", "UpdatedDate"))
                    {
                        if (Global.intDBType == 1)
                        {
                            DBModule.AddFields("CloudDrive", "UpdatedDate", "datetime", "datetime");
                        }
                    }
                    if (!DBModule.CheckColumnExists("CloudDrive", "GDriveJsonFile"))
                    {
                        if (Global.intDBType == 1)
                        {
                            DBModule.AddFields("CloudDrive", "GDriveJsonFile", "Memo", "[VARCHAR](1500)");
                        }
                    }
                    if (!DBModule.CheckColumnExists("CloudDrive", "GDriveJsonText"))
                    {
                        if (Global.intDBType == 1)
                        {
                            DBModule.AddFields("CloudDrive", "GDriveJsonText", "Memo", "[VARCHAR](1500)");
                        }
                    }
                    if (!DBModule.CheckColumnExists("CloudDrive", "Dropbox_RefreshToken"))
                    {
                        if (Global.intDBType == 1)
                        {
                            // The two Dropbox token columns are VARCHAR(MAX), matching the CREATE
                            // above; the other added CloudDrive text columns are limited to 255 or
                            // 1500 characters.
                            DBModule.AddFields("CloudDrive", "Dropbox_RefreshToken", "Memo", "[VARCHAR](MAX)");
                        }
                    }
                    if (!DBModule.CheckColumnExists("CloudDrive", "Dropbox_AccessToken"))
                    {
                        if (Global.intDBType == 1)
                        {
                            DBModule.AddFields("CloudDrive", "Dropbox_AccessToken", "Memo", "[VARCHAR](MAX)");
                        }
                    }
                    if (!DBModule.CheckColumnExists("CloudDrive", "Dropbox_RedirectUri"))
                    {
                        if (Global.intDBType == 1)
                        {
                            DBModule.AddFields("CloudDrive", "Dropbox_RedirectUri", "Text", "[VARCHAR](255)");
                        }
                    }

                    // Preferences gets credential columns for each cloud provider, named S3_, GD_,
                    // OD_ and Dropbox_. All are VARCHAR(255) and are each added only when missing.
                    if (!DBModule.CheckColumnExists("Preferences", "S3_AccessKey"))
                    {
                        if (Global.intDBType == 1)
                        {
                            DBModule.AddFields("Preferences", "S3_AccessKey", "Text", "[VARCHAR](255)");
                        }
                    }
                    if (!DBModule.CheckColumnExists("Preferences", "S3_SecretKey"))
                    {
                        if (Global.intDBType == 1)
                        {
                            DBModule.AddFields("Preferences", "S3_SecretKey", "Text", "[VARCHAR](255)");
                        }
                    }
                    if (!DBModule.CheckColumnExists("Preferences", "S3_BucketName"))
                    {
                        if (Global.intDBType == 1)
                        {
                            DBModule.AddFields("Preferences", "S3_BucketName", "Text", "[VARCHAR](255)");
                        }
                    }
                    if (!DBModule.CheckColumnExists("Preferences", "S3_Region"))
                    {
                        if (Global.intDBType == 1)
                        {
                            DBModule.AddFields("Preferences", "S3_Region", "Text", "[VARCHAR](255)");
                        }
                    }
                    if (!DBModule.CheckColumnExists("Preferences", "GD_AccessKey"))
                    {
                        if (Global.intDBType == 1)
                        {
                            DBModule.AddFields("Preferences", "GD_AccessKey", "Text", "[VARCHAR](255)");
                        }
                    }
                    if (!DBModule.CheckColumnExists("Preferences", "OD_AccessKey"))
                    {
                        if (Global.intDBType == 1)
                        {
                            DBModule.AddFields("Preferences", "OD_AccessKey", "Text", "[VARCHAR](255)");
                        }
                    }
                    if (!DBModule.CheckColumnExists("Preferences", "OD_SecretKey"))
                    {
                        if (Global.intDBType == 1)
                        {
                            DBModule.AddFields("Preferences", "OD_SecretKey", "Text", "[VARCHAR](255)");
                        }
                    }
                    if (!DBModule.CheckColumnExists("Preferences", "OD_SecretKey"))
                    {
                        if (Global.intDBType == 1)
                        {
                            DBModule.AddFields("Preferences", "OD_SecretKey", "Text", "[VARCHAR](255)");
                        }
                    }
                    if (!DBModule.CheckColumnExists("Preferences", "Dropbox_AccessKey"))
                    {
                        if (Global.intDBType == 1)
                        {
                            DBModule.AddFields("Preferences", "Dropbox_AccessKey", "Text", "[VARCHAR](255)");
                        }
                    }
                    if (!DBModule.CheckColumnExists("Preferences", "Dropbox_SecretKey"))
                    {
                        if (Global.intDBType == 1)
                        {
                            DBModule.AddFields("Preferences", "Dropbox_SecretKey", "Text", "[VARCHAR](255)");
                        }
                    }
                    if (!DBModule.CheckColumnExists("Preferences", "Dropbox_RedirectUri"))
                    {
                        if (Global.intDBType == 1)
                        {
                            DBModule.AddFields("Preferences", "Dropbox_RedirectUri", "Text", "[VARCHAR](255)");
                        }
                    }

                    // These two view calls are not guarded by any check. They run on every call
                    // for SQL Server, after all table and column steps, whether or not anything
                    // was added.
                    UpdateExistingView("", "FullCatalog");
                    Update_View_FullCatalog_SQL();
                }

                // Each Preferences column has its own try, so a failure adding EncCheck is logged
                // and UserStatus is still attempted. Both blocks run for either database type.
                try
                {
                    if (!(DBModule.CheckColumnExists("Preferences", "EncCheck")))
                    {
                        Logs.WriteLog("EncCheck column not exist in Preferences table, so adding column...", 0);
                        // EncCheck is added as Number in Access terms and int in SQL Server terms;
                        // no value is written into it here.
                        DBModule.AddFields("Preferences", "EncCheck", "Number", "int");
                    }                    
                }
                catch (Exception ex)
                {
                    Logs.WriteLog("Excp(createtable() - EncCheck) : " + ex.Message, 0);
                }

                try
                {
                    if (!(DBModule.CheckColumnExists("Preferences", "UserStatus")))
                    {
                        Logs.WriteLog("UserStatus column not exist in Preferences table, so adding column...", 0);
                        DBModule.AddFields("Preferences", "UserStatus", "Number", "int");
                        // UpdateFieldsWithDefault is called with 0 only right after UserStatus is
                        // added. A database that already has the column is never touched by this
                        // call.
                        DBModule.UpdateFieldsWithDefault("Preferences", "UserStatus", 0);
                    }
                }
                catch (Exception ex)
                {
                    Logs.WriteLog("Excp(createtable() - UserStatus) : " + ex.Message, 0);
                }

            }
            catch (Exception ex)
            {
                // Catches whatever escapes the type-specific branches; the method itself never
                // throws to its caller.
                Logs.WriteLog("Excp in createtable(): " + ex.Message, 0);
            }
        }

        /// <summary>
        /// Reports whether at least one SQL Server instance was found. A null or empty array from
        /// sqlinstances.GetInstances, or any exception, yields false.
        /// </summary>
        private bool LoadSQLInstances()
        {
            bool bFound = false;
            string messageText = this.Name + "LoadSQLInstances()";

            try
            {
                string[] instances = sqlinstances.GetInstances();
                
                // Length is only read after the null test, so a null result becomes false rather
                // than an exception.
                bFound = (instances != null && instances.Length != 0) ? true : false;
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(LoadSQLInstances()) - Ex : " + ex.Message.ToString(), 0);
            }

            return bFound;
        }

        /// <summary>
        /// Adds host, port, user and password columns for PostgreSQL and MySQL to SetNames, all as
        /// 255-character text.
        /// </summary>
        void AddColumnsFor_PSQL_And_MySQL()
        {
            try
            {
                // Only PSQLInstance is checked; its absence alone triggers all eight AddFields
                // calls. If any call throws, the remaining ones are skipped and logged. A later
                // run that finds PSQLInstance present adds none of the rest.
                if (!DBModule.CheckColumnExists("SetNames", "PSQLInstance"))
                {
                    DBModule.AddFields("SetNames", "PSQLInstance", "Text(255)", "Varchar(255)");
                    DBModule.AddFields("SetNames", "PSQLPort", "Text(255)", "Varchar(255)");
                    DBModule.AddFields("SetNames", "PSQLUser", "Text(255)", "Varchar(255)");
                    DBModule.AddFields("SetNames", "PSQLPass", "Text(255)", "Varchar(255)");

                    DBModule.AddFields("SetNames", "MySQLInstance", "Text(255)", "Varchar(255)");
                    DBModule.AddFields("SetNames", "MySQLPort", "Text(255)", "Varchar(255)");
                    DBModule.AddFields("SetNames", "MySQLUser", "Text(255)", "Varchar(255)");
                    DBModule.AddFields("SetNames", "MySQLPass", "Text(255)", "Varchar(255)");
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(AddColumnsFor_PSQL_And_MySQL()) - Ex : " + ex.Message.ToString(), 0);
            }
        }

        /// <summary>
        /// Sets the backup-set label, combo box and schedule label positions for the current
        /// culture, then loads every menu, toolbar and label caption from the language INI. For
        /// English US the label is 66 wide starting at x 9, ending at 75, with the combo at 81 and
        /// the schedule label at 239. French (Canadian) widens the label to 107, ending at 116, and
        /// shifts the combo to 123 and the schedule label to 281.
        /// </summary>
        private void ChangeCulture()
        {
            // Global.strCulture is compared against exact display names. Any other value,
            // including null, goes to the default case.
            switch (Global.strCulture)
            {
                case "English US":
                    lblBackupset.Location = new Point(9, 35);
                    lblBackupset.Size = new Size(66, 15);
                    cmbbackupset.Location = new Point(81, 33);
                    lblScheduleDetails.Location = new Point(239, 35);
                    break;

                case "French (Canadian)":
                    lblBackupset.Location = new Point(9, 35);
                    lblBackupset.Size = new Size(107, 15);
                    cmbbackupset.Location = new Point(123, 33);
                    lblScheduleDetails.Location = new Point(281, 35);
                    break;

                case "German":
                    lblBackupset.Location = new Point(9, 35);
                    lblBackupset.Size = new Size(67, 15);
                    cmbbackupset.Location = new Point(81, 33);
                    lblScheduleDetails.Location = new Point(239, 35);
                    break;

                case "Hungarian":
                    lblBackupset.Location = new Point(9, 35);
                    lblBackupset.Size = new Size(93, 15);
                    cmbbackupset.Location = new Point(107, 33);
                    lblScheduleDetails.Location = new Point(268, 35);
                    break;

                case "Italian":
                    lblBackupset.Location = new Point(9, 35);
                    lblBackupset.Size = new Size(78, 15);
                    cmbbackupset.Location = new Point(93, 33);
                    lblScheduleDetails.Location = new Point(254, 35);
                    break;

                case "Portuguese":
                    lblBackupset.Location = new Point(9, 35);
                    lblBackupset.Size = new Size(113, 15);
                    cmbbackupset.Location = new Point(128, 33);
                    lblScheduleDetails.Location = new Point(289, 35);
                    break;

                case "Spanish (Spanish)":
                    lblBackupset.Location = new Point(9, 35);
                    lblBackupset.Size = new Size(108, 15);
                    cmbbackupset.Location = new Point(123, 33);
                    lblScheduleDetails.Location = new Point(282, 35);
                    break;

                case "Swedish":
                    lblBackupset.Location = new Point(9, 35);
                    lblBackupset.Size = new Size(66, 15);
                    cmbbackupset.Location = new Point(81, 33);
                    lblScheduleDetails.Location = new Point(242, 35);
                    break;

                // The default case is the only one that uses y 37 with height 13 instead of 35 and
                // 15, and it takes the combo's y from cCaption.
                default:
                    lblBackupset.Location = new Point(9, 37);
                    lblBackupset.Size = new Size(63, 13);
                    cmbbackupset.Location = new Point(77, cCaption);
                    lblScheduleDetails.Location = new Point(238, 37);
                    break;
            }
            // Every caption is read from the MainForm section by a key, mostly the control's own
            // name, with the English text passed as the last argument. This method has no
            // try/catch, so an exception from inifile reaches its caller.
            mnuInclude.Text = inifile.IniReadValue("MainForm", "mnuInclude", "Include");
            mnuExclude.Text = inifile.IniReadValue("MainForm", "mnuExclude", "Exclude");
            mnuClear.Text = inifile.IniReadValue("MainForm", "mnuClear", "Clear");
            mnuIncludePermission.Text = inifile.IniReadValue("MainForm", "mnuIncludePermission", "Include Permissions");
            mnuProperties.Text = inifile.IniReadValue("MainForm", "mnuProperties", "Properties");
            mnuSetArchiveFlag.Text = inifile.IniReadValue("MainForm", "mnuSetArchiveFlag", "Set Archive Flag");
            mnuResetArchive.Text = inifile.IniReadValue("MainForm", "mnuResetArchive", "Remove Archive Flag");
            mnuSetModDateTime.Text = inifile.IniReadValue("MainForm", "mnuSetModDateTime", "Set Modified Date/Time");
            mnuClearAll.Text = inifile.IniReadValue("MainForm", "mnuClearAll", "Clear All Settings");
            mnusqledit.Text = inifile.IniReadValue("MainForm", "mnusqledit", "Edit Parameters");
            mnusqlconnect.Text = inifile.IniReadValue("MainForm", "mnusqlconnect", "Connect");
            mnusqldisconnect.Text = inifile.IniReadValue("MainForm", "mnusqldisconnect", "Disconnect");
            mnuAddBackupItem.Text = inifile.IniReadValue("MainForm", "mnuAddBackupItem", "Add Backup Item");
            mnuAddSite.Text = inifile.IniReadValue("MainForm", "mnuAddSite", "Add Site Collection");
            mnuAdmin.Text = inifile.IniReadValue("MainForm", "mnuAdmin", "Set Admin Credentials");
            // The current set name is appended with each & doubled, because a single & in WinForms
            // menu text marks a mnemonic instead of being shown.
            mnuAutoSelectToggle.Text = inifile.IniReadValue("MainForm", "mnuAutoSelectToggle", "Auto Select On") + " - " + cmbbackupset.Text.Replace("&", "&&");
            mnuAutoSelectToggle.Text = inifile.IniReadValue("MainForm", "strMSG50", "Auto Select Off") + " - " + cmbbackupset.Text.Replace("&", "&&");
            mnuNewSet.Text = inifile.IniReadValue("MainForm", "mnuNewSet", "New");
            mnuExit.Text = inifile.IniReadValue("MainForm", "mnuExit", "Exit");
            mnuSchedule.Text = inifile.IniReadValue("MainForm", "mnuSchedule", "Backup Schedule ...");
            mnuCloudServicesOptions.Text = inifile.IniReadValue("MainForm", "mnuCloudServicesOptions", "Cloud Backup Options");
            mnuDelete.Text = inifile.IniReadValue("MainForm", "mnuDelete", "Delete Files from Server ...");
            mnuConvertDB.Text = inifile.IniReadValue("MainForm", "mnuConvertDB", "Convert Database to SQL");
            mnuPreferences.Text = inifile.IniReadValue("MainForm", "mnuPreferences", "Preferences ...");
            mnuDelete1.Text = inifile.IniReadValue("MainForm", "mnuDelete1", "Delete Files from Server ...");
            // mnuLocalMirror reads the key mnuLocalMirror1, the same key used for mnuLocalMirror1
            // further down, so both show the same caption.
            mnuLocalMirror.Text = inifile.IniReadValue("MainForm", "mnuLocalMirror1", "Local Mirror Options");
            mnuOneDrive.Text = inifile.IniReadValue("MainForm", "mnuOneDrive", "OneDrive Options");
            mnuCloudServicesOptions1.Text = inifile.IniReadValue("MainForm", "mnuCloudServicesOptions1", "Cloud Backup Options");
            mnuSimple1.Text = inifile.IniReadValue("MainForm", "mnuSimple", "Switch to Simple Interface");
            mnuPlugins.Text = inifile.IniReadValue("MainForm", "mnuPlugins", "Plug-ins");
            mnuConvertDB1.Text = inifile.IniReadValue("MainForm", "mnuConvertDB1", "Convert Database to SQL");
            lblBackupset.Text = inifile.IniReadValue("MainForm", "lblBackupset", "Backup Set");
            mnuHelpSelect.Text = inifile.IniReadValue("MainForm", "mnuHelpSelect", "Help ...");
            mnuSessionLog.Text = inifile.IniReadValue("MainForm", "mnuSessionLog", "Session Log");
            mnuBackupLogs.Text = inifile.IniReadValue("MainForm", "mnuBackupLogs", "Backup Logs");
            mnuMoreLogs.Text = inifile.IniReadValue("MainForm", "mnuMoreLogs", "More Logs ...");
            mnuLogFolder.Text = inifile.IniReadValue("MainForm", "mnuLogFolder", "Log Settings");
            mnuRestoreLog.Text = inifile.IniReadValue("MainForm", "mnuRestoreLog", "Restore Log");
            mnuSynch.Text = inifile.IniReadValue("MainForm", "mnuSynch", "Synchronize to Server");
            mnuRunSynch0.Text = inifile.IniReadValue("MainForm", "mnuRunSynch0", "Synchronize (Report)");
            mnuRunSynch1.Text = inifile.IniReadValue("MainForm", "mnuRunSynch1", "Synchronize (Update)");
            mnuRunSynch2.Text = inifile.IniReadValue("MainForm", "mnuRunSynch2", "Synchronize (Recover)");
            mnuTC2.Text = inifile.IniReadValue("MainForm", "mnuTC2", "Test Connection");
            mnuPrintForm.Text = inifile.IniReadValue("MainForm", "mnuPrintForm", "Print Disaster Recovery Info");
            mnuSendDiagnostics.Text = inifile.IniReadValue("MainForm", "mnuSendDiagnostics", "Send Diagnostics");
            mnuHelpAbout.Text = inifile.IniReadValue("MainForm", "mnuHelpAbout", "About ...");
            mnuChangeKey.Text = inifile.IniReadValue("MainForm", "mnuChangeKey", "Print Disaster Recovery Info ...");
            // mnuDelete is assigned again here from the mnuDelete1 key, so its final caption comes
            // from that key rather than from mnuDelete.
            mnuDelete.Text = inifile.IniReadValue("MainForm", "mnuDelete1", "Delete Files from Server ...");
            mnuLocalMirror1.Text = inifile.IniReadValue("MainForm", "mnuLocalMirror1", "Local Mirror Options");
            mnuOneDrive.Text = inifile.IniReadValue("MainForm", "mnuOneDrive", "OneDrive Options");
            mnuCloudServicesOptions1.Text = inifile.IniReadValue("MainForm", "mnuCloudServicesOptions1", "Cloud Backup Options");
            mnuSimple.Text = inifile.IniReadValue("MainForm", "mnuSimple", "Switch to Simple Interface");
            mnuPlugins.Text = inifile.IniReadValue("MainForm", "mnuPlugins", "Plug-ins");
            logsToolStripMenuItem.Text = inifile.IniReadValue("MainForm", "logsToolStripMenuItem", "Logs");
            sessionLogToolStripMenuItem.Text = inifile.IniReadValue("MainForm", "sessionLogToolStripMenuItem", "Session Log");
            backupLogToolStripMenuItem.Text = inifile.IniReadValue("MainForm", "backupLogToolStripMenuItem", "Backup Logs");
            log1ToolStripMenuItem.Text = inifile.IniReadValue("MainForm", "log1ToolStripMenuItem", "Log 1");
            log2ToolStripMenuItem.Text = inifile.IniReadValue("MainForm", "log2ToolStripMenuItem", "Log 2");
            log3ToolStripMenuItem.Text = inifile.IniReadValue("MainForm", "log3ToolStripMenuItem", "Log 3");
            moreLogsToolStripMenuItem.Text = inifile.IniReadValue("MainForm", "moreLogsToolStripMenuItem", "More Logs...");
            restoreLogToolStripMenuItem.Text = inifile.IniReadValue("MainForm", "restoreLogToolStripMenuItem", "Restore Log");
            clearSessionLogToolStripMenuItem.Text = inifile.IniReadValue("MainForm", "clearSessionLogToolStripMenuItem", "Clear Session Log");
            // The toolbar New button reuses the mnuNewSet key, so it always matches the New menu
            // caption.
            ToolStripbtnNewSet.Text = inifile.IniReadValue("MainForm", "mnuNewSet", "New");
            ToolStripbtnSave.Text = inifile.IniReadValue("MainForm", "ToolStripbtnSave", "Save Current Set");
            ToolStripbtnEditAutoselect.Text = inifile.IniReadValue("MainForm", "ToolStripbtnEditAutoselect", "Edit AutoSelect");
            ToolStripbtnPreferences.Text = inifile.IniReadValue("MainForm", "ToolStripbtnPreferences", "Preferences");
            ToolStripbtnViewDetails.Text = inifile.IniReadValue("MainForm", "ToolStripbtnViewDetails", "View Details");
            ToolStripbtnInclude.Text = inifile.IniReadValue("MainForm", "ToolStripbtnInclude", "Include Selected Items");
            ToolStripbtnExclude.Text = inifile.IniReadValue("MainForm", "ToolStripbtnExclude", "Exclude Selected Items");
            ToolStripbtnClear.Text = inifile.IniReadValue("MainForm", "ToolStripbtnClear", "Clear Selected Items");
            // Text and ToolTipText of the Clear button come from the same key.
            ToolStripbtnClear.ToolTipText = inifile.IniReadValue("MainForm", "ToolStripbtnClear", "Clear Selected Items");
            ToolStripbtnIncludePermission.Text = inifile.IniReadValue("MainForm", "ToolStripbtnIncludePermission", "Include Selected Permissions");
            ToolStripbtnBack.Text = inifile.IniReadValue("MainForm", "ToolStripbtnBack", "Go Back");
            ToolStripbtnRefresh.Text = inifile.IniReadValue("MainForm", "ToolStripbtnRefresh", "Refresh");
            // This replaces the earlier ToolStripbtnSave caption, so the button and its tooltip
            // show the mnuSaveSet text followed by the escaped current set name.
            ToolStripbtnSave.Text = inifile.IniReadValue("MainForm", "mnuSaveSet", "Save") + " - " + cmbbackupset.Text.Replace("&", "&&");
            ToolStripbtnSave.ToolTipText = inifile.IniReadValue("MainForm", "mnuSaveSet", "Save") + " - " + cmbbackupset.Text.Replace("&", "&&");

            // The status-bar schedule prefix is reused for the auto-select menu. Substring drops
            // its final character, so the default "Schedule:" becomes "Schedule".
            string strSchedule = inifile.IniReadValue("MainForm", "tlstrpStatusMessage5", "Schedule:");
            
            // For these vertical menu items the tooltip is filled first and the Text is then
            // copied from it, so both always match.
            mnuSetMenu.ToolTipText = inifile.IniReadValue("MainForm", "lblBackupset", "Backupset");
            mnuSetMenu.Text = mnuSetMenu.ToolTipText;
            mnuAutoSelect.ToolTipText = strSchedule.Substring(0, strSchedule.Length - 1);
            mnuAutoSelect.Text = mnuAutoSelect.ToolTipText;
            mnuRunMenu.ToolTipText = inifile.IniReadValue("MainForm", "mnuRunmenu", "Run Backupset");
            mnuRunMenu.Text = mnuRunMenu.ToolTipText;
            mnuSelectRestore.ToolTipText = inifile.IniReadValue("MainForm", "mnuSelectRestore", "Select files for restore...");
            // Restore is the exception: its tooltip and its text come from two different keys.
            mnuSelectRestore.Text = inifile.IniReadValue("MainForm", "mnuSelectRestoretxt", "Restore");
            mnuScheduler.ToolTipText = inifile.IniReadValue("MainForm", "mnuScheduler", "Options");
            mnuScheduler.Text = mnuScheduler.ToolTipText;
            mnuView.ToolTipText = inifile.IniReadValue("MainForm", "mnuView", "Log Details");
            mnuView.Text = mnuView.ToolTipText;
            mnuHelpMenu.ToolTipText = inifile.IniReadValue("MainForm", "mnuHelpMenu", "Information");
            mnuHelpMenu.Text = mnuHelpMenu.ToolTipText;
            mnuExit.ToolTipText = inifile.IniReadValue("MainForm", "mnuExit", "Exit");
            mnuExit.Text = mnuExit.ToolTipText;
            mnuClearSLog.Text = inifile.IniReadValue("MainForm", "mnuClearSLog", "Clear Session Log");
            // The delete item ends with the escaped current set name like the other set-specific
            // items, so the text is only right for the set selected when ChangeCulture runs.
            mnuDeleteSet.Text = inifile.IniReadValue("MainForm", "mnuDeleteSet", "Delete") + Common.Chr(cCaption) + " - " + cmbbackupset.Text.Replace("&", "&&");            
            
            mnuOneDriveOptions.Text = inifile.IniReadValue("MainForm", "mnuOneDriveOptions", "OneDrive Options") + Common.Chr(cCaption) + " - " + cmbbackupset.Text.Replace("&", "&&");
            // The network drives item takes its caption from the NetworkDrives section, not
            // MainForm.
            networkDrivesToolStripMenuItem.Text = inifile.IniReadValue("NetworkDrives", "msgHeader", "Network drives");

            mnuSelectiveRestore.Text = inifile.IniReadValue("MainForm", "mnuselectiverestore", "Selective Restore");
            mnuRestoreAll.Text = inifile.IniReadValue("MainForm", "mnurestoreall", "Restore All");
        }

        /// <summary>
        /// Sets which menu and toolbar items are visible at startup and hooks a hover handler to
        /// every item of the vertical menu strip. The sync menus and Global.OverrideSyncMenu depend
        /// on Global.LockMasterOverride.
        /// </summary>
        private void PreWork()
        {
            try
            {
                // The Recover sync item is hidden in both cases; only Report and Update are shown
                // under the override.
                mnuRunSynch2.Visible = false;

                if (Global.LockMasterOverride)
                {
                    mnuSynch.Visible = true; mnuRunSynch0.Visible = true; mnuRunSynch1.Visible = true;
                    // OverrideSyncMenu is only ever set to true here. When LockMasterOverride is
                    // false it keeps whatever value it already had.
                    Global.OverrideSyncMenu = true;
                }
                else
                {
                    mnuSynch.Visible = false;
                }

                mnuOptionsMenu.Visible = false;
                ToolStripbtnAutoselect.Visible = false;
                ToolStripbtnEditAutoselect.Visible = false;
                ToolStripSeparator3.Visible = false;
                ToolStripSeparator4.Visible = false;

                mnuViewUTypes.Visible = false;

                logsToolStripMenuItem.Visible = false;
                mnuHelpSelect.Visible = false;
                mnuConfigureupdates.Visible = false;
                mnuPrintForm.Visible = false;
                // Of the items set in this list, Send Diagnostics is the only one made visible.
                mnuSendDiagnostics.Visible = true;
                mnuHelpAbout.Visible = false;
                mnuSimple1.Visible = false;
                mnuPlugins.Visible = false;
                mnuDelete1.Visible = false;
                mnuConvertDB1.Visible = false;
                mnuCloudServicesOptions1.Visible = false;
                mnuLocalMirror1.Visible = false;
                mnuRunSchedule.Visible = false;

                // Each call adds another Menu_MouseHover subscription. If PreWork ran twice, every
                // hover would raise the handler twice, so it must run once per form.
                for (int i = 0; i < menuStripVertical.Items.Count; i++)
                {
                    menuStripVertical.Items[i].MouseHover += new EventHandler(Menu_MouseHover);
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp in PreWork(): " + ex.Message.ToString(), 0);
            }
        }

        /// <summary>
        /// Returns true when the WMI query on root\CIMV2 for Win32_ServerFeature with ID 10 returns
        /// at least one object. The ServerName argument is not used in the query.
        /// </summary>
        private bool HasActiveDirectory(string ServerName)
        {
            System.Text.StringBuilder strDB = new System.Text.StringBuilder();
            try
            {
                System.Management.ManagementObjectSearcher srchObj = new
                    System.Management.ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_ServerFeature WHERE ID = 10");
                foreach (System.Management.ManagementObject obj in srchObj.Get())
                {
                    // Each match appends its ID on a new line; only whether anything was appended
                    // matters to the result.
                    strDB.AppendLine(obj.GetPropertyValue("ID").ToString());
                }
            }
            catch (System.Management.ManagementException)
            {
            }

            // A ManagementException leaves strDB empty, so it yields false. Exceptions of any
            // other type are not caught and propagate to the caller.
            if (strDB.Length > 0)
                return true;
            else
                return false;
        }
    }
}
