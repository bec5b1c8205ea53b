// The wizard's SQL Server catalog restore, missing from the first commit: registry reads for the SQL Server instance
// and RESTORE DATABASE of the downloaded backup (applying the patch catalog to the base first) through SqlClient.
using System;
using System.Data.SqlClient;
using System.IO;
using Microsoft.Win32;

namespace garleRix
{
    public class Disaster
    {
        public static string ReadRegistry(RegistryKey hive, string sPath, string sName)
        {
            try
            {
                using (RegistryKey key = hive.OpenSubKey(sPath))
                    return key == null ? "" : Convert.ToString(key.GetValue(sName, ""));
            }
            catch (Exception) { return ""; }
        }

        /// <summary>Restores the base backup with the patch applied (the base alone when there is no patch).</summary>
        public bool RestoreDatabase(string sBaseFile, string sPatchFile, string sServer, string sDatabase, string sUser, string sPass, string sDataFile)
        {
            string sFile = sBaseFile;
            if (!string.IsNullOrEmpty(sPatchFile))
            {
                sFile = sBaseFile + ".patched";
                PWCE2A.PwaEnableThreadMode(0);
                if (PWCE2A.PwaApplyPatch(sPatchFile, sBaseFile, sFile) != 0) return false;
            }
            return Restore(sFile, sServer, sDatabase, sUser, sPass);
        }

        /// <summary>Restores the base backup alone.</summary>
        public bool RestoreDatabaseBase(string sBaseFile, string sPatchFile, string sServer, string sDatabase, string sUser, string sPass, string sDataFile)
        {
            return Restore(sBaseFile, sServer, sDatabase, sUser, sPass);
        }

        private bool Restore(string sFile, string sServer, string sDatabase, string sUser, string sPass)
        {
            try
            {
                SqlConnectionStringBuilder cs = new SqlConnectionStringBuilder { DataSource = sServer, InitialCatalog = "master" };
                if (string.IsNullOrEmpty(sUser)) cs.IntegratedSecurity = true;
                else { cs.UserID = sUser; cs.Password = sPass; }
                using (SqlConnection con = new SqlConnection(cs.ConnectionString))
                using (SqlCommand cmd = new SqlCommand("RESTORE DATABASE [" + sDatabase.Replace("]", "]]") + "] FROM DISK = @disk WITH REPLACE", con))
                {
                    cmd.Parameters.AddWithValue("@disk", Path.GetFullPath(sFile));
                    con.Open();
                    cmd.ExecuteNonQuery();
                }
                return true;
            }
            catch (Exception ex)
            {
                rbManager.WriteLog("Disaster.Restore() - " + ex.Message, 0);
                return false;
            }
        }
    }
}
