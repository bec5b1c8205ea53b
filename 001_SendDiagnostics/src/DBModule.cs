using System;
using System.Data;
using System.Data.OleDb;

namespace SendDiag
{
    /// <summary>SendDiagnostics' catalog access: the Preferences row of the client's backup.mdb.</summary>
    public static class DBModule
    {
        public static string AppendBS(string s)
        {
            if (!s.EndsWith(@"\")) s += @"\";
            return s;
        }

        /// <summary>The Preferences table of &lt;sClientDB&gt;\backup.mdb; null when the catalog cannot be read.</summary>
        public static DataSet GetPrefrences(string sClientDB)
        {
            try
            {
                using (OleDbConnection cn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + AppendBS(sClientDB) + "backup.mdb"))
                using (OleDbDataAdapter da = new OleDbDataAdapter("SELECT * FROM [Preferences]", cn))
                {
                    DataSet ds = new DataSet();
                    da.Fill(ds, "Preferences");
                    return ds;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    /// <summary>The product's DES string cipher as SendDiagnostics calls it: a stored credential of the newer (hex) scheme.</summary>
    public static class DESBytes
    {
        public static string DecryptStringNew(string s)
        {
            return Crypto.StringCheckAndDecrypt(s);
        }
    }
}
