/*
 * Records and looks up backed-up files whose paths are too long for the normal catalog, decides
 * whether a scanned file is skipped for its size, and advances the next destination subfolder
 * name. process_LongPath_File copies a long-path source under a GUID name into
 * BackupSet_Info.Long_Path, inserts the mapping through Append_LongPath and then reads back the
 * new row's ID. The modified-date lookups empty the shared lstModifiedDate list and refill it with
 * at most one Included_Files entry. That entry comes from the newest Catalog row, or else from
 * lstBBCatalogFiles. Database work branches on DBConn.DB_Type, with 0 meaning Access.
 */
using System;
using System.ServiceModel;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using Delimon.Win32.IO;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Runtime.InteropServices;
using System.Net.NetworkInformation;
using Environment = System.Environment;
using System.Security.Cryptography;
using System.Data.OleDb;
using System.Data.SqlClient;
using Microsoft.VisualBasic;
using Microsoft.Win32;
using Exception = System.Exception;
using InvalidOperationException = System.InvalidOperationException;
using System.Net.Sockets;
using Label = System.Windows.Forms.Label;
using Panel = System.Windows.Forms.Panel;
using Timer = System.Threading.Timer;

using VelreVel;
using System.Security.Permissions;
using System.ServiceProcess;

namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        /// <summary>
        /// Inserts one LongPaths256 row linking a source path to its stored copy and returns the
        /// row count from ExecuteNonQuery, which stays 0 when any step fails. The source folder and
        /// file columns come from sSPath, while the destination folder, set ID and extension come
        /// from BackupSet_Info and the destination file from sDFile.
        /// </summary>
        private int Append_LongPath(string sSPath, string sDFile)
        {
            // Stays 0 unless an insert completes, so a caller can treat a non-positive result as
            // failure; process_LongPath_File looks up the new ID only when this is above 0.
            int iRet = 0;

            try
            {
                log.WriteLog("Calling Append_LongPath()...", LOG3, SESSION_LOG, "S");


                string sQry = "INSERT INTO [LongPaths256](SourceFolder, " +
                      "SourceFile, DestFolder, DestFile, SetNameID, [Extension]) " +
                      " VALUES (@SourceFolder, @SourceFile, @DestFolder, " +
                      "@DestFile, @SetNameID, @Extension)";

                // Splits at the last backslash: for C:\Data\Docs\report.txt, sFN is report.txt and
                // sDir is C:\Data\Docs\ until the trailing backslash is trimmed below. With no
                // backslash, LastIndexOf gives -1, so sFN is the whole path and sDir ends up
                // empty.
                string sFN = sSPath.Substring(sSPath.LastIndexOf("\\") + 1);
                string sDir = sSPath.Replace(sFN, "");
                if (sDir.EndsWith("\\"))
                {
                    // Trims every trailing backslash so the stored folder never ends in a
                    // separator; the modified-date lookup rebuilds the full path by putting
                    // exactly one backslash between folder and file.
                    sDir = sDir.TrimEnd(new char[] { '\\' });
                }

                log.WriteLog("QUERY - " + sQry, LOG3, SESSION_LOG, "S");

                // Access path: the insert is retried in a loop for two transient Access errors,
                // with separate counters so that each kind gets up to MDB_RETRY_COUNT waits of
                // MDB_DELAY.
                if (DBConn.DB_Type == 0) //MS Access DB
                {
                    // Counts retries for the locked-record error, while MDBRetry_Cnt counts
                    // retries for the database-state error. Neither is reset inside the loop, so
                    // the number of attempts is at most 1 + 2 × MDB_RETRY_COUNT.
                    int MDBRetry_Cnt_Locked = 0;
                    int MDBRetry_Cnt = 0;
                    bool bRetry = true;

                    // Each pass opens a fresh connection, so a retry never reuses the connection
                    // that failed. bRetry is cleared first and set again only by a retry branch in
                    // one of the catch blocks.
                    while (bRetry)
                    {
                        bRetry = false;

                        log.WriteLog("Query(Append_LongPath) - " + sQry, LOG3, SESSION_LOG, "S");

                        using (OleDbConnection myDB = new OleDbConnection(DBConn.ConnectionString))
                        {
                            // Open sits outside the inner try, so a failure to open escapes to the
                            // method's outer catch, is not retried, and the method returns 0.
                            myDB.Open();
                            try
                            {
                                using (OleDbCommand myDBComm = new OleDbCommand(sQry, myDB))
                                {
                                    // OleDb binds parameters by position rather than by name, so
                                    // these six AddWithValue calls must stay in the same order as
                                    // the VALUES list.
                                    myDBComm.Parameters.AddWithValue("@SourceFolder", sDir);
                                    myDBComm.Parameters.AddWithValue("@SourceFile", sFN);
                                    // Null destination folder, destination file and extension
                                    // values are stored as empty strings rather than DBNull.
                                    myDBComm.Parameters.AddWithValue("@DestFolder", BackupSet_Info.Long_Path ?? "");
                                    myDBComm.Parameters.AddWithValue("@DestFile", sDFile ?? "");
                                    myDBComm.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                                    myDBComm.Parameters.AddWithValue("@Extension", (object)BackupSet_Info.Next_Extension ?? "");
                                    try
                                    {
                                        iRet = myDBComm.ExecuteNonQuery();
                                        // Rises only when ExecuteNonQuery returns without
                                        // throwing, once per successful insert.
                                        Counter.LongPath_Files_Count += 1;
                                    }
                                    catch (Exception excp)
                                    {
                                        // Messages are lower-cased before matching, so these
                                        // checks ignore case. The database-state error is retried
                                        // first; once its counter is spent, the full exception
                                        // goes to the backup log and handling continues with the
                                        // checks below.
                                        if (excp.Message.ToString().ToLower().Contains("the database has been placed in a state by user")) //temp DB connection issue
                                        {
                                            if (MDBRetry_Cnt < MDB_RETRY_COUNT)
                                            {
                                                Thread.Sleep(MDB_DELAY); //wait
                                                MDBRetry_Cnt += 1;
                                                bRetry = true;
                                            }
                                            else
                                            {
                                                log.WriteLog("Excp(Append_LongPath(DB)) - " + excp.ToString(), LOG0, BACKUP_LOG, "S");
                                            }
                                        }
                                        // Checked only when no retry is already scheduled, so a
                                        // single failure never advances both counters.
                                        if (!bRetry && excp.Message.ToString().ToLower().Contains("could not update; currently locked")) //MDB currently locked
                                        {
                                            if (MDBRetry_Cnt_Locked < MDB_RETRY_COUNT)
                                            {
                                                Thread.Sleep(MDB_DELAY); //wait
                                                MDBRetry_Cnt_Locked += 1;
                                                bRetry = true;
                                            }
                                            else
                                            {
                                                log.WriteLog("Excp(Append_LongPath(DB)) - " + excp.ToString(), LOG0, BACKUP_LOG, "S");
                                            }
                                        }
                                        // Reached whenever no retry is scheduled, including after
                                        // retries run out. Resource, unspecified and still-locked
                                        // errors are kept in sScan_DBError and passed to
                                        // WriteBackupErrorinSessioninfo. Every non-retried error
                                        // is then logged by message, so an exhausted retry appears
                                        // in the backup log twice.
                                        if (!bRetry)
                                        {
                                            //system resource exceeded && unspecified error
                                            if (excp.Message.ToString().ToLower().Contains("system resource exceeded") ||
                                                    excp.Message.ToString().ToLower().Contains("unspecified error") ||
                                                excp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                            {
                                                sScan_DBError = excp.Message.ToString();
                                                WriteBackupErrorinSessioninfo(sScan_DBError);
                                            }
                                            log.WriteLog("Excp(Append_LongPath) - " + excp.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                        }
                                    }
                                    myDBComm.Dispose();
                                }
                            }
                            catch (Exception excp)
                            {
                                // Same retry rules as the inner catch, applied to failures outside
                                // ExecuteNonQuery, such as building the command or adding its
                                // parameters.
                                if (excp.Message.ToString().ToLower().Contains("the database has been placed in a state by user")) //temp DB connection issue
                                {
                                    if (MDBRetry_Cnt < MDB_RETRY_COUNT)
                                    {
                                        Thread.Sleep(MDB_DELAY); //wait
                                        MDBRetry_Cnt += 1;
                                        bRetry = true;
                                    }
                                    else
                                    {
                                        log.WriteLog("Excp(Append_LongPath(DB)) - " + excp.ToString(), LOG0, BACKUP_LOG, "S");
                                    }
                                }
                                if (!bRetry && excp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    if (MDBRetry_Cnt_Locked < MDB_RETRY_COUNT)
                                    {
                                        Thread.Sleep(MDB_DELAY); //wait
                                        MDBRetry_Cnt_Locked += 1;
                                        bRetry = true;
                                    }
                                    else
                                    {
                                        log.WriteLog("Excp(Append_LongPath(DB)) - " + excp.ToString(), LOG0, BACKUP_LOG, "S");
                                    }
                                }
                                if (!bRetry)
                                {
                                    //system resource exceeded && unspecified error
                                    if (excp.Message.ToString().ToLower().Contains("system resource exceeded") ||
                                            excp.Message.ToString().ToLower().Contains("unspecified error") ||
                                        excp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                    {
                                        sScan_DBError = excp.Message.ToString();
                                        WriteBackupErrorinSessioninfo(sScan_DBError);
                                    }
                                    log.WriteLog("Excp(Append_LongPath) - " + excp.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                }
                            }
                            finally
                            {
                                // Closes and disposes before the using block disposes the
                                // connection again; the next loop pass, if any, opens a new one.
                                myDB.Close();
                                myDB.Dispose();
                            }
                        }
                    }
                }
                else
                {
                    // SQL Server path: one attempt with no retry loop. An insert failure is logged
                    // to the session log and iRet stays 0.
                    log.WriteLog("Query(Append_LongPath) - " + sQry, LOG3, SESSION_LOG, "S");

                    using (SqlConnection myDB = new SqlConnection(DBConn.ConnectionString))
                    {
                        myDB.Open();
                        try
                        {
                            // SqlClient binds by parameter name, and the values match those in the
                            // Access branch. A failure while building the command falls to the
                            // empty catch below, so it is neither logged nor retried and the
                            // method returns 0.
                            using (SqlCommand myDBComm = new SqlCommand(sQry, myDB))
                            {
                                myDBComm.Parameters.AddWithValue("@SourceFolder", sDir);
                                myDBComm.Parameters.AddWithValue("@SourceFile", sFN);
                                myDBComm.Parameters.AddWithValue("@DestFolder", BackupSet_Info.Long_Path ?? "");
                                myDBComm.Parameters.AddWithValue("@DestFile", sDFile ?? "");
                                myDBComm.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                                myDBComm.Parameters.AddWithValue("@Extension", (object)BackupSet_Info.Next_Extension ?? "");
                                try
                                {
                                    iRet = myDBComm.ExecuteNonQuery();
                                    Counter.LongPath_Files_Count += 1;
                                }
                                catch (Exception excp)
                                {
                                    log.WriteLog("Excp(Append_LongPath) - " + excp.Message.ToString(), LOG3, SESSION_LOG, "S");
                                }

                                myDBComm.Dispose();
                            }
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            myDB.Close();
                            myDB.Dispose();
                        }
                    }
                }
            }
            catch (Exception excp)
            {
                // Catches connection failures from either branch and logs them to the session log
                // at LOG3, not to the backup log.
                log.WriteLog("Excp(Append_LongPath) - " + excp.Message.ToString(), LOG3, SESSION_LOG, "S");
            }

            return iRet;
        }

        /// <summary>
        /// Stores a long-path source file under a generated name and registers it. Both out values
        /// are set before any work, so iLPathID is 0 unless every step succeeds. gen_LPFName may
        /// already hold the generated name when a later step fails.
        /// </summary>
        private void process_LongPath_File(string sSPath, string sExt, out int iLPathID, out string gen_LPFName)
        {
            iLPathID = 0;
            gen_LPFName = "";
            try
            {
                log.WriteLog("Calling process_LongPath_File()...", LOG3, SESSION_LOG, "S");

                // A new GUID per call keeps the stored name short and distinct. sExt is appended
                // exactly as given, with no separator added.
                gen_LPFName = Guid.NewGuid().ToString() + sExt;

                string sFN = sSPath.Substring(sSPath.LastIndexOf("\\") + 1);

                // sDFile is the full destination path, which is used for the copy and for
                // get_LongPath_ID, while only the bare generated name goes into the DestFile
                // column.
                string sDFile = AppendBS(BackupSet_Info.Long_Path) + gen_LPFName;

                log.WriteLog("sSPath - " + sSPath, LOG3, SESSION_LOG, "S");
                log.WriteLog("sDFile - " + sDFile, LOG3, SESSION_LOG, "S");

                // A failure to create the folder is ignored here; if the copy then fails, the
                // outer catch logs it and iLPathID stays 0.
                if (!System.IO.Directory.Exists(BackupSet_Info.Long_Path))
                {
                    try
                    {
                        System.IO.Directory.CreateDirectory(BackupSet_Info.Long_Path);
                    }
                    catch (Exception ioExcp) { }

                }

                // If a file of that name already exists, nothing is copied or recorded and
                // iLPathID stays 0. The false argument also makes the copy itself refuse to
                // overwrite.
                if (!System.IO.File.Exists(sDFile))
                {
                    Microsoft.Experimental.IO.LongPathFile.Copy(sSPath, @sDFile, false); //Non Overwrite Mode
                    // The ID is looked up only after a row was actually inserted.
                    if (Append_LongPath(sSPath, gen_LPFName) > 0)
                    {
                        iLPathID = get_LongPath_ID(sDFile);
                    }
                }
            }
            catch (Exception excp)
            {
                log.WriteLog("Error(process_LongPath_File) - " + excp.Message.ToString(), LOG3, SESSION_LOG, "S");
            }
        }

        /// <summary>
        /// Finds the last recorded modified date for sFilename in the current backup set and leaves
        /// the answer in lstModifiedDate as zero or one entry. The newest Catalog row is tried
        /// first, and lstBBCatalogFiles is searched only if that adds nothing. lngFileSize affects
        /// only the debug log in the fallback.
        /// </summary>
        private void get_Files_ModifiedDate_FileByFile(string sFilename, long lngFileSize = 0)
        {
            DataTable myTable = new DataTable();
            // Cleared before the try, so a caller sees an empty list whenever the lookup fails or
            // finds nothing.
            lstModifiedDate.Clear();

            try
            {
                string strSQL = "";
                // Folder and file name are split from the raw path before quote replacement; each
                // goes through ReplaceSingleQuote separately where the long-path queries embed it.
                string sFile = Delimon.Win32.IO.Path.GetDirectoryName(sFilename);
                string sOnlyFName = Delimon.Win32.IO.Path.GetFileName(sFilename);
                // From here sFilename holds the altered value: its length picks the query shape,
                // and it is the value compared against lstBBCatalogFiles in the fallback.
                sFilename = ReplaceSingleQuote(sFilename);

                if (DBConn.DB_Type == 0) //MS Access DB
                {
                    // Paths longer than 255 characters are not matched on Catalog.Filename. Their
                    // Catalog row is found through LPathID in LongPaths256, matching the folder
                    // and file that Append_LongPath stored separately.
                    if (sFilename.Length > 255)
                    {//long path
                        // TOP 1 with ORDER BY ID DESC picks the most recently inserted matching
                        // Catalog row. Because the WHERE clause filters on L, only rows that found
                        // a LongPaths256 match remain.
                        strSQL = "SELECT Top 1 '' As Filename, ModifiedDate, C.LPathID,  SourceFolder, SourceFile " +
                                " FROM [Catalog] C " +
                                " LEFT JOIN LongPaths256 L ON C.SetNameID = L.SetNameID AND C.LPathID = L.LPathID " +
                                " WHERE C.SetNameID = " + BackupSet_Info.SetNameID + " AND L.SourceFolder = '" + ReplaceSingleQuote(sFile) + "' " +
                            "AND L.SourceFile = '" + ReplaceSingleQuote(sOnlyFName) + "' ORDER By [ID] Desc";
                    }
                    else
                    {
                        strSQL = "SELECT Top 1 C.Filename, ModifiedDate, C.LPathID,  '' As SourceFolder, '' As SourceFile " +
                              " FROM [Catalog] C " +
                              " WHERE C.SetNameID = " + BackupSet_Info.SetNameID + " AND (C.[Filename] = '" + sFilename + "') ORDER By [ID] Desc";
                    }
                }
                else if (DBConn.DB_Type == 1) //SQL
                {
                    // Same queries for SQL Server, with N prefixes so the literals are compared as
                    // Unicode strings.
                    if (sFilename.Length > 255)
                    {//long path
                        strSQL = "SELECT Top 1 '' As Filename, ModifiedDate, C.LPathID,  SourceFolder, SourceFile " +
                                " FROM [Catalog] C " +
                                " LEFT OUTER JOIN LongPaths256 L ON C.SetNameID = L.SetNameID AND C.LPathID = L.LPathID " +
                                " WHERE C.SetNameID = " + BackupSet_Info.SetNameID + " AND L.SourceFolder = N'" + ReplaceSingleQuote(sFile) + "' " +
                            "AND L.SourceFile = N'" + ReplaceSingleQuote(sOnlyFName) + "' ORDER By [ID] Desc";
                    }
                    else
                    {
                        strSQL = "SELECT Top 1 C.Filename, ModifiedDate, C.LPathID,  '' As SourceFolder, '' As SourceFile " +
                              " FROM [Catalog] C " +
                              " WHERE C.SetNameID = " + BackupSet_Info.SetNameID + " AND (C.[Filename] = N'" + sFilename + "') ORDER By [ID] Desc";
                    }
                }

                log.WriteLog("get_Files_ModifiedDate_FileByFile - sQry : " + strSQL, LOG3, DEBUG_LOG, "S");
                // If get_Data returns null, the row handling below is skipped and the method moves
                // on to disposal and the BBCatalog fallback.
                myTable = RBScanningDAL.get_Data(strSQL, "getFiles_ModifiedDate");

                if (myTable != null)
                {
                    if (myTable.Rows.Count > 0)
                    {
                        double lpathID = 0;
                        string filePath = "";
                        string modifiedDate = "";
                        // An empty or DBNull LPathID becomes an empty string here, which leaves
                        // lpathID at 0 and selects the Filename column.
                        var plpathID = myTable.Rows[0]["LPathID"].ToString();
                        try
                        {
                            if (!string.IsNullOrEmpty(plpathID))
                            {
                                lpathID = Convert.ToDouble(plpathID);
                            }
                            // A positive LPathID marks a long-path row, whose path is rebuilt as
                            // folder, one backslash and file: folder C:\A and file b.txt give
                            // C:\A\b.txt.
                            if (lpathID > 0)
                            {
                                filePath = myTable.Rows[0]["SourceFolder"].ToString() + "\\" + myTable.Rows[0]["SourceFile"].ToString();
                            }
                            else
                            {
                                filePath = Convert.ToString(myTable.Rows[0]["Filename"] == System.DBNull.Value ? "" : Convert.ToString(myTable.Rows[0]["Filename"]));
                            }
                            // A DBNull date becomes an empty string, which leads to the
                            // 'ModifiedDate is empty' log and adds nothing, so the BBCatalog
                            // fallback gets its turn.
                            modifiedDate = Convert.ToString(myTable.Rows[0]["ModifiedDate"] == System.DBNull.Value ? "" : Convert.ToString(myTable.Rows[0]["ModifiedDate"]));
                        }
                        catch (Exception modDate)
                        {

                        }
                        if (!String.IsNullOrEmpty(modifiedDate))
                        {
                            if (RKey.NPLog)
                            {
                                log.WriteLog("ModifiedDate - " + modifiedDate, LOG3, DEBUG_LOG, "S");
                            }
                            try
                            {
                                // Dates earlier than 1 January 1900 11:59 AM are raised to that
                                // value, so a stored 31 December 1899 comes back as 01/01/1900
                                // 11:59:00 AM. Day and month are both 01, so parsing the literal
                                // does not depend on the culture's day and month order.
                                if (Convert.ToDateTime(modifiedDate) < Convert.ToDateTime("01/01/1900 11:59:00 AM"))
                                {
                                    modifiedDate = (Convert.ToDateTime("01/01/1900 11:59:00 AM").ToString());
                                }
                            }
                            catch
                            {

                            }

                            // If the date text cannot be parsed, the clamp is skipped, but the
                            // conversion here then throws into the outermost catch. That also
                            // bypasses the table disposal and the BBCatalog fallback.
                            lstModifiedDate.Add(new Included_Files(filePath + "", "", Convert.ToDateTime(modifiedDate), 0, true, false, "", ""));
                        }
                        else
                        {
                            log.WriteLog("ModifiedDate is empty - " + sFilename, LOG3, SESSION_LOG, "S");
                        }

                    }
                }
                try
                {
                    myTable.Dispose(); //moved from below else stmt as sometime table was null
                }
                catch (Exception excp1) { }

                // get BBCatalog file details
                try
                {



                    // The fallback runs only when the Catalog lookup added nothing and
                    // lstBBCatalogFiles has entries.
                    if (lstModifiedDate.Count == 0)
                    {
                        if (lstBBCatalogFiles.Count > 0)
                        {
                            string modifiedDate = "";
                            if (RKey.NPLog)
                            {
                                log.WriteLog("RS: SplitSize(Bytes) - " + BackupSetUp_INI_Info.SplitSizeBytes, LOG3, DEBUG_LOG, "S");
                            }
                            // Takes the first entry whose FileName equals sFilename exactly, case
                            // included, with ReplaceSingleQuote already applied to sFilename.
                            BBCatalog_Files firstRecord = lstBBCatalogFiles.FirstOrDefault(obj => obj.FileName == sFilename);
                            if (firstRecord != null)
                            {
                                // This size test only chooses which message goes to the debug log;
                                // the date is taken from the record either way. With
                                // SplitSizeBytes 1,048,576, a lngFileSize of 2,000,000 logs a
                                // split file, while the default of 0 logs the size criteria as not
                                // met.
                                if (BackupSetUp_INI_Info.SplitSizeBytes > 0 && lngFileSize >= BackupSetUp_INI_Info.SplitSizeBytes)
                                {
                                    if (RKey.NPLog)
                                    {
                                        log.WriteLog("RS: RSplit file - " + sFilename, LOG3, DEBUG_LOG, "S");
                                    }
                                }
                                else
                                {
                                    if (RKey.NPLog)
                                    {
                                        log.WriteLog("RS: Size criteria not met - (" + BackupSetUp_INI_Info.SplitSizeBytes + ", " + lngFileSize + ")", LOG3, DEBUG_LOG, "S");
                                    }
                                }

                                // The DateTime is turned into text here and parsed back below
                                // under the same culture, passing through the same 1900 floor as
                                // the Catalog path.
                                modifiedDate = firstRecord.ModifiedDate.ToString();
                            }
                            else
                            {
                                if (RKey.NPLog)
                                {
                                    log.WriteLog("RS: File not exist in BBCatalog - " + sFilename, LOG3, DEBUG_LOG, "S");
                                }
                            }

                            // When firstRecord was null, modifiedDate is still empty and only the
                            // log branch runs, so firstRecord is dereferenced only when it was
                            // found.
                            if (!string.IsNullOrEmpty(modifiedDate))
                            {
                                if (Convert.ToDateTime(modifiedDate) < Convert.ToDateTime("01/01/1900 11:59:00 AM"))
                                {

                                    modifiedDate = Convert.ToDateTime("01/01/1900 11:59:00 AM").ToString();
                                }
                                lstModifiedDate.Add(new Included_Files(firstRecord.FileName, "", Convert.ToDateTime(modifiedDate), 0, true, false, "", ""));
                            }
                            else
                            {
                                if (RKey.NPLog)
                                {
                                    log.WriteLog("RS: Date field is empty - " + sFilename, LOG3, SESSION_LOG, "S");
                                }
                            }
                        }
                    }
                }
                catch (Exception excp)
                {
                    log.WriteLog("Excp(RS: get_Files_ModifiedDate_FileByFile) - " + excp.Message.ToString(), LOG0, BACKUP_LOG, "S");
                }
            }
            catch (Exception excp)
            {
                log.WriteLog("Excp(get_Files_ModifiedDate_FileByFile) - " + excp.Message.ToString(), LOG0, BACKUP_LOG, "S");
            }
        }

        /// <summary>
        /// Variant of the modified-date lookup that doubles apostrophes inline and matches long
        /// paths by joining LongPaths256 folder and file in SQL. It also requires the Catalog and
        /// LongPaths256 extensions to agree. Its BBCatalog fallback applies only to files at or
        /// above SplitSizeBytes.
        /// </summary>
        private void get_Files_ModifiedDate_FileByFile_Old_1(string sFilename, long lngFileSize = 0)
        {
            DataTable myTable = new DataTable();
            lstModifiedDate.Clear();

            try
            {
                string strSQL = "";
                // Doubles each apostrophe so the name can sit inside a quoted SQL literal, for
                // example it's.doc becomes it''s.doc.
                sFilename = sFilename.Replace("'", "''");

                if (DBConn.DB_Type == 0) //MS Access DB
                {
                    if (sFilename.Length > 255)
                    {//long path
                        // The escaped backslash in the C# string is a single backslash in the SQL,
                        // so the WHERE clause rebuilds each stored full path and compares it with
                        // sFilename.
                        strSQL = "SELECT Top 1 '' As Filename, ModifiedDate, C.LPathID,  SourceFolder, SourceFile " +
                                " FROM [Catalog] C " +
                                " LEFT JOIN LongPaths256 L ON C.SetNameID = L.SetNameID AND C.LPathID = L.LPathID AND C.Extension = L.Extension " +
                                " WHERE C.SetNameID = " + BackupSet_Info.SetNameID + " AND ((L.SourceFolder + '\\' + L.SourceFile) = '" + sFilename + "') " +
                            " ORDER By [ID] Desc";
                    }
                    else
                    {
                        strSQL = "SELECT Top 1 C.Filename, ModifiedDate, C.LPathID,  '' As SourceFolder, '' As SourceFile " +
                              " FROM [Catalog] C " +
                              " WHERE C.SetNameID = " + BackupSet_Info.SetNameID + " AND (C.[Filename] = '" + sFilename + "') ORDER By [ID] Desc";
                    }
                }
                else if (DBConn.DB_Type == 1) //SQL
                {
                    if (sFilename.Length > 255)
                    {//long path
                        strSQL = "SELECT Top 1 '' As Filename, ModifiedDate, C.LPathID,  SourceFolder, SourceFile " +
                                " FROM [Catalog] C " +
                                " LEFT OUTER JOIN LongPaths256 L ON C.SetNameID = L.SetNameID AND C.LPathID = L.LPathID AND C.Extension = L.Extension " +
                                " WHERE C.SetNameID = " + BackupSet_Info.SetNameID + " AND ((L.SourceFolder + '\\' + L.SourceFile) = N'" + sFilename + "') " +
                            "ORDER By [ID] Desc";
                    }
                    else
                    {
                        strSQL = "SELECT Top 1 C.Filename, ModifiedDate, C.LPathID,  '' As SourceFolder, '' As SourceFile " +
                              " FROM [Catalog] C " +
                              " WHERE C.SetNameID = " + BackupSet_Info.SetNameID + " AND (C.[Filename] = N'" + sFilename + "') ORDER By [ID] Desc";
                    }
                }

                log.WriteLog("get_Files_ModifiedDate_FileByFile - sQry : " + strSQL, LOG3, DEBUG_LOG, "S");
                myTable = RBScanningDAL.get_Data(strSQL, "getFiles_ModifiedDate");

                if (myTable != null)
                {
                    if (myTable.Rows.Count > 0)
                    {
                        String modifiedDate = "";
                        double lpathID = 0;
                        string filePath = "";
                        // As in the current version, a positive LPathID means the path comes from
                        // folder plus file, and otherwise from Filename.
                        var plpathID = myTable.Rows[0]["LPathID"].ToString();
                        if (!string.IsNullOrEmpty(plpathID))
                        {
                            lpathID = Convert.ToDouble(plpathID);
                        }

                        if (lpathID > 0)
                        {
                            filePath = myTable.Rows[0]["SourceFolder"].ToString() + "\\" + myTable.Rows[0]["SourceFile"].ToString();
                        }
                        else
                        {
                            filePath = myTable.Rows[0]["Filename"].ToString();
                            modifiedDate = myTable.Rows[0]["ModifiedDate"].ToString();
                        }
                        // Same floor of 01/01/1900 11:59:00 AM, but with no inner try, so a parse
                        // failure goes straight to the outermost catch.
                        if (Convert.ToDateTime(modifiedDate) < Convert.ToDateTime("01/01/1900 11:59:00 AM"))
                        {
                            modifiedDate = (Convert.ToDateTime("01/01/1900 11:59:00 AM").ToString());
                        }
                        lstModifiedDate.Add(new Included_Files(filePath + "", "", Convert.ToDateTime(modifiedDate), 0, true, false, "", ""));
                    }
                }
                try
                {
                    myTable.Dispose(); //moved from below else stmt as sometime table was null
                }
                catch (Exception excp1) { }

                // get BBCatalog file details
                try
                {
                    if (lstModifiedDate.Count == 0)
                    {
                        if (lstBBCatalogFiles.Count > 0)
                        {
                            // Here the split size is a real gate: a file smaller than
                            // SplitSizeBytes gets no BBCatalog date, and neither does any file
                            // when SplitSizeBytes is 0. With SplitSizeBytes 1,048,576, a
                            // 500,000-byte file only logs 'Size criteria not met'.
                            if (BackupSetUp_INI_Info.SplitSizeBytes > 0 && lngFileSize >= BackupSetUp_INI_Info.SplitSizeBytes)
                            {
                                // Any confirms a match before FirstOrDefault fetches it, so
                                // firstRecord is not null in this branch.
                                if (lstBBCatalogFiles.Any(x => x.FileName == sFilename))
                                {
                                    var firstRecord = lstBBCatalogFiles.FirstOrDefault(obj => obj.FileName == sFilename);
                                    string modifiedDate = firstRecord.ModifiedDate.ToString();
                                    if (!string.IsNullOrEmpty(modifiedDate))
                                    {
                                        if (Convert.ToDateTime(modifiedDate) < Convert.ToDateTime("01/01/1900 11:59:00 AM"))
                                        {

                                            modifiedDate = Convert.ToDateTime("01/01/1900 11:59:00 AM").ToString();
                                        }
                                        lstModifiedDate.Add(new Included_Files(firstRecord.FileName, "", Convert.ToDateTime(modifiedDate), 0, true, false, "", ""));
                                    }
                                    else
                                    {
                                        log.WriteLog("RS: Date field is empty - " + sFilename, LOG3, DEBUG_LOG, "S");
                                    }
                                }
                                else
                                {
                                    log.WriteLog("RS: File not exist in BBCatalog - " + sFilename, LOG3, DEBUG_LOG, "S");
                                }
                            }
                            else
                            {
                                log.WriteLog("RS: Size criteria not met - (" + BackupSetUp_INI_Info.SplitSizeBytes + ", " + lngFileSize + ")", LOG3, DEBUG_LOG, "S");
                            }
                        }
                    }
                }
                catch (Exception excp)
                {
                    log.WriteLog("Excp(RS: get_Files_ModifiedDate_FileByFile) - " + excp.Message.ToString(), LOG0, BACKUP_LOG, "S");
                }
            }
            catch (Exception excp)
            {
                log.WriteLog("Excp(get_Files_ModifiedDate_FileByFile) - " + excp.Message.ToString(), LOG0, BACKUP_LOG, "S");
            }
        }

        /// <summary>
        /// Earliest variant, with one query per path. For short paths it also left-joins BBCatalog
        /// through BBCatID and accepts a match on either the Catalog or the BBCatalog file name. A
        /// BBCatalog name and date, when both are present, replace the Catalog values. Errors go to
        /// the session log, not the backup log.
        /// </summary>
        private void get_Files_ModifiedDate_FileByFile_Old(string sFilename)
        {
            DataTable myTable = new DataTable();
            lstModifiedDate.Clear();
            try
            {
                string strSQL = "";
                sFilename = sFilename.Replace("'", "''");

                if (DBConn.DB_Type == 0) //MS Access DB
                {
                    if (sFilename.Length > 255)
                    {//long path
                        // Long-path queries return empty RS columns so that both query shapes
                        // yield the same column set for the row handling below.
                        strSQL = "SELECT Top 1 '' As Filename, ModifiedDate, C.LPathID,  SourceFolder, SourceFile " +
                                " , '' AS RSFileName, '' As RSModifiedDate " +
                                " FROM [Catalog] C " +
                                " LEFT JOIN LongPaths256 L ON C.SetNameID = L.SetNameID AND C.LPathID = L.LPathID AND C.Extension = L.Extension " +
                                " WHERE C.SetNameID = " + BackupSet_Info.SetNameID +
                                      " AND ((L.SourceFolder + '\\' + L.SourceFile) = '" + sFilename + "') " +
                            " ORDER By [ID] Desc";
                    }
                    else
                    {
                        // The OR lets a file found only under its BBCatalog name still match,
                        // through the Catalog row that points to it by BBCatID. ORDER BY ID DESC
                        // keeps the newest such row.
                        strSQL = "SELECT Top 1 C.Filename, ModifiedDate, C.LPathID,  '' As SourceFolder, '' As SourceFile " +
                              " , B.[FileName] AS RSFileName, B.[DateStamp] As RSModifiedDate " +
                              " FROM [Catalog] C " +
                              " LEFT JOIN [BBCatalog] B ON B.SetNameID = C.SetNameID AND B.BBCatID = C.BBCatID " +
                              " WHERE C.SetNameID = " + BackupSet_Info.SetNameID + " AND ((C.[Filename] = '" + sFilename + "') OR (B.[Filename] = '" + sFilename + "')) ORDER By [ID] Desc";
                    }
                }
                else if (DBConn.DB_Type == 1) //SQL
                {
                    if (sFilename.Length > 255)
                    {//long path
                        strSQL = "SELECT Top 1 '' As Filename, ModifiedDate, C.LPathID,  SourceFolder, SourceFile " +
                                " , '' AS RSFileName, '' As RSModifiedDate " +
                                " FROM [Catalog] C " +
                                " LEFT OUTER JOIN LongPaths256 L ON C.SetNameID = L.SetNameID AND C.LPathID = L.LPathID AND C.Extension = L.Extension " +
                                " WHERE C.SetNameID = " + BackupSet_Info.SetNameID +
                                      " AND ((L.SourceFolder + '\\' + L.SourceFile) = N'" + sFilename + "') " +
                            "ORDER By [ID] Desc";
                    }
                    else
                    {
                        strSQL = "SELECT Top 1 C.Filename, ModifiedDate, C.LPathID,  '' As SourceFolder, '' As SourceFile " +
                              " , B.[FileName] AS RSFileName, B.[DateStamp] As RSModifiedDate " +
                              " FROM [Catalog] C " +
                              " LEFT OUTER JOIN [BBCatalog] B ON B.SetNameID = C.SetNameID AND B.BBCatID = C.BBCatID " +
                              " WHERE C.SetNameID = " + BackupSet_Info.SetNameID + " AND ((C.[Filename] = N'" + sFilename + "') OR (B.[Filename] = N'" + sFilename + "')) ORDER By [ID] Desc";
                    }
                }

                log.WriteLog("get_Files_ModifiedDate_FileByFile - sQry : " + strSQL, LOG3, DEBUG_LOG, "S");
                myTable = RBScanningDAL.get_Data(strSQL, "getFiles_ModifiedDate");

                if (myTable != null)
                {
                    if (myTable.Rows.Count > 0)
                    {
                        String strModifiedDate = "";
                        string RSFileName = "";
                        string RSModifiedDate = "";
                        double lpathID = 0;
                        string filePath = "";
                        var plpathID = myTable.Rows[0]["LPathID"].ToString();
                        if (!string.IsNullOrEmpty(plpathID))
                        {
                            lpathID = Convert.ToDouble(plpathID);
                        }

                        if (lpathID > 0)
                        {
                            filePath = myTable.Rows[0]["SourceFolder"].ToString() + "\\" + myTable.Rows[0]["SourceFile"].ToString();
                        }
                        else
                        {
                            filePath = myTable.Rows[0]["Filename"].ToString();
                            strModifiedDate = myTable.Rows[0]["ModifiedDate"].ToString();
                            RSFileName = Convert.ToString(myTable.Rows[0]["RSFileName"] == System.DBNull.Value ? "" : Convert.ToString(myTable.Rows[0]["RSFileName"]));
                            RSModifiedDate = Convert.ToString(myTable.Rows[0]["RSModifiedDate"] == System.DBNull.Value ? "" : Convert.ToString(myTable.Rows[0]["RSModifiedDate"]));

                            // RS values replace the Catalog ones only when both name and date are
                            // present; a name without a date keeps the Catalog values and logs the
                            // gap.
                            if (!string.IsNullOrEmpty(RSFileName))
                            {
                                if (!string.IsNullOrEmpty(RSModifiedDate))
                                {
                                    filePath = RSFileName;
                                    strModifiedDate = RSModifiedDate;
                                }
                                else
                                {
                                    log.WriteLog("RS: ModifiedDate is empty", LOG3, SESSION_LOG, "S");
                                }
                            }
                        }
                        if (Convert.ToDateTime(strModifiedDate) < Convert.ToDateTime("01/01/1900 11:59:00 AM"))
                        {

                            strModifiedDate = (Convert.ToDateTime("01/01/1900 11:59:00 AM").ToString());
                        }
                        lstModifiedDate.Add(new Included_Files(filePath + "", "", Convert.ToDateTime(strModifiedDate), 0, true, false, "", ""));
                    }
                }
                try
                {
                    myTable.Dispose(); //moved from below else stmt as sometime table was null
                }
                catch (Exception excp1) { }
            }
            catch (Exception excp)
            {
                log.WriteLog("Error(get_Files_ModifiedDate_FileByFile) - " + excp.Message.ToString(), LOG3, SESSION_LOG, "S");
            }
        }

        /// <summary>
        /// When BackupSet_Info.AutoSelect is true and RKey.OverrideAS is false, passes each drive
        /// on the machine to EnumFiles_Included; otherwise it does nothing.
        /// </summary>
        private void get_Drives_Info()
        {
            try
            {
                log.WriteLog("Calling get_Drives_Info()...", LOG3, SESSION_LOG, "S");

                if (BackupSet_Info.AutoSelect == true && !RKey.OverrideAS) //Auto-select the Drives
                {
                    System.IO.DriveInfo[] allDrives = System.IO.DriveInfo.GetDrives();

                    foreach (System.IO.DriveInfo drive in allDrives)
                    {
                        // DriveInfo.ToString returns the drive name, so drive C gives
                        // DISKDRIVE\C:\. lstIncludedFiles is reassigned on each pass and ends up
                        // holding what the last call returned.
                        lstIncludedFiles = EnumFiles_Included("DISKDRIVE\\" + drive);
                    }
                }
            }
            catch (Exception excp)
            {
                log.WriteLog("Excp(get_Drives_Info) - " + excp.Message.ToString(), LOG0, SESSION_LOG, "");
            }
        }

        //Purpose: Written to handle special filters 
        private bool SpecialFilters(string sFilePath, long lFileSize)
        {
            // True means the file is skipped for size, after the skip is written to the backup log
            // and the audit log and both counters are raised; false lets the caller keep the file.
            // A limit of 0 or less turns its check off.
            bool bRetVal = false;

            try
            {
                // Reverse split files return false before either size limit is looked at, so they
                // are never skipped here however large they are.
                if (IsReverseSplitFile(sFilePath))
                {
                    log.WriteLog("MaxFileSizeLimit check skipped(ReverseSplitFile)" + sFilePath, LOG0, SESSION_LOG, "S");
                    return false;
                }

                // The limit is inclusive: with MaxFileSizeLimit 104,857,600, a file of exactly
                // 104,857,600 bytes is skipped. Only one reason is recorded per file, since the
                // temp-space check is an else branch.
                if ((lFileSize >= RKey.MaxFileSizeLimit) && (RKey.MaxFileSizeLimit > 0))
                {
                    log.WriteLog("SKIPPED(Max file size limit exceeded) - " + sFilePath + " (" + lFileSize.ToString("N0") + " Bytes)", LOG0, BACKUP_LOG, "S");
                    Append_BackupAuditLog(sFilePath, "Max file size limit exceeded", 601, lFileSize); //601 - Max file size limit
                    Counter.Scan_ExcpCount++;
                    Counter.Files_Skipped++; //we are skipping un=uploaded files 

                    bRetVal = true;
                }
                else if ((lFileSize >= BackupSetUp_INI_Info.TempSpaceThreshold_Bytes) && (BackupSetUp_INI_Info.TempSpaceThreshold_Bytes > 0))
                {
                    log.WriteLog("SKIPPED(TempSpace limit exceeded) - " + sFilePath, LOG0, BACKUP_LOG, "S");
                    Append_BackupAuditLog(sFilePath, "TempSpace limit exceeded", 602, lFileSize); //602 - TempSpace limit exceeded
                    Counter.Scan_ExcpCount++;
                    Counter.Files_Skipped++; //we are skipping un=uploaded files 
                    bRetVal = true;
                }
            }
            catch (Exception excp)
            {
                // bRetVal is set last in each branch, so an exception in either branch leaves it
                // false and the file is kept.
                log.WriteLog("Excp(SpecialFilters) - " + excp.Message.ToString(), LOG0, BACKUP_LOG, "S");
            }

            return bRetVal;
        }

        /// <summary>
        /// Computes the next destination subfolder name from sCurrFolder, stores it in
        /// BackupSet_Info.Next_SubFolder and returns it. Any prefix before the name is kept
        /// unchanged, and only the trailing name is advanced.
        /// </summary>
        private string IncrementFolder(string sCurrFolder, bool bflag)
        {
            int iRow = 0; //cntr
            int iNcol = 0;
            string sCol1 = null;
            string sFold = null;
            string sRemF = null;
            // Index of the letter in the suffix: 3 for a six-character name, 4 for a
            // seven-character one, and left at 3 for any other length.
            int iSPos = 3;

            try
            {
                if (sCurrFolder.LastIndexOf("\\", 0) > 0)
                {
                    sRemF = Strings.Left(sCurrFolder, sCurrFolder.LastIndexOf("\\", 0));
                    sFold = Strings.Right(sCurrFolder, sCurrFolder.Length - sCurrFolder.LastIndexOf("\\", 0));
                }
                else if (Strings.Left(sCurrFolder, 1) == "/")
                {
                    // A name starting with / keeps that slash as its prefix, so /ABCA05 splits
                    // into / and ABCA05.
                    sRemF = "/";
                    sFold = Strings.Right(sCurrFolder, sCurrFolder.Length - 1);
                }
                else
                {
                    // With no prefix, the whole string is the name to advance.
                    sRemF = "";
                    sFold = sCurrFolder;
                }

                // A bare three- or four-character name gets its first suffix A01, so ABC becomes
                // ABCA01 and ABCD becomes ABCDA01.
                if (sFold.Length == 3)
                {
                    sFold += "A01";
                }
                else if (sFold.Length == 4)
                {
                    sFold += "A01";
                }
                else
                {
                    if (sFold.Length == 3 || sFold.Length == 6)
                        iSPos = 3;
                    else if (sFold.Length == 4 || sFold.Length == 7)
                        iSPos = 4;
                    try
                    {
                        // The last two characters are the row number. If they are not digits, the
                        // conversion fails, iRow stays 0, and the row restarts at 01.
                        iRow = Convert.ToInt32(sFold.Substring(sFold.Length - 2, 2));
                    }
                    catch
                    {

                    }
                    // Rows run from 01 to 99, so ABCA05 becomes ABCA06. ABCA99 overflows: the
                    // letter at iSPos moves to the next ASCII character and the row resets, giving
                    // ABCB01.
                    iRow += 1;
                    if (iRow > 99)
                    {
                        sCol1 = sFold.Substring(iSPos, 1); //sCol1(For iSPos=3)
                        iNcol = Convert.ToInt16(Encoding.ASCII.GetBytes(sCol1)[0]);

                        iNcol += 1;

                        sFold = Strings.Left(sFold, iSPos) + ((char)iNcol).ToString() + "01";
                    }
                    else
                    {
                        sFold = Strings.Left(sFold, iSPos + 1) + (Strings.Format(iRow, "00"));
                    }
                }

                // The new name is stored on the backup set before returning. After an exception it
                // is not stored, and the return value is built from whatever sRemF and sFold held
                // at that point.
                BackupSet_Info.Next_SubFolder = sRemF + sFold;

            }
            catch (Exception excp)
            {
                log.WriteLog("Excp(IncrementFolder) - " + excp.Message.ToString(), LOG0, BACKUP_LOG, "S");
            }
            return sRemF + sFold;
        }
    }
}
