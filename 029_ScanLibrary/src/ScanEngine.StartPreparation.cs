/*
 * Runs one preparation pass for a backup set. The pass first loads settings from the registry and
 * from the engine's in* fields, then opens the temp and main database connections, retrying while
 * an Access database reports it is locked. It then reads up to 100 or 1000 catalog rows that are
 * not yet prepared. Each row becomes either a call to AddFilestoProcessedMDB or a missing-file
 * warning whose store name is later removed from the catalog. After the reader is closed,
 * not-compressed items with no audit history are reported as exception 53, and BCCompress_New runs
 * when anything was queued. The connections are always closed at the end, and the counters, lists
 * and flags shared with the rest of ScanEngine carry the results.
 */
#region "Import Namespace"
using System;
using System.Data;
using System.Data.OleDb;
using System.Collections;
using System.IO;
using System.Text;
using System.Timers;
using System.Threading;
using Microsoft.Win32;
using System.Data.SqlClient;
using Xceed.Zip;
using Xceed.Compression;
using Xceed.FileSystem;
using System.Linq;
using VssLibrary;
using System.Collections.Concurrent;
using System.Collections.Generic;
#endregion "Import Namespace"

namespace ScanLibrary
{
    #region Namespace declaration

    public partial class ScanEngine
    {
        #region "Preparation Function"
        /// <summary>
        /// Takes no arguments and returns nothing. It reads its inputs from engine fields such as
        /// inLogLevel, inNPLog, intschType, intDBType, IsSQLTempDatabase, IsOneLocation, lngSetID
        /// and OverrideSplit. Its results go out only through shared state: counters such as
        /// schFilesToProcess, mlngFilesSelected, lngWarnCount and lngSkippedBytes, the lists
        /// arrCompItems and arrNotCompItems, sListWarning, and the catalog rows that it removes.
        /// The steps must run in the order shown. Settings come before the connections, the row
        /// read comes before the removals, and the removals and the audit check come before
        /// compression.
        /// </summary>
        public void StartPreparation()
        {
            // Holds the name that identifies the current row in warnings and in the sListWarning
            // list. Each row first sets it to FileName. A OneDrive row or a positive LPathID can
            // replace it, so a warning names the file the way the user knows it, not the patch
            // path.
            string sLogFilename = "";

            // This check reads strNpLog before it is reloaded from inNPLog further down. The
            // "Begin" line therefore follows the debug setting left over from the previous run.
            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
            {
                // Every debug line in this method passes 0 as the second argument and 2 as the
                // last one. Warnings and errors use 1 or 0 as the last argument.
                clsLog.WriteLog("[Debug-Prep] - StartPreparation - Begin", Convert.ToUInt32(0), 2);
            }

            // Only these two totals start at zero on every call. mfullsize, mlngBytesSelected,
            // schFilesToProcess, mlngFilesSelected, lngWarnCount and lngSkippedBytes are only ever
            // added to here, so their values run on from earlier calls.
            Total_OrgSize = 0;
            DestCount = 0;

            // The prep set is kept between calls; on a later call only its VSS collection is
            // reset.
            if (mcPrepSet == null)
            {
                mcPrepSet = new cPrepSet();
            }
            else
            {
                mcPrepSet.ResetVssCollection();
            }

            // Collects the store names of rows whose file could not be found. The removal loop
            // after the row read uses them. Rows are only added inside the row loops, and those
            // loops run after the last possible jump back to ReentryConnectionAttempt, so a retry
            // never clears or doubles this list.
            List<string> DelItems = new List<string>();

            // Marked as running before any settings are read, so other code can see that
            // preparation has begun.
            PreprationStatus = "Running";

            // Reset at the start of every pass. No other statement in this method sets it, so any
            // true value it holds afterwards comes from code that runs later.
            bIsDriveMissing = false;

            // This is the lngschFilesToProcess total. The position number passed to
            // AddFilestoProcessedMDB comes from schFilesToProcess, which this method never resets.
            lngschFilesToProcess = 0;

            // The log is set up with the current intLogLevel first so that anything written before
            // the registry is read uses it. The level is replaced by inLogLevel below.
            clsLog.intLogLevel = intLogLevel;
            // The backup log, session log and version names are copied to the log object before
            // the registry is opened. The first debug lines below and any registry error messages
            // therefore go to the right files.
            clsLog.strBackupLog = strBackupLog;
            clsLog.strSessionLog = strSessionLog;
            clsLog.strVersion = strVersion;

            RegistryKey bR;

            // Tries the native registry view first, then the 32-bit view under Wow6432Node. Every
            // value below is read from whichever key opened.
            bR = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Quantum Tech, Inc.\\Remote Backup\\Settings", true);
            // When neither registry view opens, bR stays null. Each GetValue below that sits
            // inside a try then throws and takes its catch default, so PrepType becomes "1",
            // LogFolder becomes C:\ and the paths become empty.
            if (bR == null)
            {
                // The key is opened with write access (the second argument is true), but this
                // method only reads values from it.
                bR = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\Quantum Tech, Inc.\\Remote Backup\\Settings", true);
            }

            // A PrepType value that is absent, or a key that cannot be opened, falls back to "1",
            // because calling ToString on a null value throws.
            try { strPrepType = bR.GetValue("PrepType").ToString(); }
            catch { strPrepType = "1"; }


            try
            {
                // A PrepBFiles value of zero, a negative number, a non-number or an absent value
                // falls back to iPrepBatch, so BATCH_FILES is always set.
                BATCH_FILES = Convert.ToInt32(bR.GetValue("PrepBFiles").ToString());
                // Example: a stored PrepBFiles of "250" gives 250 batch files. "-3" and "0" both
                // fail this test and take iPrepBatch, and "abc" throws in Convert.ToInt32 and
                // takes iPrepBatch through the catch.
                if (BATCH_FILES <= 0)
                {
                    BATCH_FILES = iPrepBatch;
                }
            }
            catch
            {
                BATCH_FILES = iPrepBatch;
            }

            #region intLogLevel
            // From this point the engine and the log object both use inLogLevel. The two fields
            // are set together, so later writes from this method and from the log agree on the
            // level.
            intLogLevel = inLogLevel;
            clsLog.intLogLevel = intLogLevel;
            #endregion

            #region strNpLog
            // From here on, every debug check in this method compares against the inNPLog value.
            // "Prep", "PrepP" and "True" turn on the row-level traces. "Prep-DB", "PrepP" and
            // "True" turn on the connection traces. "DB", "DB-Prep" and "DB-PrepComp" turn on only
            // the stopwatch report near the end. Any other value, including an empty one, writes
            // no debug lines.
            strNpLog = inNPLog;
            #endregion

            #region Log Path
            try { strLogPath = bR.GetValue("LogFolder").ToString(); }
            catch { strLogPath = "C:\\"; }

            // All of the scan, VSS, prep and not-transferred logs write to the same rbPrep.log in
            // the log folder. When LogFolder is absent, that folder is C:\.
            clsLog.strScanLog = AppendBS(strLogPath) + "rbPrep.log";
            clsLog.strVssLog = AppendBS(strLogPath) + "rbPrep.log";
            clsLog.strPrepLog = AppendBS(strLogPath) + "rbPrep.log";
            clsLog.strNotPrepLog = AppendBS(strLogPath) + "rbPrep.log";
            clsLog.strNotTransLog = AppendBS(strLogPath) + "rbPrep.log";
            clsLog.strVssPrepLog = AppendBS(strLogPath) + "rbPrep.log";
            clsLog.strVssNotPrepLog = AppendBS(strLogPath) + "rbPrep.log";
            #endregion

            #region Local Path
            // An empty local transfer path or cloud path means the registry value was absent.
            try { strLocalPath = bR.GetValue("LocalTransferPath").ToString(); }
            catch { strLocalPath = ""; }
            #endregion

            #region Cloud Path
            try { strCloudPath = bR.GetValue("CSPath").ToString(); }
            catch { strCloudPath = ""; }
            #endregion

            string strLogSize;
            strLogSize = string.Empty;
            // LogSize is given in megabytes, with a floor of 50. Example: 80 gives 80 * 1024 *
            // 1024 = 83,886,080 bytes, while 20, an empty value or text that is not a number gives
            // 52,428,800.
            strLogSize = bR.GetValue("LogSize", "0").ToString();
            // GetValue is given "0" as its default. An absent LogSize therefore reaches this test
            // as "0", parses to 0 and reaches the 50 MB floor through the parse branch, not
            // through the empty-value branch.
            if (!string.IsNullOrEmpty(strLogSize))
            {
                int lngLogSize;
                bool IsSuccess;
                IsSuccess = int.TryParse(strLogSize, out lngLogSize);
                if (IsSuccess)
                {
                    // A LogSize of exactly 50 takes this branch and gives the same 52,428,800
                    // bytes as the floor. Example: 120 gives 120 * 1024 * 1024 = 125,829,120
                    // bytes.
                    if (lngLogSize >= 50)
                    {
                        clsLog.dblLogSize = lngLogSize * 1024 * 1024;
                    }
                    else
                    {
                        clsLog.dblLogSize = 50 * 1024 * 1024;
                    }
                }
                else
                {
                    clsLog.dblLogSize = 50 * 1024 * 1024;
                }
            }
            else
            {
                clsLog.dblLogSize = 50 * 1024 * 1024;
            }



            #region strAppFolder
            // ClientDB sets the application folder; when the value is absent, the folder is empty.
            try { strAppFolder = bR.GetValue("ClientDB").ToString(); }
            catch { strAppFolder = ""; }

            #endregion strAppFolder

            #region Events
            // The handlers are attached to a local FileSystemEvents instance; no other statement
            // in this method reads the instance.
            FileSystemEvents fileEvents = new FileSystemEvents();
            fileEvents.ItemProgression += new ItemProgressionEventHandler(fileEvents_ItemProgression);
            fileEvents.ItemException += new ItemExceptionEventHandler(fileEvents_ItemException);
            fileEvents.ScanningFolder += new ScanningFolderEventHandler(fileEvents_ScanningFolder);
            fileEvents.ByteProgression += new ByteProgressionEventHandler(fileEvents_ByteProgression);
            fileEvents.PathException += new PathExceptionEventHandler(fileEvents_PathException);
            #endregion Events

            try
            {
                // The VSS temp folder is cleared for every schedule type except 4. Any error from
                // the delete is ignored, so preparation carries on.
                if (intschType != 4)
                {
                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        clsLog.WriteLog("[Debug-Prep] - VSS Process Delete Vss Temp-Invoke", Convert.ToUInt32(0), 2);
                    }

                    // The folder is cleared before any database work starts, so it is already
                    // empty when the first catalog row is read.
                    DeleteDirectory(VssTempPath);
                }
            }
            catch (Exception)
            {

            }

