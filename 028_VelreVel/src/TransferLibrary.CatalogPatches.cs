/*
 * Keeps per-file bookkeeping for a backup transfer in either an Access/Jet database reached
 * through OleDb (the _MDB methods) or SQL Server (the _SQL methods). It writes exception rows to
 * BackupAuditLog, looks up Catalog rows by set, file name and extension, and inserts or updates
 * Patch rows. It also deletes superseded patch files, clears a file's archive attribute and rolls
 * an oversized log file aside. The insert and update methods first call the catalog-ID lookup, and
 * the update methods also call the previous-patch-name lookup, so those two reads run before the
 * write. All of them share the strNpLog switch for verbose logging, intCommandTimeOut, SetID and
 * the SQL server credential fields, and they build SQL text by concatenating values whose single
 * quotes have been doubled.
 */
using System;
using System.IO;

using System.Data.OleDb;

using System.Data;
using System.Data.SqlClient;

namespace VelreVel
{
    public partial class TransferLibrary
    {
        /// <summary>
        /// Renames the log file aside once it reaches lngLogSize bytes, picking the first free
        /// "(n)" suffix. For example, if trace.log is too big and trace(1).log already exists, the
        /// loop tries (1), then (2), and moves the file to trace(2).log. A missing file makes
        /// fi.Length throw, and the empty catch then leaves everything as it is, so this never
        /// fails its caller.
        /// </summary>
        private static void Split_Logfile(string sFilename)
        {
            FileInfo fi = new FileInfo(sFilename);
            try
            {
                long size = fi.Length;
                if (size >= lngLogSize)
                {
                    // The base name is taken by removing every occurrence of the extension text
                    // from the file name, so "a.log" gives "a".
                    string sname = fi.Name.Replace(fi.Extension, string.Empty);
                    string sdir = fi.Directory.FullName;
                    string sext = fi.Extension;
                    if (fi.Exists)
                    {
                        int imagecnt = 0;
                        string imageName;

                        // Counts up from 1 until a name with that suffix is not already on disk,
                        // which keeps the move from colliding with an earlier rolled file.
                        do
                        {
                            imagecnt = imagecnt + 1;
                            imageName = "(" + imagecnt + ")";
                        } while (File.Exists(sdir + "\\" + sname + imageName + sext) == true);
                        sname = sname + imageName;

                    }
                    // If the size check passed but the file had vanished, sname has no suffix and
                    // this move targets the original path; any exception from it is swallowed by
                    // the catch below.
                    fi.MoveTo(sdir + "\\" + sname + sext);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Makes a value fit inside a single-quoted SQL literal by doubling each quote, so "it's"
        /// becomes "it''s"; null becomes an empty string rather than throwing.
        /// </summary>
        private static string EscapeSql(string sValue)
        {
            if (sValue == null)
                return string.Empty;
            return sValue.Replace("'", "''");
        }

        /// <summary>
        /// Returns the connection string with any password value replaced by asterisks, for use in
        /// log lines. DbConnectionStringBuilder matches keys without regard to case, so "PWD=x" is
        /// masked too. If the string cannot be parsed, an empty string is returned, so the raw text
        /// is never logged from here.
        /// </summary>
        private static string MaskConnString(string sConnString)
        {
            try
            {
                System.Data.Common.DbConnectionStringBuilder builder = new System.Data.Common.DbConnectionStringBuilder();
                builder.ConnectionString = sConnString;
                string[] keys = { "Password", "Pwd", "Jet OLEDB:Database Password" };
                foreach (string key in keys)
                {
                    if (builder.ContainsKey(key))
                        builder[key] = "*****";
                }
                return builder.ConnectionString;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Inserts one BackupAuditLog row through OleDb describing a per-file error, with Status
        /// fixed at 1. It returns false only when building the SQL, opening the connection or the
        /// outer using throws. A failing INSERT is caught and logged inside, and the method still
        /// returns true. The SetNameID column takes the class field SetID.
        /// </summary>
        bool WriteException_MDB(string sConnString,  long iSetID,  string sExtension,
             string sFile,  string sFileName,  string sErrorMessage,  long sErrorCode)
        {
			// Verbose tracing throughout this file runs only when strNpLog is exactly "True" or
			// "Trans".
			if (strNpLog == "True" || strNpLog == "Trans")
				WriteLogFile("Calling WriteException_MDB().");
            OleDbConnection con = null;
            string sSQL = "";
            try
            {
                using (con = new OleDbConnection(sConnString))
                {
                    string stext = string.Empty;
                    string sExt = string.Empty;
                    // A null sExtension throws here, which lands in the outer catch and returns
                    // false.
                    stext = sExtension.Replace("/", "");
                    // Slashes are stripped and at most the first three characters kept, so
                    // "/txt/" becomes "txt" and "a/" becomes "a".
                    sExt = stext.Substring(0, Math.Min(3, stext.Length)).ToString();

                    // The timestamp uses the current culture for its date and time separators.
                    // Apart from the extension, which goes through EscapeSql, the text fields are
                    // quote-doubled inline.
                    sSQL = @"INSERT INTO [BackupAuditLog] ([DateStamp], [SetNameID], [Extension], [File], [Filename], [Exception], [ExcepCode], [Status]) Values ('" +
                          System.DateTime.Now.ToString("MM/dd/yyyy h:mm:ss tt") + "'," + SetID + ",'" + EscapeSql(sExt) + "','" + sFile.Replace("'", "''") + "','" +
                          sFileName.Replace("'", "''") + "','" + sErrorMessage.Replace("'", "''") + "'," + sErrorCode + ", 1)";
					if (strNpLog == "True" || strNpLog == "Trans")
					{
						// The connection string goes through MaskConnString so passwords are not
						// written to the log.
						WriteLogFile("WriteException_MDB() --> sConnString : " + MaskConnString(sConnString));
						WriteLogFile("WriteException_MDB() --> query : " + sSQL);
					}
                    con.Open();
                    try
                    {
                        using (OleDbCommand sqlComm = new OleDbCommand(sSQL, con))
                        {
                            sqlComm.CommandTimeout = intCommandTimeOut;
                            // Serialises the execute across threads that share this instance, so
                            // concurrent audit writes do not overlap on it.
                            lock (this)
                            {
                                sqlComm.ExecuteNonQuery();
                            }
                            sqlComm.Dispose();

                        }
                    }
                    catch (Exception er)
                    {
                        WriteLogFile("Excp(WriteException_MDB(ExecuteNonQuery)). Ex -- " + er.Message.ToString());
                    }
                    try
                    {
                        con.Close();
                        con.Dispose();
                    }
                    catch (Exception er)
                    {
                        WriteLogFile("Excp(WriteException_MDB(con.Close)). Ex -- " + er.Message.ToString());
                    }
                }
                // Reached even when the INSERT failed, because that failure was handled by the
                // inner catch.
                return true;
            }
            catch (Exception er)
            {
                // The outer failure log repeats the masked connection string and the query text
                // built so far, which is empty if the failure came before the SQL was composed.
                WriteLogFile("Excp(WriteException_MDB()). Ex -- " + er.Message.ToString());
                WriteLogFile("WriteException_MDB() --> sConnString : " + MaskConnString(sConnString));
                WriteLogFile("WriteException_MDB() --> query : " + sSQL);
                return false;
            }
        }
        /// <summary>
        /// SQL Server counterpart of WriteException_MDB with the same return rules. The timestamp
        /// uses the invariant culture in "yyyy-MM-ddTHH:mm:ss", so its format does not depend on
        /// machine settings. The file, file name and message literals carry the N prefix so
        /// non-ASCII characters keep their value in Unicode columns.
        /// </summary>
        bool WriteException_SQL(string sConnString,  long iSetID,  string sExtension,
            string sFile,  string sFileName,  string sErrorMessage,  long sErrorCode)
        {
			if (strNpLog == "True" || strNpLog == "Trans")
				WriteLogFile("Calling WriteException_SQL().");
            SqlConnection con = null;
            string sSQL = "";
            try
            {
                using (con = new SqlConnection(sConnString))
                {
                    string stext = string.Empty;
                    string sExt = string.Empty;
                    stext = sExtension.Replace("/", "");
                    sExt = stext.Substring(0, Math.Min(3, stext.Length)).ToString();

                    sSQL = @"INSERT INTO [BackupAuditLog] ([DateStamp], [SetNameID], [Extension], [File], [Filename], [Exception], [ExcepCode], [Status]) Values ('" +
                          System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "'," + SetID + ",'" + EscapeSql(sExt) + "',N'" + sFile.Replace("'", "''") + "',N'" +
                          sFileName.Replace("'", "''") + "',N'" + sErrorMessage.Replace("'", "''") + "'," + sErrorCode + ", 1)";
					if (strNpLog == "True" || strNpLog == "Trans")
					{
						WriteLogFile("WriteException_SQL() --> sConnString : " + MaskConnString(sConnString));
						WriteLogFile("WriteException_SQL() --> query : " + sSQL);
					}
                    con.Open();
                    try
                    {
                        using (SqlCommand sqlComm = new SqlCommand(sSQL, con))
                        {
                            // Unlike the MDB variant, the timeout assignment is also inside the
                            // lock; only the execute needs it, but the order is harmless.
                            lock (this)
                            {
                                sqlComm.CommandTimeout = intCommandTimeOut;
                                sqlComm.ExecuteNonQuery();
                            }
                            sqlComm.Dispose();
                        }
                    }
                    catch (Exception er)
                    {
                        WriteLogFile("Excp(WriteException_SQL(ExecuteNonQuery)). Ex -- " + er.Message.ToString());
                    }
                    try
                    {
                        con.Close();
                        con.Dispose();
                    }
                    catch (Exception er)
                    {
                        WriteLogFile("Excp(WriteException_SQL(con.Close)). Ex -- " + er.Message.ToString());
                    }
                }
                return true;
            }
            catch (Exception er)
            {
                WriteLogFile("Excp(WriteException_SQL()). Ex -- " + er.Message.ToString());
                WriteLogFile("WriteException_SQL() --> sConnString : " + MaskConnString(sConnString));
                WriteLogFile("WriteException_SQL() --> query : " + sSQL);
                return false;
            }
        }

        //***Checks if the file already catalogued.
        bool CheckFileExist_MDB(string sConnString,  int intSetNameID,  string sFileName,  string sExtension)
        {
            // Reports whether a Catalog row exists for this set, file name and extension in the
            // OleDb database. It counts matching IDs and returns true for a count above zero. Any
            // failure returns false, so a caller cannot tell "absent" from "query failed".
            bool CheckFileExist_MDBRet = false;
            // The quotes are doubled once here, before the name is spliced into the WHERE clause
            // below.
            sFileName = sFileName.Replace("'", "''");
			if (strNpLog == "True" || strNpLog == "Trans")
				WriteLogFile("Calling CheckFileExist_MDB().");
            OleDbConnection con;
            string sSQL = "";
            try
            {
                using (con = new OleDbConnection(sConnString))
                {
                    sSQL = @"Select Count(ID) from [Catalog] Where [SetNameID] = " + intSetNameID + " and FileName = '" +
                          sFileName + "' and Extension = '" + EscapeSql(sExtension) + "'";
					if (strNpLog == "True" || strNpLog == "Trans")
					{
						WriteLogFile("CheckFileExist_MDB() --> sConnString : " + MaskConnString(sConnString));
						WriteLogFile("CheckFileExist_MDB() --> query : " + sSQL);
					}

                    DataSet ds = new DataSet();
                    OleDbCommand cmd = new OleDbCommand(sSQL, con);
                    con.Open();
                    cmd.CommandTimeout = intCommandTimeOut;
                    OleDbDataAdapter adapter = new OleDbDataAdapter(cmd);
                    try
                    {
                        // COUNT always yields one row, so Rows[0] holds the count even when
                        // nothing matches.
                        adapter.Fill(ds, "[Catalog]");
                        if ((ds != null) && (ds.Tables.Count > 0))
                        {
                            int iCount = Convert.ToInt32(ds.Tables[0].Rows[0].ItemArray[0].ToString());
                            if (iCount > 0)
                            {
                                // Returning from inside try still runs the finally block, which
                                // disposes the command, adapter, connection and data set.
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    catch (Exception er)
                    {
                        // The logged text names GetCatalogID_MDB, so search for that string when
                        // tracing failures of this method. After logging, control falls through to
                        // return false.
                        WriteLogFile("Error in GetCatalogID_MDB(adapter). ex.. -- " + er.Message.ToString());
                    }
                    finally
                    {
                        cmd.Dispose();
                        adapter.Dispose();
                        con.Close();
                        con.Dispose();
                        try
                        {
                            ds.Dispose();
                        }
                        catch (Exception e2)
                        {
                        }
                    }
                }
                return CheckFileExist_MDBRet;
            }
            catch (Exception err)
            {
                WriteLogFile("Excp(CheckFileExist_MDB()). Ex -- " + err.Message.ToString());
                WriteLogFile("CheckFileExist_MDB() --> sConnString : " + MaskConnString(sConnString));
                WriteLogFile("CheckFileExist_MDB() --> query : " + sSQL);
                return CheckFileExist_MDBRet;
            }
        }

        /// <summary>
        /// SQL Server check for an existing catalog entry. It matches the StoreName column rather
        /// than FileName and reads through GetData_SQL against the RBBACKUP database using the
        /// class's server name and credentials. It returns true when the count is above zero, and
        /// false when the count is zero, when no table comes back, or on any exception.
        /// </summary>
        bool CheckFileExist_SQL( int intSetNameID,  string sFileName,  string sExtension)
        {
            bool CheckFileExist_SQLRet = false;
            sFileName = sFileName.Replace("'", "''");
			if (strNpLog == "True" || strNpLog == "Trans")
				WriteLogFile("Calling CheckFileExist_SQL().");
            string sSQL = "";
            try
            {
                sSQL = @"Select Count(ID) from Catalog Where SetNameID = " + intSetNameID + " and StoreName = N'" + sFileName + "' and Extension = '" + EscapeSql(sExtension) + "'";
				if (strNpLog == "True" || strNpLog == "Trans")
					WriteLogFile("CheckFileExist_SQL(). --> query : " + sSQL);

                DataTable sqlRec = new DataTable();
                sqlRec = GetData_SQL(sSQL, SQLServerName, SQLUserName, SQLPassword, "RBBACKUP", "Catalog");

                if ((sqlRec != null) && (sqlRec.Rows.Count > 0))
                {
                    int iCount = Convert.ToInt32(sqlRec.Rows[0].ItemArray[0].ToString());
                    if (iCount > 0)
                    {
                        CheckFileExist_SQLRet = true;
                    }
                    else
                    {
                        CheckFileExist_SQLRet = false;
                    }
                }
                else
                {
                    CheckFileExist_SQLRet = false;
                }
                // The data table is disposed in its own try so that a dispose error cannot turn a
                // valid answer into the failure path.
                try { sqlRec.Dispose(); }
                catch (Exception exp) { }

                return CheckFileExist_SQLRet;
            }
            catch (Exception err)
            {
                WriteLogFile("Excp(CheckFileExist_SQL()). Ex -- " + err.Message.ToString());
                WriteLogFile("CheckFileExist_SQL(). --> query : " + sSQL);
                return CheckFileExist_SQLRet;
            }
        }

        /// <summary>
        /// Clears the Archive attribute of a file after it has been handled, so the next run that
        /// selects on that attribute sees it as unchanged. This happens only for non-differential
        /// runs with ST_PatchMode not equal to 1 and ST_ArchieveBit set. Errors are logged, never
        /// thrown.
        /// </summary>
        void ResetArchieveBit(string filePath)
        {
			if (strNpLog == "True" || strNpLog == "Trans")
			{
				WriteLogFile("Calling ResetArchieveBit().");
				WriteLogFile("ResetArchieveBit(). --> filePath : " + filePath.ToString());
			}
            try
            {
                if (ST_IsDifferential == false && ST_PatchMode != 1)
                {
                    if (ST_ArchieveBit)
                    {
                        try
                        {
                            // AND with the complement keeps every other attribute; for example
                            // ReadOnly|Archive becomes ReadOnly.
                            System.IO.File.SetAttributes(filePath, System.IO.File.GetAttributes(filePath) & ~System.IO.FileAttributes.Archive);
                        }
                        catch (Exception err3)
                        {
                            // When the System.IO call throws, the same change is retried through
                            // the Delimon.Win32.IO library. If this retry also fails, the outer
                            // catch logs it.
                            Delimon.Win32.IO.File.SetAttributes(filePath, Delimon.Win32.IO.File.GetAttributes(filePath) & ~Delimon.Win32.IO.FileAttributes.Archive);
                        }

						if (strNpLog == "True" || strNpLog == "Trans")
							WriteLogFile("ResetArchieveBit(). --> Successful.");
                    }
                }
            }
            catch (Exception er)
            {
                WriteLogFile("Excp(ResetArchieveBit()). Ex -- " + er.Message.ToString());
                WriteLogFile("ResetArchieveBit(). --> File Path : " + filePath.ToString());
            }
        }

        /// <summary>
        /// Updates the Patch row for a file in the OleDb database and then removes superseded patch
        /// files from ST_DRATEREL_TEMPPATH. The catalog ID is read first. For any PatchCount other
        /// than 1, the newest earlier patch name is read as well, using the SetID field. Returns
        /// false on any exception; the files are deleted only after the UPDATE has run without
        /// throwing.
        /// </summary>
        bool UpdatePatch_MDB(string sTransConnStr, int intSetNameID, string sFileName, string sExtension,
             string BasePatchName,  string LastBaseName,  int PatchCount,  int PatchStatus,  string sFilePathforDrateRel)
        {
            long intCatalogID = 0;
            string Vlastpatchname = "";
            // Both lookups receive the raw name because they escape quotes themselves. Escaping is
            // therefore done only afterwards, at the next step; doing it first would double the
            // quotes twice.
            intCatalogID = GetCatalogID_MDB(sTransConnStr, intSetNameID, sFileName, sExtension);
            if (PatchCount != 1)
            {
                Vlastpatchname = GetPatchName_MDB(sTransConnStr, SetID, sFilePathforDrateRel, sExtension, intCatalogID);
            }
            sFileName = sFileName.Replace("'", "''");
            string sSQL = "";
			if (strNpLog == "True" || strNpLog == "Trans")
				WriteLogFile("Calling UpdatePatch_MDB().");
            try
            {
                using (OleDbConnection con = new OleDbConnection(sTransConnStr))
                {
                    // With no last base name only the count changes; otherwise the row is
                    // re-pointed at the current catalog ID and base patch name as well.
                    if (string.IsNullOrEmpty(LastBaseName))
                    {
                        //First time backup - In between should not have empty last base patch name.
                        sSQL = @"Update [Patch] Set PatchCount = " + PatchCount + " Where [SetNameID] = " +
					              intSetNameID + " and FileName = '" + sFileName + "'";
                    }
                    else
                    {
                        sSQL = @"Update [Patch] Set CatalogID = " + intCatalogID + ", BasePatchName = '" + EscapeSql(BasePatchName) + "', PatchCount = " + PatchCount + " Where [SetNameID] = " +
				                intSetNameID + " and FileName = '" + sFileName + "'";
                    }
					if (strNpLog == "True" || strNpLog == "Trans")
					{
						WriteLogFile("UpdatePatch_MDB() --> sConnString : " + MaskConnString(sTransConnStr));
						WriteLogFile("UpdatePatch_MDB() --> query : " + sSQL);
					}
                    con.Open();
                    using (OleDbCommand sqlComm = new OleDbCommand(sSQL, con))
                    {
                        sqlComm.CommandTimeout = intCommandTimeOut;
                        sqlComm.ExecuteNonQuery();
                        // The previous patch file is deleted only when the lookup found one, which
                        // can happen only when PatchCount is not 1.
                        if (!string.IsNullOrEmpty(Vlastpatchname))
                        {
                            // Patch files live under ST_DRATEREL_TEMPPATH, so only the stored
                            // name is appended.
                            DelFileAndFolder(AppendBS(ST_DRATEREL_TEMPPATH) + Vlastpatchname);
                        }
                        if (!string.IsNullOrEmpty(LastBaseName))
                        {
                            // The last base file is superseded by the new base and is removed,
                            // along with its folder if that folder has no files left.
                            DelFileAndFolder(AppendBS(ST_DRATEREL_TEMPPATH) + LastBaseName);
                        }

                        sqlComm.Dispose();

                    }
                    try
                    {
                        con.Close();
                        con.Dispose();
                    }
                    catch (Exception er)
                    {
                        WriteLogFile("Excp(UpdatePatch_MDB(con.Close)). Ex -- " + er.Message.ToString());
                    }
                }
                return true;
            }
            catch (Exception er)
            {
                WriteLogFile("Excp(UpdatePatch_MDB()). Ex -- " + er.Message.ToString());
                WriteLogFile("UpdatePatch_MDB() --> sConnString : " + MaskConnString(sTransConnStr));
                WriteLogFile("UpdatePatch_MDB() --> query : " + sSQL);
                return false;
            }
        }
        /// <summary>
        /// SQL Server counterpart of UpdatePatch_MDB, executed through UpdateRecordstoSQLDB against
        /// RBBACKUP. Here the old files are deleted only when the update reports more than zero
        /// affected rows. So a file with no Patch row yet keeps its old patch files and the method
        /// returns false.
        /// </summary>
        bool UpdatePatch_SQL(int intSetNameID, string sFileName, string sExtension,
            string BasePatchName,  string LastBaseName,  int PatchCount,  int PatchStatus,  string sFilePathforDrateRel)
        {
			try
			{
				long intCatalogID = 0;
				string Vlastpatchname = "";
				// The raw file name is passed to the lookup, which doubles quotes itself; the SQL
				// below uses EscapeSql separately.
				intCatalogID = GetCatalogID_SQL(intSetNameID, sFileName, sExtension);
				if (PatchCount != 1)
				{
					Vlastpatchname = GetPatchName_SQL(SetID, sFilePathforDrateRel, sExtension, intCatalogID);
				}
				string sSQL = "";
				if (string.IsNullOrEmpty(LastBaseName))
				{    //First time backup - In between should not have empty last base patch name.
					sSQL = @"Update [Patch] Set PatchCount = " + PatchCount +
							" Where [SetNameID] = " + intSetNameID + " and FileName = N'" + EscapeSql(sFileName) + "'";
				}
				else
				{
					sSQL = @"Update [Patch] Set CatalogID = " + intCatalogID + ", BasePatchName = N'" + EscapeSql(BasePatchName) + "', PatchCount = " + PatchCount +
							" Where [SetNameID] = " + intSetNameID + " and FileName = N'" + EscapeSql(sFileName) + "'";
				}
                bool ret = false;
				if (UpdateRecordstoSQLDB(sSQL, "RBBACKUP", SQLServerName, SQLUserName, SQLPassword) > 0)
				{
					if (!string.IsNullOrEmpty(Vlastpatchname))
					{
						DelFileAndFolder(AppendBS(ST_DRATEREL_TEMPPATH) + Vlastpatchname);
					}
					if (!string.IsNullOrEmpty(LastBaseName))
					{
						DelFileAndFolder(AppendBS(ST_DRATEREL_TEMPPATH) + LastBaseName);
					}
					ret = true;
				}
				else
				{
					ret = false;
				}
				return ret;
			}
			catch (Exception er)
			{
				WriteLogFile("Excp(UpdatePatch_SQL()). Ex -- " + er.Message.ToString());
				return false;
			}
        }

        /// <summary>
        /// Returns the Catalog ID for a set, file name and extension in the OleDb database, or 0.
        /// With several matches, the first row returned is used. When nothing matches, Rows[0]
        /// throws; the inner catch logs it and the 0 default is returned. The PatchName column is
        /// selected but only the ID is read.
        /// </summary>
        long GetCatalogID_MDB(string sConnString,  int intSetNameID,  string sFileName,  string sExtension)
        {
            DataSet ds = new DataSet();
            long GetCatalogIDRet = 0;
            sFileName = sFileName.Replace("'", "''");
			if (strNpLog == "True" || strNpLog == "Trans")
				WriteLogFile("Calling GetCatalogID_MDB().");
            string sSQL = "";
            OleDbConnection con;
            try
            {
                using (con = new OleDbConnection(sConnString))
                {
                    sSQL = @"Select [ID], [PatchName] from [Catalog] Where [SetNameID] = " + intSetNameID + " and FileName = '" +
                          sFileName + "' and Extension = '" + EscapeSql(sExtension) + "'";
					if (strNpLog == "True" || strNpLog == "Trans")
					{
						WriteLogFile("GetCatalogID_MDB() --> sConnString : " + MaskConnString(sConnString));
						WriteLogFile("GetCatalogID_MDB() --> query : " + sSQL);
					}

                    OleDbCommand cmd = new OleDbCommand(sSQL, con);
                    con.Open();
                    cmd.CommandTimeout = intCommandTimeOut;
                    OleDbDataAdapter adapter = new OleDbDataAdapter(cmd);
                    try
                    {
                        adapter.Fill(ds, "[Catalog]");
                        if ((ds != null) && (ds.Tables.Count > 0))
                        {
                            // The value goes through its string form into Int64, so a DBNull ID
                            // converts to an empty string and fails here; that failure is logged
                            // by the inner catch and leaves 0.
                            GetCatalogIDRet = Convert.ToInt64(ds.Tables[0].Rows[0].ItemArray[0].ToString());
                        }
                    }
                    catch (Exception er)
                    {
                        WriteLogFile("Excp(GetCatalogID_MDB(adapter)). Err.. -- " + er.Message.ToString());
                    }
                    finally
                    {
                        cmd.Dispose();
                        adapter.Dispose();
                        con.Close();
                        con.Dispose();
                        try
                        {
                            ds.Dispose();
                        }
                        catch (Exception e2)
                        {
                        }
                    }
                }
                // Zero doubles as "not found" and "failed"; callers write it into Patch.CatalogID
                // as is.
                return GetCatalogIDRet;
            }
            catch (Exception err)
            {
                WriteLogFile("Excp(GetCatalogID_MDB()). Ex -- " + err.Message.ToString());
                WriteLogFile("GetCatalogID_MDB() --> sConnString : " + MaskConnString(sConnString));
                WriteLogFile("GetCatalogID_MDB() --> query : " + sSQL);
                return GetCatalogIDRet;
            }

        }
        /// <summary>
        /// SQL Server lookup of the Catalog ID by set, FileName and extension through GetData_SQL;
        /// 0 is returned when no row comes back or on any exception.
        /// </summary>
        long GetCatalogID_SQL(int intSetNameID,  string sFileName,  string sExtension)
        {
            long GetCatalogIDRet = 0;
            sFileName = sFileName.Replace("'", "''");
			if (strNpLog == "True" || strNpLog == "Trans")
				WriteLogFile("Calling GetCatalogID_SQL().");
            string sSQL = "";
            try
            {
                sSQL = @"Select ID from Catalog Where SetNameID = " + intSetNameID + " and FileName = N'" + sFileName + "' and Extension = '" + EscapeSql(sExtension) + "'";
				if (strNpLog == "True" || strNpLog == "Trans")
					WriteLogFile("GetCatalogID_SQL(). --> query : " + sSQL);
                DataTable sqlRec = new DataTable();
                sqlRec = GetData_SQL(sSQL, SQLServerName, SQLUserName, SQLPassword, "RBBACKUP", "Catalog");
                if ((sqlRec != null) && (sqlRec.Rows.Count > 0))
                {
                    GetCatalogIDRet = Convert.ToInt64(sqlRec.Rows[0].ItemArray[0].ToString());
                }
                return GetCatalogIDRet;
            }
            catch (Exception err)
            {
                WriteLogFile("Excp(GetCatalogID_SQL()). Ex -- " + err.Message.ToString());
                WriteLogFile("GetCatalogID_SQL(). --> query : " + sSQL);
                return GetCatalogIDRet;
            }

        }

        /// <summary>
        /// Reads every Patch row for the current SetID from the database file at
        /// BatchDBPath/BatchDBName through GetData_MDB. An empty DataTable is returned if anything
        /// throws. The logged error text names ST_GetTransDetails, and the follow-up lines pass
        /// level 3 to WriteLogFile.
        /// </summary>
        public DataTable ST_GetPatchDetails(string BatchDBPath, string BatchDBName)
        {
			if (strNpLog == "True" || strNpLog == "Trans")
				WriteLogFile("Calling ST_GetPatchDetails().");
            DataTable oRet = new DataTable();
            string sSQL = "";
            try
            {
                string tmpMSG = "Provider=Microsoft.Jet.Oledb.4.0; Data Source=" + AppendBS(SR_TempDBLocation) + SR_TempDBName + "; Mode=16";

                sSQL = @"SELECT * FROM [Patch] WHERE SetNameID = " + SetID;
				if (strNpLog == "True" || strNpLog == "Trans")
				{
					WriteLogFile("ST_GetPatchDetails(). --> sSQL : " + sSQL.ToString());
					WriteLogFile("ST_GetPatchDetails(). --> BatchDBPath : " + BatchDBPath.ToString());
					WriteLogFile("ST_GetPatchDetails(). --> BatchDBName : " + BatchDBName.ToString());
				}

                oRet = GetData_MDB(BatchDBPath, BatchDBName, sSQL, "Patch");
            }

            catch (Exception er)
            {
                WriteLogFile("Excp(ST_GetTransDetails()). Ex -- " + er.Message.ToString());
                WriteLogFile("ST_GetPatchDetails(). --> sSQL : " + sSQL.ToString(), 3);
                WriteLogFile("ST_GetPatchDetails(). --> BatchDBPath : " + BatchDBPath.ToString(), 3);
                WriteLogFile("ST_GetPatchDetails(). --> BatchDBName : " + BatchDBName.ToString(), 3);
            }
            return oRet;
        }
        /// <summary>
        /// Adds a Patch row through OleDb, linking it to the Catalog ID looked up first; that ID is
        /// 0 if the lookup found nothing. As with the audit insert, a failing INSERT is only logged
        /// and the method still returns true. A null BasePatchName throws before the connection
        /// opens and returns false.
        /// </summary>
        bool InsertPatch_MDB(string sConnString,  int intSetNameID,  string sFileName,  string sExtension,
             string BasePatchName,  string LastBaseName,  int PatchCount,  int PatchStatus)
        {
			if (strNpLog == "True" || strNpLog == "Trans")
				WriteLogFile("Calling InsertPatch_MDB().");
            long intCatalogID = 0;
            intCatalogID = GetCatalogID_MDB(sConnString, intSetNameID, sFileName, sExtension);
            OleDbConnection con;
            string sSQL = "";
            try
            {
                using (con = new OleDbConnection(sConnString))
                {
                    sSQL = @"INSERT INTO [Patch] ([SetNameID], [CatalogID], [FileName], [BasePatchName], [PatchCount], [PatchStatus]) Values (" +
                          intSetNameID + ", " + intCatalogID + ", '" + sFileName.Replace("'", "''") + "', '" + BasePatchName.Replace("'", "''") + "', " +
                          PatchCount + ", " + PatchStatus + ")";
					if (strNpLog == "True" || strNpLog == "Trans")
					{
						WriteLogFile("InsertPatch_MDB() --> sConnString : " + MaskConnString(sConnString));
						WriteLogFile("InsertPatch_MDB() --> query : " + sSQL);
					}
                    con.Open();
                    try
                    {
                        using (OleDbCommand sqlComm = new OleDbCommand(sSQL, con))
                        {
                            sqlComm.CommandTimeout = intCommandTimeOut;
                            sqlComm.ExecuteNonQuery();
                            sqlComm.Dispose();
                        }
                    }
                    catch (Exception er)
                    {
                        WriteLogFile("Excp(InsertPatch_MDB(ExecuteNonQuery). Ex -- " + er.Message.ToString());
                    }
                    try
                    {
                        con.Close();
                        con.Dispose();
                    }
                    catch (Exception er)
                    {
                        WriteLogFile("Excp(InsertPatch_MDB(con.Close)). Ex -- " + er.Message.ToString());
                    }
                }
                return true;
            }
            catch (Exception er)
            {
                WriteLogFile("Excp(InsertPatch_MDB()). Ex -- " + er.Message.ToString());
                WriteLogFile("InsertPatch_MDB() --> sConnString : " + MaskConnString(sConnString));
                WriteLogFile("InsertPatch_MDB() --> query : " + sSQL);
                return false;
            }
        }
        /// <summary>
        /// SQL Server version of InsertPatch_MDB. The catalog ID comes from GetCatalogID_SQL, which
        /// uses the class's server fields, while the INSERT itself runs on sConnString. A failed
        /// INSERT is logged and still returns true.
        /// </summary>
        bool InsertPatch_SQL( string sConnString,  int intSetNameID,  string sFileName,  string sExtension,
             string BasePatchName,  string LastBaseName,  int PatchCount,  int PatchStatus)
        {
			if (strNpLog == "True" || strNpLog == "Trans")
				WriteLogFile("Calling InsertPatch_SQL().");
            string sSQL = "";
            try
            {
                // The lookup sits inside the try, so its own failure path returns 0 rather than
                // reaching the catch here.
                long intCatalogID = GetCatalogID_SQL(intSetNameID, sFileName, sExtension);
                using (SqlConnection con = new SqlConnection(sConnString))
                {
                    sSQL = @"INSERT INTO [Patch] ([SetNameID], [CatalogID], [FileName], [BasePatchName], [PatchCount], [PatchStatus]) Values (" +
                          intSetNameID + ", " + intCatalogID + ", N'" + sFileName.Replace("'", "''") + "', N'" + BasePatchName.Replace("'", "''")
                          + "', " + PatchCount + ", " + PatchStatus + ")";
					if (strNpLog == "True" || strNpLog == "Trans")
					{
						WriteLogFile("InsertPatch_SQL() --> sConnString : " + MaskConnString(sConnString));
						WriteLogFile("InsertPatch_SQL() --> query : " + sSQL);
					}
                    con.Open();
                    try
                    {
                        using (SqlCommand sqlComm = new SqlCommand(sSQL, con))
                        {
                            sqlComm.CommandTimeout = intCommandTimeOut;
                            sqlComm.ExecuteNonQuery();
                            sqlComm.Dispose();
                        }
                    }
                    catch (Exception er)
                    {
                        WriteLogFile("Excp(InsertPatch_SQL(ExecuteNonQuery)). Ex -- " + er.Message.ToString());
                    }
                    try
                    {
                        con.Close();
                        con.Dispose();
                    }
                    catch (Exception er)
                    {
                        WriteLogFile("Excp(InsertPatch_SQL()). Ex -- " + er.Message.ToString());
                    }
                }
                return true;
            }
            catch (Exception er)
            {
                WriteLogFile("Excp(InsertPatch_SQL()). Ex -- " + er.Message.ToString());
                WriteLogFile("InsertPatch_SQL() --> sConnString : " + MaskConnString(sConnString));
                WriteLogFile("InsertPatch_SQL() --> query : " + sSQL);
                return false;
            }
        }

        /// <summary>
        /// Finds the newest earlier patch for a file in the OleDb database. It selects the Catalog
        /// row with the highest ID whose Patch column is 2, for the same set and file name,
        /// excluding the current catalog ID. It returns that row's PatchName, or an empty string
        /// when there is none or on error. A no-match result makes Rows[0] throw, and the inner
        /// catch logs it under the GetCatalogID_MDB name.
        /// </summary>
        string GetPatchName_MDB( string sConnString,  int intSetNameID,  string sFileName,  string sExtension,  long intCatalogID)
        {
            DataSet ds = new DataSet();
            string GetPatchNameRet = "";
			if (strNpLog == "True" || strNpLog == "Trans")
				WriteLogFile("Calling GetPatchName_MDB().");
            string sSQL = "";
            OleDbConnection con;
            try
            {
                using (con = new OleDbConnection(sConnString))
                {
                    sSQL = @"SELECT Top 1 [PatchName] FROM [Catalog] WHERE [Patch] = 2 AND SetNameID = " + intSetNameID + " AND [ID] <> " + intCatalogID + " AND [FileName] = '" +
                          sFileName.Replace("'", "''") + "' ORDER BY [ID] DESC ";
					if (strNpLog == "True" || strNpLog == "Trans")
					{
						WriteLogFile("GetPatchName_MDB() --> sConnString : " + MaskConnString(sConnString));
						WriteLogFile("GetPatchName_MDB() --> query : " + sSQL);
					}

                    OleDbCommand cmd = new OleDbCommand(sSQL, con);
                    con.Open();
                    cmd.CommandTimeout = intCommandTimeOut;
                    OleDbDataAdapter adapter = new OleDbDataAdapter(cmd);
                    try
                    {
                        adapter.Fill(ds, "[Catalog]");
                        if ((ds != null) && (ds.Tables.Count > 0))
                        {
                            // A DBNull PatchName converts to an empty string, which callers treat
                            // as "no previous patch to delete".
                            GetPatchNameRet = Convert.ToString(ds.Tables[0].Rows[0]["PatchName"] ?? "");
                        }
                    }
                    catch (Exception er)
                    {
                        WriteLogFile("Excp(GetCatalogID_MDB(adapter)). Err.. -- " + er.Message.ToString());
                    }
                    finally
                    {
                        cmd.Dispose();
                        adapter.Dispose();
                        con.Close();
                        con.Dispose();
                        try
                        {
                            ds.Dispose();
                        }
                        catch (Exception e2)
                        {
                        }
                    }
                }
                return GetPatchNameRet;
            }
            catch (Exception err)
            {
                WriteLogFile("Excp(GetPatchName_MDB()). Ex -- " + err.Message.ToString());
                WriteLogFile("GetPatchName_MDB() --> sConnString : " + MaskConnString(sConnString));
                WriteLogFile("GetPatchName_MDB() --> query : " + sSQL);
                return GetPatchNameRet;
            }

        }
        /// <summary>
        /// SQL Server form of GetPatchName_MDB, reading through GetData_SQL against RBBACKUP. It
        /// checks the row count before reading, so no match simply yields an empty string.
        /// </summary>
        string GetPatchName_SQL( int intSetNameID,  string sFileName,  string sExtension,
             long intCatalogID)
        {
			if (strNpLog == "True" || strNpLog == "Trans")
				WriteLogFile("Calling GetPatchName_SQL().");
            string GetPatchNameRet = "";
            string sSQL = "";
            try
            {
                sSQL = @"SELECT Top 1 [PatchName] FROM [Catalog] WHERE [Patch] = 2 AND SetNameID = " + intSetNameID +
                      " AND [ID] <> " + intCatalogID + " AND [FileName] = N'" + sFileName.Replace("'", "''") + "' ORDER BY [ID] DESC ";
				if (strNpLog == "True" || strNpLog == "Trans")
					WriteLogFile("GetPatchName_SQL(). --> query : " + sSQL);
                DataTable sqlRec = new DataTable();
                sqlRec = GetData_SQL(sSQL, SQLServerName, SQLUserName, SQLPassword, "RBBACKUP", "Catalog");
                if ((sqlRec != null) && (sqlRec.Rows.Count > 0))
                {
                    GetPatchNameRet = Convert.ToString(sqlRec.Rows[0]["PatchName"] ?? "");
                }
                try { sqlRec.Dispose(); } catch (Exception exp) { }
                return GetPatchNameRet;
            }
            catch (Exception err)
            {
                WriteLogFile("Excp(GetPatchName_SQL()). Ex -- " + err.Message.ToString());
                WriteLogFile("GetPatchName_SQL(). --> query : " + sSQL);
                return GetPatchNameRet;
            }

        }

        /// <summary>
        /// Deletes a file if it exists and then deletes its directory when that directory holds no
        /// files. For example, deleting temp\a\b.pat also removes temp\a\ if no other file is left
        /// there. Each half has its own catch, so a failed file delete still lets the folder check
        /// run, and nothing is thrown to the caller.
        /// </summary>
        void DelFileAndFolder(string strFile)
        {
            try
            {
				if (strNpLog == "True" || strNpLog == "Trans")
				{
					WriteLogFile("Calling DelFileAndFolder().");
					WriteLogFile("DelFileAndFolder(). --> strFile : " + strFile);
				}
                try
                {
                    FileInfo finfo = new FileInfo(strFile);
                    if (finfo.Exists)
                    {
                        finfo.Delete();
                    }
                }
                catch (Exception er)
                {
                    WriteLogFile("Excp(DelFileAndFolder()). File Ex : " + er.Message.ToString());
                }

                string sFolderName;
                // GetFilePath returns an empty string on failure, and DirectoryInfo then throws;
                // that is logged by the folder catch.
                sFolderName = GetFilePath(strFile);

                try
                {
                    DirectoryInfo dinfo = new DirectoryInfo(sFolderName);
                    // GetFiles sees only top-level files. A folder that still has subfolders
                    // passes this test, but the non-recursive Delete then throws and is logged.
                    if (dinfo.GetFiles().Length == 0)
                    {
                        dinfo.Delete();
                    }
                }
                catch (Exception er)
                {
                    WriteLogFile("Excp(DelFileAndFolder()). Folder Ex : " + er.Message.ToString());
                }
            }
            catch (Exception er)
            {
                WriteLogFile("Excp(DelFileAndFolder()). Ex -- " + er.Message.ToString());
                return;
            }
        }

        /// <summary>
        /// Returns the directory part of a path, passed through AppendBS, or an empty string when
        /// FileInfo rejects the path or its directory name is null.
        /// </summary>
        string GetFilePath(string strIn)
        {
			if (strNpLog == "True" || strNpLog == "Trans")
			{
				WriteLogFile("Calling GetFilePath().");
				WriteLogFile("GetFilePath(). --> Filepath : " + strIn);
			}
            try
            {
                string sPath;
                FileInfo finfo = new FileInfo(strIn);
                sPath = AppendBS(finfo.DirectoryName);
                return sPath;
            }
            catch (Exception er)
            {
                WriteLogFile("Excp(GetFilePath()). Ex -- " + er.Message.ToString());
                return "";
            }
        }

	}
}
