// The engine's own data types, constants and small helpers that the first commit uses but does not hold, written from
// their callers in frmBackupProgress.*.cs.
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Linq;
using System.Windows.Forms;

namespace ZalroVel
{
    /// <summary>A file found by the scan, before it enters the catalog.</summary>
    public class Included_Files
    {
        public string Filepath;
        public string Extension;
        public DateTime ModifiedDate;
        public long FileSize;
        public bool LongPath;
        public bool IsOneDriveFile;
        public string OneDriveDestpath;
        public string OneDriveFileID;

        public Included_Files(string filepath, string extension, DateTime modifiedDate, long fileSize, bool longPath, bool isOneDriveFile, string oneDriveDestpath, string oneDriveFileID)
        {
            Filepath = filepath; Extension = extension; ModifiedDate = modifiedDate; FileSize = fileSize; LongPath = longPath;
            IsOneDriveFile = isOneDriveFile; OneDriveDestpath = oneDriveDestpath; OneDriveFileID = oneDriveFileID;
        }
    }

    /// <summary>A file that an exclusion rule keeps out of the catalog.</summary>
    public class Excluded_Files
    {
        public string Filepath;
        public string Extension;
        public bool LongPath;

        public Excluded_Files(string filepath, string extension, bool longPath)
        {
            Filepath = filepath; Extension = extension; LongPath = longPath;
        }
    }

    /// <summary>One file of a bit-level (binary patch) backup: its base copy, its patches and catalog entry.</summary>
    public class DrateRel
    {
        public long BBCatID, CatalogID, LPathID, FileSize, PatchCount;
        public int Patch, PatchStatus;
        public long PatchResult;
        public string BasePatchName, Last_BasePatchName, PatchName, FileName, FileExt, LPFileName, FullPFolder, DepFolder, DependentSN;
        public string ODDestpath, ODFileID, RSPluginName, VSSFileName;
        public bool IsRSFile, IsUnicodeFile, VSSFile;
        public DateTime ModifiedDate;
    }

    /// <summary>One database of a SQL Server (or MySQL/PostgreSQL) plugin backup.</summary>
    public class SQLPlugin
    {
        public string FilePath, FileName, FileExt, DepFolder, PluginBkupType, FullBackupStamp, TLogName, TLogPath, ZipPath;
        public long FileSize;
        public DateTime ModifiedDate;
        public bool FirstFull, SIMPLE_RECOVERY_MODE;
        public int SQLBackupType;

        /// <summary>BACKUP DATABASE of the plugin's database to sPath; "success" or the error text.</summary>
        public string FullBackup(string sDB, string sPath, string sConn) => Backup("DATABASE", sDB, sPath, sConn, "INIT");
        public string DifferentialBackup(string sDB, string sPath, string sConn) => Backup("DATABASE", sDB, sPath, sConn, "DIFFERENTIAL, INIT");
        public string TransactionLogBackup(string sDB, string sPath, string sConn) => Backup("LOG", sDB, sPath, sConn, "INIT");

        private static string Backup(string sWhat, string sDB, string sPath, string sConn, string sWith)
        {
            try
            {
                Exec(sConn, "BACKUP " + sWhat + " [" + sDB.Replace("]", "]]") + "] TO DISK = @path WITH " + sWith, sPath);
                return "success";
            }
            catch (Exception ex) { return ex.Message; }
        }

        /// <summary>checkpoint_lsn of the database's last full backup (msdb.backupset).</summary>
        public string get_CheckPointLSN(string sDB, string sConn)
            => Convert.ToString(Exec(sConn, "SELECT TOP 1 checkpoint_lsn FROM msdb.dbo.backupset WHERE database_name = @path AND type = 'D' ORDER BY backup_finish_date DESC", sDB));

        /// <summary>database_backup_lsn of its last differential: the checkpoint LSN of the full it rests on.</summary>
        public string get_DB_Bkup_LSN(string sDB, string sConn)
            => Convert.ToString(Exec(sConn, "SELECT TOP 1 database_backup_lsn FROM msdb.dbo.backupset WHERE database_name = @path AND type = 'I' ORDER BY backup_finish_date DESC", sDB));

