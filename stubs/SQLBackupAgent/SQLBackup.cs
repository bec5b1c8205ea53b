// Stand-in for the SQLBackupAgent COM server: BACKUP/RESTORE VERIFYONLY/RESTORE HEADERONLY of a SQL Server database
// over the ADODB connection it is given, handed on to System.Data.SqlClient (the SQL Server stand-in of stubs/Data).
using System;
using System.Data;
using System.Data.SqlClient;

namespace SQLBackupAgent
{
    /// <summary>In the order the plugin indexes them: 0 full, 1 differential, 2 transaction log.</summary>
    public enum BackupTypes { sbkFull = 0, sbkDifferential = 1, sbkLog = 2 }
    public enum BackupFileProperties { sbkCheckPointLSN = 0, sbkLastFullBackupLSN = 1 }

    public class SQLBackup
    {
        private string sErrors = "";
        public ADODB.Connection ADO_SQLConnection { get; set; }

        private SqlConnection Open()
        {
            string cs = System.Text.RegularExpressions.Regex.Replace(ADO_SQLConnection.ConnectionString, @"Provider\s*=[^;]*;?", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            SqlConnection con = new SqlConnection(cs);
            con.Open();
            return con;
        }

        private DataTable Run(string sQuery, string sPath)
        {
            DataTable dt = new DataTable();
            using (SqlConnection con = Open())
            using (SqlCommand cmd = new SqlCommand(sQuery, con))
            {
                cmd.CommandTimeout = 0;
                cmd.Parameters.AddWithValue("@path", sPath);
                using (SqlDataReader rd = cmd.ExecuteReader()) dt.Load(rd);
            }
            return dt;
        }

        public bool BackupDatabase(string sDatabase, string sPath, BackupTypes eType)
        {
            sErrors = "";
            string sDb = "[" + sDatabase.Replace("]", "]]") + "]";
            string sQuery = eType == BackupTypes.sbkLog ? "BACKUP LOG " + sDb + " TO DISK = @path WITH INIT"
                          : "BACKUP DATABASE " + sDb + " TO DISK = @path WITH INIT" + (eType == BackupTypes.sbkDifferential ? ", DIFFERENTIAL" : "");
            try { Run(sQuery, sPath); return true; }
            catch (Exception ex) { sErrors = ex.Message; return false; }
        }

        public bool VerifyBackup(string sPath)
        {
            try { Run("RESTORE VERIFYONLY FROM DISK = @path", sPath); return true; }
            catch (Exception ex) { sErrors = ex.Message; return false; }
        }

        /// <summary>A header field of the backup file (RESTORE HEADERONLY): CheckpointLSN or DatabaseBackupLSN.</summary>
        public string GetBackupFileProperty(string sPath, BackupFileProperties eProperty)
        {
            try
            {
                DataTable dt = Run("RESTORE HEADERONLY FROM DISK = @path", sPath);
                if (dt.Rows.Count == 0) return "";
                return Convert.ToString(dt.Rows[0][eProperty == BackupFileProperties.sbkCheckPointLSN ? "CheckpointLSN" : "DatabaseBackupLSN"]);
            }
            catch (Exception ex) { sErrors = ex.Message; return ""; }
        }

        /// <summary>The last error; bClear empties it once read.</summary>
        public string GetErrors(bool bClear)
        {
            string s = sErrors;
            if (bClear) sErrors = "";
            return s;
        }
    }
}
