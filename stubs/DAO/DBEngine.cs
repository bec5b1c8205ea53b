// Stand-in for DAO.DBEngine (Jet): compacting an .mdb. The catalogs here are SQLite files (stubs/Data), so the
// compacted copy is written with SQLite's VACUUM INTO through Mono.Data.Sqlite.
using System;
using System.IO;
using Mono.Data.Sqlite;

namespace DAO
{
    public class DBEngine
    {
        /// <summary>Writes a compacted copy of SrcName to DstName (which must not exist, as with Jet).</summary>
        public void CompactDatabase(string SrcName, string DstName, object DstLocale = null, object Options = null, object SrcLocale = null)
        {
            if (File.Exists(DstName)) throw new IOException("Database already exists: " + DstName);
            using (SqliteConnection con = new SqliteConnection("Data Source=" + SrcName))
            using (SqliteCommand cmd = con.CreateCommand())
            {
                con.Open();
                cmd.CommandText = "VACUUM INTO @dst";
                cmd.Parameters.AddWithValue("@dst", DstName);
                cmd.ExecuteNonQuery();
            }
        }
    }
}
