/*
 * Copies a batch of catalog rows into the Catalog_Temp table of the OleDb database at sConnString,
 * and counts rows left in the catalog as files that were not transferred.
 * InsertCatalogforPerpBatch_MDB gets the batch from GetCatalogRecordsforBatch. For each row it
 * calls RemoveCatalogTempEntry, builds a parameterised INSERT and runs it. Under lockthis it then
 * calls RemoveTransactionCatalogEntry for the same set and subfolder. Lock-related error messages
 * are retried up to MDB_RETRY_COUNT times with an MDB_DELAY pause.
 * GetCatalogTempRecordsforDeletion reads the remaining rows and adds each one to transFailedCount
 * and transFailedSize. Both methods share ScanEngine state: the log, sPrep_DBError and
 * WriteBackupErrorinSessioninfo for error reporting, and sBackupProgressStatus for cancelling.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Threading;
using System.Windows.Forms;

namespace ScanLibrary
{
    public partial class ScanEngine
    {
        /// <summary>
        /// Counts every row still present in Catalog (single location) or Catalog_Temp as a file
        /// that was not transferred, adding to the shared fields transFailedCount and
        /// transFailedSize without resetting them first. It returns nothing, and errors are only
        /// logged or reported, never rethrown.
        /// </summary>
        void GetCatalogTempRecordsforDeletion(string sConnString)
        {
            // Timing and begin/end logging run only for these three strNpLog values. The matching
            // Stop and summary lines are at the end of the method under the same test.
            if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
            {
                clsLog.WriteLog("Calling GetCatalogTempRecordsforDeletion() => Begin.", 0, 1);
                swPrepDB.Start();
            }

            clsLog.WriteLog("Calling GetCatalogTempRecordsforDeletion()...", 3, 2);
            // The table is set to null straight away, so it stays null if getDataforBatch_OLDB
            // throws before returning.
            DataTable dtCat = new DataTable();
            dtCat = null;
            string sSQL = "";
            string sFileName = string.Empty;
            string sStoreName = string.Empty;
            string sSubFolder = string.Empty;
            Double iOrigSize = 0;
            try
            {
                // IsOneLocation picks the permanent Catalog table instead of Catalog_Temp. Both
                // results are loaded under the DataTable name "Catalog_Temp", so the column reads
                // below are the same either way.
                if (IsOneLocation)
                    sSQL = "SELECT * FROM [Catalog]";
                else
                    sSQL = "SELECT * FROM [Catalog_Temp]";

                dtCat = getDataforBatch_OLDB(sSQL, "Catalog_Temp", sConnString);

                // A null or empty result leaves the failure counters unchanged.
                if (dtCat != null && dtCat.Rows.Count > 0)
                {
                    for (int iCount = 0; iCount < dtCat.Rows.Count; iCount++)
                    {
                        sFileName = dtCat.Rows[iCount]["Filename"].ToString();
                        sStoreName = dtCat.Rows[iCount]["StoreName"].ToString();
                        sSubFolder = dtCat.Rows[iCount]["SubFolder"].ToString();
                        // OrigSize is parsed from its string form, so an empty or non-numeric
                        // value throws here. That ends the loop in the catch below, with only the
                        // rows before it counted.
                        iOrigSize = Convert.ToInt64(dtCat.Rows[iCount]["OrigSize"].ToString());
                        clsLog.WriteLog("File not Transferred [File Info] = " + sSubFolder.ToString() + "  " + sFileName.ToString() + " " + sStoreName.ToString(), 0, 7);
                        // Example: two leftover rows with OrigSize 100 and 250 raise
                        // transFailedCount by 2 and transFailedSize by 350, and log each file with
                        // the running count.
                        transFailedCount = transFailedCount + 1;
                        clsLog.WriteLog("File not Transferred [Count] = " + transFailedCount.ToString(), 0, 7);
                        transFailedSize = transFailedSize + Convert.ToInt64(iOrigSize);
                    }
                }
            }
            catch (Exception eMain)
            {
                // Only these three message fragments are stored in sPrep_DBError and written to
                // the session info. Every other exception is just logged.
                if (eMain.Message.ToString().ToLower().Contains("system resource exceeded") || eMain.Message.ToString().ToLower().Contains("unspecified error") || eMain.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                    sPrep_DBError = eMain.Message.ToString();
                    WriteBackupErrorinSessioninfo(sPrep_DBError);
                }
                clsLog.WriteLog("Error in GetCatalogTempRecordsforDeletion(). Err --- " + eMain.Message.ToString(), 0, 1);
            }
            try
            {
                // Disposal is guarded on its own so that a failure here cannot skip the timing log
                // below. As above, only the three recognised messages are reported.
                dtCat.Dispose();
            }
            catch (Exception e)
            {
                if (e.Message.ToString().ToLower().Contains("system resource exceeded") || e.Message.ToString().ToLower().Contains("unspecified error") || e.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                    sPrep_DBError = e.Message.ToString();
                    WriteBackupErrorinSessioninfo(sPrep_DBError);
                }
            }

            // Closes the timing block opened at the start; swPrepDB is stopped only when it was
            // started.
            if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
            {
                swPrepDB.Stop();
                string swPrepDB_Speed = FormattedTimeFromMilliSecond(swPrepDB.Elapsed);
                clsLog.WriteLog("GetCatalogTempRecordsforDeletion() => swPrepDB : " + swPrepDB_Speed, 0, 1);
                clsLog.WriteLog("GetCatalogTempRecordsforDeletion() => End.", 0, 1);
                clsLog.WriteLog(" ", 0, 1);
            }
        }
        /// <summary>
        /// Returns true when a non-empty batch was walked, including when the walk was cancelled,
        /// even if single inserts failed and were only logged. With no batch rows, it returns true
        /// only if Catalog_Temp already holds a row for SetNameID. It returns false when that table
        /// has none, or when an exception reaches the outer catch without being retried.
        /// </summary>
        bool InsertCatalogforPerpBatch_MDB(string sConnString, long BatchCount, long SetNameID, string Active_TransDB_Name, string sTempDBName, string DB_Path, bool IsScanCompleted)
        {
            // Total_OrgSize is reset before the retry label. A restart through retryblock
            // therefore keeps adding to the total built before the restart.
            Total_OrgSize = 0;
            // iRetryCount limits restarts of the whole method ("placed in a state by user"), and
            // iRetryCount1 limits re-runs of a single row's insert ("currently locked"). Both are
            // declared before the labels and never reset, so each budget of MDB_RETRY_COUNT covers
            // the entire call, not each row.
            int iRetryCount = 0;
            int iRetryCount1 = 0;
            // Target of goto retryblock. Jumping back here leaves the using block, which disposes
            // the connection, and then opens a fresh connection and fetches the batch again.
            retryblock:
            try
            {
                using (OleDbConnection adminCon = new OleDbConnection(sConnString))
                {
                    // When resuming, mlngBytesPrepared is seeded from lngBytesPrepared only if it
                    // holds no positive value yet. A restart that reaches this line again leaves
                    // an already seeded value alone.
                    if (IsResumeLast && mlngBytesPrepared <= 0)
                        mlngBytesPrepared = lngBytesPrepared;
                    DataTable dtCatalog = new DataTable();
                    // The batch comes from GetCatalogRecordsforBatch, using every argument except
                    // sConnString's connection object. The connection below is opened only when
                    // that batch has rows.
                    dtCatalog = GetCatalogRecordsforBatch(sConnString, BatchCount, SetNameID, Active_TransDB_Name, sTempDBName, DB_Path, IsScanCompleted);
                    string sSQL = "";

                    if (dtCatalog != null && dtCatalog.Rows.Count > 0)
                    {
                        adminCon.Open();
                        for (int iCount = 0; iCount < dtCatalog.Rows.Count; iCount++)
                        {
                            // Cancellation is checked before each row, so rows already inserted
                            // stay in Catalog_Temp when the user cancels part way.
                            if (sBackupProgressStatus != "Cancel")
                            {
                                Int64 IntSetIDfordel = 0;
                                string sStoreNamefordel = string.Empty;
                                string sSubFolder = string.Empty;
                                string sFile = string.Empty;
                                // An empty SetNameID becomes 0. The parsed value is reused below
                                // for RemoveCatalogTempEntry and RemoveTransactionCatalogEntry.
                                if (dtCatalog.Rows[iCount]["SetNameID"].ToString() == "")
                                    IntSetIDfordel = 0;
                                else
                                    IntSetIDfordel = Convert.ToInt32(dtCatalog.Rows[iCount]["SetNameID"].ToString());
                                sStoreNamefordel = dtCatalog.Rows[iCount]["StoreName"].ToString();
                                sFile = dtCatalog.Rows[iCount]["Filename"].ToString();
                                sSubFolder = dtCatalog.Rows[iCount]["SubFolder"].ToString();
                                try
                                {
                                    // Runs before the insert for the same set, subfolder and file.
                                    // A failure is only logged, so the insert is still attempted.
                                    RemoveCatalogTempEntry(IntSetIDfordel, sSubFolder, sFile, sConnString);
                                }
                                catch (Exception en)
                                {
                                    clsLog.WriteLog("Calling InsertCatalogforPerpBatch_MDB() --> RemoveCatalogTempEntry -- Error : " + en.ToString(), 0, 1);
                                }
                                // The column list is rebuilt for every row because PatchName and
                                // Plugin are included only when that row has a value for them.
                                sSQL = "INSERT INTO [Catalog_Temp] ([CatID], [DateStamp], [SetNameID], [Extension], [File], [Restore], [Status], [Attributes], [Filename], [StoreMethod], [StoreName], [LongPathID], [OrigSize], [PrepSize], [PrepResult], [TrfResult], [EncryptMethod], [SubFolder], [Patch], ";
                                // Whenever PatchName or Plugin is added to the column list, the
                                // same placeholder must be added to the VALUES list below and a
                                // parameter added in the same position. OleDb binds parameters by
                                // their order, not by their names.
                                if (!string.IsNullOrEmpty(dtCatalog.Rows[iCount]["PatchName"].ToString()))
                                {
                                    sSQL += "[PatchName], ";
                                }
                                sSQL += "[FullPFolder], ";
                                if (!string.IsNullOrEmpty(dtCatalog.Rows[iCount]["Plugin"].ToString()))
                                {
                                    sSQL += "[Plugin], ";
                                }
                                sSQL += "[BackupLocation], [DependentFolder], [DependentSN], [ModifiedDate], [PatchResult], [LPathID], [PartialPurge], [ProcessStage], [Split], [DrateRelModule], [CloudBackupLocation], [S3ID], [ODID], [GDID], [DBXID], [OneDriveFileID], [GoogleDriveFileID], [ExchFileName], [BBOrigName], [BBCatID], [OneDriveDownloadFileID], [HyperVCatID])";
                                // The placeholders follow the column list one for one. For a row
                                // with a PatchName but no Plugin, @PatchName sits between @Patch
                                // and @FullPFolder, and @Plugin is absent.
                                sSQL += " Values (@CatID, @DateStamp, @SetNameID, @Extension, @File, @Restore, @Status, @Attributes, @Filename, @StoreMethod, @StoreName, @LongPathID, @OrigSize, @PrepSize, @PrepResult, @TrfResult, @EncryptMethod, @SubFolder, @Patch, ";
                                if (!string.IsNullOrEmpty(dtCatalog.Rows[iCount]["PatchName"].ToString()))
                                {
                                    sSQL += "@PatchName, ";
                                }
                                sSQL += "@FullPFolder, ";
                                if (!string.IsNullOrEmpty(dtCatalog.Rows[iCount]["Plugin"].ToString()))
                                {
                                    sSQL += "@Plugin, ";
                                }
                                sSQL += "@BackupLocation, @DependentFolder, @DependentSN, @ModifiedDate, @PatchResult, @LPathID, @PartialPurge, @ProcessStage, @Split, @DrateRelModule, @CloudBackupLocation, @S3ID, @ODID, @GDID, @DBXID, @OneDriveFileID, @GoogleDriveFileID, @ExchFileName, @BBOrigName, @BBCatID, @OneDriveDownloadFileID, @HyperVCatID)";
                                // Target of goto retryblock1. A per-row retry jumps here out of
                                // the command's using block, which disposes the old command. The
                                // connection is reopened if needed and the same sSQL is rebuilt
                                // into a new command.
                                retryblock1:
                                if (adminCon.State != ConnectionState.Open)
                                {
                                    adminCon.Open();
                                }
                                using (OleDbCommand cmd = new OleDbCommand(sSQL, adminCon))
                                {
                                    try
                                    {
                                        // CatID takes the source row's ID column, so the
                                        // Catalog_Temp row keeps the ID of the row it came from.
                                        cmd.Parameters.AddWithValue("@CatID", Convert.ToInt32(dtCatalog.Rows[iCount]["ID"].ToString()));
                                        cmd.Parameters.AddWithValue("@DateStamp", dtCatalog.Rows[iCount]["DateStamp"].ToString());
                                        // Numeric columns follow one pattern: an empty string, as
                                        // a DBNull value prints, is stored as 0, and anything else
                                        // is parsed as Int32. Text that is not numeric throws and
                                        // goes to the catch below.
                                        if (dtCatalog.Rows[iCount]["SetNameID"].ToString() == "")
                                            cmd.Parameters.AddWithValue("@SetNameID", 0);
                                        else
                                            cmd.Parameters.AddWithValue("@SetNameID", Convert.ToInt32(dtCatalog.Rows[iCount]["SetNameID"].ToString()));
                                        cmd.Parameters.AddWithValue("@Extension", dtCatalog.Rows[iCount]["Extension"].ToString());
                                        cmd.Parameters.AddWithValue("@File", dtCatalog.Rows[iCount]["File"].ToString());
                                        // Restore is always written as 0, whatever the source row
                                        // holds.
                                        cmd.Parameters.AddWithValue("@Restore", 0);
                                        if (dtCatalog.Rows[iCount]["Status"].ToString() == "")
                                            cmd.Parameters.AddWithValue("@Status", 0);
                                        else
                                            cmd.Parameters.AddWithValue("@Status", Convert.ToInt32(dtCatalog.Rows[iCount]["Status"].ToString()));

                                        cmd.Parameters.AddWithValue("@Attributes", dtCatalog.Rows[iCount]["Attributes"].ToString());
                                        cmd.Parameters.AddWithValue("@Filename", dtCatalog.Rows[iCount]["Filename"].ToString());

                                        if (dtCatalog.Rows[iCount]["StoreMethod"].ToString() == "")
                                            cmd.Parameters.AddWithValue("@StoreMethod", 0);
                                        else
                                            cmd.Parameters.AddWithValue("@StoreMethod", Convert.ToInt32(dtCatalog.Rows[iCount]["StoreMethod"].ToString()));
                                        cmd.Parameters.AddWithValue("@StoreName", dtCatalog.Rows[iCount]["StoreName"].ToString());

                                        if (dtCatalog.Rows[iCount]["LongPathID"].ToString() == "")
                                            cmd.Parameters.AddWithValue("@LongPathID", 0);
                                        else
                                            cmd.Parameters.AddWithValue("@LongPathID", Convert.ToInt32(dtCatalog.Rows[iCount]["LongPathID"].ToString()));

                                        if (dtCatalog.Rows[iCount]["OrigSize"].ToString() == "")
                                            cmd.Parameters.AddWithValue("@OrigSize", 0);
                                        else
                                        {
                                            cmd.Parameters.AddWithValue("@OrigSize", Convert.ToInt64(dtCatalog.Rows[iCount]["OrigSize"].ToString()));
                                            // Total_OrgSize adds up the OrigSize of every row that
                                            // reaches this point in the call, before the
                                            // TempSpaces test decides whether the row is inserted.
                                            // Rows with an empty OrigSize add nothing.
                                            Total_OrgSize = Total_OrgSize + Convert.ToInt64(dtCatalog.Rows[iCount]["OrigSize"].ToString());
                                        }

                                        if (dtCatalog.Rows[iCount]["PrepSize"].ToString() == "")
                                            cmd.Parameters.AddWithValue("@PrepSize", 0);
                                        else
                                            cmd.Parameters.AddWithValue("@PrepSize", Convert.ToInt64(dtCatalog.Rows[iCount]["PrepSize"].ToString()));

                                        if (dtCatalog.Rows[iCount]["PrepResult"].ToString() == "")
                                            cmd.Parameters.AddWithValue("@PrepResult", 0);
                                        else
                                            cmd.Parameters.AddWithValue("@PrepResult", Convert.ToInt32(dtCatalog.Rows[iCount]["PrepResult"].ToString()));

                                        if (dtCatalog.Rows[iCount]["TrfResult"].ToString() == "")
                                            cmd.Parameters.AddWithValue("@TrfResult", 0);
                                        else
                                            cmd.Parameters.AddWithValue("@TrfResult", Convert.ToInt32(dtCatalog.Rows[iCount]["TrfResult"].ToString()));
                                        if (dtCatalog.Rows[iCount]["EncryptMethod"].ToString() == "")
                                            cmd.Parameters.AddWithValue("@EncryptMethod", 0);
                                        else
                                            cmd.Parameters.AddWithValue("@EncryptMethod", Convert.ToInt32(dtCatalog.Rows[iCount]["EncryptMethod"].ToString()));
                                        cmd.Parameters.AddWithValue("@SubFolder", dtCatalog.Rows[iCount]["SubFolder"].ToString());

                                        if (dtCatalog.Rows[iCount]["Patch"].ToString() == "")
                                            cmd.Parameters.AddWithValue("@Patch", 0);
                                        else
                                            cmd.Parameters.AddWithValue("@Patch", Convert.ToInt32(dtCatalog.Rows[iCount]["Patch"].ToString()));
                                        // Added only under the same non-empty test used when
                                        // building the SQL, keeping the parameter count and order
                                        // equal to the placeholders.
                                        if (!string.IsNullOrEmpty(dtCatalog.Rows[iCount]["PatchName"].ToString()))
                                        {
                                            cmd.Parameters.AddWithValue("@PatchName", dtCatalog.Rows[iCount]["PatchName"].ToString());
                                        }
                                        cmd.Parameters.AddWithValue("@FullPFolder", dtCatalog.Rows[iCount]["FullPFolder"].ToString());
                                        if (!string.IsNullOrEmpty(dtCatalog.Rows[iCount]["Plugin"].ToString()))
                                        {
                                            cmd.Parameters.AddWithValue("@Plugin", dtCatalog.Rows[iCount]["Plugin"].ToString());
                                        }
                                        cmd.Parameters.AddWithValue("@BackupLocation", dtCatalog.Rows[iCount]["BackupLocation"].ToString());
                                        cmd.Parameters.AddWithValue("@DependentFolder", dtCatalog.Rows[iCount]["DependentFolder"].ToString());
                                        cmd.Parameters.AddWithValue("@DependentSN", dtCatalog.Rows[iCount]["DependentSN"].ToString());
                                        cmd.Parameters.AddWithValue("@ModifiedDate", dtCatalog.Rows[iCount]["ModifiedDate"].ToString());

                                        if (dtCatalog.Rows[iCount]["PatchResult"].ToString() == "")
                                            cmd.Parameters.AddWithValue("@PatchResult", 0);
                                        else
                                            cmd.Parameters.AddWithValue("@PatchResult", Convert.ToInt32(dtCatalog.Rows[iCount]["PatchResult"].ToString()));

                                        if (dtCatalog.Rows[iCount]["LPathID"].ToString() == "")
                                            cmd.Parameters.AddWithValue("@LPathID", 0);
                                        else
                                            cmd.Parameters.AddWithValue("@LPathID", Convert.ToInt32(dtCatalog.Rows[iCount]["LPathID"].ToString()));
                                        cmd.Parameters.AddWithValue("@PartialPurge", dtCatalog.Rows[iCount]["PartialPurge"].ToString());
                                        cmd.Parameters.AddWithValue("@ProcessStage", dtCatalog.Rows[iCount]["ProcessStage"].ToString());
                                        // Split is converted from the raw column value rather than
                                        // its string form, so a real boolean or a numeric flag
                                        // converts directly.
                                        cmd.Parameters.AddWithValue("@Split", Convert.ToBoolean(dtCatalog.Rows[iCount]["Split"]));
                                        cmd.Parameters.AddWithValue("@DrateRelModule", dtCatalog.Rows[iCount]["DrateRelModule"].ToString());
                                        cmd.Parameters.AddWithValue("@CloudBackupLocation", dtCatalog.Rows[iCount]["CloudBackupLocation"].ToString());
                                        if (dtCatalog.Rows[iCount]["S3ID"].ToString() == "")
                                            cmd.Parameters.AddWithValue("@S3ID", 0);
                                        else
                                            cmd.Parameters.AddWithValue("@S3ID", Convert.ToInt32(dtCatalog.Rows[iCount]["S3ID"].ToString()));

                                        if (dtCatalog.Rows[iCount]["ODID"].ToString() == "")
                                            cmd.Parameters.AddWithValue("@ODID", 0);
                                        else
                                            cmd.Parameters.AddWithValue("@ODID", Convert.ToInt32(dtCatalog.Rows[iCount]["ODID"].ToString()));
                                        if (dtCatalog.Rows[iCount]["GDID"].ToString() == "")
                                            cmd.Parameters.AddWithValue("@GDID", 0);
                                        else
                                            cmd.Parameters.AddWithValue("@GDID", Convert.ToInt32(dtCatalog.Rows[iCount]["GDID"].ToString()));

                                        if (dtCatalog.Rows[iCount]["DBXID"].ToString() == "")
                                            cmd.Parameters.AddWithValue("@DBXID", 0);
                                        else
                                            cmd.Parameters.AddWithValue("@DBXID", Convert.ToInt32(dtCatalog.Rows[iCount]["DBXID"].ToString()));
                                        cmd.Parameters.AddWithValue("@OneDriveFileID", dtCatalog.Rows[iCount]["OneDriveFileID"].ToString());
                                        cmd.Parameters.AddWithValue("@GoogleDriveFileID", dtCatalog.Rows[iCount]["GoogleDriveFileID"].ToString());
                                        cmd.Parameters.AddWithValue("@ExchFileName", dtCatalog.Rows[iCount]["ExchFileName"].ToString());
                                        // Empty optional text columns are written as an empty
                                        // string. BBCatID and HyperVCatID below get the string "0"
                                        // instead.
                                        if (string.IsNullOrEmpty(dtCatalog.Rows[iCount]["BBOrigName"].ToString()))
                                        {
                                            cmd.Parameters.AddWithValue("@BBOrigName", "");
                                        }
                                        else
                                        {
                                            cmd.Parameters.AddWithValue("@BBOrigName", dtCatalog.Rows[iCount]["BBOrigName"].ToString());
                                        }
                                        if (string.IsNullOrEmpty(dtCatalog.Rows[iCount]["BBCatID"].ToString()))
                                        {
                                            cmd.Parameters.AddWithValue("@BBCatID", "0");
                                        }
                                        else
                                        {
                                            cmd.Parameters.AddWithValue("@BBCatID", dtCatalog.Rows[iCount]["BBCatID"].ToString());
                                        }

                                        if (string.IsNullOrEmpty(dtCatalog.Rows[iCount]["OneDriveDownloadFileID"].ToString()))
                                        {
                                            cmd.Parameters.AddWithValue("@OneDriveDownloadFileID", "");
                                        }
                                        else
                                        {
                                            cmd.Parameters.AddWithValue("@OneDriveDownloadFileID", dtCatalog.Rows[iCount]["OneDriveDownloadFileID"].ToString());
                                        }
                                        if (string.IsNullOrEmpty(dtCatalog.Rows[iCount]["HyperVCatID"].ToString()))
                                        {
                                            cmd.Parameters.AddWithValue("@HyperVCatID", "0");
                                        }
                                        else
                                        {
                                            cmd.Parameters.AddWithValue("@HyperVCatID", dtCatalog.Rows[iCount]["HyperVCatID"].ToString());
                                        }
                                        // With TempSpaces set, each insert depends on the running
                                        // size total. With TempSpaces at 0 or below, the else
                                        // branch further down inserts every row without this
                                        // check.
                                        if (TempSpaces > 0)
                                        {
                                            double lngPhysicaSize = 0;
                                            try
                                            {
                                                if (Total_OrgSize > 0)
                                                {
                                                    // The running total is divided by 1024 before the
                                                    // comparison. For example, a Total_OrgSize of
                                                    // 5,242,880 gives 5,120, and the row is inserted
                                                    // only if 5,120 is below TempSpaces.
                                                    lngPhysicaSize = (Total_OrgSize / 1024);
                                                }
                                                else
                                                {
                                                    lngPhysicaSize = 0;
                                                }
                                                // When the total reaches TempSpaces, the row is
                                                // neither inserted nor removed from the transaction
                                                // catalog, and the loop moves on. While sizes are
                                                // non-negative, the total never falls, so every
                                                // later row in the batch is skipped as well.
                                                if (lngPhysicaSize < TempSpaces)
                                                {
                                                    // The insert and RemoveTransactionCatalogEntry run
                                                    // together under lockthis, so other code locking the
                                                    // same object cannot run between the two steps.
                                                    lock (lockthis)
                                                    {
                                                        cmd.ExecuteNonQuery();
                                                        cmd.Dispose();
                                                        // Pumps pending Windows messages after each insert
                                                        // so the UI keeps responding during a long batch.
                                                        Application.DoEvents();

                                                        RemoveTransactionCatalogEntry(IntSetIDfordel, sSubFolder, sStoreNamefordel, sConnString);
                                                    }
                                                }
                                            }
                                            catch (Exception excp)
                                            {
                                                // Inside the TempSpaces branch, these errors are
                                                // handled here and do not reach the outer row catch.
                                                // The first message restarts the whole method, and
                                                // the second re-runs only this row.
                                                if (excp.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                                {
                                                    if (iRetryCount < MDB_RETRY_COUNT)
                                                    {
                                                        System.Threading.Thread.Sleep(MDB_DELAY);
                                                        iRetryCount = iRetryCount + 1;
                                                        // Restarts from retryblock: the batch is fetched
                                                        // again and walked from its first row. Rows already
                                                        // moved are handled again by the
                                                        // RemoveCatalogTempEntry call that comes before each
                                                        // insert.
                                                        goto retryblock;
                                                    }
                                                    else
                                                    {
                                                        // Once the restart budget is used up, the message is
                                                        // logged here. It then still goes through the
                                                        // "currently locked" test below, and if it does not
                                                        // match it is logged again by that test's else
                                                        // branch.
                                                        clsLog.WriteLog("Excp(InsertCatalogforPrepBatch_Mdb(DB)) - " + excp.Message.ToString(), 0, 1);
                                                    }
                                                }
                                                if (excp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                                {
                                                    if (iRetryCount1 < MDB_RETRY_COUNT)
                                                    {
                                                        System.Threading.Thread.Sleep(MDB_DELAY);
                                                        iRetryCount1 = iRetryCount1 + 1;
                                                        // Re-runs only the current row, after the pause, on
                                                        // the same connection once it is reopened if needed.
                                                        goto retryblock1;
                                                    }
                                                    else
                                                    {
                                                        clsLog.WriteLog("Excp(InsertCatalogforPrepBatch_Mdb(DB)) - " + excp.Message.ToString(), 0, 1);
                                                    }
                                                }
                                                else
                                                {
                                                    // Any other error skips this row and the loop
                                                    // continues. Only the recognised messages are also
                                                    // stored in sPrep_DBError and written to the session
                                                    // info.
                                                    if (excp.Message.ToString().ToLower().Contains("system resource exceeded") || excp.Message.ToString().ToLower().Contains("unspecified error") || excp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                                    {
                                                        sPrep_DBError = excp.Message.ToString();
                                                        WriteBackupErrorinSessioninfo(sPrep_DBError);
                                                    }
                                                    clsLog.WriteLog("Excp([InsertCatalogforPrepBatch_Mdb]) [Error] - 1 : " + excp.Message.ToString(), 0, 1);
                                                }
                                            }

                                        }
                                        else
                                        {
                                            // Path without a size limit: every row is inserted,
                                            // and its transaction catalog entry is removed under
                                            // the same lock.
                                            lock (lockthis)
                                            {
                                                cmd.ExecuteNonQuery();
                                                cmd.Dispose();
                                                Application.DoEvents();

                                                RemoveTransactionCatalogEntry(IntSetIDfordel, sSubFolder, sStoreNamefordel, sConnString);
                                            }
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        // Same retry rules as the catch inside the TempSpaces
                                        // branch, for errors raised while binding parameters or in
                                        // the unlimited insert path. Both counters are shared with
                                        // that branch.
                                        if (e.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                        {
                                            if (iRetryCount < MDB_RETRY_COUNT)
                                            {
                                                System.Threading.Thread.Sleep(MDB_DELAY);
                                                iRetryCount = iRetryCount + 1;
                                                goto retryblock;
                                            }
                                            else
                                            {
                                                clsLog.WriteLog("Excp(InsertCatalogforPrepBatch_Mdb(DB)) - " + e.Message.ToString(), 0, 1);
                                            }
                                        }
                                        if (e.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                        {
                                            if (iRetryCount1 < MDB_RETRY_COUNT)
                                            {
                                                System.Threading.Thread.Sleep(MDB_DELAY);
                                                iRetryCount1 = iRetryCount1 + 1;
                                                goto retryblock1;
                                            }
                                            else
                                            {
                                                clsLog.WriteLog("Excp(InsertCatalogforPrepBatch_Mdb(DB)) - " + e.Message.ToString(), 0, 1);
                                            }
                                        }
                                        else
                                        {
                                            if (e.Message.ToString().ToLower().Contains("system resource exceeded") || e.Message.ToString().ToLower().Contains("unspecified error") || e.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                            {
                                                sPrep_DBError = e.Message.ToString();
                                                WriteBackupErrorinSessioninfo(sPrep_DBError);
                                            }
                                            clsLog.WriteLog("Excp([InsertCatalogforPrepBatch_Mdb]) [Error] - 2 : " + e.Message.ToString(), 0, 1);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                //Cancel Operation
                                try
                                {
                                    // On cancel, bTransTmr is set, the batch reference is cleared
                                    // and the loop ends. The method still closes the connection
                                    // and returns true, so callers cannot tell a cancelled batch
                                    // from a finished one by the result alone.
                                    bTransTmr = true;
                                    iCount = 0;
                                    dtCatalog = null;
                                    break;
                                }
                                catch (Exception)
                                {
                                    bTransTmr = true;
                                    break;
                                }
                            }
                        }

                        try
                        {
                            // Closing and disposing here comes before the using block disposes the
                            // connection too. With dtCatalog cleared by a cancel, the inner
                            // Dispose throws and is silently caught.
                            adminCon.Close();
                            adminCon.Dispose();
                            try
                            {
                                dtCatalog.Dispose();
                            }
                            catch (Exception)
                            {

                            }
                        }
                        catch (Exception)
                        {

                        }
                        // Reached after the loop whatever happened to single rows, since per-row
                        // errors are logged rather than rethrown.
                        return true;

                    }
                    else
                    {
                        string sQuery = string.Empty;
                        // With an empty batch, the result depends on whether Catalog_Temp already
                        // holds any row for SetNameID. For example, with SetNameID 7 the query
                        // reads the lowest-ID row with SetNameID = 7.
                        sQuery = "SELECT TOP 1 * FROM [Catalog_Temp] WHERE [SetNameID] = " + SetNameID + " ORDER BY [ID]";

                        DataTable dtTemp = new DataTable();
                        dtTemp = null;
                        dtTemp = getDataforBatch_OLDB(sQuery, "Catalog_Temp", sConnString);
                        // A row found means earlier work for this set is waiting, so the method
                        // returns true. A null or empty result returns false, and the Dispose on a
                        // null table is caught and ignored.
                        if (dtTemp != null && dtTemp.Rows.Count > 0)
                        {
                            try
                            {
                                dtTemp.Dispose();
                            }
                            catch (Exception) { }
                            return true;
                        }
                        else
                        {
                            try
                            {
                                dtTemp.Dispose();
                            }
                            catch (Exception) { }
                            return false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Failures outside the per-row handling, such as opening the connection or
                // fetching the batch, land here. "Placed in a state by user" restarts the method
                // while iRetryCount is under MDB_RETRY_COUNT.
                if (e.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                {
                    if (iRetryCount < MDB_RETRY_COUNT)
                    {
                        System.Threading.Thread.Sleep(MDB_DELAY);
                        iRetryCount = iRetryCount + 1;
                        goto retryblock;
                    }
                    else
                    {
                        clsLog.WriteLog("Excp(InsertCatalogforPrepBatch_Mdb(DB)) - " + e.Message.ToString(), 0, 1);
                    }
                }
                else
                {
                    // Errors that are not retried are reported, using the same three message
                    // fragments, and logged. The method then falls through to return false.
                    if (e.Message.ToString().ToLower().Contains("system resource exceeded") || e.Message.ToString().ToLower().Contains("unspecified error") || e.Message.ToString().ToLower().Contains("could not update; currently locked"))
                    {
                        sPrep_DBError = e.Message.ToString();
                        WriteBackupErrorinSessioninfo(sPrep_DBError);
                    }
                    clsLog.WriteLog("Error in InsertCatalogforPerpBatch_MDB(). Err --- " + e.Message.ToString(), 0, 1);
                }
            }
            // Reached only from the outer catch once no retry applies; every normal path returns
            // earlier.
            return false;

        }
    }
}
