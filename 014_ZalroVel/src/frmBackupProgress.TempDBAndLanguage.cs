/*
 * Cleans up temporary SQL Server databases left by backup preparation, picks the next prepared
 * item to transfer for the current backup set, and localizes the progress form's captions.
 * Drop_SQLTempDB finds databases by a name pattern and hands each one to PurgeDatabase.
 * PurgeDatabase repeats CheckDatabaseExists, MakeDatabaseOnline and DropDatabase, and each of
 * those opens its own connection from DBConn.ConnectionString; afterwards the BTemp tracking table
 * is emptied. ST_TempdbNameforTransfer reads either BTemp or DBNames, depending on
 * BackupSetUp_INI_Info.IsSQLTempDatabase, and stores the row's status in ST_PrepStatus; when
 * nothing is left and preparation is done, it sets the transfer flags once and calls
 * CallSyncProcess. Errors are logged rather than thrown to callers.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using ZalroVel;
using System.Threading;
using System.Runtime.InteropServices;
using System.IO;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using System.Net.Mail;
using Microsoft.Win32;
using Xceed.Zip;
using System.Runtime.InteropServices.ComTypes;

namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        /// <summary>
        /// Drops each distinct database named in BTemp's DBName column, then empties BTemp. Names
        /// are bracket-quoted with ] doubled, so a name a]b becomes [a]]b]. The loop and the DELETE
        /// share one try, so an exception from any drop stops the remaining drops, skips clearing
        /// BTemp, and is only logged with tag T.
        /// </summary>
        private void Drop_SQLTempDB_OLD()
        {
            try
            {
                string sqlQuery = "SELECT Distinct(DBName) FROM [BTemp]";

                DataTable dt_BTemp = Get_Data(sqlQuery);

                // A null or empty result skips the drops, but BTemp is still cleared below.
                if (dt_BTemp != null && dt_BTemp.Rows.Count > 0)
                {
                    for (int i = 0; i < dt_BTemp.Rows.Count; i++)
                    {
                        string sName = Convert.ToString(dt_BTemp.Rows[i]["DBName"]);
                        // Convert.ToString turns a DBNull cell into an empty string, so null names
                        // are skipped here along with empty ones.
                        if (!string.IsNullOrEmpty(sName))
                        {
                            sqlQuery = "DROP DATABASE [" + sName.Replace("]", "]]") + "]";
                            Set_Data(sqlQuery);
                        }
                    }
                }

                string sqlDelete = "DELETE FROM [BTemp]";
                Set_Data(sqlDelete);
            }
            catch (Exception ex)
            {
                log.WriteLog("Error(Drop_SQLTempDB) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "T");
            }
        }

        public bool CheckDatabaseExists(string database)
        {
            string sqlCreateDBQuery;
            SqlConnection sqlConnection = new SqlConnection(DBConn.ConnectionString);
            sqlCreateDBQuery = "SELECT * FROM master.dbo.sysdatabases WHERE [name] = @name";
            bool returnVal;
            SqlCommand sqlCmd = new SqlCommand(sqlCreateDBQuery, sqlConnection);
            sqlCmd.Parameters.AddWithValue("@name", database);
            try
            {
                sqlConnection.Open();
                // Only the presence of a matching row matters; no column is read.
                returnVal = sqlCmd.ExecuteReader().HasRows;
            }
            catch (Exception e)
            {
                returnVal = false;
                log.WriteLog("Excp(CheckDatabaseExists) - " + e.Message.ToString(), LOG0, SESSION_LOG, "");
            }
            // Close and Dispose run on both the success and failure paths, and their own
            // exceptions are swallowed so that the value settled in the first try is still
            // returned.
            try
            {
                sqlConnection.Close();
                sqlCmd.Dispose();
            }
            catch (Exception)
            {
            }
            return returnVal;
        }

        /// <summary>
        /// Brings the named database online with ALTER DATABASE ... SET ONLINE. The name is wrapped
        /// in double quotes with embedded quotes doubled, so a"b becomes "a""b"; this quoting
        /// relies on QUOTED_IDENTIFIER being on for the session. Failures are only logged and
        /// nothing is returned, so PurgeDatabase goes on to the drop either way.
        /// </summary>
        public void MakeDatabaseOnline(string database)
        {
            string sqlCreateDBQuery;
            SqlConnection sqlConnection = new SqlConnection(DBConn.ConnectionString);
            sqlCreateDBQuery = "ALTER DATABASE \"" + database.Replace("\"", "\"\"") + "\" SET ONLINE" + "";
            SqlCommand sqlCmd = new SqlCommand(sqlCreateDBQuery, sqlConnection);
            try
            {
                sqlConnection.Open();
                sqlCmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                log.WriteLog("Excp(MakeDatabaseOnline) - " + e.Message.ToString(), LOG0, SESSION_LOG, "");
            }
            try
            {
                sqlConnection.Close();
                sqlCmd.Dispose();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Drops the named database and returns true only when the whole batch runs without an
        /// exception; any failure returns false and is logged. The name uses the same double-quote
        /// escaping as MakeDatabaseOnline.
        /// </summary>
        public bool DropDatabase(string database)
        {

            string sqlCreateDBQuery;
            SqlConnection sqlConnection = new SqlConnection(DBConn.ConnectionString);
            string sQuotedName = database.Replace("\"", "\"\"");
            // The order inside the batch matters: DROP DATABASE fails while other sessions use the
            // database, so SINGLE_USER WITH ROLLBACK IMMEDIATE first rolls back and disconnects
            // them, and then the drop runs in the same batch.
            sqlCreateDBQuery = "ALTER DATABASE \"" + sQuotedName + "\" SET SINGLE_USER WITH ROLLBACK IMMEDIATE; " +
                                  "DROP DATABASE \"" + sQuotedName + "\"";
            bool returnVal;

            SqlCommand sqlCmd = new SqlCommand(sqlCreateDBQuery, sqlConnection);
            try
            {
                sqlConnection.Open();
                sqlCmd.ExecuteNonQuery();
                returnVal = true;
            }
            catch (Exception e)
            {
                returnVal = false;
                log.WriteLog("Excp(DropDatabase) - " + e.Message.ToString(), LOG0, SESSION_LOG, "");
            }
            try
            {
                sqlConnection.Close();
                sqlCmd.Dispose();
            }
            catch (Exception)
            {
            }
            return returnVal;
        }

        /// <summary>
        /// Repeats online-then-drop until the database is gone or the retry limit is reached. Trace
        /// with every drop failing: passes run with iCount 0, 1 and 2 and increment it to 3, the
        /// fourth pass tries again and breaks because iCount &gt; 2, so at most four drops are
        /// tried. The called methods catch their own errors, so the catch here is rarely reached
        /// and true is returned whatever the drops achieved.
        /// </summary>
        public bool PurgeDatabase(string database)
        {
            bool returnVal;
            int iCount = 0;

            try
            {
              while(1==1)
                {
                    // Existence is checked again on every pass, so the loop ends as soon as the
                    // database is gone, whoever removed it.
                    if (CheckDatabaseExists(database))
                    {
                        MakeDatabaseOnline(database);
                        if (DropDatabase(database)==true || iCount > 2)
                            break;

                    }
                    else
                    {
                        break;
                    }
                    iCount++;
                }
                returnVal = true;
            }
            catch (Exception e)
            {
                returnVal = false;
                log.WriteLog("Excp(DropDatabase) - " + e.Message.ToString(), LOG0, SESSION_LOG, "");
            }
            return returnVal;
        }

        /// <summary>
        /// Finds every database in sys.databases whose name matches the LIKE pattern, where _
        /// matches any one character and % any run of characters, and purges each through
        /// PurgeDatabase. Each name is logged with tag S before the attempt. Names come from the
        /// server itself rather than from BTemp, and BTemp is cleared afterwards whatever the
        /// purges achieved.
        /// </summary>
        private void Drop_SQLTempDB()
        {
            try
            {
                string sqlQuery = "SELECT [Name] FROM sys.databases WHERE [Name] LIKE 'B_%_SOLLAVAN_%'";

                DataTable dt_BTemp = Get_Data(sqlQuery);

                if (dt_BTemp != null && dt_BTemp.Rows.Count > 0)
                {
                    for (int i = 0; i < dt_BTemp.Rows.Count; i++)
                    {
                        string sName = Convert.ToString(dt_BTemp.Rows[i]["Name"]);

                        log.WriteLog("Deleting old Database's => Database Name : " + sName, LOG0, SESSION_LOG, "S");

                        // Null or empty names are logged above but not purged.
                        if (!string.IsNullOrEmpty(sName))
                        {
                            PurgeDatabase(sName);
                        }
                    }
                }

                // Runs only when no exception escaped the loop; PurgeDatabase handles its own
                // errors, so a failed purge does not prevent this.
                string sqlDelete = "DELETE FROM [BTemp]";
                Set_Data(sqlDelete);
            }
            catch (Exception ex)
            {
                log.WriteLog("Error(Drop_SQLTempDB) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "T");
            }
        }

        /// <summary>
        /// Returns the next prepared item to transfer for the current set and extension, or an
        /// empty string when none is ready or an error occurs. In SQL temp-database mode it returns
        /// a table name and stores the database and table names in BackupSetUp_INI_Info; in the
        /// other mode it returns a database name from DBNames. In both modes ST_PrepStatus receives
        /// the chosen row's Status.
        /// </summary>
        private string ST_TempdbNameforTransfer()
        {
            log.WriteLog("Calling ST_TempdbNameforTransfer()..", LOG3, SESSION_LOG, "T");
            string sqlQuery = "";
            try
            {
                DataTable dt_BTemp = new DataTable();

                // The INI setting selects the data source: BTemp through RBScanningDAL, or DBNames
                // through Select_DBTemp.
                if (BackupSetUp_INI_Info.IsSQLTempDatabase)
                {
                    // Takes only the first row with status 2 or 1, lowest SNo first. SetNameID is
                    // concatenated as is, while Next_Extension has single quotes doubled, so an
                    // extension O'B is sent as 'O''B'.
                    sqlQuery = "Select Top 1 DBName, TableName, [Status] " +
                                "from BTemp Where [Status] In (2, 1) And SetID = " + BackupSet_Info.SetNameID + " And Extension = '" + Convert.ToString(BackupSet_Info.Next_Extension).Replace("'", "''") + "' Order By SNo Asc";

                    log.WriteLog("BatchPrepration-strQuery = " + sqlQuery.ToString(), LOG3, SESSION_LOG, "P");
                    log.WriteLog("BatchPrepration-Invoke Select querying...", LOG3, SESSION_LOG, "P");

                    dt_BTemp = RBScanningDAL.get_Data(sqlQuery, "BTemp");

                    log.WriteLog("ST_TempdbNameforTransfer() -- IsPrepCompleted : " + IsPrepCompleted.ToString(), LOG3, SESSION_LOG, "T");
                    log.WriteLog("ST_TempdbNameforTransfer() -- IsScanCompleted : " + IsScanCompleted.ToString(), LOG3, SESSION_LOG, "T");
                    log.WriteLog("ST_TempdbNameforTransfer() -- isFBChecked : " + isFBChecked.ToString(), LOG3, SESSION_LOG, "T");
                    log.WriteLog("ST_TempdbNameforTransfer() -- isTransCompleted : " + isTransCompleted.ToString(), LOG3, SESSION_LOG, "T");

                    if (dt_BTemp != null && dt_BTemp.Rows.Count > 0)
                    {
                        // Both names are stored before returning so later steps can address this
                        // item's database and table.
                        ST_PrepStatus = dt_BTemp.Rows[0]["Status"].ToString();
                        BackupSetUp_INI_Info.ST_SqlTempDatabaseName = dt_BTemp.Rows[0]["DBName"].ToString();
                        BackupSetUp_INI_Info.ST_SqlTempTableName = dt_BTemp.Rows[0]["TableName"].ToString();
                        return dt_BTemp.Rows[0]["TableName"].ToString();
                    }
                    else
                    {
                        // The two branches below differ only in the log line; either way, an empty
                        // result means nothing is ready now.
                        if (string.IsNullOrEmpty(BackupSetUp_INI_Info.ST_SqlTempDatabaseName))
                        {
                            log.WriteLog("ST_TempdbNameforTransfer() -- sTempDBName : " + BackupSetUp_INI_Info.ST_SqlTempDatabaseName, LOG3, SESSION_LOG, "T");
                            // With no rows left and preparation complete, transfer counts as
                            // finished. isTransCompleted guards the block, so intTotalDBFiles is
                            // reset to 0 and CallSyncProcess runs only once across repeated calls;
                            // while preparation is still running, the empty string just means
                            // nothing is ready yet.
                            if (IsPrepCompleted == true)
                            {
                                ST_TransCompleted = true;

                                if (isTransCompleted == false)
                                {
                                    intTotalDBFiles = 0;
                                    isTransCompleted = true;
                                    CallSyncProcess();
                                }
                            }
                            return "";
                        }
                        else
                        {
                            if (IsPrepCompleted == true)
                            {
                                ST_TransCompleted = true;

                                if (isTransCompleted == false)
                                {
                                    intTotalDBFiles = 0;
                                    isTransCompleted = true;
                                    CallSyncProcess();
                                }
                            }
                            return "";
                        }
                    }
                }
                else
                {
                    // Status is compared as text, and the descending order puts a status 2 row
                    // ahead of status 1 rows; the first row is used.
                    sqlQuery = "Select DBName, Status from DBNames WHERE [SetNameID] = " + BackupSet_Info.SetNameID + " AND [Extension] = '" + Convert.ToString(BackupSet_Info.Next_Extension).Replace("'", "''") + "' AND Status In ('2', '1') ORDER BY Status Desc";

                    dt_BTemp = Select_DBTemp(sqlQuery);

                    log.WriteLog("ST_TempdbNameforTransfer() -- IsPrepCompleted : " + IsPrepCompleted.ToString(), LOG3, SESSION_LOG, "T");
                    log.WriteLog("ST_TempdbNameforTransfer() -- IsScanCompleted : " + IsScanCompleted.ToString(), LOG3, SESSION_LOG, "T");
                    log.WriteLog("ST_TempdbNameforTransfer() -- isFBChecked : " + isFBChecked.ToString(), LOG3, SESSION_LOG, "T");
                    log.WriteLog("ST_TempdbNameforTransfer() -- isTransCompleted : " + isTransCompleted.ToString(), LOG3, SESSION_LOG, "T");

                    if (dt_BTemp != null && dt_BTemp.Rows.Count > 0)
                    {

                        // ItemArray positions follow the SELECT list: index 0 is DBName and index
                        // 1 is Status.
                        ST_PrepStatus = dt_BTemp.Rows[0].ItemArray[1].ToString();
                        return dt_BTemp.Rows[0].ItemArray[0].ToString();
                    }
                    else
                    {
                        // sTempDBName only decides whether the name is logged; both branches then
                        // act alike.
                        if (string.IsNullOrEmpty(sTempDBName))
                        {
                            log.WriteLog("ST_TempdbNameforTransfer() -- sTempDBName : " + sTempDBName, LOG3, SESSION_LOG, "T");
                            if (IsPrepCompleted == true)
                            {
                                ST_TransCompleted = true;

                                if (isTransCompleted == false)
                                {
                                    intTotalDBFiles = 0;
                                    isTransCompleted = true;
                                    CallSyncProcess();
                                    // In this mode, the single sync call is followed by deleting
                                    // this set's transfer database files.
                                    DeleteTempDBforTransfers();
                                }
                            }
                            return "";
                        }
                        else
                        {
                            if (IsPrepCompleted == true)
                            {
                                ST_TransCompleted = true;

                                if (isTransCompleted == false)
                                {
                                    intTotalDBFiles = 0;
                                    isTransCompleted = true;
                                    CallSyncProcess();
                                    DeleteTempDBforTransfers();
                                }
                            }
                            return "";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The message is lowercased and matched against three fragments; only a match is
                // kept in sScan_DBError and written to the session info, while other errors are
                // just logged. Every error path returns an empty string.
                if (ex.Message.ToString().ToLower().Contains("system resource exceeded") ||
                        ex.Message.ToString().ToLower().Contains("unspecified error") ||
                        ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                    sScan_DBError = ex.Message.ToString();
                    this.WriteBackupErrorinSessioninfo(sScan_DBError);
                }

                log.WriteLog("Excp(ST_TempdbNameforTransfer) => " + ex.Message.ToString(), LOG0, BACKUP_LOG, "T");
                return "";
            }
        }

        /// <summary>
        /// Builds the culture file path by joining DBConn.DB_Path (or the application startup path
        /// when DB_Path is empty), a Culture folder, the culture name and .ini. It then moves
        /// labels for the selected culture and loads captions.
        /// </summary>
        private void Loadlanguagesettings()
        {
            string strcultValue = string.Empty;
            try
            {
               
                strCultureLoc = string.IsNullOrEmpty(DBConn.DB_Path) ? (AppendBS(Application.StartupPath) + AppendBS("Culture") + RKey.strCulture) : (AppendBS(DBConn.DB_Path) + AppendBS("Culture") + RKey.strCulture);
                strCultureLoc = strCultureLoc + ".ini";
                // Each culture sets its own x offsets while the y values stay fixed at 244, 336
                // and 342, so only horizontal placement changes. A culture not listed here keeps
                // the designer positions.
                switch (RKey.strCulture)
                {
                    case "English US":
                        {
                            lblSelected.Location = new System.Drawing.Point(77, 244);
                            lblPrepared.Location = new System.Drawing.Point(289, 244);
                            lblTransferred.Location = new System.Drawing.Point(495, 244);
                            StatuslblTime.Location = new System.Drawing.Point(514, 336);
                            lblresmon.Location = new System.Drawing.Point(471, 342);
                        }
                        break;
                    case "French (Canadian)":
                        {
                            lblSelected.Location = new System.Drawing.Point(89, 244);
                            lblPrepared.Location = new System.Drawing.Point(291, 244);
                            lblTransferred.Location = new System.Drawing.Point(506, 244);
                            StatuslblTime.Location = new System.Drawing.Point(491, 336);
                            lblresmon.Location = new System.Drawing.Point(439, 342);
                        }
                        break;
                    case "German":
                        {
                            lblSelected.Location = new System.Drawing.Point(74, 244);
                            lblPrepared.Location = new System.Drawing.Point(299, 244);
                            lblTransferred.Location = new System.Drawing.Point(497, 244);
                            StatuslblTime.Location = new System.Drawing.Point(495, 336);
                            lblresmon.Location = new System.Drawing.Point(468, 342);
                        }
                        break;
                    case "Hungarian":
                        {
                            lblSelected.Location = new System.Drawing.Point(75, 244);
                            lblPrepared.Location = new System.Drawing.Point(282, 244);
                            lblTransferred.Location = new System.Drawing.Point(529, 244);
                            StatuslblTime.Location = new System.Drawing.Point(527, 336);
                            lblresmon.Location = new System.Drawing.Point(485, 342);
                        }
                        break;
                    case "Italian":
                        {
                            lblSelected.Location = new System.Drawing.Point(75, 244);
                            lblPrepared.Location = new System.Drawing.Point(288, 244);
                            lblTransferred.Location = new System.Drawing.Point(508, 244);
                            StatuslblTime.Location = new System.Drawing.Point(502, 336);
                            lblresmon.Location = new System.Drawing.Point(490, 342);
                        }
                        break;
                    case "Portuguese":
                        {
                            lblSelected.Location = new System.Drawing.Point(75, 244);
                            lblPrepared.Location = new System.Drawing.Point(288, 244);
                            lblTransferred.Location = new System.Drawing.Point(501, 244);
                            StatuslblTime.Location = new System.Drawing.Point(484, 336);
                            lblresmon.Location = new System.Drawing.Point(462, 342);
                        }
                        break;
                    case "Spanish (Spanish)":
                        {
                            lblSelected.Location = new System.Drawing.Point(70, 244);
                            lblPrepared.Location = new System.Drawing.Point(288, 244);
                            lblTransferred.Location = new System.Drawing.Point(501, 244);
                            StatuslblTime.Location = new System.Drawing.Point(484, 336);
                            lblresmon.Location = new System.Drawing.Point(462, 342);
                        }
                        break;
                    case "Swedish":
                        {
                            lblSelected.Location = new System.Drawing.Point(94, 244);
                            lblPrepared.Location = new System.Drawing.Point(298, 244);
                            lblTransferred.Location = new System.Drawing.Point(510, 244);
                            StatuslblTime.Location = new System.Drawing.Point(508, 336);
                            lblresmon.Location = new System.Drawing.Point(471, 342);
                        }
                        break;
                }
                // English US never reads a file and keeps the designer captions. Other cultures
                // read each caption from section frmZalroVel, with the English text as the default
                // for a missing key.
                if (RKey.strCulture != "English US")
                {
                    ini_Culture = new INIFile(strCultureLoc);
                    // When the INIFile path is null, the hard-coded English captions below are
                    // used instead of file values.
                    if (ini_Culture.path != null)
                    {
                        lblBackupSet.Text = ini_Culture.IniReadValue("frmZalroVel", "lblBackupSet", "Backup Set");
                        lblSelected.Text = ini_Culture.IniReadValue("frmZalroVel", "lblSelected", "Selected");
                        lblPrepared.Text = ini_Culture.IniReadValue("frmZalroVel", "lblPrepared", "Prepared");
                        lblTransferred.Text = ini_Culture.IniReadValue("frmZalroVel", "lblTransferred", "Transferred");
                        btnClose.Text = ini_Culture.IniReadValue("frmZalroVel", "btnClose", "Close");
                        chkCloseBackupFinish.Text = ini_Culture.IniReadValue("frmZalroVel", "chkCloseBackupFinish", "Close when backup finishes");
                        lblProgressVal.Text = ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt9", "Completed");

                        lblresmon.Text = ini_Culture.IniReadValue("frmZalroVel", "RM0", "Resource Monitor");
                        lblcpuusage.Text = ini_Culture.IniReadValue("frmZalroVel", "RM1", "CPU Utilization");
                        // The " (%)" suffix is appended after reading, so the translated value
                        // holds only the words.
                        lblcputres.Text = ini_Culture.IniReadValue("frmZalroVel", "RM2", "Cpu threshold") + " (%)";
                        lblmemmoryusage.Text = ini_Culture.IniReadValue("frmZalroVel", "RM4", "Memory Utilization");
                        lblMemtres.Text = ini_Culture.IniReadValue("frmZalroVel", "RM5", "Memory threshold") + " (%)";
                        // One translated value serves both Overall labels.
                        strcultValue = ini_Culture.IniReadValue("frmZalroVel", "RM3", "Overall");
                        lbloverallmem.Text = strcultValue;
                        lbloverallcpu.Text = strcultValue;
                        lblprocHeader.Text = ini_Culture.IniReadValue("frmZalroVel", "RM8", "Process Name");
                        lblmemoryheader.Text = ini_Culture.IniReadValue("frmZalroVel", "RM10", "Memory");
                        lblCpuheader.Text = ini_Culture.IniReadValue("frmZalroVel", "RM9", "CPU");
                        // Returning here skips the English fallback that follows.
                        return;
                    }
                    lblBackupSet.Text = "Backup Set";
                    lblSelected.Text = "Selected";
                    lblPrepared.Text = "Prepared";
                    lblTransferred.Text = "Transferred";
                    btnClose.Text = "Close";
                    chkCloseBackupFinish.Text = "Close when backup finishes";
                    lblProgressVal.Text = "Completed";

                    lblresmon.Text = "Resource Monitor";
                    lblcpuusage.Text = "CPU Utilization";
                    lblcputres.Text = "Cpu threshold (%)";
                    lblmemmoryusage.Text = "Memory Utilization";
                    lblMemtres.Text = "Memory threshold (%)";
                    strcultValue = "Overall";
                    lbloverallmem.Text = strcultValue;
                    lbloverallcpu.Text = strcultValue;
                    lblprocHeader.Text = "Process Name";
                    lblmemoryheader.Text = "Memory";
                    lblCpuheader.Text = "CPU";

                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(Loadlanguagesettings()) => " + ex.Message.ToString(), LOG0, BACKUP_LOG, "");
                // Logs which culture file was being used when the failure happened.
                log.WriteLog("Loadlanguagesettings() : strCultureLoc : " + strCultureLoc.ToString(), LOG0, BACKUP_LOG, "");
            }
        }

        /// <summary>
        /// Deletes this set's transfer database files from DBConn.DB_Path joined with
        /// sTrans_DB_Folder, matching SetNameID_Next_Extension_backup_*.mdb. For example, SetNameID
        /// 5 and Next_Extension 3 give the pattern 5_3_backup_*.mdb. An empty DB_Path or folder
        /// name skips the scan and only logs.
        /// </summary>
        private void DeleteTempDBforTransfers() // DBTemp_Details
        {
            try
            {
                log.WriteLog("DeleteTempDBforTransfers()", LOG3, SESSION_LOG, "T");
                string sDBTemp_Details = "";

                // The per-set details file name is built so it can be excluded from deletion
                // below.
                sDBTemp_Details = "DBTemp_" + BackupSet_Info.SetNameID + "_" + BackupSet_Info.Next_Extension + ".mdb";

                if (!String.IsNullOrEmpty(DBConn.DB_Path))
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(AppendBS(DBConn.DB_Path) + AppendBS(sTrans_DB_Folder));

                    if (!String.IsNullOrEmpty(sTrans_DB_Folder))
                    {
                        foreach (FileInfo file in directoryInfo.GetFiles(BackupSet_Info.SetNameID.ToString() + "_" + BackupSet_Info.Next_Extension.ToString() + "_backup_*.mdb"))
                        {
                            // Names are lowercased before comparing, so the kept names match
                            // regardless of case; any file matching one of them is left in place.
                            if (file.Name.ToLower() == sDBTemp_Details.ToLower() || file.Name.ToLower() == "tempdb.mdb" || file.Name.ToLower() == "dbtemp.mdb" || Path.GetExtension(file.Name.ToLower()) == ".ldb")
                            {
                                //Do Nothing
                            }
                            else
                            {
                                // Each delete is retried every 3 seconds until it succeeds,
                                // logging every failure; the loop does not move on to the next
                                // file until then, so a file that stays locked holds execution
                                // here.
                                while (true)
                                {
                                    try
                                    {
                                        file.Delete();
                                        log.WriteLog("TempDB - " + file.Name.ToString() + " deleted.", LOG2, SESSION_LOG, "T");
                                        break;
                                    }
                                    catch (Exception ex)
                                    {
                                        Thread.Sleep(3000);
                                        log.WriteLog("Excp(DeleteTempDBforTransfers(file.Delete)) => " + ex.Message.ToString(), LOG0, SESSION_LOG, "T");
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        log.WriteLog("sTempDBName value is empty.", LOG0, BACKUP_LOG, "T");
                    }
                }
                else
                {
                    log.WriteLog("DBConn.DB_Path value is empty.", LOG0, BACKUP_LOG, "T");
                }

            }
            catch (Exception ex)
            {
                // Errors from listing files, such as a missing directory making GetFiles throw,
                // end the method here and are logged.
                log.WriteLog("Error(DeleteTempDBforTransfers) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "T");
            }
        }
    }
}
