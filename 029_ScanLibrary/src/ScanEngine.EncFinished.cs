/*
 * Handles the completion callback for one prepared file: it records the compressed or encrypted
 * result in the working catalog, and for local runs copies the row into the primary catalog and
 * deletes the working copy. In multiprocessor mode it only records the store name in a shared list
 * and returns. Otherwise it handles one file at a time under lockthis and builds one SQL
 * statement, either an update or, after a successful primary insert, a delete. It runs that
 * statement through SQL Server or OLE DB, then raises the prepared counters and calls encComplete.
 * When the prepared and not-prepared counts reach the number of selected files, it marks the run
 * finished. Failures that escape the inner handlers go to the outer catch, which checks the audit
 * log, may count the file as not prepared, and removes its catalog entry.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Net.Sockets;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.ServiceProcess;
using System.Windows.Forms;
using System.Diagnostics.Eventing.Reader;
using VssLibrary;
using RemoteExchClient;
using Delimon.Win32.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using DBModule;
using velreVelPlugins;
using Microsoft.Win32;
using System.Runtime.InteropServices.ComTypes;
using Xceed.FileSystem;

namespace ScanLibrary
{
    public partial class ScanEngine
    {
        #region Core Engine Events - COMServer
        /// <summary>
        /// Takes the results for one file. A file named by filename may be deleted from disk. The
        /// store name is matched, after FileNameOnly, against the StoreName column. size and cbytes
        /// are added to the prepared byte totals, and fcount is the 1-based position of the item in
        /// arrCompItems. The two drive IDs are written into the catalog row as given. A non-empty
        /// sOneDriveDownloadFileID marks a downloaded file: its local copy is deleted, and
        /// sOneDriveDownloadFile replaces FileName. logfilename is used only in the ENCRYPTED log
        /// line, and moddate is only passed on to encComplete.
        /// </summary>
        private void EncFinished(string filename, string storename, long size, long cbytes, DateTime moddate, long fcount, string googledrivefileid, string onedrivefileid, string logfilename, string sOneDriveDownloadFileID, string sOneDriveDownloadFile)
        {
            // The progress text is cleared at the start of every call, including the
            // multiprocessor calls that return early below.
            strPrepareProgress = "";
            string sUpdateOneDriveDownloadFile = "";
            // The replacement FileName is captured, and the file at filename deleted, only when a
            // OneDrive download ID is given. The delete is best effort: a missing file is skipped
            // and any error, such as a locked file, is swallowed, so the catalog work still runs.
            // Without an ID, sUpdateOneDriveDownloadFile stays empty and every later FileName
            // override is skipped, even if sOneDriveDownloadFile has text.
            if (!string.IsNullOrEmpty(sOneDriveDownloadFileID))
            {
                if (!string.IsNullOrEmpty(sOneDriveDownloadFile))
                {
                    sUpdateOneDriveDownloadFile = sOneDriveDownloadFile;
                }
                try
                {
                    if (File.Exists(filename))
                    {
                        File.Delete(filename);
                    }
                }
                catch (Exception)
                {
                }
            }
            // In the DB timing modes the stopwatch is started here and stopped near the end of the
            // method. Stopwatch.Start resumes without clearing the elapsed time, so the logged
            // figure also includes earlier spans of swPrepDB unless it is reset or restarted
            // between calls.
            if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
            {
                clsLog.WriteLog("Calling EncFinished() => Begin.", 0, 1);
                swPrepDB.Start();
                swCompDB = czip.swCompDB;
            }
            // These log lines run before the try block and call ToString on each string argument.
            // With this logging on, every string argument must therefore be non-null, because a
            // NullReferenceException here goes straight to the caller rather than to the outer
            // catch.
            if ((strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True"))
            {
                clsLog.WriteLog("[Debug-Prep] - EncFinished: sUpdateOneDriveDownloadFile = " + sUpdateOneDriveDownloadFile.ToString(), 0, 2);
                clsLog.WriteLog("[Debug-Prep] - EncFinished: sOneDriveDownloadFileID = " + sOneDriveDownloadFileID.ToString(), 0, 2);
                clsLog.WriteLog("[Debug-Prep] - EncFinished: filename = " + filename.ToString(), 0, 2);
                clsLog.WriteLog("[Debug-Prep] - EncFinished: storename = " + storename.ToString(), 0, 2);
                clsLog.WriteLog("[Debug-Prep] - EncFinished: size = " + size.ToString(), 0, 2);
                clsLog.WriteLog("[Debug-Prep] - EncFinished: cbytes = " + cbytes.ToString(), 0, 2);
                clsLog.WriteLog("[Debug-Prep] - EncFinished: fcount = " + fcount.ToString(), 0, 2);
                clsLog.WriteLog("[Debug-Prep] - EncFinished: arrCompItems = " + arrCompItems.Count.ToString(), 0, 2);
                clsLog.WriteLog("[Debug-Prep] - EncFinished: googledrivefileid = " + googledrivefileid.ToString(), 0, 2);
                clsLog.WriteLog("[Debug-Prep] - EncFinished: onedrivefileid = " + onedrivefileid.ToString(), 0, 2);
            }

            // Multiprocessor mode only records that storename has finished. The list keeps each
            // name once, and the existence check and the add run as one step under oMPListLock for
            // callers that take the same lock. No catalog row, counter, encComplete call or
            // completion check is touched on this path. The file deletion and the progress reset
            // above have already happened.
            if (Multiprocessor)
            {
                lock (oMPListLock)
                {
                    if (!slstMPProcessedFiles.Exists(element => element == storename.ToString()))
                    {
                        slstMPProcessedFiles.Add(storename.ToString());
                    }
                }
                return;
            }

            // Tracks how far the method got: 1 after the compressed item is fetched, 2 before the
            // encryption method, 3 before the catalog work, 4 after encComplete, and 5 at the end.
            // The outer catch writes it to the log as the "Phase".
            int intExpCode = 0;
            try
            {
                // mcPrepSet holds the FilesPrepared and FilesNotPrepared counts read by the
                // completion checks in both the normal path and the outer catch. It is created on
                // first use so both paths can rely on it.
                if (mcPrepSet == null)
                {
                    mcPrepSet = new cPrepSet();
                }

                if ((strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True"))
                {
                    clsLog.WriteLog("[Debug-Prep] - EncFinished: Before lockthis", 0, 2);
                }
                // Everything from here to the thread count update runs under lockthis, so
                // callbacks for different files are handled one at a time. The same thread takes
                // lockthis again around ExecuteNonQuery further down. Monitor allows re-entry, so
                // that inner lock does not block.
                lock (lockthis)
                {
                    if ((strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True"))
                    {
                        clsLog.WriteLog("[Debug-Prep] - EncFinished: After lockthis", 0, 2);
                    }
                    if ((strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True"))
                    {
                        clsLog.WriteLog("Encrypt Finished for file: " + filename, 0, 2);
                    }
                    // fitem stays a fresh cFile when arrCompItems is empty, and its OriginalName
                    // is still read below to decide whether filename is replaced.
                    cFile fitem = new cFile();
                    try
                    {
                        // fcount is 1-based, so fcount 3 reads arrCompItems[2]. On success iSNo
                        // goes up by one. The read throws before that increment if the index is
                        // out of range (fcount 0 or past the end) or the long does not fit in an
                        // int. The catch then lowers iSNo by one instead, intExpCode stays 0, and
                        // fitem keeps its default value. When the list is empty, nothing is read
                        // and iSNo still goes up by one.
                        if (arrCompItems.Count > 0)
                        {
                            fitem = (cFile)arrCompItems[Convert.ToInt32(fcount) - 1];
                            fitem.CompressionCompleted = true;
                        }
                        intExpCode = 1;
                        iSNo = iSNo + 1;
                    }
                    catch (Exception)
                    {
                        iSNo = iSNo - 1;
                    }
                    bool bIsNetworkConnectivityFailure = false;
                    intExpCode = 2;
                    if ((strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True"))
                    {
                        clsLog.WriteLog("[Debug-Prep] - EncFinished: [Initial Encryption Method] = " + intEncryptMethod.ToString(), 0, 2);
                    }
                    //Encrypt Method

                    int IntEncry = 0;
                    // An encryption method of 0 is stored as 2, and any other value is written
                    // unchanged. For example, intEncryptMethod 0 gives EncryptMethod=2 in the
                    // statements below, and 5 gives 5. The ENCRYPTED log check further down still
                    // tests the raw intEncryptMethod, not IntEncry.
                    if (intEncryptMethod == 0)
                    {
                        IntEncry = 2;
                    }
                    else
                    {
                        IntEncry = intEncryptMethod;
                    }


                    if ((strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True"))
                    {
                        clsLog.WriteLog("[Debug-Prep] - EncFinished: [Updated Encryption Method] = " + IntEncry.ToString(), 0, 2);
                    }
                    intExpCode = 3;
                    string strSql = string.Empty;
                    string sStoreName = string.Empty;
                    // Every select, update and delete in this method matches the StoreName column
                    // against the value returned by FileNameOnly(storename), not against storename
                    // itself. Single quotes are doubled so the literal stays closed.
                    sStoreName = FileNameOnly(storename);
                    DataTable objNewdt = new DataTable();
                    // The row is read up front only for local runs, because only they copy it into
                    // the primary catalog. For a server transfer, objNewdt stays an empty
                    // DataTable. There are three table choices: the SQL Server temp table, Catalog
                    // when IsOneLocation is set, and Catalog_Temp otherwise. Each select uses the
                    // same WHERE as the matching update and delete, so all statements address the
                    // same rows. The SQL Server form filters on IsScan = 1; the others filter on
                    // ProcessStage '0' or '1'.
                    if (bIsServerTrans == false)
                    {
                        if (IsSQLTempDatabase == true)
                        {
                            strSql = "Select * from [" + SqlTempTableName + "] Where [SetNameID] = " + lngSetID + " And [SubFolder] = '" + sSubFolderforCompress.Replace("'", "''") + "' And [IsScan] = 1 And [StoreName] = N'" + sStoreName.Replace("'", "''") + "'";
                        }
                        else
                        {
                            if (IsOneLocation == true)
                            {
                                // Numbers are concatenated directly and strings are quote-escaped.
                                // For example, lngSetID 5, subfolder O'Neil and store name a.zip
                                // give SetNameID=5 And SubFolder='O''Neil' ... And
                                // StoreName='a.zip'.
                                strSql = "Select * from [Catalog] Where SetNameID=" + lngSetID + " And SubFolder='" + sSubFolderforCompress.Replace("'", "''") + "' And (ProcessStage='0' OR ProcessStage='1') And StoreName='" + sStoreName.Replace("'", "''") + "'";
                            }
                            else
                            {
                                strSql = "Select * from [Catalog_Temp] Where SetNameID=" + lngSetID + " And SubFolder='" + sSubFolderforCompress.Replace("'", "''") + "' And (ProcessStage='0' OR ProcessStage='1') And StoreName='" + sStoreName.Replace("'", "''") + "'";
                            }
                        }
                        // strSql is cleared once the select has run. Each branch below assigns the
                        // statement that is finally executed.
                        objNewdt = GetCatalogTempforInsert(strSql);
                        strSql = "";

                    }
                    try
                    {
                        if ((strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True"))
                        {
                            clsLog.WriteLog("[Debug-Prep] - EncFinished: Initiate_TempDB_Connection-Begin", 0, 2);
                        }
                        // The shared connection for the chosen store is reopened if it is not
                        // open. The SQL Server statement below runs on its own new SqlConnection,
                        // while the OLE DB path executes on oleDB itself.
                        if (IsSQLTempDatabase == true)
                        {
                            if (sqlDB.State != ConnectionState.Open)
                            {
                                if ((strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True"))
                                {
                                    clsLog.WriteLog("[Debug-Prep] - EncFinished: Initiate_TempDB_Connection-Invoke", 0, 2);
                                }
                                Initiate_TempDB_Connection();
                            }
                        }
                        else
                        {
                            if (oleDB.State != ConnectionState.Open)
                            {
                                if ((strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True"))
                                {
                                    clsLog.WriteLog("[Debug-Prep] - EncFinished: Initiate_TempDB_Connection-Invoke", 0, 2);
                                }
                                Initiate_TempDB_Connection();
                            }
                        }
                        if ((strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True"))
                        {
                            clsLog.WriteLog("[Debug-Prep] - EncFinished: Initiate_TempDB_Connection-End", 0, 2);
                        }
                        // Only one of these two commands is used, chosen by IsSQLTempDatabase when
                        // the statement is executed.
                        OleDbCommand objUpdaOLEDB = new OleDbCommand();
                        SqlCommand objUpdaMSSQL = new SqlCommand();
                        // From here on, filename holds the item's OriginalName whenever the two
                        // differ. The debug lines, encComplete, and the outer catch's audit lookup
                        // and WriteException call therefore all use that name rather than the one
                        // passed in.
                        if (fitem.OriginalName.ToString() != filename.ToString())
                        {
                            filename = fitem.OriginalName.ToString();

                        }

                        if ((strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True"))
                        {
                            clsLog.WriteLog("[Debug-Prep] - EncFinished for the Store Name = " + storename.ToString(), 0, 2);
                            clsLog.WriteLog("[Debug-Prep] - EncFinished for the Store Name updated = " + sStoreName.ToString(), 0, 2);
                            clsLog.WriteLog("[Debug-Prep] - EncFinished [bIsServerTrans] = " + bIsServerTrans.ToString(), 0, 2);
                            clsLog.WriteLog("[Debug-Prep] - EncFinished [bIsMdbFileProcess] = " + bIsMdbFileProcess.ToString(), 0, 2);
                            clsLog.WriteLog("[Debug-Prep] - EncFinished fitem.OriginalName = " + fitem.OriginalName.ToString(), 0, 2);
                        }
                        // A server transfer leaves the row in the working catalog at ProcessStage
                        // '2'. A local run sets ProcessStage '4' and TrfResult 0, but for a local
                        // run that statement is replaced by the delete below once the row has
                        // reached the primary catalog.
                        if (bIsServerTrans)
                        {
                            if ((strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True"))
                            {
                                clsLog.WriteLog("[Debug-Prep] - Update Query - Server Transfer - bIsMdbFileProcess = " + bIsMdbFileProcess.ToString(), 0, 2);
                            }
                            // The two bIsMdbFileProcess branches build the same statements apart
                            // from spacing, so a change to one has to be repeated in the other.
                            if (bIsMdbFileProcess == false)
                            {
                                // With a download file, the FileName column is also rewritten to
                                // the downloaded name. Otherwise only the drive IDs, PrepSize,
                                // PrepResult, Status, EncryptMethod and ProcessStage change. Only
                                // the SQL Server form sets IsPrep = 1 and uses N'' literals.
                                if (!string.IsNullOrEmpty(sUpdateOneDriveDownloadFile))
                                {
                                    if (IsSQLTempDatabase == true)
                                    {
                                        // The numeric values are placed straight into the text.
                                        // For example, cbytes 4096 and IntEncry 2 yield [PrepSize]
                                        // = 4096 and [EncryptMethod] = 2, with [ProcessStage] =
                                        // '2' and [Status] = 2 fixed.
                                        strSql = "Update [" + SqlTempTableName + "] Set [FileName] = N'" + sUpdateOneDriveDownloadFile.Replace("'", "''") + "', [GoogleDriveFileID] = N'" + googledrivefileid.Replace("'", "''") + "', [OneDriveFileID] = N'" + onedrivefileid.Replace("'", "''") + "', [PrepSize] = " + cbytes + ", [PrepResult] = 0, [Status] = 2, [EncryptMethod] = " + IntEncry + ", [ProcessStage] = '2', [IsPrep] = 1 Where [SetNameID] = " + lngSetID + " And [SubFolder]= '" + sSubFolderforCompress.Replace("'", "''") + "' And [IsScan] = 1 And [StoreName] = N'" + sStoreName.Replace("'", "''") + "'";
                                    }
                                    else
                                    {
                                        if (IsOneLocation == true)
                                        {
                                            // After this update the row has ProcessStage '2'. The
                                            // ProcessStage '0'/'1' filter in this same WHERE then
                                            // no longer matches it on a later call for the same
                                            // set, subfolder and store name.
                                            strSql = "Update [Catalog] Set [FileName] = '" + sUpdateOneDriveDownloadFile.Replace("'", "''") + "', GoogleDriveFileID = '" + googledrivefileid.Replace("'", "''") + "',OneDriveFileID='" + onedrivefileid.Replace("'", "''") + "', PrepSize=" + cbytes + ",PrepResult=0,Status=2,EncryptMethod=" + IntEncry + ",ProcessStage='2' Where SetNameID=" + lngSetID + " And SubFolder='" + sSubFolderforCompress.Replace("'", "''") + "' And (ProcessStage='0' OR ProcessStage='1') And StoreName='" + sStoreName.Replace("'", "''") + "'";
                                        }
                                        else
                                        {
                                            strSql = "Update [Catalog_Temp] Set [FileName] = '" + sUpdateOneDriveDownloadFile.Replace("'", "''") + "', GoogleDriveFileID = '" + googledrivefileid.Replace("'", "''") + "',OneDriveFileID='" + onedrivefileid.Replace("'", "''") + "', PrepSize=" + cbytes + ",PrepResult=0,Status=2,EncryptMethod=" + IntEncry + ",ProcessStage='2' Where SetNameID=" + lngSetID + " And SubFolder='" + sSubFolderforCompress.Replace("'", "''") + "' And (ProcessStage='0' OR ProcessStage='1') And StoreName='" + sStoreName.Replace("'", "''") + "'";
                                        }
                                    }
                                }
                                else
                                {
                                    if (IsSQLTempDatabase == true)
                                    {
                                        strSql = "Update [" + SqlTempTableName + "] Set [GoogleDriveFileID] = N'" + googledrivefileid.Replace("'", "''") + "', [OneDriveFileID] = N'" + onedrivefileid.Replace("'", "''") + "', [PrepSize] = " + cbytes + ", [PrepResult] = 0, [Status] = 2, [EncryptMethod] = " + IntEncry + ", [ProcessStage] = '2', [IsPrep] = 1 Where [SetNameID] = " + lngSetID + " And [SubFolder]= '" + sSubFolderforCompress.Replace("'", "''") + "' And [IsScan] = 1 And [StoreName] = N'" + sStoreName.Replace("'", "''") + "'";
                                    }
                                    else
                                    {
                                        if (IsOneLocation == true)
                                        {
                                            strSql = "Update [Catalog] Set GoogleDriveFileID = '" + googledrivefileid.Replace("'", "''") + "',OneDriveFileID='" + onedrivefileid.Replace("'", "''") + "', PrepSize=" + cbytes + ",PrepResult=0,Status=2,EncryptMethod=" + IntEncry + ",ProcessStage='2' Where SetNameID=" + lngSetID + " And SubFolder='" + sSubFolderforCompress.Replace("'", "''") + "' And (ProcessStage='0' OR ProcessStage='1') And StoreName='" + sStoreName.Replace("'", "''") + "'";
                                        }
                                        else
                                        {
                                            strSql = "Update [Catalog_Temp] Set GoogleDriveFileID = '" + googledrivefileid.Replace("'", "''") + "',OneDriveFileID='" + onedrivefileid.Replace("'", "''") + "', PrepSize=" + cbytes + ",PrepResult=0,Status=2,EncryptMethod=" + IntEncry + ",ProcessStage='2' Where SetNameID=" + lngSetID + " And SubFolder='" + sSubFolderforCompress.Replace("'", "''") + "' And (ProcessStage='0' OR ProcessStage='1') And StoreName='" + sStoreName.Replace("'", "''") + "'";
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(sUpdateOneDriveDownloadFile))
                                {
                                    if (IsSQLTempDatabase == true)
                                    {
                                        strSql = "Update [" + SqlTempTableName + "] Set [FileName] = N'" + sUpdateOneDriveDownloadFile.Replace("'", "''") + "', [GoogleDriveFileID] = N'" + googledrivefileid.Replace("'", "''") + "', [OneDriveFileID] = N'" + onedrivefileid.Replace("'", "''") + "', [PrepSize] = " + cbytes + ", [PrepResult] = 0, [Status] = 2, [EncryptMethod] = " + IntEncry + ", [ProcessStage] ='2', [IsPrep] = 1 Where [SetNameID] = " + lngSetID + " And [SubFolder] = '" + sSubFolderforCompress.Replace("'", "''") + "' And [IsScan] = 1 And [StoreName] = N'" + sStoreName.Replace("'", "''") + "'";
                                    }
                                    else
                                    {
                                        if (IsOneLocation == true)
                                        {
                                            strSql = "Update [Catalog] Set [FileName] = '" + sUpdateOneDriveDownloadFile.Replace("'", "''") + "', GoogleDriveFileID = '" + googledrivefileid.Replace("'", "''") + "',OneDriveFileID='" + onedrivefileid.Replace("'", "''") + "', PrepSize=" + cbytes + ",PrepResult=0,Status=2,EncryptMethod=" + IntEncry + ",ProcessStage='2' Where SetNameID=" + lngSetID + " And SubFolder='" + sSubFolderforCompress.Replace("'", "''") + "' And (ProcessStage='0' OR ProcessStage='1') And StoreName='" + sStoreName.Replace("'", "''") + "'";
                                        }
                                        else
                                        {
                                            strSql = "Update [Catalog_Temp] Set [FileName] = '" + sUpdateOneDriveDownloadFile.Replace("'", "''") + "', GoogleDriveFileID = '" + googledrivefileid.Replace("'", "''") + "',OneDriveFileID='" + onedrivefileid.Replace("'", "''") + "', PrepSize=" + cbytes + ",PrepResult=0,Status=2,EncryptMethod=" + IntEncry + ",ProcessStage='2' Where SetNameID=" + lngSetID + " And SubFolder='" + sSubFolderforCompress.Replace("'", "''") + "' And (ProcessStage='0' OR ProcessStage='1') And StoreName='" + sStoreName.Replace("'", "''") + "'";
                                        }
                                    }
                                }
                                else
                                {
                                    if (IsSQLTempDatabase == true)
                                    {
                                        strSql = "Update [" + SqlTempTableName + "] Set [GoogleDriveFileID] = N'" + googledrivefileid.Replace("'", "''") + "', [OneDriveFileID] = N'" + onedrivefileid.Replace("'", "''") + "', [PrepSize] = " + cbytes + ", [PrepResult] = 0, [Status] = 2, [EncryptMethod] = " + IntEncry + ", [ProcessStage] ='2', [IsPrep] = 1 Where [SetNameID] = " + lngSetID + " And [SubFolder] = '" + sSubFolderforCompress.Replace("'", "''") + "' And [IsScan] = 1 And [StoreName] = N'" + sStoreName.Replace("'", "''") + "'";
                                    }
                                    else
                                    {
                                        if (IsOneLocation == true)
                                        {
                                            strSql = "Update [Catalog] Set GoogleDriveFileID = '" + googledrivefileid.Replace("'", "''") + "',OneDriveFileID='" + onedrivefileid.Replace("'", "''") + "', PrepSize=" + cbytes + ",PrepResult=0,Status=2,EncryptMethod=" + IntEncry + ",ProcessStage='2' Where SetNameID=" + lngSetID + " And SubFolder='" + sSubFolderforCompress.Replace("'", "''") + "' And (ProcessStage='0' OR ProcessStage='1') And StoreName='" + sStoreName.Replace("'", "''") + "'";
                                        }
                                        else
                                        {
                                            strSql = "Update [Catalog_Temp] Set GoogleDriveFileID = '" + googledrivefileid.Replace("'", "''") + "',OneDriveFileID='" + onedrivefileid.Replace("'", "''") + "', PrepSize=" + cbytes + ",PrepResult=0,Status=2,EncryptMethod=" + IntEncry + ",ProcessStage='2' Where SetNameID=" + lngSetID + " And SubFolder='" + sSubFolderforCompress.Replace("'", "''") + "' And (ProcessStage='0' OR ProcessStage='1') And StoreName='" + sStoreName.Replace("'", "''") + "'";
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            if ((strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True"))
                            {
                                clsLog.WriteLog("[Debug Prep] - Update Query - Non Server Transfer - bIsMdbFileProcess = " + bIsMdbFileProcess.ToString(), 0, 2);
                            }
                            // In the local branch, the update also sets TrfResult = 0 and
                            // ProcessStage '4'. It only runs when both primary catalog inserts
                            // below return false, because a successful insert replaces it with the
                            // delete.
                            if (bIsMdbFileProcess == false)
                            {
                                if (!string.IsNullOrEmpty(sUpdateOneDriveDownloadFile))
                                {
                                    if (IsSQLTempDatabase == true)
                                    {
                                        // This text matches the non-download form except for the
                                        // FileName assignment. Both stamp Status 2, although the
                                        // row inserted into the primary catalog may carry Status
                                        // 3.
                                        strSql = "Update [" + SqlTempTableName + "] Set [FileName] = N'" + sUpdateOneDriveDownloadFile.Replace("'", "''") + "', [GoogleDriveFileID] = N'" + googledrivefileid.Replace("'", "''") + "', [OneDriveFileID] = N'" + onedrivefileid.Replace("'", "''") + "', [PrepSize] = " + cbytes + ", [PrepResult] = 0, [EncryptMethod] = " + IntEncry + ", [TrfResult] = 0, [Status] = 2, [ProcessStage] = '4', [IsPrep] = 1 Where [SetNameID] = " + lngSetID + " And [SubFolder] = '" + sSubFolderforCompress.Replace("'", "''") + "' And [IsScan] = 1 And [StoreName] = N'" + sStoreName.Replace("'", "''") + "'";
                                    }
                                    else
                                    {
                                        if (IsOneLocation == true)
                                        {
                                            strSql = "Update [Catalog] Set [FileName] = '" + sUpdateOneDriveDownloadFile.Replace("'", "''") + "', GoogleDriveFileID = '" + googledrivefileid.Replace("'", "''") + "',OneDriveFileID='" + onedrivefileid.Replace("'", "''") + "', PrepSize=" + cbytes + ",PrepResult=0,EncryptMethod=" + IntEncry + ",TrfResult=0,Status=2,ProcessStage='4' Where SetNameID=" + lngSetID + " And SubFolder='" + sSubFolderforCompress.Replace("'", "''") + "' And (ProcessStage='0' OR ProcessStage='1') And StoreName='" + sStoreName.Replace("'", "''") + "'";
                                        }
                                        else
                                        {
                                            strSql = "Update [Catalog_Temp] Set [FileName] = '" + sUpdateOneDriveDownloadFile.Replace("'", "''") + "', GoogleDriveFileID = '" + googledrivefileid.Replace("'", "''") + "',OneDriveFileID='" + onedrivefileid.Replace("'", "''") + "', PrepSize=" + cbytes + ",PrepResult=0,EncryptMethod=" + IntEncry + ",TrfResult=0,Status=2,ProcessStage='4' Where SetNameID=" + lngSetID + " And SubFolder='" + sSubFolderforCompress.Replace("'", "''") + "' And (ProcessStage='0' OR ProcessStage='1') And StoreName='" + sStoreName.Replace("'", "''") + "'";
                                        }
                                    }
                                }
                                else
                                {
                                    if (IsSQLTempDatabase == true)
                                    {
                                        strSql = "Update [" + SqlTempTableName + "] Set [GoogleDriveFileID] = N'" + googledrivefileid.Replace("'", "''") + "', [OneDriveFileID] = N'" + onedrivefileid.Replace("'", "''") + "', [PrepSize] = " + cbytes + ", [PrepResult] = 0, [EncryptMethod] = " + IntEncry + ", [TrfResult] = 0, [Status] = 2, [ProcessStage] = '4', [IsPrep] = 1 Where [SetNameID] = " + lngSetID + " And [SubFolder] = '" + sSubFolderforCompress.Replace("'", "''") + "' And [IsScan] = 1 And [StoreName] = N'" + sStoreName.Replace("'", "''") + "'";
                                    }
                                    else
                                    {
                                        if (IsOneLocation == true)
                                        {
                                            strSql = "Update [Catalog] Set GoogleDriveFileID = '" + googledrivefileid.Replace("'", "''") + "',OneDriveFileID='" + onedrivefileid.Replace("'", "''") + "', PrepSize=" + cbytes + ",PrepResult=0,EncryptMethod=" + IntEncry + ",TrfResult=0,Status=2,ProcessStage='4' Where SetNameID=" + lngSetID + " And SubFolder='" + sSubFolderforCompress.Replace("'", "''") + "' And (ProcessStage='0' OR ProcessStage='1') And StoreName='" + sStoreName.Replace("'", "''") + "'";
                                        }
                                        else
                                        {
                                            strSql = "Update [Catalog_Temp] Set GoogleDriveFileID = '" + googledrivefileid.Replace("'", "''") + "',OneDriveFileID='" + onedrivefileid.Replace("'", "''") + "', PrepSize=" + cbytes + ",PrepResult=0,EncryptMethod=" + IntEncry + ",TrfResult=0,Status=2,ProcessStage='4' Where SetNameID=" + lngSetID + " And SubFolder='" + sSubFolderforCompress.Replace("'", "''") + "' And (ProcessStage='0' OR ProcessStage='1') And StoreName='" + sStoreName.Replace("'", "''") + "'";
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(sUpdateOneDriveDownloadFile))
                                {
                                    if (IsSQLTempDatabase == true)
                                    {
                                        strSql = "Update [" + SqlTempTableName + "] Set [FileName] = N'" + sUpdateOneDriveDownloadFile.Replace("'", "''") + "', [GoogleDriveFileID] = N'" + googledrivefileid.Replace("'", "''") + "', [OneDriveFileID] = N'" + onedrivefileid.Replace("'", "''") + "', [PrepSize] = " + cbytes + ", [PrepResult] = 0, [EncryptMethod] = " + IntEncry + ", [TrfResult] = 0, [Status] = 2, [ProcessStage] = '4', [IsPrep] = 1 Where [SetNameID] = " + lngSetID + " And [SubFolder] = '" + sSubFolderforCompress.Replace("'", "''") + "' And [IsScan] = 1 And [StoreName] = N'" + sStoreName.Replace("'", "''") + "'";
                                    }
                                    else
                                    {
                                        if (IsOneLocation == true)
                                        {
                                            strSql = "Update [Catalog] Set [FileName] = '" + sUpdateOneDriveDownloadFile.Replace("'", "''") + "', GoogleDriveFileID = '" + googledrivefileid.Replace("'", "''") + "',OneDriveFileID='" + onedrivefileid.Replace("'", "''") + "', PrepSize=" + cbytes + ",PrepResult=0,EncryptMethod=" + IntEncry + ",TrfResult=0,Status=2,ProcessStage='4' Where SetNameID=" + lngSetID + " And SubFolder='" + sSubFolderforCompress.Replace("'", "''") + "' And (ProcessStage='0' OR ProcessStage='1') And StoreName='" + sStoreName.Replace("'", "''") + "'";
                                        }
                                        else
                                        {
                                            strSql = "Update [Catalog_Temp] Set [FileName] = '" + sUpdateOneDriveDownloadFile.Replace("'", "''") + "', GoogleDriveFileID = '" + googledrivefileid.Replace("'", "''") + "',OneDriveFileID='" + onedrivefileid.Replace("'", "''") + "', PrepSize=" + cbytes + ",PrepResult=0,EncryptMethod=" + IntEncry + ",TrfResult=0,Status=2,ProcessStage='4' Where SetNameID=" + lngSetID + " And SubFolder='" + sSubFolderforCompress.Replace("'", "''") + "' And (ProcessStage='0' OR ProcessStage='1') And StoreName='" + sStoreName.Replace("'", "''") + "'";
                                        }
                                    }
                                }
                                else
                                {
                                    if (IsSQLTempDatabase == true)
                                    {
                                        strSql = "Update [" + SqlTempTableName + "] Set [GoogleDriveFileID] = N'" + googledrivefileid.Replace("'", "''") + "', [OneDriveFileID] = N'" + onedrivefileid.Replace("'", "''") + "', [PrepSize] = " + cbytes + ", [PrepResult] = 0, [EncryptMethod] = " + IntEncry + ", [TrfResult] = 0, [Status] = 2, [ProcessStage] = '4', [IsPrep] = 1 Where [SetNameID] = " + lngSetID + " And [SubFolder] = '" + sSubFolderforCompress.Replace("'", "''") + "' And [IsScan] = 1 And [StoreName] = N'" + sStoreName.Replace("'", "''") + "'";
                                    }
                                    else
                                    {
                                        if (IsOneLocation == true)
                                        {
                                            strSql = "Update [Catalog] Set GoogleDriveFileID = '" + googledrivefileid.Replace("'", "''") + "',OneDriveFileID='" + onedrivefileid.Replace("'", "''") + "', PrepSize=" + cbytes + ",PrepResult=0,EncryptMethod=" + IntEncry + ",TrfResult=0,Status=2,ProcessStage='4' Where SetNameID=" + lngSetID + " And SubFolder='" + sSubFolderforCompress.Replace("'", "''") + "' And (ProcessStage='0' OR ProcessStage='1') And StoreName='" + sStoreName.Replace("'", "''") + "'";
                                        }
                                        else
                                        {
                                            strSql = "Update [Catalog_Temp] Set GoogleDriveFileID = '" + googledrivefileid.Replace("'", "''") + "',OneDriveFileID='" + onedrivefileid.Replace("'", "''") + "', PrepSize=" + cbytes + ",PrepResult=0,EncryptMethod=" + IntEncry + ",TrfResult=0,Status=2,ProcessStage='4' Where SetNameID=" + lngSetID + " And SubFolder='" + sSubFolderforCompress.Replace("'", "''") + "' And (ProcessStage='0' OR ProcessStage='1') And StoreName='" + sStoreName.Replace("'", "''") + "'";
                                        }
                                    }
                                }
                            }
                            // Always true inside this else block. Here the row is edited in
                            // memory and inserted into the primary catalog; once it is there,
                            // strSql is replaced by a delete of the working row. If the insert
                            // fails, the update built above runs and the row stays.
                            if (!bIsServerTrans)
                            {
                                // Changes made to the DataTable row carry this file's result into
                                // the primary catalog.
                                if (objNewdt != null && objNewdt.Rows.Count > 0)
                                {
                                    try
                                    {
                                        // BBCatID decides the status copied to the primary
                                        // catalog. An empty or non-numeric value leaves lngBBCatID
                                        // at 0 and gives Status 2. BBCatID "17", for example,
                                        // gives 17 and Status 3. A zero or negative ID also gives
                                        // Status 2.
                                        long lngBBCatID = 0;
                                        try
                                        {
                                            if (!string.IsNullOrEmpty(objNewdt.Rows[0]["BBCatID"].ToString()))
                                            {
                                                lngBBCatID = Convert.ToInt64(objNewdt.Rows[0]["BBCatID"].ToString());
                                            }
                                        }
                                        catch (Exception)
                                        {
                                        }
                                        // These edits mirror the fallback update (PrepSize,
                                        // PrepResult, EncryptMethod, TrfResult, ProcessStage '4'
                                        // and the drive IDs), so the inserted row holds what the
                                        // working row would have held. A missing column throws
                                        // partway through. The catch only logs that, and the
                                        // insert still goes ahead with whatever edits were made
                                        // before the failure.
                                        objNewdt.Rows[0]["PrepSize"] = cbytes;
                                        objNewdt.Rows[0]["PrepResult"] = 0;
                                        objNewdt.Rows[0]["EncryptMethod"] = IntEncry;
                                        objNewdt.Rows[0]["TrfResult"] = 0;
                                        if (lngBBCatID > 0)
                                        {
                                            objNewdt.Rows[0]["Status"] = 3;
                                        }
                                        else
                                        {
                                            objNewdt.Rows[0]["Status"] = 2;
                                        }
                                        // LongPathID is set to 0 on the copy. This is separate
                                        // from LPathID, which is read unchanged below.
                                        objNewdt.Rows[0]["LongPathID"] = 0;
                                        objNewdt.Rows[0]["ProcessStage"] = "4";
                                        objNewdt.Rows[0]["OneDriveFileID"] = onedrivefileid;
                                        objNewdt.Rows[0]["GoogleDriveFileID"] = googledrivefileid;
                                        if (!string.IsNullOrEmpty(sUpdateOneDriveDownloadFile))
                                        {
                                            // The inserted row takes the downloaded file name only
                                            // when one was captured; otherwise the catalog
                                            // FileName stays.
                                            objNewdt.Rows[0]["FileName"] = sUpdateOneDriveDownloadFile;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        clsLog.WriteLog("[Debug Prep] - EncFinished - Update Datatable(objNewdt) Ex = " + ex.ToString(), 0, 1);
                                    }
                                }
                                else
                                {
                                    clsLog.WriteLog("[Debug Prep] - EncFinished - objNewdt.Rows.Count = 0", 0, 2);
                                }
                                if ((strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True"))
                                {
                                    clsLog.WriteLog("[Debug Prep] - bDrateRel = " + bDrateRel.ToString(), 0, 2);
                                }
                                string sFname = "";
                                bool bIns = false;
                                string fname = "";
                                long lngPathID = 0;
                                string sBBorigName = "";
                                try
                                {
                                    // Each of these reads throws when objNewdt has no rows, for
                                    // example when the select found nothing. Only the BBOrigName
                                    // read is guarded, so the Extension read then sends control
                                    // through the catch to the outer one, which counts the file as
                                    // not prepared.
                                    sBBorigName = objNewdt.Rows[0]["BBOrigName"].ToString();
                                }
                                catch (Exception)
                                {
                                }
                                // LPathID must hold an integer. An empty or DBNull value becomes
                                // an empty string, so Convert.ToInt64 throws FormatException.
                                // Control then leaves through the outer catch without an insert.
                                string Extension = objNewdt.Rows[0]["Extension"].ToString();
                                sFname = objNewdt.Rows[0]["FileName"].ToString();
                                fname = objNewdt.Rows[0]["FileName"].ToString();
                                lngPathID = Convert.ToInt64(objNewdt.Rows[0]["LPathID"].ToString());
                                // fname is the name passed to ResetArchieveBit, and each later
                                // rule overrides the earlier one: first the catalog FileName, then
                                // the downloaded file name, then GetFileName_256(lngPathID) when
                                // LPathID is positive. For example, LPathID 12 with a download
                                // name set still uses GetFileName_256(12). sFname keeps the
                                // catalog FileName for the patch lookup.
                                if (!string.IsNullOrEmpty(sUpdateOneDriveDownloadFile))
                                {
                                    fname = sUpdateOneDriveDownloadFile;
                                }
                                if (lngPathID > 0)
                                {
                                    fname = GetFileName_256(lngPathID);
                                }

                                // The insert is tried at most twice, and bIns is true when either
                                // attempt returns true. After two false results, the fallback
                                // update built above is the statement that executes.
                                if (!InsertPrimaryCatalogforTransBatch(objNewdt, 0))
                                {
                                    if (InsertPrimaryCatalogforTransBatch(objNewdt, 0))
                                    {
                                        bIns = true;
                                    }
                                }
                                else
                                {
                                    bIns = true;
                                }
                                if ((strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True"))
                                {
                                    clsLog.WriteLog("[Debug Prep] EncFinished() - bIns = " + bIns.ToString(), 0, 2);
                                    clsLog.WriteLog("[Debug Prep] EncFinished() - filename = " + filename.ToString(), 0, 2);
                                    clsLog.WriteLog("[Debug Prep] EncFinished() - sFname = " + sFname.ToString(), 0, 2);
                                }
                                bool bIsSQlPlugin = false;
                                // bIsSQlPlugin is true when the row's Plugin column has text. A
                                // missing column leaves it false.
                                if (objNewdt != null && objNewdt.Rows.Count > 0)
                                {
                                    try
                                    {
                                        if (string.IsNullOrEmpty(objNewdt.Rows[0]["Plugin"].ToString()))
                                        {
                                            bIsSQlPlugin = false;
                                        }
                                        else
                                        {
                                            bIsSQlPlugin = true;
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        bIsSQlPlugin = false;
                                    }
                                }
                                // sPluginName holds the same Plugin text for the Exchange Server
                                // comparison below. It is empty when the column is blank or
                                // missing.
                                string sPluginName = "";
                                try
                                {
                                    if (string.IsNullOrEmpty(objNewdt.Rows[0]["Plugin"].ToString()))
                                    {
                                        sPluginName = "";
                                    }
                                    else
                                    {
                                        sPluginName = objNewdt.Rows[0]["Plugin"].ToString();
                                    }
                                }
                                catch (Exception)
                                {
                                    sPluginName = "";
                                }
                                // If both insert attempts fail, the archive bit and the patch data
                                // are left unchanged, and the working row is kept.
                                if (bIns)
                                {
                                    // The archive bit is reset only for files with no plugin and
                                    // an empty BBOrigName. Plugin items and rows carrying a
                                    // BBOrigName are left alone.
                                    if (bIsSQlPlugin == false && String.IsNullOrEmpty(sBBorigName))
                                    {
                                        ResetArchieveBit(fname);
                                    }
                                    // Patch data is handled only when bDrateRel is set and the
                                    // item is not from the Exchange Server plugin. The objDTpatch
                                    // row count checked next is only logged; the lookup below runs
                                    // either way.
                                    if ((bDrateRel) && (sPluginName != "Exchange Server"))
                                    {
                                        if (objDTpatch != null && objDTpatch.Rows.Count > 0)
                                        {
                                            if ((strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True"))
                                            {
                                                clsLog.WriteLog("[Debug Prep] EncFinished() - objDTpatch.Rows.Count = " + objDTpatch.Rows.Count.ToString(), 0, 2);
                                            }
                                        }
                                        else
                                        {
                                            if ((strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True"))
                                            {
                                                clsLog.WriteLog("[Debug Prep] EncFinished() - objDTpatch.Rows.Count = 0", 3, 2);
                                            }
                                        }


                                        string sBasePatchName = "";
                                        string sLastBaseName = "";
                                        int intPatchCount = 0;
                                        int intPatchStatus = 0;
                                        // The patch values default to empty names and zero counts.
                                        // Any failure inside this block, including a failed
                                        // lookup, is logged and skips the InsertPatch or
                                        // UpdatePatch call. It does not change bIns or stop the
                                        // delete below.
                                        try
                                        {
                                            // With the SQL Server temp store, the patch values
                                            // come from the catalog row itself. Each is read in
                                            // its own try, so a missing or non-numeric column
                                            // keeps its default and the remaining values are still
                                            // read.
                                            if (IsSQLTempDatabase)
                                            {
                                                if ((bDrateRel) && (objNewdt != null) && (objNewdt.Rows.Count > 0))
                                                {
                                                    try
                                                    {
                                                        sBasePatchName = Convert.ToString(objNewdt.Rows[0]["BasePatchName"].ToString());
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    try
                                                    {
                                                        intPatchCount = Convert.ToInt32(objNewdt.Rows[0]["PatchCount"].ToString());
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    try
                                                    {
                                                        intPatchStatus = Convert.ToInt32(objNewdt.Rows[0]["PatchStatus"].ToString());
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    try
                                                    {
                                                        sLastBaseName = Convert.ToString(objNewdt.Rows[0]["LastBaseName"].ToString());
                                                    }
                                                    catch
                                                    {
                                                    }

                                                }
                                            }
                                            else
                                            {
                                                // Otherwise the patch values come from objDTpatch,
                                                // matched on its FileName against sFname (the
                                                // catalog FileName, not fname). The query result is
                                                // never null. When no row matches, CopyToDataTable
                                                // throws InvalidOperationException, and a null
                                                // objDTpatch makes AsEnumerable throw. Both cases
                                                // end in the catch below with no patch call.
                                                var results = from myRow in objDTpatch.AsEnumerable()
                                                              where myRow.Field<string>("FileName") == sFname
                                                              select myRow;
                                                if (results != null)
                                                {
                                                    DataTable resDT = results.CopyToDataTable();
                                                    if (resDT != null && resDT.Rows.Count > 0)
                                                    {
                                                        // An empty PatchCount or PatchStatus cell makes
                                                        // Convert.ToInt32 throw, which ends in the catch
                                                        // below with no patch call. Empty name cells become
                                                        // empty strings.
                                                        sBasePatchName = Convert.ToString(resDT.Rows[0]["BasePatchName"] ?? "");
                                                        sLastBaseName = Convert.ToString(resDT.Rows[0]["LastBaseName"] ?? "");
                                                        intPatchCount = Convert.ToInt32(resDT.Rows[0]["PatchCount"] ?? "0");
                                                        intPatchStatus = Convert.ToInt32(resDT.Rows[0]["PatchStatus"] ?? "0");
                                                        if ((strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True"))
                                                        {
                                                            clsLog.WriteLog("[Debug Prep] EncFinished() - BasePatchName = " + sBasePatchName, 3, 2);
                                                            clsLog.WriteLog("[Debug Prep] EncFinished() - LastBaseName = " + sLastBaseName, 3, 2);
                                                            clsLog.WriteLog("[Debug Prep] EncFinished() - PatchCount = " + intPatchCount.ToString(), 3, 2);
                                                            clsLog.WriteLog("[Debug Prep] EncFinished() - PatchStatus = " + intPatchStatus.ToString(), 3, 2);
                                                        }
                                                    }
                                                }
                                            }
                                            // A LastBaseName of "INS", compared without case,
                                            // inserts a new patch record. Any other value,
                                            // including an empty one, goes to UpdatePatch. The
                                            // result of InsertPatch is not used.
                                            if (sLastBaseName.ToUpper() == "INS")
                                            {
                                                if (InsertPatch(SetID, sFname, Extension, sBasePatchName, sLastBaseName, intPatchCount, intPatchStatus, sFname))
                                                {

                                                }
                                            }
                                            else
                                            {
                                                UpdatePatch(SetID, sFname, Extension, sBasePatchName, sLastBaseName, intPatchCount, intPatchStatus, sFname);
                                            }
                                        }
                                        catch (Exception Excp)
                                        {
                                            clsLog.WriteLog("EncFinished() => excp : " + Excp.Message.ToString(), 0, 1);
                                        }

                                    }

                                }
                                // Once the row is in the primary catalog, strSql is replaced by a
                                // delete with the same WHERE as the select. The working row is
                                // then removed instead of updated, so only one of the two
                                // statements ever runs for a call.
                                if (bIns)
                                {
                                    if (IsSQLTempDatabase == true)
                                    {
                                        strSql = "Delete from  [" + SqlTempTableName + "] Where [SetNameID] = " + lngSetID + " And [SubFolder] = '" + sSubFolderforCompress.Replace("'", "''") + "' And [IsScan] = 1 And [StoreName] = N'" + sStoreName.Replace("'", "''") + "'";
                                    }
                                    else
                                    {
                                        if (IsOneLocation == true)
                                        {
                                            // Like the select, this delete matches ProcessStage
                                            // '0' or '1', so it removes only a row that no update
                                            // has moved on.
                                            strSql = "Delete from [Catalog] Where SetNameID=" + lngSetID + " And SubFolder='" + sSubFolderforCompress.Replace("'", "''") + "' And (ProcessStage='0' OR ProcessStage='1') And StoreName='" + sStoreName.Replace("'", "''") + "'";
                                        }
                                        else
                                        {
                                            strSql = "Delete from [Catalog_Temp] Where SetNameID=" + lngSetID + " And SubFolder='" + sSubFolderforCompress.Replace("'", "''") + "' And (ProcessStage='0' OR ProcessStage='1') And StoreName='" + sStoreName.Replace("'", "''") + "'";
                                        }
                                    }
                                }
                            }
                        }
                        // The logged statement is the delete after a successful insert, and the
                        // update otherwise.
                        if ((strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True"))
                        {
                            clsLog.WriteLog("[Debug-Prep] - Update Query = " + strSql.ToString(), 0, 2);
                        }
                        if (IsSQLTempDatabase == true)
                        {
                            // The SQL Server statement runs on a new connection from _ConnString,
                            // opened for this one command. An Open failure is not caught here. It
                            // goes to the catch after the statement code, which rethrows to the
                            // outer catch.
                            using (SqlConnection tempCon = new SqlConnection(_ConnString))
                            {

                                tempCon.Open();
                                objUpdaMSSQL.Connection = tempCon;
                                objUpdaMSSQL.CommandText = strSql;
                                try
                                {
                                    if ((strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True"))
                                    {
                                        clsLog.WriteLog("[Debug-Prep] - EncFinished : Update strSql: " + strSql, 0, 2);
                                    }
                                    lock (lockthis)
                                    {
                                        int intUpdResult = objUpdaMSSQL.ExecuteNonQuery();

                                        if ((strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True"))
                                        {
                                            clsLog.WriteLog("[Debug-Prep] - EncFinished : Update Result = " + intUpdResult, 0, 2);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Execution errors are logged and not rethrown. The method
                                    // therefore carries on and counts the file as prepared even if
                                    // the update or delete did not run. Messages containing one of
                                    // the three phrases are also saved in sPrep_DBError and
                                    // written to the session info.
                                    if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                    {
                                        sPrep_DBError = ex.Message.ToString();
                                        WriteBackupErrorinSessioninfo(sPrep_DBError);
                                    }
                                    clsLog.WriteLog("[Debug Prep] - EncFinished - Update Error = " + ex.ToString(), 0, 1);
                                }
                                finally
                                {
                                    if ((strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True"))
                                    {
                                        clsLog.WriteLog("[Debug-Prep] - EncFinished : Update Result = Finished", 0, 2);
                                    }
                                    // Close and Dispose are called explicitly, and the using block
                                    // disposes the connection again on exit, which SqlConnection
                                    // accepts.
                                    tempCon.Close();
                                    tempCon.Dispose();

                                }

                            }
                        }
                        else
                        {
                            int intCount = 0;
                            // The OLE DB statement is retried while the database reports a lock.
                            // Each retry sleeps MDB_DELAY and adds one to intCount, so with
                            // MDB_RETRY_COUNT 3 the statement runs at most four times before the
                            // error is logged. Every pass ends with the finally block closing and
                            // disposing oleDB, so the next pass finds it not open and calls
                            // Initiate_TempDB_Connection. The sleep happens while lockthis is
                            // held, so other callbacks wait meanwhile.
                            while (true)
                            {
                                if (oleDB.State != ConnectionState.Open)
                                {
                                    Initiate_TempDB_Connection();
                                }
                                objUpdaOLEDB.Connection = oleDB;
                                objUpdaOLEDB.CommandText = strSql;
                                try
                                {
                                    if ((strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True"))
                                    {
                                        clsLog.WriteLog("[Debug-Prep] - EncFinished : Update Result = ExecuteNonQuery-Invoke", 0, 2);
                                    }
                                    lock (lockthis)
                                    {
                                        int intUpdResult = objUpdaOLEDB.ExecuteNonQuery();
                                        if ((strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True"))
                                        {
                                            clsLog.WriteLog("[Debug-Prep] - EncFinished : Update Result = " + intUpdResult, 0, 2);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A lock error is retried through continue, which still runs
                                    // the finally block first. Once intCount reaches
                                    // MDB_RETRY_COUNT, the error is only logged.
                                    if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                    {
                                        if (intCount < MDB_RETRY_COUNT)
                                        {
                                            Thread.Sleep(MDB_DELAY);
                                            intCount = intCount + 1;
                                            continue;
                                        }
                                        else
                                        {
                                            clsLog.WriteLog("Excp(EncFinished(DB)) - " + ex.ToString(), 0, 1);
                                        }
                                    }
                                    else
                                    {
                                        // Other errors are logged. Those whose message contains
                                        // "system resource exceeded" or "unspecified error" are
                                        // also saved in sPrep_DBError and written to the session
                                        // info.
                                        if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                        {
                                            sPrep_DBError = ex.Message.ToString();
                                            WriteBackupErrorinSessioninfo(sPrep_DBError);
                                        }
                                        clsLog.WriteLog("[Debug Prep] - EncFinished - Update Error = " + ex.ToString(), 0, 1);
                                    }
                                }
                                finally
                                {
                                    if ((strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True"))
                                    {
                                        clsLog.WriteLog("[Debug-Prep] - EncFinished : Update Result = Finished", 0, 2);
                                    }
                                    oleDB.Close();
                                    oleDB.Dispose();
                                }
                                // Any pass that does not continue leaves the loop here, whether
                                // the statement succeeded or failed.
                                break;
                            }

                        }

                        try
                        {
                            // objNewdt is released once the statement has run. A Dispose error is
                            // recorded only when its message matches one of the three phrases, and
                            // is never rethrown.
                            objNewdt.Dispose();
                        }
                        catch (Exception ex)
                        {
                            if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                sPrep_DBError = ex.Message.ToString();
                                WriteBackupErrorinSessioninfo(sPrep_DBError);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors that escape the code above, such as a failed connection open or
                        // the LPathID conversion, are recorded when their message matches and then
                        // rethrown. The outer catch handles them, and the prepared counters and
                        // encComplete below are skipped.
                        if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            sPrep_DBError = ex.Message.ToString();
                            WriteBackupErrorinSessioninfo(sPrep_DBError);
                        }
                        throw;
                    }

                    // FilesPrepared on mcPrepSet goes up for every file that gets past the catalog
                    // work, regardless of bProcessing. mlngFilesPrepared further down is raised
                    // only when bProcessing is false.
                    if (mcPrepSet != null)
                    {
                        mcPrepSet.IncrementFilesPrepared();
                    }

                    if ((strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True"))
                    {
                        clsLog.WriteLog("[Debug-Prep] - EncFinished: [FilesPrepared] " + mcPrepSet.FilesPrepared.ToString() + " [BatchFilesProcessed] " + mcPrepSet.BatchFilesProcessed.ToString(), 0, 2);
                    }
                    // The file and its bytes are counted as prepared only after the catalog work, so
                    // a failure there that reaches the outer catch counts the file only as not
                    // prepared, and its size only in lngSkippedBytes.
                    mlngBytesPrepared = mlngBytesPrepared + size;
                    lngBytesPrepared = mlngBytesPrepared;
                    lngCBytesPrepared = lngCBytesPrepared + cbytes;

                    // The ENCRYPTED line is written for server transfers, or when there is more
                    // than one destination, unless the raw encryption method is 10.
                    if (bIsServerTrans || DestCount > 1)
                    {
                        if (intEncryptMethod != 10)
                        {
                            clsLog.WriteLog("ENCRYPTED  : " + logfilename, 2, 1);
                        }
                    }

                    try
                    {
                        if ((strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True"))
                        {
                            clsLog.WriteLog("EncFinished --> encComplete Begin", 0, 2);
                        }
                        try
                        {
                            // encComplete receives every value as text.
                            // bIsNetworkConnectivityFailure is never set to true in this method,
                            // so "False" is always passed. Exceptions from the call are swallowed
                            // at two levels, so a failure there neither undoes the counters
                            // already raised nor reaches the outer catch.
                            encComplete(filename, storename, size.ToString(), cbytes.ToString(), moddate.ToString(), bIsNetworkConnectivityFailure.ToString());
                        }
                        catch (Exception)
                        {
                        }

                        if ((strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True"))
                        {
                            clsLog.WriteLog("EncFinished --> encComplete End", 0, 2);
                        }
                    }
                    catch (Exception)
                    {
                    }

                    intExpCode = 4;
                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        clsLog.WriteLog("[Debug-Prep] - EncFinished : Phase-4 [bProcessing] = " + bProcessing.ToString(), 0, 2);
                    }

                    // The completion test counts both outcomes. For example, 8 prepared plus 2 not
                    // prepared against 10 selected files ends the run, while 8 plus 1 does not.
                    // The test is made only when bProcessing is false; otherwise this call leaves
                    // the run open.
                    if (!bProcessing)
                    {
                        mlngFilesPrepared = mlngFilesPrepared + 1;
                        if ((strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True"))
                        {
                            clsLog.WriteLog("File Prepared-[EncFinished] [FileName] = [" + mlngFilesPrepared.ToString() + "] " + fitem.OriginalName.ToString(), 0, 3);
                        }

                        if ((strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True"))
                        {
                            clsLog.WriteLog("EncFinished --> mlngFilesPrepared = " + mlngFilesPrepared.ToString(), 0, 2);
                            clsLog.WriteLog("EncFinished --> mcPrepSet.FilesNotPrepared = " + mcPrepSet.FilesNotPrepared.ToString(), 0, 2);
                            clsLog.WriteLog("EncFinished --> mcPrepSet.FilesPrepared = " + mcPrepSet.FilesPrepared.ToString(), 0, 2);
                            clsLog.WriteLog("EncFinished --> mlngFilesSelected = " + mlngFilesSelected.ToString(), 0, 2);

                        }

                        if (mcPrepSet.FilesNotPrepared + mcPrepSet.FilesPrepared >= mlngFilesSelected)
                        {
                            if ((strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True"))
                            {
                                clsLog.WriteLog("[Debug-Prep] - bTransTmr-9 = true", 0, 2);
                            }
                            // Finishing the run copies the not-prepared count, sets bTransTmr, and
                            // clears the scan and MDB flags. PreprationStatus is assigned twice,
                            // so the value it holds afterwards is "Ready".
                            mlngFilesNotPrepared = mcPrepSet.FilesNotPrepared;
                            bTransTmr = true;
                            bIsStartScan = false;
                            bIsMdbFileProcess = false;
                            PreprationStatus = "Completed";
                            PreprationStatus = "Ready";
                            if ((strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True"))
                            {
                                clsLog.WriteLog("All files prepared.(EncFinished)", 0, 2);
                            }
                        }

                    }
                    // currThreadCount is lowered by one per finished file and never goes below
                    // zero. Only calls that finish without reaching the outer catch lower it.
                    intExpCode = 5;
                    if (currThreadCount > 0)
                    {
                        currThreadCount--;
                    }
                }
            }
            catch (Exception Excp)
            {

                // The outer catch receives failures that escaped the inner handlers. intExpCode in
                // the log shows the last phase reached, and filename may already hold the item's
                // OriginalName.
                clsLog.WriteLog("[Debug] EncFinished: filename = " + filename.ToString(), 0, 2);
                clsLog.WriteLog("[Debug] EncFinished: storename = " + storename.ToString(), 0, 2);
                clsLog.WriteLog("[Debug] EncFinished: fcount = " + fcount.ToString(), 0, 2);
                clsLog.WriteLog("[Debug] EncFinished: arrCompItems = " + arrCompItems.Count.ToString(), 0, 2);
                try
                {
                    // The audit log is searched for an entry with this set and file name.
                    // intDBType 0 queries through OLE DB, and 1 through SQL Server with an N''
                    // literal. Any other value leaves strSql empty and objdt null, which is
                    // treated as no entry.
                    DataTable objdt = new DataTable();
                    objdt = null;
                    string strSql = "";
                    if (intDBType == 0)
                    {
                        strSql = "SELECT * FROM [BackupAuditLog] WHERE [SetNameID] = " + SetID + " And FileName='" + filename.Replace("'", "''") + "'  ORDER BY [ID]";
                    }
                    else if (intDBType == 1)
                    {
                        strSql = "SELECT * FROM [BackupAuditLog] WHERE [SetNameID] = " + SetID + " And [FileName] = N'" + filename.Replace("'", "''") + "'  ORDER BY [ID]";
                    }
                    if (intDBType == 0)
                    {
                        objdt = getDataforBatch_OLDB(strSql, "BackupAuditLog", _ConnString_MainDB);
                    }
                    else if (intDBType == 1)
                    {
                        objdt = getDataforBatch_SQL(strSql, "BackupAuditLog", _ConnString_MainDB);
                    }
                    // The failure is recorded only when no audit row exists. That adds one to the
                    // exception count, writes an "Encryption Failed" exception with code 555, adds
                    // one not-prepared file to both counters, and adds the size to
                    // lngSkippedBytes. With an existing audit row none of these change, but the
                    // catalog entry is still removed below.
                    if (objdt == null || objdt.Rows.Count <= 0)
                    {
                        lngExpCount = lngExpCount + 1;
                        clsLog.WriteLog("Exception in EncFinished. Phase: " + intExpCode + " Excp: " + Excp.Message, 0, 1);
                        WriteException(SetID, Extension.ToString(), filename.ToString(), filename.ToString(), "Encryption Failed", 555);
                        if (mcPrepSet != null)
                        {
                            if ((strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True"))
                            {
                                clsLog.WriteLog("[Debug-Prep] - mcPrepSet.IncrementFilesNotPrepared -[EncFinished]", 0, 2);
                            }
                            mcPrepSet.IncrementFilesNotPrepared();
                        }
                        if ((strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True"))
                        {
                            clsLog.WriteLog("[Debug-Prep] - mlngFilesNotPrepared+1 - [EncFinished]", 0, 2);
                        }
                        mlngFilesNotPrepared = mlngFilesNotPrepared + 1;
                        clsLog.WriteLog("File not prepared-[EncFinished] [Filename] = [" + mlngFilesNotPrepared.ToString() + "] " + filename.ToString(), 0, 4);
                        lngSkippedBytes = lngSkippedBytes + Convert.ToInt64(size);
                    }
                    try
                    {
                        // objdt may be null here, and the exception Dispose then raises is
                        // swallowed.
                        objdt.Dispose();
                    }
                    catch (Exception)
                    {
                    }
                    if ((strNpLog == "Prep") || (strNpLog == "PrepP") || (strNpLog == "True"))
                    {
                        clsLog.WriteLog("[Debug-Prep] EncFinished: Invoke RemoveCatalogEntry --> [SetID] " + lngSetID.ToString() + " [SubFolder] " + sSubFolderforCompress.ToString() + " [Storename] " + storename.ToString(), 0, 2);
                    }
                    // RemoveCatalogEntry_StoreName runs on every pass through this catch, whether
                    // or not the failure was counted. It uses the same FileNameOnly form of the
                    // store name as the queries above.
                    clsLog.WriteLog("[Debug-Prep] Invoke RemoveCatalogEntry[5] for SetID " + lngSetID.ToString() + " [SubFolder] " + sSubFolderforCompress.ToString() + " [FileName] " + filename.ToString(), 3, 2);
                    string sStoreName = string.Empty;
                    sStoreName = FileNameOnly(storename);
                    RemoveCatalogEntry_StoreName(lngSetID, sSubFolderforCompress, sStoreName);
                    // This is the same completion test as on the normal path, but without the
                    // bProcessing condition, so a failing last file can still end the run. A
                    // failure anywhere in this catch, including this test, is swallowed by the
                    // empty catch below.
                    if (mcPrepSet.FilesNotPrepared + mcPrepSet.FilesPrepared >= mlngFilesSelected)
                    {
                        mlngFilesNotPrepared = mcPrepSet.FilesNotPrepared;
                        bTransTmr = true;
                        bIsStartScan = false;
                        bIsMdbFileProcess = false;
                        PreprationStatus = "Completed";
                        PreprationStatus = "Ready";
                        clsLog.WriteLog("All files prepared.(EncFinished-Exp)", 0, 2);
                    }

                }
                catch (Exception)
                {
                }
            }
            // The DB timing stops here for calls that reach this point, whether or not the outer
            // catch ran. Stop keeps the accumulated elapsed time, which is formatted and logged.
            if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
            {
                swPrepDB.Stop();
                string Timetaken = FormattedTimeFromMilliSecond(swPrepDB.Elapsed);
                clsLog.WriteLog("RemoveCatalogEntry() => swPrepDB : " + Timetaken, 0, 1);
                clsLog.WriteLog("RemoveCatalogEntry() => End.", 0, 1);
                clsLog.WriteLog(" ", 0, 1);
            }
        }


        #endregion
    }
}