            // DB_CNT counts the connection and reader retries that jump back to
            // ReentryConnectionAttempt. Locked_DB_Cnt counts the "currently locked" retries, which
            // stay in place with continue. Neither counter is reset per row, so the retries for
            // all rows in a run together are capped at MDB_RETRY_COUNT.
            int DB_CNT = 0;
            int Locked_DB_Cnt = 0;

        // Re-entry point for the goto retries. Every jump back here rebuilds the file list, the
        // queue and both item lists, so rows read before a failed attempt are never queued twice.
        // DB_CNT is declared above the label and is never reset, so all "placed in a state by
        // user" retries in one call share a single budget of MDB_RETRY_COUNT, wherever they
        // happen.
        ReentryConnectionAttempt:
            try
            {
                // Nothing else in this method reads lstcFile_List after it is cleared. It is
                // emptied again on every jump back to this label.
                lstcFile_List.Clear();
                // A new queue is assigned rather than the old one being drained. Items left from
                // an earlier pass or from an earlier retry are no longer referenced by this field.
                preparationQueue = new ConcurrentQueue<StructCompressEncrypt>();
                // Nothing in this method adds to these two lists directly. They are read only
                // after the row loops. arrNotCompItems drives the exception-53 check, and the
                // count of arrCompItems decides whether BCCompress_New runs.
                arrCompItems = new ArrayList();
                arrNotCompItems = new ArrayList();

                // Only the temp connection that matches the store in use is opened. A failed open
                // is only logged, so the query below can fail, and the error is handled there.
                if (IsSQLTempDatabase)
                {
                    if (sqlDB.State != ConnectionState.Open)
                    {
                        try
                        {
                            // The connection traces use "Prep-DB" instead of "Prep", so a "Prep"
                            // setting alone does not log these opens.
                            if (strNpLog == "Prep-DB" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("[Debug-Prep] - StartPreparation() - Initialize_TempDB_Connection ", Convert.ToUInt32(0), 2);
                            }
                            Initiate_TempDB_Connection();
                        }
                        catch (Exception excInit1)
                        {
                            // An error opening the SQL Server temp connection is logged once and
                            // never retried. Only the Access branch below looks for the
                            // locked-database message.
                            clsLog.WriteLog("[Debug-Prep] - StartPreparation() - Initialize_TempDB_Connection - Error = " + excInit1.Message.ToString(), Convert.ToUInt32(0), 2);
                        }
                    }
                }
                else
                {
                    if (oleDB.State != ConnectionState.Open)
                    {
                        try
                        {
                            if (strNpLog == "Prep-DB" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("[Debug-Prep] - StartPreparation() - Initialize_TempDB_Connection ", Convert.ToUInt32(0), 2);
                            }
                            Initiate_TempDB_Connection();
                        }
                        catch (Exception excInit2)
                        {

                            // The Access engine reports a database held by another user with this
                            // message. It is retried after MDB_DELAY until DB_CNT reaches
                            // MDB_RETRY_COUNT; after that, it is logged and preparation goes on.
                            if (excInit2.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                            {
                                if (DB_CNT < MDB_RETRY_COUNT)
                                {
                                    // Example: with MDB_RETRY_COUNT set to 3, at most three sleeps
                                    // of MDB_DELAY happen in total. The temp open, the main open
                                    // and the Access temp query all draw on the same DB_CNT, and
                                    // after that budget is spent the error is only logged.
                                    Thread.Sleep(MDB_DELAY);

                                    DB_CNT += 1;

                                    // No command or reader has been created in this pass yet at
                                    // this point, so the jump leaves nothing open behind it.
                                    goto ReentryConnectionAttempt;
                                }
                                else
                                {
                                    clsLog.WriteLog("Excp(StartPreparation(DB)) - " + excInit2.Message.ToString(), Convert.ToUInt32(0), 1);
                                }
                            }
                            else
                            {
                                // Any other open error is written with the debug prefix and a last
                                // argument of 2, while a spent retry budget is written at 1. The
                                // pass carries on either way, and the query later shows whether
                                // the connection works.
                                clsLog.WriteLog("[Debug-Prep] - StartPreparation() - Initialize_TempDB_Connection - Error = " + excInit2.Message.ToString(), Convert.ToUInt32(0), 2);
                            }
                        }
                    }
                }

                // intDBType 0 means the main database is Access through OLE DB, and 1 means SQL
                // Server. Any other value opens no main connection.
                if (intDBType == 0)
                {
                    // Only the Access main connection goes through the locked-database retry. The
                    // SQL Server main connection below logs its open errors and moves on.
                    if (oleDB_Main.State != ConnectionState.Open)
                    {
                        try
                        {
                            if (strNpLog == "Prep-DB" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("[Debug-Prep] - StartPreparation() - Initiate_MainDB_Connection ", Convert.ToUInt32(0), 2);
                            }
                            Initiate_MainDB_Connection();
                        }
                        catch (Exception excInit1)
                        {
                            if (excInit1.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                            {
                                if (DB_CNT < MDB_RETRY_COUNT)
                                {
                                    Thread.Sleep(MDB_DELAY);

                                    DB_CNT += 1;

                                    goto ReentryConnectionAttempt;
                                }
                                else
                                {
                                    clsLog.WriteLog("Excp(StartPreparation(DB)) - " + excInit1.Message.ToString(), Convert.ToUInt32(0), 1);
                                }
                            }
                            else
                            {
                                clsLog.WriteLog("[Debug-Prep] - StartPreparation() - Initialize_MainDB_Connection - Error = " + excInit1.Message.ToString(), Convert.ToUInt32(0), 2);
                            }
                        }
                    }
                }
                else if (intDBType == 1)
                {
                    if (sqlDB_Main.State != ConnectionState.Open)
                    {
                        try
                        {
                            if (strNpLog == "Prep-DB" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("[Debug-Prep] - StartPreparation() - Initiate_MainDB_Connection ", Convert.ToUInt32(0), 2);
                            }
                            Initiate_MainDB_Connection();
                        }
                        catch (Exception excInit1)
                        {
                            // A failed SQL Server main open leaves sqlDB_Main closed. The per-row
                            // Patch counts do not use sqlDB_Main, because each of them opens its
                            // own connection from _ConnString_MainDB.
                            clsLog.WriteLog("[Debug-Prep] - StartPreparation() - Initialize_MainDB_Connection - Error = " + excInit1.Message.ToString(), Convert.ToUInt32(0), 2);
                        }
                    }
                }


                // These commands are created once and reused for every row, with only their text
                // and connection changed each time.
                OleDbCommand oleDBVssCatCmd;
                oleDBVssCatCmd = new OleDbCommand();

                OleDbCommand oleCmdComm;
                oleCmdComm = new OleDbCommand();

                // sqlDBVssCatCmd serves two queries: the BasePatchName lookup on sqlDB and the
                // per-row Patch count on a connection that lives for one row. Its Connection and
                // CommandText are therefore set again just before each use.
                SqlCommand sqlDBVssCatCmd;
                sqlDBVssCatCmd = new SqlCommand();

                SqlCommand sqlCtmpcmd;
                sqlCtmpcmd = new SqlCommand();

                // These per-row values are declared once, outside both row loops. A column read
                // that fails and is swallowed therefore leaves the value from the previous row in
                // place, not an empty default. Only the DrateRel values and the Patch query
                // strings are declared inside the loop.
                string sFullName = string.Empty;
                string st1 = string.Empty;
                string sStoreName = string.Empty;
                double vlOrgSize = 0;
                int iEncryptMethod = 0;
                string sQ = "";
                string sDestPath = string.Empty;
                string sSubFolder = string.Empty;
                double lngLocalPathID = 0;
                string sOneDriveFileID = "";
                string sOneDriveFileFile = "";
                string sFullPFolder = string.Empty;
                string sBitPatchFile = string.Empty;
                string pStrVal = "";
                string sPlugin = string.Empty;
                bool bSplit = false;
                long lngCatlogID = 0;


                // Caps how many catalog rows one pass reads: 100 when Multiprocessor is set, 1000
                // otherwise. Because the value is always positive here, the Top variants of the
                // queries below are the ones that are used.
                if (Multiprocessor)
                {
                    BackupThreshold = Convert.ToInt64(100);
                }
                else
                {
                    BackupThreshold = Convert.ToInt64(1000);
                }

                // The SQL temp table returns only scanned rows that are neither prepared nor
                // transferred, smallest OrigSize first. The Access tables instead select
                // ProcessStage '0' or '1', ordered by ID.
                if (IsSQLTempDatabase)
                {
                    // Example: with lngSetID 12 and Multiprocessor set, the query starts "Select
                    // Top 100" and filters on SetNameID= 12. Rows are ordered by OrigSize, then
                    // ID, then SubFolder, so the smallest files in the set are read first.
                    if (BackupThreshold > 0)
                    {
                        // The table name from SqlTempTableName and the numeric set ID are joined
                        // straight into the text. The set ID is a number, so it needs no quotes.
                        sQ = "Select Top " + BackupThreshold + " [ID],[FileName],StoreName,OrigSize,EncryptMethod,SubFolder,LPathID,BackupLocation,Patch,PatchName,FullPFolder,[Plugin],ProcessStage,[Split], BasePatchName, [BBCatID], [BBOrigName], [File], [OneDriveDownloadFileID] From [" + SqlTempTableName + "] Where SetNameID= " + lngSetID + " AND [IsScan] = 1 AND [IsPrep] <> 1 AND [IsTrans] <> 1 Order by [OrigSize], [ID],SubFolder";
                    }
                    else
                    {
                        sQ = "Select [ID],[FileName],StoreName,OrigSize,EncryptMethod,SubFolder,LPathID,BackupLocation,Patch,PatchName,FullPFolder,[Plugin],ProcessStage,[Split], BasePatchName, [BBCatID], [BBOrigName], [File], [OneDriveDownloadFileID] From [" + SqlTempTableName + "]  Where SetNameID= " + lngSetID + " AND [IsScan] = 1 AND [IsPrep] <> 1 AND [IsTrans] <> 1 Order by [OrigSize], [ID],SubFolder";
                    }
                }
                else
                {
                    if (IsOneLocation == true)
                    {
                        // This unlimited query is replaced just below whenever BackupThreshold is
                        // positive. IsOneLocation chooses between the Catalog and Catalog_Temp
                        // tables; the columns and the filter are the same for both.
                        sQ = "Select [ID],[FileName],StoreName,OrigSize,EncryptMethod,SubFolder,LPathID,BackupLocation,Patch,PatchName,FullPFolder,[Plugin],ProcessStage,[Split], [BBCatID], [BBOrigName], [File], [OneDriveDownloadFileID] From [Catalog] Where SetNameID= " + lngSetID + " And (ProcessStage='0' OR ProcessStage='1') Order by [ID],SubFolder";

                        if (BackupThreshold > 0)
                        {
                            sQ = "Select Top " + BackupThreshold + " [ID],[FileName],StoreName,OrigSize,EncryptMethod,SubFolder,LPathID,BackupLocation,Patch,PatchName,FullPFolder,[Plugin],ProcessStage,[Split], [BBCatID], [BBOrigName], [File], [OneDriveDownloadFileID] From [Catalog] Where SetNameID= " + lngSetID + " And (ProcessStage='0' OR ProcessStage='1') Order by [ID],SubFolder";
                        }
                        else
                        {
                            sQ = "Select [ID],[FileName],StoreName,OrigSize,EncryptMethod,SubFolder,LPathID,BackupLocation,Patch,PatchName,FullPFolder,[Plugin],ProcessStage,[Split], [BBCatID], [BBOrigName], [File], [OneDriveDownloadFileID] From [Catalog] Where SetNameID= " + lngSetID + " And (ProcessStage='0' OR ProcessStage='1') Order by [ID],SubFolder";
                        }
                    }
                    else
                    {
                        // The Catalog_Temp query is built here without Top. The assignment inside
                        // the positive-threshold branch that follows then replaces it.
                        sQ = "Select [ID],[FileName],StoreName,OrigSize,EncryptMethod,SubFolder,LPathID,BackupLocation,Patch,PatchName,FullPFolder,[Plugin],ProcessStage,[Split], [BBCatID], [BBOrigName], [File], [OneDriveDownloadFileID] From [Catalog_Temp] Where SetNameID= " + lngSetID + " And (ProcessStage='0' OR ProcessStage='1') Order by [ID],SubFolder";

                        if (BackupThreshold > 0)
                        {
                            sQ = "Select Top " + BackupThreshold + " [ID],[FileName],StoreName,OrigSize,EncryptMethod,SubFolder,LPathID,BackupLocation,Patch,PatchName,FullPFolder,[Plugin],ProcessStage,[Split], [BBCatID], [BBOrigName], [File], [OneDriveDownloadFileID] From [Catalog_Temp] Where SetNameID= " + lngSetID + " And (ProcessStage='0' OR ProcessStage='1') Order by [ID],SubFolder";
                        }
                        else
                        {
                            sQ = "Select [ID],[FileName],StoreName,OrigSize,EncryptMethod,SubFolder,LPathID,BackupLocation,Patch,PatchName,FullPFolder,[Plugin],ProcessStage,[Split], [BBCatID], [BBOrigName], [File], [OneDriveDownloadFileID] From [Catalog_Temp] Where SetNameID= " + lngSetID + " And (ProcessStage='0' OR ProcessStage='1') Order by [ID],SubFolder";
                        }

                    }
                }



                // The rest of the read splits by temp store. SQL Server temp rows are read in this
                // branch and Access temp rows in the else branch. Both loops do the same steps per
                // row, apart from the differences noted in each.
                if (IsSQLTempDatabase)
                {
                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        clsLog.WriteLog("[Debug-Prep] - StartPreparation() - Select Qry= " + sQ.ToString(), Convert.ToUInt32(0), 2);
                    }
                    sqlCtmpcmd.Connection = sqlDB;
                    sqlCtmpcmd.CommandText = sQ;

                    SqlDataReader reader;
                    try
                    {
                        reader = sqlCtmpcmd.ExecuteReader();
                    }
                    catch (Exception exreader)
                    {
                        reader = null;
                        clsLog.WriteLog("[Debug-Prep] - StartPreparation() - Select Qry Errror = " + exreader.ToString(), Convert.ToUInt32(0), 2);
                    }

                    // A failed ExecuteReader leaves reader null, so the row loop is skipped and
                    // the method goes straight to cleanup.
                    if (null != reader && reader.HasRows)
                    {
                        // Each Read moves to the next catalog row. The row's values are built up
                        // in the locals above and are finally handed to AddFilestoProcessedMDB or
                        // written as a warning.
                        while (reader.Read())
                        {
                            // The name shown in warnings starts as the catalog file name. It is
                            // replaced by the OneDrive file name, or by the long path when LPathID
                            // is set.
                            sFullName = reader.GetString(reader.GetOrdinal("FileName"));

                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("[Debug-Prep] - StartPreparation() - sFullName= " + sFullName.ToString(), Convert.ToUInt32(0), 2);
                            }
                            // This is reset for every row, so a OneDrive name or a long path from
                            // the previous row never shows up in this row's warning.
                            sLogFilename = sFullName;

                            #region OneDrive
                            // Reading the OneDrive columns throws on a null value, and the error
                            // is swallowed. The OneDrive values then keep whatever they held from
                            // an earlier row.
                            try
                            {
                                sOneDriveFileID = reader.GetString(reader.GetOrdinal("OneDriveDownloadFileID"));
                                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                {
                                    clsLog.WriteLog("[Debug-Prep] - StartPreparation() - sOneDriveFileID= " + sOneDriveFileID.ToString(), Convert.ToUInt32(0), 2);
                                }

                                // An empty OneDriveDownloadFileID means the row is not a OneDrive
                                // item. In that case the File column is not read, and
                                // sOneDriveFileFile keeps whatever value it already held.
                                if (!(string.IsNullOrEmpty(sOneDriveFileID)))
                                {
                                    sOneDriveFileFile = reader.GetString(reader.GetOrdinal("File"));

                                    // For a OneDrive row, the warnings and the sListWarning key
                                    // use the File column instead of the local FileName.
                                    sLogFilename = sOneDriveFileFile;

                                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                    {
                                        clsLog.WriteLog("[Debug-Prep] - StartPreparation() - sOneDriveFileFile= " + sOneDriveFileFile.ToString(), Convert.ToUInt32(0), 2);
                                    }
                                }
                            }
                            catch (Exception)
                            {

                            }
                            #endregion OneDrive
                            // FullPFolder is read without a guard, so a null value here throws and
                            // ends the whole read loop through the outer catch.
                            sFullPFolder = reader.GetString(reader.GetOrdinal("FullPFolder"));
                            #region Plugin
                            // When the Plugin read fails, the plugin is empty. An empty plugin is
                            // not "Exchange Server", so with schedule type 4 the row still takes
                            // the patch-path branch below.
                            try
                            {
                                sPlugin = reader.GetString(reader.GetOrdinal("Plugin"));
                            }
                            catch
                            {
                                sPlugin = "";
                            }

                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("[Debug-Prep] - StartPreparation() - sPlugin = " + sPlugin.ToString(), Convert.ToUInt32(0), 2);
                            }
                            #endregion Plugin

                            // For schedule type 4 and any plugin other than "Exchange Server", the
                            // source file is replaced by its stored patch file. A "Full" row uses
                            // the base patch name; any other row uses PatchName. The name is then
                            // joined under DrateRelRefPath in a DrateRel folder. Every later
                            // step, including the existence check and the Patch lookup by
                            // FileName, works on this patch path and not on the catalog file name.
                            if (intschType == 4 && (sPlugin != "Exchange Server"))
                            {
                                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                {
                                    clsLog.WriteLog("[Debug-Prep] - StartPreparation() - get values Draterel type", Convert.ToUInt32(0), 2);
                                    clsLog.WriteLog("[Debug-Prep] - StartPreparation() - Draterel - FullPFolder = " + sFullPFolder.ToString(), Convert.ToUInt32(0), 2);
                                }
                                // The comparison is exact and case-sensitive, so any other text,
                                // such as "full", takes the PatchName branch.
                                if (sFullPFolder == "Full")
                                {
                                    // The SQL temp row carries BasePatchName itself, so no
                                    // separate Patch query is needed on this path.
                                    if (IsSQLTempDatabase)
                                    {
                                        // BasePatchName is read without a null guard. Like
                                        // FullPFolder, a DBNull here throws and ends the whole
                                        // read loop through the outer catch.
                                        sBitPatchFile = reader.GetString(reader.GetOrdinal("BasePatchName"));
                                    }
                                    else
                                    {
                                        string queryData1 = "SELECT  BasePatchName FROM Patch WHERE [FileName] = N'" + sFullName.Replace("'", "''") + @"' AND SetNameID = " + lngSetID + ";";
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug-Prep] - StartPreparation() - Draterel Query = " + queryData1.ToString(), Convert.ToUInt32(0), 2);
                                        }

                                        sqlDBVssCatCmd.CommandText = queryData1;
                                        sqlDBVssCatCmd.Connection = sqlDB;

                                        try
                                        {
                                            object objDraterel = sqlDBVssCatCmd.ExecuteScalar();
                                            if (objDraterel != null)
                                            {
                                                sBitPatchFile = objDraterel.ToString();
                                            }
                                            else
                                            {
                                                sBitPatchFile = "";
                                            }

                                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                            {
                                                clsLog.WriteLog("[Debug-Prep] - StartPreparation() - sDraterelPatchName= " + sBitPatchFile.ToString(), Convert.ToUInt32(0), 2);
                                            }
                                        }
                                        catch (Exception exDraterel)
                                        {
                                            clsLog.WriteLog("[Debug-Prep] - StartPreparation() - Draterel Query Error : " + exDraterel.Message.ToString(), Convert.ToUInt32(0), 1);
                                        }
                                    }

                                }
                                else
                                {
                                    sBitPatchFile = reader.GetString(reader.GetOrdinal("PatchName"));
                                }

                                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                {
                                    clsLog.WriteLog("[Debug-Prep] - StartPreparation() - sDraterelPatchName = " + sBitPatchFile.ToString(), Convert.ToUInt32(0), 2);
                                }
                                // The patch name is appended after the literal \DrateRel\ folder
                                // segment. An empty patch name, for example from a Full row with
                                // no Patch entry, leaves a path that ends at that folder.
                                // File.Exists returns false for a folder, so the row is then
                                // logged as a directory or a missing file.
                                sBitPatchFile = AppendBS(DrateRelRefPath) + "\\DrateRel\\" + sBitPatchFile;

                                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                {
                                    clsLog.WriteLog("[Debug-Prep] - StartPreparation() - sDraterelPatchName + DrateRel Temp = " + sBitPatchFile.ToString(), Convert.ToUInt32(0), 2);
                                }
                                // From here sFullName is the patch path. sLogFilename still holds
                                // the catalog or OneDrive name unless LPathID replaces it later,
                                // so warnings name the user's file and not the patch.
                                sFullName = sBitPatchFile;
                                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                {
                                    clsLog.WriteLog("[Debug-Prep] - StartPreparation() - Updated Orginal Name = " + sFullName.ToString(), Convert.ToUInt32(0), 2);
                                }
                            }

                            // A missing or null ProcessStage leaves st1 at the value from the
                            // previous row.
                            try
                            {
                                st1 = reader.GetString(reader.GetOrdinal("ProcessStage"));
                            }
                            catch (Exception)
                            {

                            }

                            #region Split
                            try
                            {
                                // A split is only honoured when OverrideSplit is set. When it is
                                // not set, bSplit is false whatever the Split column holds. If
                                // converting Split or ID throws, the catch leaves bSplit and
                                // lngCatlogID holding whatever values they had before.
                                bSplit = OverrideSplit && Convert.ToBoolean(reader["Split"]);
                                // The catalog ID is passed with the row to AddFilestoProcessedMDB.
                                // If the ID conversion throws, the previous row's ID is passed
                                // instead.
                                lngCatlogID = Convert.ToInt64(reader["ID"]);

                                // Both branches only write a log line; the one difference between
                                // them is the message text.
                                if (!OverrideSplit)
                                {
                                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                    {
                                        clsLog.WriteLog("[Debug-Prep] - StartPreparation(bsplit Overriden)" + bSplit.ToString(), Convert.ToUInt32(0), 2);
                                    }

                                }
                                else
                                {
                                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                    {
                                        clsLog.WriteLog("[Debug-Prep] - StartPreparation(bsplit)" + bSplit.ToString(), Convert.ToUInt32(0), 2);
                                    }
                                }



                                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                {
                                    clsLog.WriteLog("[Debug-Prep] - StartPreparation(Catalog ID)" + lngCatlogID.ToString(), Convert.ToUInt32(0), 2);
                                }
                            }
                            catch (Exception excCtID)
                            {
                                clsLog.WriteLog("[Debug-Prep] - StartPreparation() - Error in reading catalog ID " + excCtID.Message, Convert.ToUInt32(0), 2);
                            }
                            #endregion Split

                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("[Debug-Prep] - Multiprocessor Status: " + bMultiprocessor.ToString(), Convert.ToUInt32(0), 2);
                            }
                            // Once any row has a split flag, bMultiprocessor is set to false for
                            // the rest of this run. Nothing in this method sets it back to true,
                            // so one split row changes how every later row is handled.
                            if (bSplit == true)
                            {
                                bMultiprocessor = false;
                            }
                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("[Debug-Prep] - Multiprocessor disabled because Split Enabled: " + bMultiprocessor.ToString(), Convert.ToUInt32(0), 2);
                            }

