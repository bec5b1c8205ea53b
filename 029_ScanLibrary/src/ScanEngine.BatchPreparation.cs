/*
 * Reads preparation settings from the registry and runs batch preparation of catalog records on a
 * background task, moving them from a catalog store into a temporary database.
 * StartPreprationThread loads settings into shared fields and the logger, then starts
 * StartPreprationBatch, which opens the temporary database connection, runs BatchPrepration and
 * sets the shared timer flags and PreprationStatus from the outcome. The getDataforBatch_* helpers
 * run one query and return the first table filled, or null. The OLE DB helper retries on certain
 * Jet error messages, and GetCatalogRecordsforBatch uses it to pick the next batch from the
 * Catalog table.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Threading;
using Delimon.Win32.IO;
using Files = System.IO.File;
using Directory = System.IO.Directory;
using DirectoryInfo = System.IO.DirectoryInfo;
using Microsoft.Win32;
using Xceed.Zip;
using Xceed.FileSystem;
using System.Linq;
using System.Threading.Tasks;
using static ScanLibrary.clsLog;

namespace ScanLibrary
{
    public partial class ScanEngine
    {
        /// <summary>
        /// Adds one entry to the m_sASInclude collection and also appends it to the pipe-joined
        /// string m_sASIncludeList. Duplicates are not checked, so adding the same value twice
        /// stores it twice in both.
        /// </summary>
        public void AddtoASInclude(string asInclude)
        {
            clsLog.WriteLog("[Debug Prep] - AddtoASExclude: Begin", 3, 2);
            m_sASInclude.Add(asInclude);
            // The first entry goes in without a separator and later ones get a leading pipe, so
            // adding "a" and then "b" gives "a|b".
            m_sASIncludeList += m_sASIncludeList == string.Empty ? asInclude : "|" + asInclude;
        }

        /// <summary>
        /// Gets and sets FileSelectionMethod directly, with no range check on the value.
        /// </summary>
        public int FileSelection
        {
            get { return FileSelectionMethod; }
            set { FileSelectionMethod = value; }
        }

        /// <summary>
        /// Loads preparation settings from the registry into fields, points every log file at one
        /// shared file, and then starts StartPreprationBatch on a thread-pool task without waiting
        /// for it. Any exception thrown before the task starts is logged, and no preparation runs.
        /// </summary>
        public void StartPreprationThread()
        {
            try
            {
                // Copies the logger settings first so that any WriteLog call during setup uses
                // them. The log level is replaced again further down.
                clsLog.intLogLevel = intLogLevel;
                clsLog.strBackupLog = strBackupLog;
                clsLog.strSessionLog = strSessionLog;
                clsLog.strVersion = strVersion;

                RegistryKey objReg = null;
                // The key is opened with write access. If the first path is missing, the
                // Wow6432Node path is tried. If both are missing, objReg stays null.
                objReg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Quantum Tech, Inc.\Remote Backup\Settings", true);
                if (objReg == null)
                    objReg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Quantum Tech, Inc.\Remote Backup\Settings", true);

                try
                {
                    // GetValue returns null for a missing value, so ToString throws and the catch
                    // applies the default. Each setting below uses the same pattern.
                    strPrepType = objReg.GetValue("PrepType").ToString();
                }
                catch
                {
                    // With no PrepType value the preparation type defaults to "1".
                    strPrepType = "1";
                }

                try
                {
                    // A missing, non-numeric, zero or negative PrepBFiles value all fall back to
                    // iPrepBatch. For example, a stored 0 passes Convert but fails the check
                    // below, and a stored "abc" throws and is caught.
                    BATCH_FILES = Convert.ToInt32(objReg.GetValue("PrepBFiles").ToString());
                    if (BATCH_FILES <= 0)
                        BATCH_FILES = iPrepBatch;
                }
                catch
                {
                    BATCH_FILES = iPrepBatch;
                }

                // From here on the log level comes from inLogLevel rather than the value copied
                // into the logger at the start. It is pushed to clsLog again so later log calls
                // use it.
                intLogLevel = inLogLevel;

                clsLog.intLogLevel = intLogLevel;

                // strNpLog selects the extra debug logging used throughout this class, such as
                // "DB", "DB-Prep", "DB-PrepComp", "Prep", "PrepP" or "True".
                strNpLog = inNPLog;

                try
                {
                    strLogPath = objReg.GetValue("LogFolder").ToString();
                }
                catch
                {
                    // Without a LogFolder value, the log goes to the root of drive C.
                    strLogPath = @"C:\";
                }
                // All seven logger targets are given the same rbPrep.log path, so scan, VSS,
                // prepared and not-prepared messages from this path end up in one file.
                clsLog.strScanLog = AppendBS(strLogPath) + "rbPrep.log";
                clsLog.strVssLog = AppendBS(strLogPath) + "rbPrep.log";
                clsLog.strPrepLog = AppendBS(strLogPath) + "rbPrep.log";
                clsLog.strNotPrepLog = AppendBS(strLogPath) + "rbPrep.log";
                clsLog.strNotTransLog = AppendBS(strLogPath) + "rbPrep.log";
                clsLog.strVssPrepLog = AppendBS(strLogPath) + "rbPrep.log";
                clsLog.strVssNotPrepLog = AppendBS(strLogPath) + "rbPrep.log";

                try
                {
                    // An empty string means no local transfer path is set.
                    strLocalPath = objReg.GetValue("LocalTransferPath").ToString();
                }
                catch
                {
                    strLocalPath = "";
                }

                try
                {
                    // An empty string means no cloud path is set.
                    strCloudPath = objReg.GetValue("CSPath").ToString();
                }
                catch
                {
                    strCloudPath = "";
                }

                string strMBLogSize = string.Empty;
                // Unlike the reads above, this one is not inside its own try. The "0" default
                // covers a missing value but not a null objReg, and a null objReg is handled by
                // the outer catch.
                strMBLogSize = objReg.GetValue("LogSize", "0").ToString();
                if (!string.IsNullOrEmpty(strMBLogSize))
                {
                    int iMBSize;
                    if (int.TryParse(strMBLogSize, out iMBSize))
                    {
                        // Sizes of 50 MB or more are converted from megabytes to bytes. For
                        // example, 100 gives 100 * 1024 * 1024 = 104857600. A value below 50, a
                        // non-numeric value or an empty value uses 52428800 bytes, which is 50 MB.
                        // The "0" default also lands here and gets 50 MB.
                        if (iMBSize >= 50)
                        {
                            clsLog.dblLogSize = (iMBSize) * 1024 * 1024;    // >= 50mb
                        }
                        else
                            clsLog.dblLogSize = 52428800;   // < 50 mb 
                    }
                    else
                        clsLog.dblLogSize = 52428800;   // fails to convert to int
                }
                else
                    clsLog.dblLogSize = 52428800;   // empty

                try
                {
                    // ClientDB is stored as the application folder and is empty when the value is
                    // missing.
                    strAppFolder = objReg.GetValue("ClientDB").ToString();
                }
                catch
                {
                    strAppFolder = "";
                }

                try
                {
                    // Convert.ToInt32 returns 0 for a null object, so a missing DBType gives 0
                    // without reaching the catch. The catch only handles values that cannot be
                    // converted.
                    intDBType = Convert.ToInt32(objReg.GetValue("DBType"));
                }
                catch
                {
                    intDBType = 0;
                }

                try
                {
                    // The four reads share one try with an empty catch. If one value is missing,
                    // every value after it keeps its previous contents. For example, a missing
                    // DBServer still sets sDBDatabase but skips sDBUser and sDBPass.
                    sDBDatabase = objReg.GetValue("DBName").ToString();
                    sDBServer = objReg.GetValue("DBServer").ToString();
                    sDBUser = objReg.GetValue("DBUser").ToString();
                    sDBPass = objReg.GetValue("DBPass").ToString();
                }
                catch
                {    }
          
                // The task is started and not awaited or stored beyond this local, so this method
                // returns at once. StartPreprationBatch catches its own exceptions.
                var strPreparationThreadId = Task.Factory.StartNew(() =>
                {
                    StartPreprationBatch();
                });

            }
            catch (Exception ex)
            {
                // Only failures during setup reach this catch. Errors inside the background task
                // are logged by StartPreprationBatch.
                WriteLog("Error in (StartPreprationThread) Err:" + ex.Message, 0, 1);
            }
        }

        /// <summary>
        /// Runs one preparation pass, but only when PreprationStatus is "Ready", and sets bPrepTmr,
        /// bTransTmr, bIsStartScan, bIsMdbFileProcess and PreprationStatus from the result. In
        /// every path except a pass that is still running, the status ends at "Ready" and bPrepTmr
        /// ends true.
        /// </summary>
        public void StartPreprationBatch()
        {
           
            // Makes sure the temporary database connection is open before any batch work. The SQL
            // connection is checked when IsSQLTempDatabase is set, otherwise the OLE DB one. A
            // failure to connect is only logged, and the method carries on.
            if (IsSQLTempDatabase)
            {
                if (sqlDB.State != ConnectionState.Open)
                {
                    try
                    {
                        Initiate_TempDB_Connection();
                    }
                    catch (Exception ex)
                    {
                        WriteLog("StartPreparation() - Initialize_TempDB_Connection - Error = " + ex.Message.ToString(), 0, 1);
                    }
                }
            }
            else
            {
                // Same connection check as above for the OLE DB temporary database.
                // Initiate_TempDB_Connection is called for both kinds of database.
                if (oleDB.State != ConnectionState.Open)
                {
                    try
                    {                        
                        Initiate_TempDB_Connection();                
                    }
                    catch (Exception ex)
                    {
                        WriteLog("StartPreparation() - Initialize_TempDB_Connection - Error = " + ex.Message.ToString(), 0, 1);
                    }
                }
            }
            

            try
            {
                // This status check makes the method do nothing when a pass is already "Running".
                // In that case only bPrepTmr is set at the end.
                if (PreprationStatus == "Ready")
                {
                    // CallGC runs before each pass starts.
                    CallGC();

                    // bPrepTmr is false while the pass runs and is set back to true on every exit
                    // from this method.
                    bPrepTmr = false;

                    PreprationStatus = "Running";

                    // BatchPrepration decides whether there is batch data to prepare. On false,
                    // the else branch below finishes the pass and closes the OLE DB connections.
                    if (BatchPrepration())
                    {
                        if (!bIsServerTrans)
                        {
                            // Patch details are fetched only when the transfer is not server-side.
                            objDTpatch = GetPatchDetails();
                        }
                        // StartPreparation does the actual work and fills mcPrepSet with prepared
                        // and not-prepared counts. If mcPrepSet stays null, only bPrepTmr is
                        // changed, and the status stays "Running".
                        StartPreparation();

                        if (mcPrepSet != null)
                        {
                            // A missing drive ends the pass at once as completed, with transfer
                            // enabled, before the counts are compared.
                            if (bIsDriveMissing)
                            {
                                bPrepTmr = true;

                                bTransTmr = true;

                                bIsStartScan = false;
                                bIsMdbFileProcess = false;
                                PreprationStatus = "Completed";

                                PreprationStatus = "Ready";

                                return;
                            }


                            // The pass counts as complete once prepared plus not-prepared files
                            // reach the number of files selected. For example, with 100 selected,
                            // 95 prepared and 5 not prepared gives 100 >= 100, so the pass
                            // completes. With 60 prepared and none failed, 60 < 100 and the branch
                            // below is used.
                            if (mcPrepSet.FilesNotPrepared + mcPrepSet.FilesPrepared >= mlngFilesSelected)
                            {
                                // The not-prepared count is kept in mlngFilesNotPrepared for use
                                // after the pass.
                                mlngFilesNotPrepared = mcPrepSet.FilesNotPrepared;

                                // Completion enables both the preparation and transfer flags and
                                // clears the scan and MDB-processing flags. The status passes
                                // through "Completed" to "Ready" so the next call can start a new
                                // pass.
                                bPrepTmr = true;

                                bTransTmr = true;

                                bIsStartScan = false;
                                bIsMdbFileProcess = false;
                                PreprationStatus = "Completed";

                                PreprationStatus = "Ready";
                            }
                            else
                            {
                                try
                                {
                                    // Work is still outstanding here. If arrCompItems exists but
                                    // is empty, the pass is closed with bTransTmr false. If it has
                                    // items, PreprationStatus stays "Running", and later calls
                                    // skip the work until the status is "Ready" again.
                                    if (arrCompItems != null)
                                    {
                                        if (arrCompItems.Count == 0)
                                        {
                                            bPrepTmr = true;
                                            // Unlike the other completion paths, transfer is not
                                            // enabled here.
                                            bTransTmr = false;
                                            bIsStartScan = false;
                                            bIsMdbFileProcess = false;
                                            PreprationStatus = "Completed";

                                            PreprationStatus = "Ready";
                                        }
                                    }
                                }
                                catch(Exception ex)
                                {
                                    // If the arrCompItems check throws, the pass is still closed
                                    // out so the status is not left at "Running".
                                    WriteLog("Excp(StartPreparationBatch()) - ex: " + ex.Message.ToString(), 0, 1);
                                    bTransTmr = false;
                                    bIsStartScan = false;
                                    bIsMdbFileProcess = false;
                                    PreprationStatus = "Completed";

                                    PreprationStatus = "Ready";
                                }
                            }

                            // Each path through mcPrepSet ends with bPrepTmr true.
                            bPrepTmr = true;
                        }
                    }
                    else
                    {
                        // BatchPrepration failed or had nothing to prepare. Both timer flags are
                        // enabled and the status returns to "Ready".
                        bPrepTmr = true;

                        bTransTmr = true;

                        bIsStartScan = false;

                        bIsMdbFileProcess = false;

                        PreprationStatus = "Completed";

                        PreprationStatus = "Ready";

                        // Closing Temp DB Connection
                        if (oleDB.State == ConnectionState.Open)
                        {
                            // Both OLE DB connections are closed and disposed only when they are
                            // open. A connection that is not open is left untouched.
                            oleDB.Close();
                            oleDB.Dispose();
                        }

                        if (oleDB_Main.State == ConnectionState.Open)
                        {
                            oleDB_Main.Close();
                            oleDB_Main.Dispose();
                        }

                        return;
                    }
                }
            }



            catch (Exception ex)
            {
                // Any exception in the pass resets the same flags as a completed pass, so the
                // status never stays "Running" after an error.
                bPrepTmr = true;

                bTransTmr = true;

                bIsStartScan = false;

                bIsMdbFileProcess = false;

                PreprationStatus = "Completed";

                PreprationStatus = "Ready";

                WriteLog("Error in (StartPreprationBatch) Err:" + ex.Message, 0, 1);
            }
            // Runs on every normal exit, including when the status was not "Ready" and when the
            // pass is still running.
            bPrepTmr = true;
        }

        /// <summary>
        /// Prepares the next batch in the temporary Access database and returns whether preparation
        /// can go ahead. For SQL or single-location setups it returns true at once. Otherwise it
        /// inserts catalog rows for the batch and then clears them, and both steps must succeed.
        /// Any exception is logged and gives false.
        /// </summary>
        private bool BatchPrepration()
        {
            string strDBConnString;
            strDBConnString = "";

            try
            {
                // The Jet connection string is built from DBPath_MDB and DBName_MDB. AppendBS is
                // applied to the folder before the file name is added.
                strDBConnString = @"Provider=Microsoft.Jet.Oledb.4.0; Data Source=" + AppendBS(DBPath_MDB) + DBName_MDB + @"; Mode=16";
                // The connection string is stored as the active temporary database string even on
                // the early-return paths below.
                sActiveTempDBConnString = strDBConnString;

                // With a SQL temporary database, no MDB catalog copy is done here.
                if (IsSQLTempDatabase)
                {
                    return true;
                }

                // IsOneLocation also skips the MDB catalog copy.
                if (IsOneLocation)
                {
                    return true;
                }

                // The insert gets the batch size, set ID, transfer database name and scan state.
                // The clear step runs only after a successful insert.
                if (InsertCatalogforPerpBatch_MDB(strDBConnString, BatchCount, SetID, Active_TransDB_Name, DBName_MDB, DBPath_MDB, IsScanCompleted))
                {
                    if (ClearCatalogforPerpBatch_MDB(strDBConnString))
                    {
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
            catch (Exception ex)
            {
                WriteLog("Error in (BatchPrepration) Err: " + ex.Message, 0,1);
                return false;
            }
        }

        //************* Begin getDataforBatch ***************
        private DataTable getDataforBatch_OLDB(string sQuery, string tblName, string sConnString)
        {
            // Runs one query through OLE DB and returns the first table of the filled DataSet, or
            // null when nothing was filled or an error was not retried. Known Jet busy or lock
            // messages are retried with a MDB_DELAY pause, up to MDB_RETRY_COUNT times per
            // counter, and the exception text decides which retry path is used. The DataSet is
            // created once, so a retry fills the same DataSet.
            DataSet dsData;
            dsData = new DataSet();

            DataTable dtData;
            dtData = null;

            // The "DB" debug modes log entry and exit and time the call with the shared swPrepDB
            // stopwatch. Start resumes rather than resets, so the logged time adds to earlier
            // timed calls on that stopwatch, and a caller that also started it is stopped here.
            if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
            {
                WriteLog("Calling getDataforBatch_OLDB() => Begin.", 0, 1);
                swPrepDB.Start();
            }

            // iCounter limits retries that open a fresh connection, and iCounter1 limits retries
            // that go round the inner loop. Both keep their values across all attempts in this
            // call, so the limit is shared by every message that uses the same counter.
            int iCounter;
            iCounter = 0;
            int iCounter1;
            iCounter1 = 0;

            // Outer loop: each pass creates a new connection. It runs again only through continue
            // after a bRetry break or a counted retry in a catch below. Every other path returns.
            while (true)
            {
                try
                {
                    bool bRetry;
                    bRetry = false;

                    using (OleDbConnection conn = new OleDbConnection(sConnString))
                    {
                        // Inner loop: the break after the finally makes one fill the normal case.
                        // The continue statements in the catch send control back here without
                        // creating a new connection.
                        while (true)
                        {
                            // Opens the connection only when it is not already open.
                            if (conn.State != ConnectionState.Open)
                                conn.Open();

                            OleDbDataAdapter adapter;
                            adapter = new OleDbDataAdapter(new OleDbCommand(sQuery, conn));

                            try
                            {
                                adapter.Fill(dsData, tblName);
                            }
                            catch (Exception ex)
                            {
                                // A "placed in a state by user" message waits, counts against
                                // iCounter, sets bRetry and leaves the inner loop so that a new
                                // connection is made. Once the limit is reached it logs and falls
                                // through to the checks below.
                                if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                {
                                    if (iCounter < MDB_RETRY_COUNT)
                                    {
                                        Thread.Sleep(MDB_DELAY);
                                        iCounter += 1;
                                        bRetry = true;
                                        break;
                                    }
                                    else
                                    {
                                        WriteLog("Excp(getDataforBatch_OLDB(DB)) 1 - " + ex.Message.ToString(), 0, 1);
                                    }
                                }

                                // Lock messages wait and retry on the inner loop, counting against
                                // iCounter1. When the count is used up, the message is logged and
                                // the method moves on without data.
                                if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    if (iCounter1 < MDB_RETRY_COUNT)
                                    {
                                        Thread.Sleep(MDB_DELAY);
                                        iCounter1 += 1;
                                        continue;
                                    }
                                    else
                                    {
                                        WriteLog("Excp(getDataforBatch_OLDB(DB)) 2 - " + ex.Message.ToString(), 0, 1);
                                    }
                                }
                                else if(ex.Message.ToString().ToLower().Contains("record is deleted"))
                                {
                                    if (iCounter1 < MDB_RETRY_COUNT)
                                    {
                                        Thread.Sleep(MDB_DELAY);
                                        iCounter1 += 1;
                                        continue;
                                    }
                                    else
                                    {
                                        WriteLog("Excp(getDataforBatch_OLDB(DB)) 3 - " + ex.Message.ToString(), 0, 1);
                                    }
                                }
                                else if(ex.Message.ToString().ToLower().Contains("property has not been initialized"))
                                {
                                    // "Property has not been initialized" is treated like the
                                    // user-state message: a new connection, counted on iCounter.
                                    if (iCounter < MDB_RETRY_COUNT)
                                    {
                                        Thread.Sleep(MDB_DELAY);
                                        iCounter += 1;
                                        bRetry = true;
                                        break;
                                    }
                                    else
                                    {
                                        WriteLog("Excp(getDataforBatch_OLDB(DB)) 8 - " + ex.Message.ToString(), 0, 1);
                                    }
                                }
                                else if (ex.Message.ToString().ToLower().Contains("record is deleted"))
                                {
                                    if (iCounter1 < MDB_RETRY_COUNT)
                                    {
                                        Thread.Sleep(MDB_DELAY);
                                        iCounter1 += 1;
                                        continue;
                                    }
                                    else
                                    {
                                        WriteLog("Excp(getDataforBatch_OLDB(DB)) 4 - " + ex.Message.ToString(), 0, 1);
                                    }
                                }
                                else
                                {
                                    // These three messages are also stored in sPrep_DBError and
                                    // written to the session info through
                                    // WriteBackupErrorinSessioninfo. Every unmatched error is
                                    // logged together with the query and connection string.
                                    if (ex.Message.ToString().ToLower().Contains("system resource exceeded") ||
                                        ex.Message.ToString().ToLower().Contains("unspecified error") ||
                                        ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                    {
                                        sPrep_DBError = ex.Message.ToString();

                                        WriteBackupErrorinSessioninfo(sPrep_DBError);
                                    }

                                    WriteLog("Error in getDataforBatch_OLDB(adapter). Err - " + ex.Message.ToString(),0,1);
                                    WriteLog("Error in getDataforBatch_OLDB(adapter). sQuery - " + sQuery.ToString(), 0, 1);
                                    WriteLog("Error in getDataforBatch_OLDB(adapter). sConnString - " + sConnString.ToString(), 0, 1);
                                }
                            }
                            finally
                            {
                                // The finally runs even when a catch branch leaves through break
                                // or continue, so the adapter is disposed and the connection
                                // closed before any retry.
                                adapter.Dispose();
                                conn.Close();
                                conn.Dispose();
                            }

                            // Leaves the inner loop after a fill that succeeded or failed without
                            // a retry.
                            break;
                        }
                    }

                    // A connection-level retry goes back to the outer loop to create a new
                    // connection. Error checks below this point are skipped.
                    if (bRetry)
                        continue;

                    try
                    {
                        // Only the first table is returned. When the fill failed before creating a
                        // table, dtData stays null.
                        if ((dsData != null) && (dsData.Tables != null) && (dsData.Tables.Count > 0))
                        {
                            dtData = dsData.Tables[0];
                        }
                    }
                    catch (Exception ex)
                    {
                        if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                        {
                            if (iCounter < MDB_RETRY_COUNT)
                            {
                                Thread.Sleep(MDB_DELAY);
                                iCounter += 1;
                                continue;
                            }
                            else
                            {
                                WriteLog("Excp(getDataforBatch_OLDB(DB)) 5 - " + ex.Message.ToString(), 0, 1);
                            }
                        }
                        else
                        {
                            if (ex.Message.ToString().ToLower().Contains("system resource exceeded") ||
                                ex.Message.ToString().ToLower().Contains("unspecified error") ||
                                ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                sPrep_DBError = ex.Message.ToString();

                                WriteBackupErrorinSessioninfo(sPrep_DBError);
                            }
                            
                            WriteLog("Error in getDataforBatch_OLDB(dsData). Err - " + ex.Message.ToString(), 0, 1);

                            dtData = null;
                        }
                    }

                    try
                    {
                        // Errors from disposing the DataSet can also trigger a retry on iCounter.
                        // Other errors are only recorded in the session info and are not logged
                        // here.
                        dsData.Dispose();
                    }
                    catch (Exception ex)
                    {
                        if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                        {
                            if (iCounter < MDB_RETRY_COUNT)
                            {
                                Thread.Sleep(MDB_DELAY);
                                iCounter += 1;
                                continue;
                            }
                            else
                            {
                                WriteLog("Excp(getDataforBatch_OLDB(DB)) 6 - " + ex.Message.ToString(), 0, 1);
                            }
                        }
                        else
                        {
                            if (ex.Message.ToString().ToLower().Contains("system resource exceeded") ||
                                ex.Message.ToString().ToLower().Contains("unspecified error") ||
                                ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                sPrep_DBError = ex.Message.ToString();

                                WriteBackupErrorinSessioninfo(sPrep_DBError);
                            }
                        }
                    }


                    // Stops the stopwatch and logs the formatted elapsed time before the
                    // successful return.
                    if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
                    {
                        String elaspedprepDB1;
                        swPrepDB.Stop();
                        elaspedprepDB1 = FormattedTimeFromMilliSecond(swPrepDB.Elapsed);
                        WriteLog("getDataforBatch_OLDB() => swPrepDB : " + elaspedprepDB1, 0, 1);

                        WriteLog("getDataforBatch_OLDB() => End.", 0, 1);
                        WriteLog(" ", 0, 1);
                    }

                    return dtData;
                }
                catch (Exception ex)
                {
                    // Exceptions outside the fill, such as a failed Open, use the same message
                    // checks. A matching message within its limit starts the outer loop again with
                    // a new connection.
                    if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                    {
                        if (iCounter < MDB_RETRY_COUNT)
                        {
                            Thread.Sleep(MDB_DELAY);
                            iCounter += 1;
                            continue;
                        }
                        else
                        {
                            WriteLog("Excp(getDataforBatch_OLDB(DB)) 7 - " + ex.Message.ToString(), 0, 1);
                        }
                    }
                    else if (ex.Message.ToString().ToLower().Contains("property has not been initialized"))
                    {
                        if (iCounter < MDB_RETRY_COUNT)
                        {
                            Thread.Sleep(MDB_DELAY);
                            iCounter += 1;
                            continue;
                        }
                        else
                        {
                            WriteLog("Excp(getDataforBatch_OLDB(DB)) 9 - " + ex.Message.ToString(), 0, 1);
                        }
                    }
                    else
                    {
                        if (ex.Message.ToString().ToLower().Contains("system resource exceeded") ||
                            ex.Message.ToString().ToLower().Contains("unspecified error") ||
                            ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            sPrep_DBError = ex.Message.ToString();

                            WriteBackupErrorinSessioninfo(sPrep_DBError);
                        }

                        WriteLog("Error in getDataforBatch_OLDB().. Err - " + ex.Message.ToString(), 0,1);
                        WriteLog("Error in getDataforBatch_OLDB(). sQuery - " + sQuery.ToString(), 0, 1);
                        WriteLog("Error in getDataforBatch_OLDB(). sConnString - " + sConnString.ToString(), 0, 1);
                    }

                    if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
                    {
                        String elaspedprepDB1;
                        swPrepDB.Stop();
                        elaspedprepDB1 = FormattedTimeFromMilliSecond(swPrepDB.Elapsed);
                        WriteLog("getDataforBatch_OLDB() => swPrepDB : " + elaspedprepDB1, 0, 1);

                        WriteLog("getDataforBatch_OLDB() => End.", 0, 1);
                        WriteLog(" ", 0, 1);
                    }

                    // When retries are used up or the error is unknown, whatever dtData holds is
                    // returned, which is usually null.
                    return dtData;
                }
            }
        }

        /// <summary>
        /// Single-attempt version of getDataforBatch_OLDB with no retries. It runs the query once
        /// and returns the first filled table or null. It uses the same error recording and the
        /// same log text, so its log lines read as getDataforBatch_OLDB.
        /// </summary>
        private DataTable getDataforBatch_OLDB_Temp(string sQuery, string tblName, string sConnString)
        {
            DataSet dsData;
            dsData = new DataSet();

            DataTable dtData;
            dtData = null;

            if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
            {
                WriteLog("Calling getDataforBatch_OLDB() => Begin.", 0, 1);
                swPrepDB.Start();
            }

            // Any failure, including a failed Open, is caught below and returns the current dtData
            // rather than throwing to the caller.
            try
            {
                using (OleDbConnection conn = new OleDbConnection(sConnString))
                {
                    OleDbCommand cmd;
                    cmd = new OleDbCommand(sQuery, conn);
                    conn.Open();

                    OleDbDataAdapter adapter = new OleDbDataAdapter(cmd);
                    try
                    {
                        // A fill error is recorded and logged, and execution carries on to the
                        // table check, which then finds no table and returns null.
                        adapter.Fill(dsData, tblName);
                    }
                    catch (Exception ex)
                    {
                        if (ex.Message.ToString().ToLower().Contains("system resource exceeded") ||
                            ex.Message.ToString().ToLower().Contains("unspecified error") ||
                            ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            sPrep_DBError = ex.Message.ToString();

                            WriteBackupErrorinSessioninfo(sPrep_DBError);
                        }
                        
                        WriteLog("Error in getDataforBatch_OLDB(adapter). Err - " + ex.Message.ToString(), 0, 1);
                        WriteLog("Error in getDataforBatch_OLDB(adapter). sQuery - " + sQuery.ToString(), 0, 1);
                    }
                    finally
                    {
                        adapter.Dispose();
                        conn.Close();
                        conn.Dispose();
                    }
                }

                try
                {
                    // Takes the first table only, whatever name it was filled under.
                    if ((dsData != null) && (dsData.Tables != null) && (dsData.Tables.Count > 0))
                    {
                        dtData = dsData.Tables[0];
                    }
                }
                catch (Exception ex)
                {
                    if (ex.Message.ToString().ToLower().Contains("system resource exceeded") ||
                        ex.Message.ToString().ToLower().Contains("unspecified error") ||
                        ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                    {
                        sPrep_DBError = ex.Message.ToString();

                        WriteBackupErrorinSessioninfo(sPrep_DBError);
                    }

                    WriteLog("Error in getDataforBatch_OLDB(dsData). Err - " + ex.Message.ToString(), 0, 1);

                    dtData = null;
                }

                try
                {
                    // An error while disposing is only recorded when it matches one of the three
                    // messages. Otherwise it is ignored.
                    dsData.Dispose();
                }
                catch (Exception ex)
                {
                    if (ex.Message.ToString().ToLower().Contains("system resource exceeded") ||
                        ex.Message.ToString().ToLower().Contains("unspecified error") ||
                        ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                    {
                        sPrep_DBError = ex.Message.ToString();

                        WriteBackupErrorinSessioninfo(sPrep_DBError);
                    }
                }

                if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
                {
                    String elaspedprepDB1;
                    swPrepDB.Stop();
                    elaspedprepDB1 = FormattedTimeFromMilliSecond(swPrepDB.Elapsed);
                    WriteLog("getDataforBatch_OLDB() => swPrepDB : " + elaspedprepDB1, 0, 1);

                    WriteLog("getDataforBatch_OLDB() => End.", 0, 1);
                    WriteLog(" ", 0, 1);
                }

                return dtData;
            }
            catch (Exception ex)
            {
                if (ex.Message.ToString().ToLower().Contains("system resource exceeded") ||
                    ex.Message.ToString().ToLower().Contains("unspecified error") ||
                    ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                    sPrep_DBError = ex.Message.ToString();

                    WriteBackupErrorinSessioninfo(sPrep_DBError);
                }

                WriteLog("Error in getDataforBatch_OLDB().. Err - " + ex.Message.ToString(), 0, 1);

                if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
                {
                    String elaspedprepDB1;
                    swPrepDB.Stop();
                    elaspedprepDB1 = FormattedTimeFromMilliSecond(swPrepDB.Elapsed);
                    WriteLog("getDataforBatch_OLDB() => swPrepDB : " + elaspedprepDB1, 0, 1);

                    WriteLog("getDataforBatch_OLDB() => End.", 0, 1);
                    WriteLog(" ", 0, 1);
                }
                return dtData;
            }
        }
   

        /// <summary>
        /// SQL Server version of the single-attempt query helper: one SqlClient fill and no
        /// retries. It returns the first table or null, and records the same three message types in
        /// the session info.
        /// </summary>
        private DataTable getDataforBatch_SQL(string sQuery, string tblName, string sConnString)
        {
            DataSet dsData;
            dsData = new DataSet();

            DataTable dtData;
            dtData = null;

            if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
            {
                WriteLog("Calling getDataforBatch_SQL() => Begin.", 0, 1);
                swPrepDB.Start();
            }

            try
            {
                // The connection is opened before the adapter is built. A failure to connect goes
                // to the outer catch, which logs it and returns null.
                using (SqlConnection conn = new SqlConnection(sConnString))
                {
                    SqlCommand cmd;
                    cmd = new SqlCommand(sQuery, conn);
                    conn.Open();

                    SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                    try
                    {
                        // If the fill fails, the exception is recorded and logged with the query.
                        // Control then reaches the table check and returns null.
                        adapter.Fill(dsData, tblName);
                    }
                    catch (Exception ex)
                    {
                        if (ex.Message.ToString().ToLower().Contains("system resource exceeded") ||
                            ex.Message.ToString().ToLower().Contains("unspecified error") ||
                            ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            sPrep_DBError = ex.Message.ToString();

                            WriteBackupErrorinSessioninfo(sPrep_DBError);
                        }

                        WriteLog("Error in getDataforBatch_SQL(adapter). Err - " + ex.Message.ToString(), 0, 1);
                        WriteLog("Error in getDataforBatch_SQL(adapter). sQuery - " + sQuery.ToString(), 0, 1);
                    }
                    finally
                    {
                        adapter.Dispose();
                        conn.Close();
                        conn.Dispose();
                    }
                }

                try
                {
                    if ((dsData != null) && (dsData.Tables != null) && (dsData.Tables.Count > 0))
                    {
                        dtData = dsData.Tables[0];
                    }
                }
                catch (Exception ex)
                {
                    if (ex.Message.ToString().ToLower().Contains("system resource exceeded") ||
                        ex.Message.ToString().ToLower().Contains("unspecified error") ||
                        ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                    {
                        sPrep_DBError = ex.Message.ToString();

                        WriteBackupErrorinSessioninfo(sPrep_DBError);
                    }

                    WriteLog("Error in getDataforBatch_SQL(dsData). Err - " + ex.Message.ToString(), 0, 1);

                    dtData = null;
                }

                try
                {
                    // Errors while disposing are recorded only when they match one of the three
                    // messages.
                    dsData.Dispose();
                }
                catch (Exception ex)
                {
                    if (ex.Message.ToString().ToLower().Contains("system resource exceeded") ||
                        ex.Message.ToString().ToLower().Contains("unspecified error") ||
                        ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                    {
                        sPrep_DBError = ex.Message.ToString();

                        WriteBackupErrorinSessioninfo(sPrep_DBError);
                    }
                }

                if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
                {
                    String elaspedprepDB1;
                    swPrepDB.Stop();
                    elaspedprepDB1 = FormattedTimeFromMilliSecond(swPrepDB.Elapsed);
                    WriteLog("getDataforBatch_SQL() => swPrepDB : " + elaspedprepDB1, 0, 1);

                    WriteLog("getDataforBatch_SQL() => End.", 0, 1);
                    WriteLog(" ", 0, 1);
                }

                return dtData;
            }
            catch (Exception ex)
            {
                if (ex.Message.ToString().ToLower().Contains("system resource exceeded") ||
                    ex.Message.ToString().ToLower().Contains("unspecified error") ||
                    ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                    sPrep_DBError = ex.Message.ToString();

                    WriteBackupErrorinSessioninfo(sPrep_DBError);
                }

                WriteLog("Error in getDataforBatch_SQL().. Err - " + ex.Message.ToString(), 0, 1);

                if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
                {
                    String elaspedprepDB1;
                    swPrepDB.Stop();
                    elaspedprepDB1 = FormattedTimeFromMilliSecond(swPrepDB.Elapsed);
                    WriteLog("getDataforBatch_SQL() => swPrepDB : " + elaspedprepDB1, 0, 1);

                    WriteLog("getDataforBatch_SQL() => End.", 0, 1);
                    WriteLog(" ", 0, 1);
                }
                return dtData;
            }
        }

  
        //************* End getDataforBatch ***************

        private DataTable GetCatalogRecordsforBatch(string sConnString, long intBatchCount, long SetNameID, string Active_TransDB_Name, string sTempDBName, string DB_Path, bool IsScanCompleted)
        {
            // The "Prep", "PrepP" and "True" debug modes log the inputs and queries.
            // Active_TransDB_Name, sTempDBName and DB_Path are only logged here, and ToString on a
            // null argument would go to the catch.
            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
            {
                WriteLog("[Debug-Prep] - GetCatalogRecordsforBatch: Begin", 0, 2);
                WriteLog("[Debug-Prep] - GetCatalogRecordsforBatch: Active_TransDB_Name = " + Active_TransDB_Name.ToString(), 0, 2);
                WriteLog("[Debug-Prep] - GetCatalogRecordsforBatch: sTempDBName = " + sTempDBName.ToString(), 0, 2);
                WriteLog("[Debug-Prep] - GetCatalogRecordsforBatch: DB_Path = " + DB_Path.ToString(), 0, 2);
                WriteLog("[Debug-Prep] - GetCatalogRecordsforBatch: IsScanCompleted = " + IsScanCompleted.ToString(), 0, 2);
            }

            // The DB debug modes time this method with swPrepDB. The inner getDataforBatch_OLDB
            // calls start and stop the same stopwatch.
            if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
            {
                WriteLog("Calling GetCatalogRecordsforBatch() => Begin.", 0, 1);
                swPrepDB.Start();
            }

            WriteLog("Calling GetCatalogRecordsforBatch()...", 3, 2);

            // Returns the next batch of at most intBatchCount rows from Catalog for SetNameID, in
            // ID order. It returns null when rows for the set are still waiting in Catalog_Temp or
            // when the query fails. A failure also resets the preparation flags and status.
            DataTable dtLMCatTemp;
            dtLMCatTemp = new DataTable();

            dtLMCatTemp = null;

            string sQuery = "";

            try
            {

                string sQueryDRVT;
                sQueryDRVT = string.Empty;

                // Checks whether Catalog_Temp still holds any row for this set. One row is enough,
                // so only the top row is fetched.
                sQueryDRVT = "SELECT TOP 1 * FROM [Catalog_Temp] WHERE [SetNameID] = " + SetNameID + " ORDER BY [ID]";
                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                {
                    WriteLog("[Debug-Prep] - GetCatalogRecordsforBatch: Query[sConnString] = " + sConnString.ToString(), 0, 2);
                    WriteLog("[Debug-Prep] - GetCatalogRecordsforBatch: Query[Catalog_Temp] = " + sQueryDRVT.ToString(), 0, 2);
                }

                dtLMCatTemp = null;
                // Uses the retrying OLE DB helper, so Jet lock and busy errors are retried before
                // an empty result is assumed.
                dtLMCatTemp = getDataforBatch_OLDB(sQueryDRVT, "Catalog_Temp", sConnString);

                // If rows for this set are still in Catalog_Temp, no new batch is taken and null
                // is returned. This return skips the timing log below.
                if ((dtLMCatTemp != null) && (dtLMCatTemp.Rows.Count > 0))
                {
                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        WriteLog("GetCatalogRecordsforBatch () --> dtCatTemp.Rows.Count - " + dtLMCatTemp.Rows.Count.ToString(), 0, 2);
                    }

                    dtLMCatTemp = null;
                    return dtLMCatTemp;
                }

                // Takes the lowest IDs first. For example, with intBatchCount 500, rows are read
                // from Catalog in ID order until 500 are taken or the set runs out.
                sQuery = "SELECT TOP " + intBatchCount.ToString() + " * FROM [Catalog] WHERE [SetNameID] = " + SetNameID + " ORDER BY [ID]";

                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                {
                    WriteLog("[Debug-Prep] - GetCatalogRecordsforBatch: Query = " + sQuery.ToString(), 0, 2);
                }

                // A null or empty table is returned as it is, and the caller can treat both as no
                // batch.
                dtLMCatTemp = getDataforBatch_OLDB(sQuery, "Catalog", sConnString);

                if ((dtLMCatTemp != null) && (dtLMCatTemp.Rows.Count > 0))
                {
                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        WriteLog("GetCatalogRecordsforBatch () --> dtCatTemp.Rows.Count - " + dtLMCatTemp.Rows.Count.ToString(), 0, 2);
                    }
                }

                if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
                {
                    String elaspedprepDB1;
                    swPrepDB.Stop();
                    elaspedprepDB1 = FormattedTimeFromMilliSecond(swPrepDB.Elapsed);
                    WriteLog("GetCatalogRecordsforBatch() => swPrepDB : " + elaspedprepDB1, 0, 1);
                    WriteLog("GetCatalogRecordsforBatch() => End.", 0, 1);
                    WriteLog(" ", 0, 1);
                }
                return dtLMCatTemp;
            }
            catch (Exception ex)
            {
                // The three known Jet messages are also written to the session info before the
                // flags are reset.
                if (ex.Message.ToString().ToLower().Contains("system resource exceeded") ||
                    ex.Message.ToString().ToLower().Contains("unspecified error") ||
                    ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                    sPrep_DBError = ex.Message.ToString();

                    WriteBackupErrorinSessioninfo(sPrep_DBError);
                }

                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                {
                    WriteLog("[Debug-Prep] - bTransTmr-2 = true", 0, 2);
                }

                // Same reset as a completed pass in StartPreprationBatch: both timers enabled,
                // scan and MDB flags cleared, and the status ending at "Ready".
                bPrepTmr = true;
                bTransTmr = true;
                bIsStartScan = false;
                bIsMdbFileProcess = false;
                PreprationStatus = "Completed";

                PreprationStatus = "Ready";

                WriteLog("Error in GetCatalogRecordsforBatch(). Err --- " + ex.Message.ToString(), 0, 1);


                if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
                {
                    String elaspedprepDB1;
                    swPrepDB.Stop();
                    elaspedprepDB1 = FormattedTimeFromMilliSecond(swPrepDB.Elapsed);
                    WriteLog("GetCatalogRecordsforBatch() => swPrepDB : " + elaspedprepDB1, 0, 1);

                    WriteLog("GetCatalogRecordsforBatch() => End.", 0, 1);
                    WriteLog(" ", 0, 1);
                }
                // dtLMCatTemp may hold the result of a query that ran before the exception, but in
                // most failures it is null.
                return dtLMCatTemp;
            }
        }
    }

}
