/*
 * These members of the backup progress form handle the database side of a backup run: reading
 * query results from an Access file over OLE DB or from SQL Server into a DataTable, writing one
 * catalog row per included file, numbering files for store names, handling the no-encryption,
 * no-compression copy path, and showing audit exceptions. They share the form's state: the Counter
 * totals, BackupSet_Info for set ID, extension and subfolder, Sch_Prop for locations, and flags
 * such as bMillion and bCatalogTemp that choose the catalog table and its columns. Failures are
 * written to the log and are not thrown, so a read returns null and an insert skips the file that
 * failed.
 */
namespace ZalroVel
{
    using Microsoft.VisualBasic;
    using ScanLibrary;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.OleDb;
    using System.Data.Sql;
    using System.Data.SqlClient;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Threading;
    using System.Windows.Forms;

    public partial class frmBackupProgress : Form
    {
        /// <summary>
        /// Runs sQuery against the Access connection string and returns the first table of the
        /// filled DataSet, or null. Two kinds of Jet error are retried, each with its own budget of
        /// MDB_RETRY_COUNT and a sleep of MDB_DELAY between tries. "Placed in a state by user"
        /// leaves the inner loop and reopens a new connection through the outer loop. "Currently
        /// locked" runs Fill again on the same open connection.
        /// </summary>
        private DataTable getData_OLDB(string sQuery, string tblName)
        {
            DataSet ds = new DataSet();
            DataTable dt = null;
            // The counters are kept apart so that using up one kind of retry does not shorten the
            // other. If MDB_RETRY_COUNT were 3, a single call could reconnect three times and also
            // refill three times.
            int iRetryCount = 0;
            int iRetryCount1 = 0;
            bool bRetry;

            // The loop repeats only through the continue statements taken when bRetry is set.
            // Every other path returns, including the outer catch.
            while (true)
            {
                bRetry = false;
                try
                {
                    using (OleDbConnection con = new OleDbConnection(sConnString_AccessDB))
                    {
                        con.Open();
                        // While bLocked is true, Fill runs again on the connection that is already
                        // open, with a new command and adapter each time.
                        bool bLocked = true;
                        while (bLocked)
                        {
                            bLocked = false;
                            OleDbCommand oCmd = new OleDbCommand(sQuery, con);
                            OleDbDataAdapter da = new OleDbDataAdapter(oCmd);
                            try
                            {
                                da.Fill(ds, tblName);
                            }
                            catch (Exception ex)
                            {
                                // Messages are compared in lower case, so the match does not
                                // depend on how the driver capitalises the text.
                                if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                {
                                    if (iRetryCount < MDB_RETRY_COUNT)
                                    {
                                        Thread.Sleep(MDB_DELAY);
                                        iRetryCount++;
                                        bRetry = true;
                                    }
                                    else
                                        log.WriteLog("Excp(getData_OLDB(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                }
                                // This test is skipped when bRetry is already set, so one
                                // exception starts only one kind of retry.
                                if (!bRetry && ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    if (iRetryCount1 < MDB_RETRY_COUNT)
                                    {
                                        Thread.Sleep(MDB_DELAY);
                                        iRetryCount1++;
                                        bLocked = true;
                                    }
                                    else
                                        log.WriteLog("Excp(getData_OLDB(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                }

                                // This runs when neither retry was chosen, either because the
                                // message matched nothing or because its budget was spent. A spent
                                // "placed in a state" error is therefore logged twice: with the
                                // full exception above and with the message here.
                                if (!bRetry && !bLocked)
                                {
                                    // Only these three messages are recorded as the scan's
                                    // database error and written to the session info. A "currently
                                    // locked" error whose retries are spent ends up here.
                                    if ((ex.Message.ToString().ToLower().Contains("system resource exceeded")) || (ex.Message.ToString().ToLower().Contains("unspecified error")) || (ex.Message.ToString().ToLower().Contains("could not update; currently locked")))
                                    {
                                        sScan_DBError = ex.Message.ToString();
                                        this.WriteBackupErrorinSessioninfo(sScan_DBError);
                                    }
                                    log.WriteLog("Excp(getData_OLDB) - " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                }
                            }
                            finally
                            {
                                oCmd.Dispose();
                                da.Dispose();
                                // The connection stays open while bLocked is true so the inner
                                // loop can reuse it. Otherwise it is closed here, and the using
                                // block then disposes it again on exit.
                                if (!bLocked)
                                {
                                    con.Close();
                                    con.Dispose();
                                }
                            }
                        }
                    }
                    // When a reconnect was requested, the connection is already closed, and
                    // continue starts the outer loop again with a fresh connection.
                    if (bRetry)
                        continue;
                    try
                    {
                        // dt stays null when Fill failed before it created a table, so callers
                        // have to treat null as "no result".
                        if (ds != null)
                        {
                            if (ds.Tables != null)
                            {
                                if (ds.Tables.Count > 0)
                                {
                                    dt = ds.Tables[0];
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The classification of the exception is the same as in the catch around
                        // Fill: the "placed in a state" message can set bRetry, and the three
                        // listed messages are recorded as the database error.
                        if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                        {
                            if (iRetryCount < MDB_RETRY_COUNT)
                            {
                                Thread.Sleep(MDB_DELAY);
                                iRetryCount++;
                                bRetry = true;
                            }
                            else
                                log.WriteLog("Excp(getData_OLDB(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                        }
                        if (!bRetry)
                        {
                            if ((ex.Message.ToString().ToLower().Contains("system resource exceeded")) || (ex.Message.ToString().ToLower().Contains("unspecified error")) || (ex.Message.ToString().ToLower().Contains("could not update; currently locked")))
                            {
                                sScan_DBError = ex.Message.ToString();
                                this.WriteBackupErrorinSessioninfo(sScan_DBError);
                            }
                            log.WriteLog("Excp(getData_OLDB) - " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
                            dt = null;
                        }
                    }
                    if (bRetry)
                        continue;
                    // Disposing the DataSet does not touch the local reference, so the table
                    // already taken into dt is still returned.
                    try
                    {
                        ds.Dispose();
                    }
                    catch (Exception ex)
                    {
                    }
                    return dt;
                }
                catch (Exception ex)
                {
                    // Errors such as a failure to open the connection go to the session log, and
                    // the method returns whatever dt holds at that point, normally null.
                    log.WriteLog("Error - " + ex.Message.ToString(), LOG0, SESSION_LOG, "S");

                    return dt;
                }
            }
        }
        /// <summary>
        /// Does the same job as getData_OLDB against SQL Server, without retries. A failed Fill is
        /// logged at LOG3 and swallowed, so the caller receives null when no table was created.
        /// </summary>
        private DataTable getData_SQL(string sQuery, string tblName)
        {
            DataSet ds = new DataSet();
            DataTable dt = null;
            try
            {
                using (SqlConnection con = new SqlConnection(sConnString_SQLDB))
                {
                    SqlCommand oCmd = new SqlCommand(sQuery, con);
                    con.Open();

                    SqlDataAdapter da = new SqlDataAdapter(oCmd);
                    try
                    {
                        da.Fill(ds, tblName);
                    }
                    catch (Exception ex)
                    {
                        log.WriteLog("Error - " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
                    }
                    // Fill exceptions are caught just above, so these cleanup lines run in both
                    // the success and the failure case.
                    da.Dispose();
                    con.Close();
                    con.Dispose();
                }
                try
                {
                    if (ds != null)
                    {
                        if (ds.Tables != null)
                        {
                            if (ds.Tables.Count > 0)
                            {
                                dt = ds.Tables[0];
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.WriteLog("Excp(GetData_MDB(ds)). Ex -- " + ex.Message.ToString(), 0, SESSION_LOG, "S");
                    dt = null;
                }
                try
                {
                    ds.Dispose();
                }
                catch (Exception ex)
                {
                }
                return dt;
            }
            catch (Exception ex)
            {
                log.WriteLog("Error - " + ex.Message.ToString(), LOG0, SESSION_LOG, "S");

                return dt;
            }
        }

        /// <summary>
        /// Inserts one catalog row for each file in lstSource, using one parameterised command per
        /// file on one shared connection. bMillion chooses a longer column list that adds Status,
        /// TrfResult, PrepSize and PrepResult, and it also fixes EncryptMethod at 1 and
        /// ProcessStage at "4". The file and byte counters change only after a row has been
        /// inserted.
        /// </summary>
        private void Append_Catalog_SQL(List<Included_Files> lstSource)
        {
            try
            {
                // The audit record is set up only when the batch has files and no bytes have been
                // counted yet. A first batch made only of zero-size files leaves Bytes_Inserted at
                // 0, so the next batch calls set_Backup_Audit again.
                if (lstSource.Count > 0)
                    if (Counter.Bytes_Inserted == 0.00)
                        this.set_Backup_Audit();

                // sStoreName is not reassigned in this method, so each row's StoreName is an empty
                // string.
                string sStoreName = "";
                List<Included_Files> lstParam = new List<Included_Files>();
                // The loop walks over a copy of the list, so changes made to lstSource during the
                // loop cannot break the foreach.
                lstParam.AddRange(lstSource);

                using (SqlConnection con = new SqlConnection(DBConn.ConnectionString))
                {
                    string sQuery = "";
                    // This overwrites the shared strTableName field and does not reset it, so
                    // later inserts also go to Catalog_Temp.
                    if (bCatalogTemp)
                        strTableName = "[Catalog_Temp]";

                    if (bMillion)
                    {
                        // Only the table name is joined into the SQL text. Every value goes
                        // through an @ parameter.
                        sQuery = "INSERT INTO " + strTableName + "(DateStamp, SetNameID, Extension, [File], Attributes, [Filename], StoreName, OrigSize, EncryptMethod,  BackupLocation, ModifiedDate, ProcessStage, [SubFolder], [Patch], [FullPFolder], [StoreMethod], [DependentFolder], [DependentSN], [Status], [TrfResult], [PrepSize], [PrepResult])  VALUES (@DateStamp, @SetNameID, @Extension, @File, @Attributes, @Filename, @StoreName, @OrigSize, @EncryptMethod,  @BackupLocation, @ModifiedDate, @ProcessStage, @SubFolder, @Patch, @FullPFolder, @StoreMethod, @DependentFolder, @DependentSN, @Status, @TrfResult, @PrepSize, @PrepResult)";
                    }
                    else
                    {
                        sQuery = "INSERT INTO " + strTableName + "(DateStamp, SetNameID, Extension, [File], Attributes, [Filename], StoreName, OrigSize, EncryptMethod,  BackupLocation, ModifiedDate, ProcessStage, SubFolder, Patch, FullPFolder, StoreMethod, DependentFolder, DependentSN)  VALUES (@DateStamp, @SetNameID, @Extension, @File, @Attributes, @Filename, @StoreName, @OrigSize, @EncryptMethod,  @BackupLocation, @ModifiedDate, @ProcessStage, @SubFolder, @Patch, @FullPFolder, @StoreMethod, @DependentFolder, @DependentSN)";
                    }

                    con.Open();
                    try
                    {
                        foreach (Included_Files fileIncl in lstParam)
                        {
                            using (SqlCommand cmd = new SqlCommand(sQuery, con))
                            {
                                try
                                {
                                    // This gives month/day/year with a 12-hour clock and an AM/PM
                                    // marker, the same under every culture.
                                    cmd.Parameters.AddWithValue("@DateStamp", DateTime.Now.ToString("MM/dd/yyyy h:mm:ss tt", CultureInfo.InvariantCulture));
                                    cmd.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                                    cmd.Parameters.AddWithValue("@Extension", BackupSet_Info.Next_Extension);
                                    // The File column gets the path in upper case, while @Filename
                                    // below keeps the original casing.
                                    cmd.Parameters.AddWithValue("@File", fileIncl.Filepath.ToUpper());
                                    cmd.Parameters.AddWithValue("@Attributes", Preferences.EncryptPW.ToString());
                                    cmd.Parameters.AddWithValue("@Filename", fileIncl.Filepath);
                                    try
                                    {
                                        cmd.Parameters.AddWithValue("@StoreName", sStoreName.ToString());
                                    }
                                    catch (Exception ex)
                                    {
                                        cmd.Parameters.AddWithValue("@StoreName", "ERROR" + Counter.Files_Inserted.ToString() + ".rbx");
                                        log.WriteLog("StoreName Error - " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
                                    }
                                    cmd.Parameters.AddWithValue("@OrigSize", fileIncl.FileSize);
                                    if (bMillion)
                                    {
                                        cmd.Parameters.AddWithValue("@EncryptMethod", 1);
                                    }
                                    else
                                    {
                                        cmd.Parameters.AddWithValue("@EncryptMethod", iEncryptionMethod);
                                    }
                                    cmd.Parameters.AddWithValue("@BackupLocation", Sch_Prop.BackupLocation);
                                    cmd.Parameters.AddWithValue("@ModifiedDate", fileIncl.ModifiedDate.ToString("MM/dd/yyyy h:mm:ss tt", CultureInfo.InvariantCulture));
                                    if (bMillion)
                                    {
                                        cmd.Parameters.AddWithValue("@ProcessStage", "4");
                                    }
                                    else
                                    {
                                        cmd.Parameters.AddWithValue("@ProcessStage", "0");
                                    }
                                    // The subfolder gets a leading slash, so a Next_SubFolder of
                                    // "S001" is stored as "/S001".
                                    cmd.Parameters.AddWithValue("@SubFolder", "/" + BackupSet_Info.Next_SubFolder);
                                    cmd.Parameters.AddWithValue("@Patch", 0);
                                    cmd.Parameters.AddWithValue("@FullPFolder", "Full");
                                    cmd.Parameters.AddWithValue("@StoreMethod", 1);
                                    cmd.Parameters.AddWithValue("@DependentFolder", "");
                                    cmd.Parameters.AddWithValue("@DependentSN", "");
                                    if (bMillion)
                                    {
                                        cmd.Parameters.AddWithValue("@Status", 2);
                                        cmd.Parameters.AddWithValue("@TrfResult", 0);
                                        cmd.Parameters.AddWithValue("@PrepSize", fileIncl.FileSize);
                                        cmd.Parameters.AddWithValue("@PrepResult", 0);
                                    }
                                    // The lock covers the insert and both counter updates
                                    // together. Bytes_Inserted is a read-modify-write, so it needs
                                    // the lock in addition to the Interlocked increment.
                                    lock (this)
                                    {
                                        cmd.ExecuteNonQuery();
                                        Interlocked.Increment(ref Counter.Files_Inserted);
                                        Counter.Bytes_Inserted = Counter.Bytes_Inserted + fileIncl.FileSize;
                                    }
                                    log.WriteLog("Inserted File(" + Counter.Files_Inserted.ToString() + ") - " + fileIncl.Filepath, LOG0, SESSION_LOG, "");
                                }
                                catch (Exception ex)
                                {
                                    // A failed insert is logged and the loop goes on to the next
                                    // file. The counters leave that file out because they change
                                    // only after ExecuteNonQuery succeeds.
                                    log.WriteLog("Error - " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
                                }
                                finally
                                {
                                    cmd.Dispose();
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                    finally
                    {
                        con.Close();
                        con.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Error - " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
            }
        }

        /// <summary>
        /// Walks lstFinalList and calls StoreNameCreate for each file with its path, the
        /// upper-cased extension and a running sequence number taken from Counter.Files_Scanned.
        /// The try surrounds the whole loop, so one exception stops the remaining files.
        /// </summary>
        private void gen_StoreName()
        {
            try
            {
                foreach (Included_Files inclFile in lstFinalList)
                {
                    GenerateStoreName gen = new GenerateStoreName();
                    // Numbering starts at 1. With Files_Scanned at 0 and three files, the numbers
                    // passed are 1, 2 and 3, and the counter ends at 4.
                    if (Counter.Files_Scanned == 0)
                    {
                        Counter.Files_Scanned = 1;
                    }
                    gen.StoreNameCreate(inclFile.Filepath.ToString(), BackupSet_Info.Next_Extension.ToUpper(), Counter.Files_Scanned, 3, 0, "Files");
                    Counter.Files_Scanned++;
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Error(gen_StoreName) - " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
            }
        }

        /// <summary>
        /// Handles each file for the plain copy-to-disk case: it makes sure the destination
        /// subfolder exists, adds the file to the transfer totals, logs it and resets its archive
        /// bit. When a file fails, its ProcessStage is set back to "0".
        /// </summary>
        private void NoEnc_NoComp(List<Included_Files> lstSource)
        {
            // ---------------------------------- //
            //   Encryption  : NO
            //   Compression : NO
            //   Copy2Disk   : YES
            // ---------------------------------- //
            try
            {
                List<Included_Files> lstParam = new List<Included_Files>();
                lstParam.AddRange(lstSource);

                foreach (Included_Files inclFile in lstParam)
                {
                    try
                    {
                        // The target folder is Copy2Disk_Path joined through AppendBS with the
                        // set's next subfolder. The existence check runs for every file, but it
                        // creates the folder only once.
                        if (!Directory.Exists(AppendBS(Sch_Prop.Copy2Disk_Path) + BackupSet_Info.Next_SubFolder))
                        {
                            Directory.CreateDirectory(AppendBS(Sch_Prop.Copy2Disk_Path) + BackupSet_Info.Next_SubFolder);
                        }
                        // The totals are raised before ResetArchieveBit. A file whose bit reset
                        // throws is therefore counted as transferred and also has its stage reset
                        // in the catch.
                        intTotalFilesTransferred++;
                        lngTraTotOrigSize += inclFile.FileSize;
                        log.WriteLog("NoEnc_NoComp - FilePath : " + inclFile.Filepath.ToString(), LOG0, SESSION_LOG,"");
                        this.ResetArchieveBit(inclFile.Filepath.ToString());
                    }
                    catch (Exception ex)
                    {
                        string sQuery = "";
                        log.WriteLog("Error(NoEnc_NoComp) - " + ex.Message.ToString(), LOG0, SESSION_LOG,"");
                        // DB_Type 1 selects the SQL Server update, and any other value uses OLE
                        // DB. Both receive an empty query string, the file path, the extension and
                        // stage "0".
                        if (DBConn.DB_Type == 1)
                        {
                            this.UpdateProcessStage_SQL(sQuery.ToString(), inclFile.Filepath.ToString(), BackupSet_Info.Next_Extension.ToString(), "0");
                        }
                        else
                        {
                            this.UpdateProcessStage_OLDB(sQuery.ToString(), inclFile.Filepath.ToString(), BackupSet_Info.Next_Extension.ToString(), "0");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Error(NoEnc_NoComp) - " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
            }
        }

        /// <summary>
        /// Returns an empty string for every value of intType.
        /// </summary>
        public string BackupTypeDescription(int intType)
        {
            return "";
        }

        /// <summary>
        /// Rebuilds Exceptions.ini in the client folder from the BackupAuditLog rows of the current
        /// set and extension, then opens it in Notepad. When the query returns null or no rows, it
        /// opens the backup log instead.
        /// </summary>
        public void get_Exception_Info()
        {
            int iCnt = 0;
            DataTable dtExp = new DataTable();
            string strExcepFile = AppendBS(gsClientPath) + "Exceptions.ini";
            INIFile iniFile = new INIFile(strExcepFile);
            try
            {
                if (File.Exists(strExcepFile))
                {
                    // The old file is deleted first, so the INI holds only this run's entries and
                    // not sections left over from earlier runs.
                    File.Delete(strExcepFile);
                }

                // SetNameID is joined in as an unquoted number. The extension has every "/"
                // removed and its quotes doubled for the SQL literal, so "/A1'" becomes A1''.
                dtExp = RBScanningDAL.get_Data("SELECT [ID], [DateStamp], [Filename], [Exception], [ExcepCode] FROM [BackupAuditLog] WHERE [SetNameID]=" + BackupSet_Info.SetNameID + " AND [Extension]='" + BackupSet_Info.Next_Extension.Replace("/", "").Replace("'", "''") + "'", "BackupAuditLog");
                if (dtExp != null)
                {
                    if (dtExp.Rows.Count > 0)
                    {
                        for (int iRecord = 0; iRecord < dtExp.Rows.Count; iRecord++)
                        {
                            iCnt++;
                            // Each row becomes a section named Excp1, Excp2 and so on, numbered
                            // from 1, with Filename, Error Code and Message keys.
                            iniFile.IniWriteValue("Excp" + iCnt, "Filename", dtExp.Rows[iRecord]["Filename"].ToString());
                            iniFile.IniWriteValue("Excp" + iCnt, "Error Code", dtExp.Rows[iRecord]["ExcepCode"].ToString());
                            iniFile.IniWriteValue("Excp" + iCnt, "Message", dtExp.Rows[iRecord]["Exception"].ToString());
                        }
                    }
                    // The count is tested again outside the loop so that a result with no rows
                    // shows the backup log rather than an empty INI.
                    if (dtExp.Rows.Count > 0)
                    {
                        Process.Start("notepad.exe", strExcepFile);
                    }
                    else
                    {
                        Process.Start("notepad.exe", LogWriter.BACKUP_LOG_PATH);
                    }
                }
                else
                {
                    Process.Start("notepad.exe", LogWriter.BACKUP_LOG_PATH);
                }
                try
                {
                    dtExp.Dispose();
                }
                catch (Exception ex)
                {
                }
                iniFile = null;
            }
            catch (Exception e)
            {
                // Any exception, whether from the query, the INI writes or the delete, still opens
                // the backup log for the user and is then logged at LOG3.
                Process.Start("notepad.exe", LogWriter.BACKUP_LOG_PATH);
                log.WriteLog("Error(get_Exception_Info) - " + e.Message.ToString(), LOG3, SESSION_LOG, "S");
            }
            dtExp = null;
        }
    }
}