                            // StoreName is both passed to AddFilestoProcessedMDB and used as the
                            // key for removing a missing entry through DelItems. It is read
                            // without a guard, so a null value ends the loop through the outer
                            // catch.
                            sStoreName = reader.GetString(reader.GetOrdinal("StoreName"));
                            strExtension = reader.GetString(reader.GetOrdinal("SubFolder"));
                            // SubFolder is copied into the shared Extension fields as well as the
                            // local, so later code sees the last row's value.
                            Extension = strExtension;
                            sSubFolder = strExtension;

                            // A null or empty OrigSize counts as 0, which keeps the size and
                            // skipped-byte totals from throwing.
                            if ((!(reader["OrigSize"].Equals(System.DBNull.Value))) && (!(Convert.ToString(reader["OrigSize"]).Equals(System.String.Empty))))
                            {
                                // Example: an OrigSize of 2048.6 is kept as 2048.6 here. When it
                                // is added to lngSkippedBytes, Convert.ToInt64 rounds it to 2049.
                                vlOrgSize = Convert.ToDouble(reader["OrigSize"]);
                            }
                            else
                            {
                                vlOrgSize = 0;
                            }

                            // EncryptMethod is read with GetInt32, so the column must hold a
                            // 32-bit integer or the loop ends through the outer catch. This
                            // per-row value is what goes to the queue. The EncryptMethod field
                            // logged before compression is a separate value.
                            iEncryptMethod = reader.GetInt32(reader.GetOrdinal("EncryptMethod"));