        /// <summary>SIMPLE, FULL or BULK_LOGGED.</summary>
        public string get_RecoveryMode(string sDB, string sConn)
            => Convert.ToString(Exec(sConn, "SELECT recovery_model_desc FROM sys.databases WHERE name = @path", sDB));

        private static object Exec(string sConn, string sQuery, string sParam)
        {
            using (System.Data.SqlClient.SqlConnection con = new System.Data.SqlClient.SqlConnection(sConn))
            using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(sQuery, con))
            {
                cmd.CommandTimeout = 0;
                cmd.Parameters.AddWithValue("@path", sParam);
                con.Open();
                return cmd.ExecuteScalar();
            }
        }
    }

    /// <summary>A file of a OneDrive source, downloaded before it is prepared (Stage: ClientStage values, then 4-6).</summary>
    public class OneDrive_Files
    {
        public string Filepath, Filename, Folderpath, OneDriveDestpath, OneDriveFileID, DestFileName, ModuleName, SecondaryName;
        public long FileSize;
        public int Stage;
        public bool IsRSplitFile;

        public OneDrive_Files(string filepath, long fileSize, string filename, string folderpath, string oneDriveDestpath, string oneDriveFileID)
        {
            Filepath = filepath; FileSize = fileSize; Filename = filename; Folderpath = folderpath; OneDriveDestpath = oneDriveDestpath; OneDriveFileID = oneDriveFileID;
        }
    }

    /// <summary>A file queued for reverse split (SplitStatus 5 = split done).</summary>
    public class RSplit_Collection
    {
        public long BBCatID;
        public string OrigName, PluginName, ODFileID, ODTempFilepath;
        public DateTime ModifiedDate;
        public int SplitStatus, SplitCount;
    }

    /// <summary>One split part of a reverse-split file (Status 5 = sent).</summary>
    public class RSplit_Data
    {
        public long RSplitID, BBCatID;
        public string SplitName;
        public int Status;
    }

    /// <summary>A row of the ErrorHandling table.</summary>
    public class ErrorHandling_Info
    {
        public long ID;
        public DateTime DateStamp;
        public long SetNameID;
        public int Status;
        public string ErrorMsg, ErrorCode;

        public ErrorHandling_Info(long id, DateTime dateStamp, long setNameID, string errorMsg, string errorCode, int status)
        {
            ID = id; DateStamp = dateStamp; SetNameID = setNameID; ErrorMsg = errorMsg; ErrorCode = errorCode; Status = status;
        }
    }

    /// <summary>Settings and progress files of a bare-metal (image) backup.</summary>
    public class BMR_Info
    {
        public string BMR_Bkup_Filepath, BMR_Exepath, BMR_INIFType, BMR_INIProgress, BMR_INIStatus, BMR_SourceVolume;
        /// <summary>The imaging tool's config file ([BMR] Ftype), where it reports Status and Progress: beside the tool that
        /// Settings\bmrFilePath names, with the extension .ini. Read afresh by every new BMR_Info (Process_BMR_Files).</summary>
        public string BMR_INIPath => System.IO.Path.ChangeExtension(new RKey().GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "bmrFilePath", ""), ".ini");
        public string Image_Bkup_Mode, Image_Bkup_Type, Image_Partitioning;
        /// <summary>BackupSetUp.ini's BMR settings (get_BackupSetUpINI_Info), from the defaults it gives a missing key: a client
        /// folder without that file takes them too.</summary>
        public string Image_Badblocklimit = "1024", Image_ForceVHDX = "false", Image_Retry = "5", Image_VerboseLog = "false";
    }

    /// <summary>A BBCatalog row read back for a reverse split.</summary>
    public class BBCatalog_Files
    {
        public long BBCatID;
        public string FileName;
        public DateTime ModifiedDate;

        public BBCatalog_Files(long bbCatID, string fileName, string dateStamp)
        {
            BBCatID = bbCatID; FileName = fileName;
            DateTime.TryParse(dateStamp, out ModifiedDate);
        }
    }

    /// <summary>The local fixed and removable drives of the machine (bare-metal drive list, RBCommon's LocalVolumes, named as
    /// rbClient's list names them), one entry a drive, as update_BMR_Mode splits it at '=': drive (C:), volume label, drive
    /// type (Fixed, Removable), free space, total size.</summary>
    public class clsDiskInfoEx
    {
        public string[] GetAllLocalDrives()
        {
            System.IO.DriveInfo[] drives = LocalVolumes.Drives();
            return drives.Select((d, i) => LocalVolumes.Name(drives, i) + "=" + d.VolumeLabel + "=" + d.DriveType + "=" + d.AvailableFreeSpace / 1048576 + " MB=" + d.TotalSize / 1048576 + " MB").ToArray();
        }
    }

    public enum BACKUP_TYPE { MDB = 0, SQL = 1 }
    public enum DBTYPE { MDB = 0, MSSQL = 1 }
    public enum DBType { MDB = 0, MSSQL = 1 }
    /// <summary>BackupSet_Info.BackupType values: 1 incremental, 2 differential, 3 full.</summary>
    public static class BackupType { public const int SD_Full = 3; }
    /// <summary>Catalog LastBaseName kinds (Append_Catalog_BB_Plugins_SQLTDB: 0 "INS", 1 none, else the last base).</summary>
    public enum CatalogTypes { Delta = 2 }
    /// <summary>OneDrive_Files.Stage of a download.</summary>
    public enum ClientStage { OneDriveDowanload_Started = 1, OneDriveDowanload_Failed = 2, OneDriveDowanload_Completed = 3 }
    public enum ResultCodes { NG_CRITICAL = 1 }
    public static class Error_Codes { public static bool OD_AUTH_ERROR_AADSTS70000; }
    public static class PluginBackup { public static bool HOLD_PREP; }
    public enum OP_FamilyIndex { ESENT_BACKUP = 1, NATIVEMSSQL_BACKUP = 2, NATIVEEXCH_BACKUP = 3 }
    public static class clsGlobal
    {
        /// <summary>BackupSet.Type of a row: 2 is a folder (Process_Excluded_Files).</summary>
        public enum BackupSelection { IsFileSelection = 2 }
        public enum CloudDatabaseSelection { MDBFile = 0 }
    }
    public static class RBSysConstants
    {
        /// <summary>CloudDrive.CloudType (rbClient stores 2 for Google Drive).</summary>
        public enum CloudType { S3 = 1, GoogleDrive = 2, Dropbox = 3, OneDrive = 4, S3_Compatible = 5 }
    }
    public static class Global_Library
    {
        public enum PlugIn_Type { Exchange_Server = 3 }
    }
    /// <summary>Patch settings of the session's schedule, read by the prepare stage.</summary>
    public static class BackupAudit
    {
        public static int PatchThreshold, PatchNumber, FileSelection;
    }

    /// <summary>Colours a progress bar through the common-controls PBM_SETSTATE message (1 normal, 2 error, 3 paused).</summary>
    public static class ModifyProgressBarColor
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = false)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr w, IntPtr l);

        public static void SetState(ProgressBar pBar, int state)
        {
            try { SendMessage(pBar.Handle, 1040, (IntPtr)state, IntPtr.Zero); }
            catch (Exception) { pBar.ForeColor = state == 2 ? Color.Red : state == 3 ? Color.Yellow : Color.Green; }
        }
    }

    /// <summary>Writes the engine's entries to the Windows event log under the product's source.</summary>
    public static class rbEventsLog
    {
        public enum EventType { ERROR = 1, WARNING = 2, INFORMATION = 4 }

        public static class EventLog
        {
            public static bool CreateEventSource(string sSource)
            {
                try
                {
                    if (!System.Diagnostics.EventLog.SourceExists(sSource)) System.Diagnostics.EventLog.CreateEventSource(sSource, "Application");
                    return true;
                }
                catch (Exception) { return false; }
            }
        }

        public static void WriteEventLog(string sMessage, int iType, int iEventID, string sSource)
        {
            if (!RBCommon.RKey.bWriteEventLog) return;
            try { System.Diagnostics.EventLog.WriteEntry(sSource, sMessage, (EventLogEntryType)iType, iEventID); }
            catch (Exception) { }
        }
    }

    /// <summary>The resource monitor's question: keep the thresholds (taginfo 0) or switch the monitor off (taginfo 1).</summary>
    public class Custommsgbox
    {
        public static int taginfo;
        public string rbClearOnce = "Resume the backup and keep the CPU and memory thresholds?";

        public void MessageResults(string sMessage)
        {
            taginfo = MessageBox.Show(sMessage, RBCommon.RKey.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes ? 0 : 1;
        }
    }

    /// <summary>A progress bar drawn flat in the theme's colour.</summary>
    public class NewProgressBar : ProgressBar
    {
        public NewProgressBar() { SetStyle(ControlStyles.UserPaint, true); }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle rec = e.ClipRectangle;
            rec.Width = (int)(rec.Width * ((double)Value / Math.Max(1, Maximum))) - 4;
            if (ProgressBarRenderer.IsSupported) ProgressBarRenderer.DrawHorizontalBar(e.Graphics, e.ClipRectangle);
            rec.Height = rec.Height - 4;
            using (SolidBrush b = new SolidBrush(ForeColor)) e.Graphics.FillRectangle(b, 2, 2, Math.Max(0, rec.Width), rec.Height);
        }
    }

    /// <summary>A label with a transparent background, laid over the progress bars.</summary>
    public class TransparentLabel : Label
    {
        public TransparentLabel() { SetStyle(ControlStyles.SupportsTransparentBackColor, true); BackColor = Color.Transparent; }
    }

    /// <summary>The scan's access to the catalog (DBConn.ConnectionString): Access through OleDb (DB_Type 0), SQL Server (1).</summary>
    public class RBScanningDAL
    {
        private static IDbConnection Open()
        {
            IDbConnection con = DBConn.DB_Type == 1 ? (IDbConnection)new System.Data.SqlClient.SqlConnection(DBConn.ConnectionString)
                                                    : new System.Data.OleDb.OleDbConnection(DBConn.ConnectionString);
            con.Open();
            return con;
        }

        /// <summary>Runs a SELECT (its values, if any, given as ? parameters) and returns its rows in a table of that name.</summary>
        public static DataTable get_Data(string sQuery, string sTableName, params object[] args)
        {
            DataTable dt = new DataTable(sTableName);
            using (IDbConnection con = Open())
            using (IDbCommand cmd = con.CreateCommand())
            {
                Bind(cmd, sQuery, args);
                using (IDataReader rd = cmd.ExecuteReader()) dt.Load(rd);
            }
            return dt;
        }

        /// <summary>The command's text with its ? parameters (named @p0, @p1... for SQL Server) and their values.</summary>
        public static void Bind(IDbCommand cmd, string sQuery, object[] args)
        {
            int n = 0;
            cmd.CommandText = DBConn.DB_Type == 1 ? System.Text.RegularExpressions.Regex.Replace(sQuery, @"\?", m => "@p" + n++) : sQuery;
            for (int i = 0; i < args.Length; i++)
            {
                IDbDataParameter p = cmd.CreateParameter();
                p.ParameterName = "@p" + i;
                p.Value = args[i];
                cmd.Parameters.Add(p);
            }
        }

        /// <summary>Runs an INSERT, UPDATE or DELETE and returns the rows it touched.</summary>
        public static int InsertUpdateQuery(string sQuery)
        {
            using (IDbConnection con = Open())
            using (IDbCommand cmd = con.CreateCommand())
            {
                cmd.CommandText = sQuery;
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>The column of that name in the table, or null.</summary>
        public static DataColumn CheckColumnExists(DataTable dt, string sColumn) => dt.Columns.Contains(sColumn) ? dt.Columns[sColumn] : null;

        /// <summary>Adds a column, typed for Access or for SQL Server, with a default value.</summary>
        public static void AddFieldsWithDefault(string sTable, string sColumn, string sAccessType, string sSQLType, string sDefault)
        {
            InsertUpdateQuery("ALTER TABLE [" + sTable + "] ADD [" + sColumn + "] " + (DBConn.DB_Type == 1 ? sSQLType : sAccessType) + " DEFAULT '" + sDefault.Replace("'", "''") + "'");
        }

        /// <summary>Sets the column on every row.</summary>
        public static void UpdateFieldsWithDefault(string sTable, string sColumn, string sValue)
        {
            using (IDbConnection con = Open())
            using (IDbCommand cmd = con.CreateCommand())
            {
                cmd.CommandText = "UPDATE [" + sTable + "] SET [" + sColumn + "] = ?";
                IDbDataParameter p = cmd.CreateParameter();
                p.ParameterName = "@" + sColumn;
                p.Value = sValue;
                cmd.Parameters.Add(p);
                if (DBConn.DB_Type == 1) cmd.CommandText = cmd.CommandText.Replace("?", p.ParameterName);
                cmd.ExecuteNonQuery();
            }
        }
    }
}

namespace rbsBMR
{
    using System;

    /// <summary>Store names on the server: the names that 029's ScanEngine gives the files it prepares.</summary>
    public class GenerateStoreName
    {
        private readonly ScanLibrary.ScanEngine se = new ScanLibrary.ScanEngine();

        public string StoreNameCreate(string strOrigName, string sExt, long lCount, int BackupType, int ResultCode, string PluginType, int LinkType = 0, long lngSize = 0)
            => se.StoreNameCreate(strOrigName, sExt, lCount, BackupType, ResultCode, PluginType, LinkType, lngSize);
        public string GenBaseFileName(string strFileName, string strExt, long lCount, bool OnlyName) => se.GenBaseFileName(strFileName, strExt, lCount, OnlyName);
        public string GenTargetFileName(string strFileName, long PatchCount, string strExt, long lCount) => se.GenTargetFileName(strFileName, PatchCount, strExt, lCount);
        public bool ContainsUnicodeCharacter(string s) => new ScanLibrary.General().ContainsUnicodeCharacter(s);
        public string StoreNameCreate_BMR(string strOrigName, string sExt, long lCount, int BackupType, int ResultCode, string PluginType, long lngSize)
            => se.StoreNameCreate(strOrigName, sExt, lCount, BackupType, ResultCode, PluginType, 0, lngSize);

        /// <summary>The session subfolder after sPrev: hex, at least three digits ("00A" follows "009").</summary>
        public string GetNextExt(string sPrev) => (Convert.ToInt32(sPrev, 16) + 1).ToString("X3");
    }


    /// <summary>Runs the imaging tool of a bare-metal backup for one volume; its exit code.</summary>
    public class BMRAction
    {
        public int BackupProcess(string sExePath, string sSourceVolume, string sTarget, string sType, string sPartitioning, string sMode, string sBadBlockLimit, string sVerbose)
        {
            System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo(sExePath,
                Quote(sSourceVolume) + " " + Quote(sTarget) + " " + sType + " " + sPartitioning + " " + sMode + " " + sBadBlockLimit + " " + sVerbose);
            psi.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
            using (System.Diagnostics.Process p = System.Diagnostics.Process.Start(psi))
            {
                p.WaitForExit();
                return p.ExitCode;
            }
        }

        /// <summary>A quoted argument; a trailing backslash (a volume root, C:\) is doubled so that it does not escape the quote.</summary>
        static string Quote(string s) => "\"" + s + (s.EndsWith("\\") ? "\\" : "") + "\"";
    }
}

namespace ShrinkDBCL
{
    /// <summary>Shrinks the transaction log of a SQL Server database after its backup.</summary>
    public class ShrinkDBClassLibrary
    {
        public void ShrinkLog(string sServer, string sDatabase, string sUser, string sPassword, string sTruncate)
        {
            string sConn = "Data Source=" + sServer + ";Initial Catalog=" + sDatabase + (string.IsNullOrEmpty(sUser) ? ";Integrated Security=SSPI" : ";User ID=" + sUser + ";Password=" + sPassword);
            using (System.Data.SqlClient.SqlConnection con = new System.Data.SqlClient.SqlConnection(sConn))
            {
                con.Open();
                string sLog = System.Convert.ToString(new System.Data.SqlClient.SqlCommand("SELECT name FROM sys.database_files WHERE type_desc = 'LOG'", con).ExecuteScalar());
                if (!string.IsNullOrEmpty(sLog))
                    new System.Data.SqlClient.SqlCommand("DBCC SHRINKFILE ([" + sLog.Replace("]", "]]") + "]) WITH NO_INFOMSGS", con).ExecuteNonQuery();
            }
        }
    }
}