                            sDestPath = reader.GetString(reader.GetOrdinal("BackupLocation"));

                            #region Plugin
                            // Plugin is read a second time here; the value read earlier decides
                            // the patch path, and this value goes to the queue.
                            try
                            {
                                sPlugin = reader.GetString(reader.GetOrdinal("Plugin"));
                            }
                            catch
                            {
                                sPlugin = "";
                            }

                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("[Debug-Prep] - StartPreparation() - sPlugin = " + sPlugin.ToString(), Convert.ToUInt32(0), 2);
                            }
                            #endregion Plugin

                            #region DrateRel
                            // These two values are declared inside the loop, unlike most of the
                            // row values. They start at 0 and empty for every row even when their
                            // reads fail.
                            long lngBBCatID = 0;
                            string strBBOrigName = "";
                            try
                            {

                                // BBCatID must be neither DBNull nor empty text before it is
                                // converted. Example: a stored 0 leaves bSplit as it was read,
                                // while 7 forces bSplit to false for this row.
                                if ((!(reader["BBCatID"].Equals(System.DBNull.Value))) && (!(Convert.ToString(reader["BBCatID"]).Equals(System.String.Empty))))
                                {
                                    lngBBCatID = Convert.ToInt64(reader["BBCatID"]);
                                }
                                else
                                {
                                    lngBBCatID = 0;
                                }

                                // A row that belongs to a DrateRel catalog entry (BBCatID above
                                // zero) is never passed on as split. This check runs after the
                                // multiprocessor check above, so a split flag that is cleared here
                                // has already turned bMultiprocessor off.
                                if (lngBBCatID > 0)
                                {
                                    bSplit = false;
                                }

                                // BBOrigName is passed to AddFilestoProcessedMDB. An empty string
                                // means the row carries no such name.
                                if ((!(reader["BBOrigName"].Equals(System.DBNull.Value))) && (!(Convert.ToString(reader["BBOrigName"]).Equals(System.String.Empty))))
                                {
                                    strBBOrigName = Convert.ToString(reader["BBOrigName"]);
                                }
                                else
                                {
                                    strBBOrigName = "";
                                }

                                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                {
                                    clsLog.WriteLog("[Debug-Prep] - StartPreparation() - sBBOrigName = " + strBBOrigName.ToString(), Convert.ToUInt32(0), 2);
                                    clsLog.WriteLog("[Debug-Prep] - StartPreparation() - lngBBCatID = " + lngBBCatID.ToString(), Convert.ToUInt32(0), 2);
                                    clsLog.WriteLog("[Debug-Prep] - StartPreparation() - IsOnlyEncryptionEnabled = " + IsOnlyEncryptionEnabled.ToString(), Convert.ToUInt32(0), 2);
                                }
                            }
                            catch (Exception bbe)
                            {
                                clsLog.WriteLog("StartPreparation() - Error in lngBBCatID AND BBOrigName: " + bbe.Message.ToString(), Convert.ToUInt32(0), 1);
                            }
                            #endregion DrateRel

                            try
                            {
                                string strLpid = string.Empty;

                                // strLpid is used only in the trace line. The conversion below
                                // reads the LPathID column again.
                                strLpid = reader["LPathID"].ToString();

                                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                {
                                    clsLog.WriteLog("[Debug-Prep] - StartPreparation() - strLpid= " + strLpid.ToString(), Convert.ToUInt32(0), 2);
                                }

                                // A positive LPathID means the real path is stored apart from the
                                // catalog row. getLongPathName resolves it, and the result is
                                // passed on as pStrVal and used as the log name.
                                lngLocalPathID = Convert.ToInt32(reader["LPathID"]);
                                if (lngLocalPathID > 0)
                                {
                                    pStrVal = getLongPathName(lngLocalPathID);
                                    sLogFilename = pStrVal;
                                }
                                else
                                {
                                    lngLocalPathID = 0;
                                    pStrVal = "";
                                }

                            }
                            catch (Exception exLpid)
                            {
                                // Reached when LPathID is null or not a number, because
                                // Convert.ToInt32 throws, and on any error from getLongPathName.
                                // The row still goes on, with no long path and with the log name
                                // it already had.
                                clsLog.WriteLog("[Debug-Prep] - StartPreparation() - Error in LongPathId: " + exLpid.Message.ToString(), Convert.ToUInt32(0), 1);
                                lngLocalPathID = 0;
                                pStrVal = "";
                            }

                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("[Debug-Prep] - StartPreparation() - EncryptMethod= " + iEncryptMethod.ToString(), Convert.ToUInt32(0), 2);
                            }

                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("[Debug-Prep] - StartPreparation() - iEncryptMethod= " + iEncryptMethod.ToString(), Convert.ToUInt32(0), 2);
                            }

                            // The main Access connection is reopened before each row because the
                            // Patch lookup below runs on it.
                            if (intDBType == 0)
                            {
                                try
                                {
                                    // Unlike the other writes, these state lines pass 3 as the
                                    // second argument, and they are written whatever the debug
                                    // setting is.
                                    clsLog.WriteLog("[Debug Prep Mod] - StartPreparation() - oleDB_Main.State : " + oleDB_Main.State.ToString(), Convert.ToUInt32(3), 2);
                                    if (oleDB_Main.State != ConnectionState.Open)
                                    {
                                        clsLog.WriteLog("[Debug Prep Mod] - StartPreparation() - Invoke-Initiate_MainDB_Connection", Convert.ToUInt32(3), 2);
                                        Initiate_MainDB_Connection();
                                    }
                                }
                                catch (Exception exMILoc)
                                {
                                    clsLog.WriteLog("[Debug Prep Mod] - StartPreparation-Error() - Initiate_MainDB_Connection " + exMILoc.Message.ToString(), Convert.ToUInt32(0), 1);
                                }
                            }

                            // Both strings are declared for each row. With an intDBType other than
                            // 0 or 1, neither query branch runs and no Patch count is taken, so
                            // PatchCount keeps the value from the previous row or call.
                            string strPatchCt = string.Empty;
                            string queryData = "";

                            // The Patch query is keyed on the patch path that was just
                            // substituted, and it only matches rows whose CatalogID is above zero.
                            if (intschType == 4 && (sPlugin != "Exchange Server"))
                            {
                                if (intDBType == 0)
                                {
                                    queryData = "SELECT  PatchCount,CatalogID, BasePatchName FROM Patch WHERE FileName = '" + sFullName.Replace("'", "''") + @"' AND SetNameID = " + lngSetID + " AND CatalogID>0;";
                                }
                                else if (intDBType == 1)
                                {
                                    // The SQL Server form brackets FileName and uses an N'...'
                                    // Unicode literal. Single quotes in the path are doubled in
                                    // both forms, so a'b.txt becomes a''b.txt inside the literal.
                                    queryData = "SELECT  PatchCount,CatalogID, BasePatchName FROM Patch WHERE [FileName] = N'" + sFullName.Replace("'", "''") + @"' AND SetNameID = " + lngSetID + " AND CatalogID>0;";
                                }

                                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                {
                                    clsLog.WriteLog("[Debug-Prep] - StartPreparation() - Patch Query = " + queryData.ToString(), Convert.ToUInt32(0), 2);
                                }


                                if (intDBType == 0)
                                {
                                    // Retries the Patch count while the Access main database
                                    // reports "currently locked", sleeping MDB_DELAY between
                                    // tries. Any other error, or running out of retries, logs the
                                    // error and leaves PatchCount as it was.
                                    while (true)
                                    {
                                        if ((oleDB_Main.State == System.Data.ConnectionState.Open))
                                        {

                                        }
                                        else
                                        {
                                            Initiate_MainDB_Connection();
                                        }
                                        // The command text and the connection are set again on
                                        // every retry, so a reopened connection is picked up
                                        // before the next ExecuteScalar.
                                        oleDBVssCatCmd.CommandText = queryData;
                                        oleDBVssCatCmd.Connection = oleDB_Main;

                                        // With no Patch row, the scalar is null and the count
                                        // stays "0", so the file is treated as having no patches
                                        // yet.
                                        strPatchCt = "0";

                                        try
                                        {
                                            // ExecuteScalar returns only the first column of the
                                            // first row, here PatchCount. CatalogID and
                                            // BasePatchName are selected, but this code never
                                            // reads them.
                                            object objPatchCt = oleDBVssCatCmd.ExecuteScalar();
                                            if (objPatchCt != null)
                                            {
                                                strPatchCt = objPatchCt.ToString();
                                            }

                                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                            {
                                                clsLog.WriteLog("[Debug-Prep] - StartPreparation() - retScalar= " + strPatchCt.ToString(), Convert.ToUInt32(0), 2);
                                            }
                                            if (!(string.IsNullOrEmpty(strPatchCt)))
                                            {
                                                // If the scalar is text that is not a number,
                                                // Convert.ToInt32 throws into the catch below. That
                                                // message is not the locked one, so the error is
                                                // logged and PatchCount keeps its earlier value.
                                                PatchCount = Convert.ToInt32(strPatchCt);
                                            }
                                            else
                                            {
                                                PatchCount = 0;
                                            }
                                            break;
                                        }
                                        catch (Exception exCatCt)
                                        {
                                            if (exCatCt.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                            {
                                                if (Locked_DB_Cnt < MDB_RETRY_COUNT)
                                                {
                                                    Thread.Sleep(MDB_DELAY);

                                                    Locked_DB_Cnt += 1;

                                                    continue;
                                                }
                                                else
                                                {
                                                    clsLog.WriteLog("Excp(StartPreparation(DB)) - " + exCatCt.ToString(), Convert.ToUInt32(0), 2);
                                                }
                                            }
                                            // Once the locked retries are spent, both the full
                                            // exception and this shorter message are written
                                            // before the loop ends.
                                            clsLog.WriteLog("[Debug-Prep] - StartPreparation(1) - ExecuteScalar Error : " + exCatCt.Message.ToString(), Convert.ToUInt32(0), 1);
                                            break;
                                        }
                                    }
                                }

                                else if (intDBType == 1)
                                {
                                    // On SQL Server each row opens its own short-lived connection
                                    // for the Patch count. It is closed in finally, so sqlDB_Main
                                    // is not touched here.
                                    using (SqlConnection cnn = new SqlConnection(_ConnString_MainDB))
                                    {
                                        // The open sits outside the inner try. A failure here
                                        // jumps to the outer catch and ends the read for every
                                        // remaining row, not only for this one.
                                        cnn.Open();

                                        sqlDBVssCatCmd.CommandText = queryData;
                                        sqlDBVssCatCmd.Connection = cnn;

                                        strPatchCt = "0";
                                        try
                                        {
                                            object objPatchCt = sqlDBVssCatCmd.ExecuteScalar();
                                            if (objPatchCt != null)
                                            {
                                                strPatchCt = objPatchCt.ToString();
                                            }
                                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                            {
                                                clsLog.WriteLog("[Debug-Prep] - StartPreparation() - retScalar= " + strPatchCt.ToString(), Convert.ToUInt32(0), 2);
                                            }
                                            if (!(string.IsNullOrEmpty(strPatchCt)))
                                            {
                                                PatchCount = Convert.ToInt32(strPatchCt);
                                            }
                                            else
                                            {
                                                PatchCount = 0;
                                            }
                                        }
                                        catch (Exception exCatCt)
                                        {
                                            // A query error here is logged without any retry. SQL
                                            // Server errors never use the locked-database budget.
                                            clsLog.WriteLog("[Debug-Prep] - StartPreparation(2) - ExecuteScalar Error : " + exCatCt.Message.ToString(), Convert.ToUInt32(0), 1);
                                        }
                                        finally
                                        {
                                            cnn.Close();
                                            cnn.Dispose();
                                        }
                                    }
                                }

                                // Picks the patch type for AddFilestoProcessedMDB. A file with
                                // fewer stored patches than mlngNumOfPatches gets type 2; one at
                                // or above the limit gets type 1. Example: with a limit of 5, a
                                // count of 3 gives type 2, and a count of 5 gives type 1.
                                if (PatchCount < mlngNumOfPatches)
                                {
                                    intPatchType = 2;
                                }
                                else
                                {
                                    intPatchType = 1;
                                }
                            }


                            #region File Size

                            // Sizes are added only for files that exist. mfullsize and
                            // mlngBytesSelected accumulate across calls and are not reset in this
                            // method.
                            try
                            {
                                if (System.IO.File.Exists(sFullName))
                                {
                                    // The size is read from disk, so mfullsize and
                                    // mlngBytesSelected count the file's current size, not the
                                    // OrigSize stored in the catalog.
                                    DiskFile source = new DiskFile(sFullName);

                                    // The existence check and the size read are separate steps. If
                                    // the file disappears between them, the catch logs the error
                                    // and no size is added.
                                    mfullsize += source.Size;

                                    mlngBytesSelected += source.Size;
                                }
                            }
                            catch (Exception Excp)
                            {
                                clsLog.WriteLog("[Debug-Prep] - StartPreparation() - DiskFile Error : " + Excp.Message.ToString(), Convert.ToUInt32(0), 1);
                            }
                            #endregion File Size



                            #region AddFiles
                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("[Debug-Prep] - StartPreparation() - AddFilestoPress [FileName]= " + sFullName.ToString(), Convert.ToUInt32(0), 2);
                            }
                            // schFilesToProcess is increased before the call, so the value passed
                            // in is this file's position starting from 1. Both counters run on
                            // from earlier calls.
                            if (System.IO.File.Exists(sFullName))
                            {
                                schFilesToProcess += 1;
                                mlngFilesSelected += 1;
                                // For schedule types other than 4, the branch that sets
                                // intPatchType never runs. The value passed here is then whatever
                                // intPatchType already held.
                                AddFilestoProcessedMDB(sFullName, sStoreName, vlOrgSize, iEncryptMethod, schFilesToProcess, intPatchType, sSubFolder, lngLocalPathID, pStrVal, sPlugin, st1, lngCatlogID, bSplit, IsOnlyEncryptionEnabled, strBBOrigName, sLogFilename, sOneDriveFileID, sOneDriveFileFile);
                            }
                            else
                            {

                                // This tells a directory entry apart from a missing file only in
                                // the log. A path that cannot be read throws here, and that
                                // exception is ignored.
                                try
                                {
                                    // Get the file attributes for file or directory.
                                    FileAttributes attributes = File.GetAttributes(sFullName);

                                    if ((attributes & FileAttributes.Directory) == FileAttributes.Directory)
                                        // The path <path> is for a directory.
                                        clsLog.WriteLog("PREP WARN-1: This is directory not file " + sFullName.ToString(), Convert.ToUInt32(0), 0);
                                }
                                catch (Exception)
                                {

                                }


                                try
                                {
                                    // sListWarning is keyed by the name shown in the log, so a
                                    // missing file is counted and logged only once, even across
                                    // repeated calls. Its store name is added to DelItems every
                                    // time, so the same entry can be removed more than once.
                                    if (!sListWarning.Exists(element => element == sLogFilename.ToString()))
                                    {
                                        lngWarnCount += 1;
                                        // The skipped bytes come from the catalog's OrigSize,
                                        // because a missing file cannot be measured.
                                        lngSkippedBytes += Convert.ToInt64(vlOrgSize);
                                        // Each missing file gets two lines: a PREP WARN-1 line
                                        // with 0 as the last argument and a plain WARN line with
                                        // 1.
                                        clsLog.WriteLog("PREP WARN-1: Either this File/Folder cannot be accessed, or has been deleted. " + sLogFilename.ToString(), Convert.ToUInt32(0), 0);
                                        clsLog.WriteLog("WARN: Either this File/Folder cannot be accessed, or has been deleted. " + sLogFilename.ToString(), Convert.ToUInt32(0), 1);

                                        sListWarning.Add(sLogFilename.ToString());
                                    }

                                    DelItems.Add(sStoreName.ToString());
                                }
                                catch (Exception exAddF)
                                {
                                    clsLog.WriteLog("[Debug Prep] - StartPreparation Exception[AddNoFile] = " + exAddF.ToString(), Convert.ToUInt32(0), 1);
                                }


                            }


                            #endregion AddFiles

                        }
                    }

                    // The reader may be null after a failed query, so closing it is guarded.
                    try
                    {
                        reader.Close();
                        reader.Dispose();
                    }
                    catch (Exception)
                    {

                    }

                }
                else
                {
                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        clsLog.WriteLog("[Debug-Prep] - StartPreparation() - Select Qry= " + sQ.ToString(), Convert.ToUInt32(0), 2);
                    }

                    // The Access temp query retries in place on "currently locked". On "placed in
                    // a state by user" it starts again from ReentryConnectionAttempt. Any other
                    // error leaves the reader null and skips the rows.
                    OleDbDataReader vssDataReader = null;
                    while (true)
                    {
                        // The Access temp connection is reopened at the top of every try,
                        // including after a "currently locked" wait, so each retry runs against an
                        // open connection.
                        if ((oleDB.State == System.Data.ConnectionState.Open))
                        {

                        }
                        else
                        {
                            Initiate_TempDB_Connection();
                        }


                        try
                        {
                            oleCmdComm.Connection = oleDB;
                            oleCmdComm.CommandText = sQ;
                            // On success the loop ends with the reader open on oleDB. For Full
                            // rows, the Patch lookups below run on that same connection through
                            // oleDBVssCatCmd while the reader is still open.
                            vssDataReader = oleCmdComm.ExecuteReader();
                            break;
                        }
                        catch (Exception exVssRe)
                        {
                            // The restart jumps out of this loop and out of the outer try, then
                            // runs the connection setup again from the top.
                            if (exVssRe.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                            {
                                if (DB_CNT < MDB_RETRY_COUNT)
                                {
                                    Thread.Sleep(MDB_DELAY);

                                    DB_CNT += 1;

                                    // The jump leaves this loop and the outer try. The reader is
                                    // still null at that point, and the connection setup, the
                                    // threshold and the query text are all built again.
                                    goto ReentryConnectionAttempt;
                                }
                                else
                                {
                                    clsLog.WriteLog("Excp(StartPreparation(DB)) - " + exVssRe.Message.ToString(), Convert.ToUInt32(0), 1);
                                }
                            }

                            // This check runs even after the "placed in a state by user" budget is
                            // spent. The two messages each draw on their own counter.
                            if (exVssRe.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                if (Locked_DB_Cnt < MDB_RETRY_COUNT)
                                {
                                    Thread.Sleep(MDB_DELAY);

                                    Locked_DB_Cnt += 1;

                                    continue;
                                }
                                else
                                {
                                    clsLog.WriteLog("Excp(StartPreparation(DB)) - " + exVssRe.Message.ToString(), Convert.ToUInt32(0), 1);
                                }
                            }

                            // Reached after both retry budgets are spent, or on an error that
                            // cannot be retried; no rows are processed.
                            vssDataReader = null;
                            clsLog.WriteLog("[Debug-Prep] - StartPreparation() - Select Qry Errror = " + exVssRe.ToString(), Convert.ToUInt32(0), 2);
                            break;

                        }
                    }


                    if (null != vssDataReader && vssDataReader.HasRows)
                    {
                        while (vssDataReader.Read())
                        {
                            sFullName = vssDataReader.GetString(vssDataReader.GetOrdinal("FileName"));

                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("[Debug-Prep] - StartPreparation() - sFullName= " + sFullName.ToString(), Convert.ToUInt32(0), 2);
                            }
                            // The same per-row reset as in the SQL temp loop, so each row starts
                            // with its own FileName as the warning name.
                            sLogFilename = sFullName;

                            #region OneDrive
                            try
                            {
                                sOneDriveFileID = vssDataReader.GetString(vssDataReader.GetOrdinal("OneDriveDownloadFileID"));
                                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                {
                                    clsLog.WriteLog("[Debug-Prep] - StartPreparation() - sOneDriveFileID= " + sOneDriveFileID.ToString(), Convert.ToUInt32(0), 2);
                                }

                                if (!(string.IsNullOrEmpty(sOneDriveFileID)))
                                {
                                    sOneDriveFileFile = vssDataReader.GetString(vssDataReader.GetOrdinal("File"));

                                    sLogFilename = sOneDriveFileFile;

                                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                    {
                                        clsLog.WriteLog("[Debug-Prep] - StartPreparation() - sOneDriveFileFile= " + sOneDriveFileFile.ToString(), Convert.ToUInt32(0), 2);
                                    }
                                }
                            }
                            catch (Exception)
                            {

                            }
                            #endregion OneDrive

                            // Same per-row steps as the SQL temp path. On this path the base patch
                            // name always comes from the Patch table on the temp connection, and
                            // a null OrigSize counts as 0.
                            sFullPFolder = vssDataReader.GetString(vssDataReader.GetOrdinal("FullPFolder"));
                            #region Plugin
                            try
                            {
                                sPlugin = vssDataReader.GetString(vssDataReader.GetOrdinal("Plugin"));
                            }
                            catch
                            {
                                sPlugin = "";
                            }

                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("[Debug-Prep] - StartPreparation() - sPlugin = " + sPlugin.ToString(), Convert.ToUInt32(0), 2);
                            }
                            #endregion Plugin

                            if (intschType == 4 && (sPlugin != "Exchange Server"))
                            {
                                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                {
                                    clsLog.WriteLog("[Debug-Prep] - StartPreparation() - get values Draterel type", Convert.ToUInt32(0), 2);
                                    clsLog.WriteLog("[Debug-Prep] - StartPreparation() - Draterel - FullPFolder = " + sFullPFolder.ToString(), Convert.ToUInt32(0), 2);
                                }
                                // Every Full row needs a Patch query on this path, because the
                                // Access catalog queries select no BasePatchName column.
                                if (sFullPFolder == "Full")
                                {

                                    // The Access Patch query uses FileName without the N prefix or
                                    // brackets that the SQL Server form uses.
                                    string queryData1 = "SELECT  BasePatchName FROM Patch WHERE FileName = '" + sFullName.Replace("'", "''") + @"' AND SetNameID = " + lngSetID + ";";
                                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                    {
                                        clsLog.WriteLog("[Debug-Prep] - StartPreparation() - Draterel Query = " + queryData1.ToString(), Convert.ToUInt32(0), 2);
                                    }

                                    oleDBVssCatCmd.CommandText = queryData1;
                                    // The lookup runs on the temp Access connection oleDB, not on
                                    // the main database that the Patch counts below use.
                                    oleDBVssCatCmd.Connection = oleDB;

                                    try
                                    {
                                        object objDraterel = oleDBVssCatCmd.ExecuteScalar();
                                        if (objDraterel != null)
                                        {
                                            sBitPatchFile = objDraterel.ToString();
                                        }
                                        else
                                        {
                                            sBitPatchFile = "";
                                        }

                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug-Prep] - StartPreparation() - sDraterelPatchName= " + sBitPatchFile.ToString(), Convert.ToUInt32(0), 2);
                                        }
                                    }
                                    catch (Exception exDraterel)
                                    {
                                        clsLog.WriteLog("[Debug-Prep] - StartPreparation() - Draterel Query Error : " + exDraterel.Message.ToString(), Convert.ToUInt32(0), 1);
                                    }
                                }
                                else
                                {
                                    sBitPatchFile = vssDataReader.GetString(vssDataReader.GetOrdinal("PatchName"));
                                }

                                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                {
                                    clsLog.WriteLog("[Debug-Prep] - StartPreparation() - sDraterelPatchName = " + sBitPatchFile.ToString(), Convert.ToUInt32(0), 2);
                                }
                                sBitPatchFile = AppendBS(DrateRelRefPath) + "\\DrateRel\\" + sBitPatchFile;

                                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                {
                                    clsLog.WriteLog("[Debug-Prep] - StartPreparation() - sDraterelPatchName + DrateRel Temp = " + sBitPatchFile.ToString(), Convert.ToUInt32(0), 2);
                                }
                                sFullName = sBitPatchFile;
                                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                {
                                    clsLog.WriteLog("[Debug-Prep] - StartPreparation() - Updated Orginal Name = " + sFullName.ToString(), Convert.ToUInt32(0), 2);
                                }
                            }

                            try
                            {
                                st1 = vssDataReader.GetString(vssDataReader.GetOrdinal("ProcessStage"));
                            }
                            catch (Exception)
                            {

                            }

                            #region Split
                            try
                            {
                                bSplit = OverrideSplit && Convert.ToBoolean(vssDataReader["Split"]);
                                lngCatlogID = Convert.ToInt64(vssDataReader["ID"]);

                                if (!OverrideSplit)
                                {
                                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                    {
                                        clsLog.WriteLog("[Debug-Prep] - StartPreparation(bsplit Overriden)" + bSplit.ToString(), Convert.ToUInt32(0), 2);
                                    }
                                }
                                else
                                {
                                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                    {
                                        clsLog.WriteLog("[Debug-Prep] - StartPreparation(bsplit)" + bSplit.ToString(), Convert.ToUInt32(0), 2);
                                    }
                                }

                                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                {
                                    clsLog.WriteLog("[Debug-Prep] - StartPreparation(Catalog ID)" + lngCatlogID.ToString(), Convert.ToUInt32(0), 2);
                                }
                            }
                            catch (Exception excCtID)
                            {
                                clsLog.WriteLog("[Debug-Prep] - StartPreparation() - Error in reading catalog ID " + excCtID.Message, Convert.ToUInt32(0), 2);
                            }
                            #endregion Split

                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("[Debug-Prep] - Multiprocessor Status: " + bMultiprocessor.ToString(), Convert.ToUInt32(0), 2);
                            }
                            if (bSplit == true)
                            {
                                bMultiprocessor = false;
                            }
                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("[Debug-Prep] - Multiprocessor disabled because Split Enabled: " + bMultiprocessor.ToString(), Convert.ToUInt32(0), 2);
                            }

                            sStoreName = vssDataReader.GetString(vssDataReader.GetOrdinal("StoreName"));
                            strExtension = vssDataReader.GetString(vssDataReader.GetOrdinal("SubFolder"));
                            Extension = strExtension;
                            sSubFolder = strExtension;
                            // Here a null OrigSize is tested with IsDBNull and read with
                            // GetDouble, so the column must already be a double. The SQL temp loop
                            // instead converts whatever type the column holds and also treats
                            // empty text as 0.
                            vlOrgSize = vssDataReader.IsDBNull(vssDataReader.GetOrdinal("OrigSize")) ? 0 : vssDataReader.GetDouble(vssDataReader.GetOrdinal("OrigSize"));
                            iEncryptMethod = vssDataReader.GetInt32(vssDataReader.GetOrdinal("EncryptMethod"));
                            sDestPath = vssDataReader.GetString(vssDataReader.GetOrdinal("BackupLocation"));

                            #region Plugin
                            try
                            {
                                sPlugin = vssDataReader.GetString(vssDataReader.GetOrdinal("Plugin"));
                            }
                            catch
                            {
                                sPlugin = "";
                            }

                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("[Debug-Prep] - StartPreparation() - sPlugin = " + sPlugin.ToString(), Convert.ToUInt32(0), 2);
                            }
                            #endregion Plugin

                            #region DrateRel
                            long lngBBCatID = 0;
                            string strBBOrigName = "";
                            try
                            {
                                if ((!(vssDataReader["BBCatID"].Equals(System.DBNull.Value))) && (!(Convert.ToString(vssDataReader["BBCatID"]).Equals(System.String.Empty))))
                                {
                                    lngBBCatID = Convert.ToInt64(vssDataReader["BBCatID"]);
                                }
                                else
                                {
                                    lngBBCatID = 0;
                                }

                                if (lngBBCatID > 0)
                                {
                                    bSplit = false;
                                }

                                if ((!(vssDataReader["BBOrigName"].Equals(System.DBNull.Value))) && (!(Convert.ToString(vssDataReader["BBOrigName"]).Equals(System.String.Empty))))
                                {
                                    strBBOrigName = Convert.ToString(vssDataReader["BBOrigName"]);
                                }
                                else
                                {
                                    strBBOrigName = "";
                                }


                                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                {
                                    clsLog.WriteLog("[Debug-Prep] - StartPreparation() - sBBOrigName = " + strBBOrigName.ToString(), Convert.ToUInt32(0), 2);
                                    clsLog.WriteLog("[Debug-Prep] - StartPreparation() - lngBBCatID = " + lngBBCatID.ToString(), Convert.ToUInt32(0), 2);
                                    clsLog.WriteLog("[Debug-Prep] - StartPreparation() - IsOnlyEncryptionEnabled = " + IsOnlyEncryptionEnabled.ToString(), Convert.ToUInt32(0), 2);
                                }
                            }
                            catch (Exception bbe)
                            {
                                clsLog.WriteLog("StartPreparation() - Error in lngBBCatID AND BBOrigName: " + bbe.Message.ToString(), Convert.ToUInt32(0), 1);
                            }
                            #endregion DrateRel

                            try
                            {
                                string strLpid = string.Empty;

                                strLpid = vssDataReader["LPathID"].ToString();

                                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                {
                                    clsLog.WriteLog("[Debug-Prep] - StartPreparation() - strLpid= " + strLpid.ToString(), Convert.ToUInt32(0), 2);
                                }

                                // A positive LPathID still resolves the long path into pStrVal for
                                // the queue. On this path, though, the warning name becomes
                                // sFullName, which may be the DrateRel patch path.
                                lngLocalPathID = Convert.ToInt32(vssDataReader["LPathID"]);
                                // On this path the log name becomes the file name rather than the
                                // long path, which differs from the SQL temp path.
                                if (lngLocalPathID > 0)
                                {
                                    pStrVal = getLongPathName(lngLocalPathID);
                                    sLogFilename = sFullName;
                                }
                                else
                                {
                                    lngLocalPathID = 0;
                                    pStrVal = "";
                                }

                            }
                            catch (Exception exLpid)
                            {
                                clsLog.WriteLog("[Debug-Prep] - StartPreparation() - Error in LongPathId: " + exLpid.Message.ToString(), Convert.ToUInt32(0), 1);
                                lngLocalPathID = 0;
                                pStrVal = "";
                            }

                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("[Debug-Prep] - StartPreparation() - EncryptMethod= " + iEncryptMethod.ToString(), Convert.ToUInt32(0), 2);
                            }

                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("[Debug-Prep] - StartPreparation() - iEncryptMethod= " + iEncryptMethod.ToString(), Convert.ToUInt32(0), 2);
                            }

                            if (intDBType == 0)
                            {
                                try
                                {
                                    clsLog.WriteLog("[Debug Prep Mod] - StartPreparation() - oleDB_Main.State : " + oleDB_Main.State.ToString(), Convert.ToUInt32(3), 2);
                                    if (oleDB_Main.State != ConnectionState.Open)
                                    {
                                        clsLog.WriteLog("[Debug Prep Mod] - StartPreparation() - Invoke-Initiate_MainDB_Connection", Convert.ToUInt32(3), 2);
                                        Initiate_MainDB_Connection();
                                    }
                                }
                                catch (Exception exMILoc)
                                {
                                    clsLog.WriteLog("[Debug Prep Mod] - StartPreparation-Error() - Initiate_MainDB_Connection " + exMILoc.Message.ToString(), Convert.ToUInt32(0), 1);
                                }
                            }

                            string strPatchCt = string.Empty;
                            string queryData = "";

                            if (intschType == 4 && (sPlugin != "Exchange Server"))
                            {

                                if (intDBType == 0)
                                {
                                    queryData = "SELECT  PatchCount,CatalogID, BasePatchName FROM Patch WHERE FileName = '" + sFullName.Replace("'", "''") + @"' AND SetNameID = " + lngSetID + " AND CatalogID>0;";
                                }
                                else if (intDBType == 1)
                                {
                                    queryData = "SELECT  PatchCount,CatalogID, BasePatchName FROM Patch WHERE [FileName] = N'" + sFullName.Replace("'", "''") + @"' AND SetNameID = " + lngSetID + " AND CatalogID>0;";
                                }

                                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                {
                                    clsLog.WriteLog("[Debug-Prep] - StartPreparation() - Patch Query = " + queryData.ToString(), Convert.ToUInt32(0), 2);
                                }

                                if (intDBType == 0)
                                {
                                    // Same locked-database retry as the SQL temp path, sharing the
                                    // one Locked_DB_Cnt budget.
                                    while (true)
                                    {
                                        if ((oleDB_Main.State == System.Data.ConnectionState.Open))
                                        {

                                        }
                                        else
                                        {
                                            // The main Access connection is reopened inside the
                                            // retry loop, so a connection that closed during a
                                            // wait is opened again before the next try.
                                            Initiate_MainDB_Connection();
                                        }

                                        oleDBVssCatCmd.CommandText = queryData;
                                        oleDBVssCatCmd.Connection = oleDB_Main;

                                        strPatchCt = "0";
                                        try
                                        {
                                            object objPatchCt1 = oleDBVssCatCmd.ExecuteScalar();
                                            if (objPatchCt1 != null)
                                            {
                                                strPatchCt = objPatchCt1.ToString();
                                            }

                                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                            {
                                                clsLog.WriteLog("[Debug-Prep] - StartPreparation() - retScalar= " + strPatchCt.ToString(), Convert.ToUInt32(0), 2);
                                            }
                                            if (!(string.IsNullOrEmpty(strPatchCt)))
                                            {
                                                PatchCount = Convert.ToInt32(strPatchCt);
                                            }
                                            else
                                            {
                                                PatchCount = 0;
                                            }
                                            break;
                                        }
                                        catch (Exception exCatCt)
                                        {
                                            if (exCatCt.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                            {
                                                if (Locked_DB_Cnt < MDB_RETRY_COUNT)
                                                {
                                                    Thread.Sleep(MDB_DELAY);

                                                    Locked_DB_Cnt += 1;

                                                    continue;
                                                }
                                                else
                                                {
                                                    clsLog.WriteLog("Excp(StartPreparation(DB)) - " + exCatCt.ToString(), Convert.ToUInt32(0), 2);
                                                }
                                            }
                                            // The numbers 1 to 4 in the ExecuteScalar error
                                            // messages tell the four Patch count sites apart in
                                            // the log: 1 and 2 belong to the SQL temp loop, and 3
                                            // and 4 to the Access temp loop.
                                            clsLog.WriteLog("[Debug-Prep] - StartPreparation(3) - ExecuteScalar Error : " + exCatCt.Message.ToString(), Convert.ToUInt32(0), 1);
                                            break;
                                        }
                                    }
                                }
                                else if (intDBType == 1)
                                {
                                    using (SqlConnection cnn = new SqlConnection(_ConnString_MainDB))
                                    {
                                        // As in the SQL temp loop, an open failure here ends the
                                        // whole Access row read through the outer catch.
                                        cnn.Open();

                                        sqlDBVssCatCmd.CommandText = queryData;
                                        sqlDBVssCatCmd.Connection = cnn;

                                        strPatchCt = "0";
                                        try
                                        {
                                            object objPatchCt = sqlDBVssCatCmd.ExecuteScalar();
                                            if (objPatchCt != null)
                                            {
                                                strPatchCt = objPatchCt.ToString();
                                            }
                                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                            {
                                                clsLog.WriteLog("[Debug-Prep] - StartPreparation() - retScalar= " + strPatchCt.ToString(), Convert.ToUInt32(0), 2);
                                            }
                                            if (!(string.IsNullOrEmpty(strPatchCt)))
                                            {
                                                PatchCount = Convert.ToInt32(strPatchCt);
                                            }
                                            else
                                            {
                                                PatchCount = 0;
                                            }
                                        }
                                        catch (Exception exCatCt)
                                        {
                                            clsLog.WriteLog("[Debug-Prep] - StartPreparation(4) - ExecuteScalar Error : " + exCatCt.Message.ToString(), Convert.ToUInt32(0), 1);
                                        }
                                        finally
                                        {
                                            cnn.Close();
                                            cnn.Dispose();
                                        }
                                    }
                                }

                                if (PatchCount < mlngNumOfPatches)
                                {
                                    intPatchType = 2;
                                }
                                else
                                {
                                    intPatchType = 1;
                                }
                            }

                            try
                            {
                                if (System.IO.File.Exists(sFullName))
                                {
                                    DiskFile source = new DiskFile(sFullName);

                                    mfullsize += source.Size;

                                    mlngBytesSelected += source.Size;
                                }
                            }
                            catch (Exception Excp)
                            {
                                clsLog.WriteLog("[Debug-Prep] - StartPreparation() - DiskFile Error : " + Excp.Message.ToString(), Convert.ToUInt32(0), 1);
                            }

                            #region AddFiles
                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("[Debug-Prep] - StartPreparation() - AddFilestoPress [FileName]= " + sFullName.ToString(), Convert.ToUInt32(0), 2);
                            }
                            // The numbering and queueing rule is the same as in the SQL temp loop.
                            // Only a file that exists now is counted and passed on with its
                            // position starting from 1.
                            if (System.IO.File.Exists(sFullName))
                            {
                                schFilesToProcess += 1;
                                mlngFilesSelected += 1;
                                AddFilestoProcessedMDB(sFullName, sStoreName, vlOrgSize, iEncryptMethod, schFilesToProcess, intPatchType, sSubFolder, lngLocalPathID, pStrVal, sPlugin, st1, lngCatlogID, bSplit, IsOnlyEncryptionEnabled, strBBOrigName, sLogFilename, sOneDriveFileID, sOneDriveFileFile);
                            }
                            else
                            {

                                try
                                {
                                    // Get the file attributes for file or directory.
                                    FileAttributes attributes = File.GetAttributes(sFullName);

                                    // WARN-2 marks warnings from the Access temp loop and WARN-1
                                    // marks those from the SQL temp loop, so the log shows which
                                    // read found the missing file.
                                    if ((attributes & FileAttributes.Directory) == FileAttributes.Directory)
                                        // The path <path> is for a directory.
                                        clsLog.WriteLog("PREP WARN-2: This is directory not file " + sFullName.ToString(), Convert.ToUInt32(0), 0);
                                }
                                catch (Exception)
                                {

                                }

                                try
                                {
                                    if (!sListWarning.Exists(element => element == sLogFilename.ToString()))
                                    {
                                        lngWarnCount += 1;
                                        lngSkippedBytes += Convert.ToInt64(vlOrgSize);
                                        clsLog.WriteLog("PREP WARN-2: Either this File/Folder cannot be accessed, or has been deleted. " + sLogFilename.ToString(), Convert.ToUInt32(0), 0);
                                        clsLog.WriteLog("WARN: Either this File/Folder cannot be accessed, or has been deleted. " + sLogFilename.ToString(), Convert.ToUInt32(0), 1);

                                        sListWarning.Add(sLogFilename.ToString());
                                    }

                                    DelItems.Add(sStoreName.ToString());
                                }
                                catch (Exception exAddF)
                                {
                                    clsLog.WriteLog("[Debug Prep] - StartPreparation Exception[AddNoFile] = " + exAddF.ToString(), Convert.ToUInt32(0), 1);
                                }

                            }
                            #endregion AddFiles

                        }
                    }

                    try
                    {
                        // When the query failed, vssDataReader is null. Close then throws into the
                        // empty catch, and the pass goes on to the stopwatch report.
                        vssDataReader.Close();
                        vssDataReader.Dispose();
                    }
                    catch (Exception)
                    {

                    }
                }

                // The prep database stopwatch is stopped and reported only for the "DB" debug
                // settings, which are separate from the "Prep" ones.
                if ((strNpLog == "DB") || (strNpLog == "DB-PrepComp") || (strNpLog == "DB-Prep"))
                {
                    // swPrepDB is only stopped and read here; this method never starts it.
                    swPrepDB.Stop();

                    string sTmije = FormattedTimeFromMilliSecond(swPrepDB.Elapsed);

                    clsLog.WriteLog("StartPreparation() => swPrepDB : " + sTmije, Convert.ToUInt32(0), 1);
                    clsLog.WriteLog("StartPreparation() => End.", Convert.ToUInt32(0), 1);
                    clsLog.WriteLog(" ", Convert.ToUInt32(0), 1);

                }
            }
            catch (Exception Excp)
            {
                // Any exception that escapes the connection setup or either row loop ends up here.
                // The pass still goes on to the removals, the audit check and compression, using
                // whatever rows were queued before the error.
                clsLog.WriteLog("[Debug Prep] - StartPreparation Exception = " + Excp.ToString(), Convert.ToUInt32(0), 2);
            }

            // Missing entries are removed only after the reader has been closed, so the catalog
            // rows are not changed while they are still being read. A failure on one item ends the
            // loop for the items after it, because the single try/catch surrounds the whole loop.
            try
            {
                if (DelItems.Count > 0)
                {
                    // Example: if the rows for stores A, B and C were missing,
                    // RemoveCatalogEntry_NOFILES runs three times, with lngSetID and each store
                    // name, in the order the rows were read.
                    string[] arrDelItems = DelItems.ToArray();

                    if (arrDelItems.Length > 0)
                    {

                        for (int i = 0; i < arrDelItems.Length; i++)
                        {
                            string sItem = arrDelItems[i];

                            RemoveCatalogEntry_NOFILES(lngSetID, sItem);

                        }

                    }
                }

            }
            catch (Exception Rxp)
            {
                clsLog.WriteLog("[Debug Prep] - StartPreparation Exception[RemoveNoFile] = " + Rxp.ToString(), Convert.ToUInt32(0), 1);
            }

            try
            {
                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                {
                    clsLog.WriteLog("[Debug-Prep] - [NOFile] - arrNotCompItems.Count : " + arrNotCompItems.Count.ToString(), Convert.ToUInt32(0), 2);
                }

                // Each not-compressed item is looked up in BackupAuditLog by original name. Only
                // an item with no audit row, or whose lookup returns null, is reported as
                // exception 53 and counted as not prepared with its size added to the skipped
                // bytes. An item that has an audit row is left alone here.
                if (arrNotCompItems.Count > 0)
                {
                    for (int i = 0; i < arrNotCompItems.Count; i++)
                    {
                        // The new cFile is replaced at once by the list item. The cast throws if
                        // an item is not a cFile, and that ends the whole loop through the outer
                        // catch.
                        cFile objNot = new cFile();
                        objNot = ((cFile)arrNotCompItems[i]);

                        // The new table is dropped at once; the value that is used comes from the
                        // batch helpers below.
                        DataTable tasDt = new DataTable();
                        tasDt = null;

                        string sZ = "";

                        if (intDBType == 0)
                        {
                            // As in the Patch queries, single quotes in the original name are
                            // doubled, and the SQL Server form adds the N prefix and brackets
                            // around FileName.
                            sZ = "SELECT * FROM [BackupAuditLog] WHERE [SetNameID] = " + lngSetID + @" And FileName='" + objNot.OriginalName.Replace("'", "''") + @"'  ORDER BY [ID]";
                        }
                        else if (intDBType == 1)
                        {
                            sZ = "SELECT * FROM [BackupAuditLog] WHERE [SetNameID] = " + lngSetID + @" And [FileName] = N'" + objNot.OriginalName.Replace("'", "''") + @"'  ORDER BY [ID]";
                        }

                        if (intDBType == 0)
                        {
                            // Both helpers get the query, the table name and the main connection
                            // string rather than an open connection. With intDBType other than 0
                            // or 1, neither helper runs, tasDt stays null and the item is reported
                            // as removed.
                            tasDt = getDataforBatch_OLDB(sZ, "BackupAuditLog", _ConnString_MainDB);
                        }
                        else if (intDBType == 1)
                        {
                            tasDt = getDataforBatch_SQL(sZ, "BackupAuditLog", _ConnString_MainDB);
                        }

                        // Both a null result and an empty table mean the file has no audit
                        // history.
                        if ((tasDt == null) || (tasDt.Rows.Count == 0))
                        {
                            clsLog.WriteLog("(53) File Removed from select, no longer exists. Filename: " + objNot.OriginalName.ToString(), Convert.ToUInt32(0), 1);
                            // The exception record uses code 53. The sub folder goes in as the
                            // first text value, and the original name fills both name fields.
                            WriteException(lngSetID, objNot.SubFolder.ToString(),
                                objNot.OriginalName.ToString(), objNot.OriginalName.ToString(),
                                "File Removed from select, no longer exists.", 53);
                            // mcPrepSet is created at the start of this method, so this check only
                            // matters if another member sets it to null.
                            if (mcPrepSet != null)
                            {
                                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                {
                                    clsLog.WriteLog("[Debug-Prep] - mcPrepSet.IncrementFilesNotPrepared[NOFile] ", Convert.ToUInt32(0), 2);
                                }
                                mcPrepSet.IncrementFilesNotPrepared();
                            }
                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("[Debug-Prep] - mlngFilesNotPrepared[NOFile]", Convert.ToUInt32(0), 2);
                            }
                            // These totals go up once per reported item, on top of any
                            // missing-file counts already added by the row loops for the same
                            // pass.
                            mlngFilesNotPrepared += 1;
                            lngSkippedBytes += Convert.ToInt64(objNot.OriginalSize);

                        }

                        // The lookup can return null, and calling Dispose on it then throws. That
                        // exception is swallowed so that the loop goes on to the next item.
                        try
                        {
                            tasDt.Dispose();
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
            }
            catch (Exception CpEx)
            {
                clsLog.WriteLog("[Debug-Prep] - [NOFile] - Error: " + CpEx.ToString(), Convert.ToUInt32(0), 1);
            }

            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
            {
                clsLog.WriteLog("[Debug-Prep] - StartPreparation() - Invoke getBackupLocation", Convert.ToUInt32(0), 2);
            }
            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
            {
                clsLog.WriteLog("[Debug-Prep] - StartPreparation() - arrCompItems.Count= " + arrCompItems.Count.ToString(), Convert.ToUInt32(0), 2);
            }
            // Cleared before compression starts so that BCCompress_New sees no run in progress.
            bProcessing = false;
            try
            {
                // Compression only starts when at least one file was queued; when no files were
                // queued, the method just closes its connections.
                if (arrCompItems.Count > 0)
                {
                    if (mcPrepSet == null)
                    {
                        mcPrepSet = new cPrepSet();
                    }

                    // The VSS counters are reset before each compression pass so that counts from
                    // an earlier batch do not carry over.
                    mcPrepSet.VssRequiredFileCount = 0;
                    // All four VSS counters are zeroed together. Without this, BCCompress_New
                    // would start from the counts of the previous batch.
                    mcPrepSet.VssFileCopyDoneCount = 0;
                    mcPrepSet.VssFileCopyErrorCount = 0;
                    mcPrepSet.VSSFileIndex = 0;
                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        clsLog.WriteLog("[Debug-Prep] - StartPreparation() - arrCompItems.Count = " + arrCompItems.Count.ToString(), Convert.ToUInt32(0), 2);
                        clsLog.WriteLog("[Debug-Prep] - StartPreparation() - EncryptMethod = " + EncryptMethod.ToString(), Convert.ToUInt32(0), 2);
                    }
                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        clsLog.WriteLog("[Debug-Prep] - StartPreparation() - Invoke BCCompress_New()", Convert.ToUInt32(0), 2);
                    }
                    // BCCompress_New receives no arguments, so everything it needs comes from the
                    // fields of this class that this pass has just set.
                    BCCompress_New();
                }
            }
            catch (Exception Cpx)
            {
                // Only the message of a compression error is logged, and the finally block below
                // still closes the connections.
                clsLog.WriteLog("[Debug-Prep] - StartPreparation - Error in File Process:- " + Cpx.Message, Convert.ToUInt32(0), 1);
            }
            finally
            {
                // The finally block always closes and disposes the temp and main connections, even
                // after a compression error. The next call reopens them through the Initiate_
                // methods when their state is not Open.
                if (IsSQLTempDatabase)
                {
                    // Only the temp connection that matches the store in use is closed, in the
                    // same way it was chosen when it was opened. A connection in any state other
                    // than Open is left as it is.
                    if (sqlDB.State == ConnectionState.Open)
                    {
                        sqlDB.Close();
                        sqlDB.Dispose();
                    }
                }
                else
                {
                    if (oleDB.State == ConnectionState.Open)
                    {
                        oleDB.Close();
                        oleDB.Dispose();
                    }
                }

                if (intDBType == 0)
                {
                    // The main connection is closed by the same rule, chosen by intDBType. With
                    // any other value, neither main connection is touched.
                    if (oleDB_Main.State == ConnectionState.Open)
                    {
                        oleDB_Main.Close();
                        oleDB_Main.Dispose();
                    }
                }
                else if (intDBType == 1)
                {
                    if (sqlDB_Main.State == ConnectionState.Open)
                    {
                        sqlDB_Main.Close();
                        sqlDB_Main.Dispose();
                    }
                }
            }
        }
        #endregion "Preparation Function"
    }
    #endregion Namespace declaration
}
