/*
 * Picks the next batch of [Catalog_Temp] rows for one set to send to a second backup server, moves
 * single rows between process stages, and copies one row into the main [Catalog] table.
 * ST_GetTransDetails asks first for rows in stage '2' or '4', then for stage '5' rows. When
 * preparation is complete and the set has no rows left, it calls UpdateDBTemp_MDB and marks the
 * batch finished through BatchStatus and TransCompleted. ClearCatalogTempforServerTransfer_MDB
 * either deletes a row by ID or moves it to stage '5'. InsertPrimaryCatalogforServerTransfer_MDB
 * copies one row of the shared objDTtransfer table. The two writers share lock(this) around
 * command execution, and all three methods log in detail only when strNpLog is "True" or "Trans".
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using Dart.PowerTCP.Ftp;
using RBSysLibNet82;
using DESBytes;
using Xceed.Zip;
using Xceed.FileSystem;
using Xceed.Compression;
using System.Windows.Forms;

namespace VelreVel
{
    public partial class TransferLibrary
    {
        #region Central Transfer - v10.52.0.3.
        /// <summary>
        /// Returns up to NoofFiles rows of the current set (SetID), ordered by FileName. It tries
        /// stages '2'/'4' first and falls back to stage '5' only when that query gives nothing. The
        /// result is whatever GetData_MDB returned last, so it may be empty or null. On an
        /// exception, dt is returned as it stood at that point: either the empty table created
        /// below or the result of an earlier fetch.
        /// </summary>
        private DataTable ST_GetTransDetails(int NoofFiles, string BatchDBPath, string BatchDBName)
        {
            // Verbose logging is on only for the strNpLog values "True" and "Trans"; the same
            // check gates every detail log line in this document.
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling ST_GetTransDetails().");
                WriteLogFile("ST_GetTransDetails(). --> NoofFiles : " + NoofFiles.ToString());
            }
            DataTable dt = new DataTable();
            string sSQL = "";
            string BatchConnStrMDB = "";
            try
            {
                #region 07 Sep 2016 v10.52.0.3.- Batch status to be checked.
                // Every query in this method uses the bracketed name, while GetData_MDB is given
                // the plain "Catalog_Temp" as its table-name argument.
                string sTable = "[Catalog_Temp]";
                if (this.isPrepCompleted)
                {
                    BatchConnStrMDB = @"Provider=Microsoft.Jet.Oledb.4.0; Data Source=" + AppendBS(this.SR_TempDBLocation) + this.SR_TempDBName + @"; Mode=16";
                }
                // TOP limits the batch size. With NoofFiles = 10 the query starts "SELECT TOP 10 *
                // FROM [Catalog_Temp]". Ordering by FileName keeps successive batches in a stable
                // name order.
                sSQL = "SELECT TOP " + NoofFiles.ToString() + " * FROM " + sTable + " WHERE ProcessStage In('2', '4') AND SetNameID = " + this.SetID + " ORDER BY [FileName]";      // '2' - File has already been transferred
                if (strNpLog == "True" || strNpLog == "Trans")
                {
                    WriteLogFile("ST_GetTransDetails(). --> sSQL : " + sSQL.ToString());
                    WriteLogFile("ST_GetTransDetails(). --> BatchDBPath : " + BatchDBPath.ToString());
                    WriteLogFile("ST_GetTransDetails(). --> BatchDBName : " + BatchDBName.ToString());
                }
                dt = GetData_MDB(BatchDBPath, BatchDBName, sSQL, "Catalog_Temp");
                // BatchStatus becomes "Running" after every fetch, whatever the result. Only the
                // completion branch below sets it to "Completed".
                BatchStatus = "Running";
                // A non-empty first result is returned as it is, and the stage '5' lookup is
                // skipped.
                if (dt != null && dt.Rows.Count > 0)
                {
                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("ST_GetTransDetails(). --> dt.Rows.Count : " + dt.Rows.Count.ToString());
                    }
                }
                else
                {
                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("ST_GetTransDetails(). --> isPrepCompleted : " + this.isPrepCompleted.ToString());
                    }
                    // Once preparation is finished, a row count tells whether the set has anything
                    // left at all. Before that, an empty result only means nothing is ready yet,
                    // so the code goes straight to the stage '5' query.
                    if (this.isPrepCompleted)
                    {
                        // Counts rows of the set at every stage, not just the stages queried
                        // above. So any remaining row, whatever its stage, keeps the batch from
                        // being marked complete.
                        sSQL = "SELECT Count(*) FROM " + sTable + " Where SetNameID = " + this.SetID + "";
                        DataTable objdt = new DataTable();
                        objdt = GetData_MDB(BatchDBPath, BatchDBName, sSQL, "Catalog_Temp");
                        if (objdt != null && objdt.Rows.Count > 0)
                        {
                            if (strNpLog == "True" || strNpLog == "Trans")
                            {
                                WriteLogFile("ST_GetTransDetails(). --> objdt.Rows.Count : " + objdt.Rows.Count.ToString());
                            }
                            // The count is read as text from the first column of the first row.
                            // Example: isPrepCompleted true, first query empty, count "0" gives
                            // the completion path. A count of "7" runs the stage '5' query
                            // instead.
                            if (objdt.Rows[0].ItemArray[0].ToString() == "0")
                            {
                                // Now Update DBTemp.
                                if (this.UpdateDBTemp_MDB(ST_DBTempConnString, false))
                                {
                                    // Completion is recorded only when UpdateDBTemp_MDB returns
                                    // true. On false, BatchStatus stays "Running", TransCompleted
                                    // is unchanged, and the caller gets the empty first result.
                                    this.BatchStatus = "Completed";
                                    this.TransCompleted = true;
                                    if (strNpLog == "True" || strNpLog == "Trans")
                                    {
                                        WriteLogFile("ST_GetTransDetails(). --> BatchStatus : " + this.BatchStatus.ToString());
                                        WriteLogFile("ST_GetTransDetails(). --> TransCompleted : " + this.TransCompleted.ToString());
                                    }
                                }
                            }
                            else
                            {
                                // Same query shape as the first one but for stage '5'. dt is
                                // replaced by this result, even when it is empty.
                                sSQL = "SELECT TOP " + NoofFiles.ToString() + " * FROM " + sTable + " WHERE ProcessStage = '5' AND SetNameID = " + this.SetID + " ORDER BY [FileName]";      // '5' - File has to be transferred to secondary backup server - Server Transfer
                                if (strNpLog == "True" || strNpLog == "Trans")
                                {
                                    WriteLogFile("ST_GetTransDetails(). --> sSQL. : " + sSQL.ToString());
                                }
                                dt = GetData_MDB(BatchDBPath, BatchDBName, sSQL, "Catalog_Temp");
                                BatchStatus = "Running";
                                if (dt != null && dt.Rows.Count > 0)
                                {
                                    if (strNpLog == "True" || strNpLog == "Trans")
                                    {
                                        WriteLogFile("ST_GetTransDetails(). --> dt.Rows.Count : " + dt.Rows.Count.ToString());
                                    }
                                }
                            }
                        }
                        // objdt is disposed in its own try, so a disposal error cannot reach the
                        // outer handler and cause its log output.
                        try
                        {
                            objdt.Dispose();
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else
                    {
                        // Preparation is not finished here, so no count is taken. An empty stage
                        // '5' result leaves BatchStatus "Running", and the caller simply receives
                        // no rows this round.
                        sSQL = "SELECT TOP " + NoofFiles.ToString() + " * FROM " + sTable + " WHERE ProcessStage = '5' AND SetNameID = " + this.SetID + " ORDER BY [FileName]";      // '5' - File has to be transferred to secondary backup server - Server Transfer
                        if (strNpLog == "True" || strNpLog == "Trans")
                        {
                            WriteLogFile("ST_GetTransDetails(). --> sSQL. : " + sSQL.ToString());
                        }
                        dt = GetData_MDB(BatchDBPath, BatchDBName, sSQL, "Catalog_Temp");
                        BatchStatus = "Running";
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            if (strNpLog == "True" || strNpLog == "Trans")
                            {
                                WriteLogFile("ST_GetTransDetails(). --> dt.Rows.Count : " + dt.Rows.Count.ToString());
                            }
                        }
                    }
                }
                #endregion
                // Written through the two-argument WriteLogFile overload, outside the strNpLog
                // check, so the final status is logged on every successful return.
                WriteLogFile("ST_GetTransDetails(). --> BatchStatus : " + this.BatchStatus.ToString(), 3);
                return dt;
            }
            catch (Exception ex)
            {
                // Logs the state flags and the last query built, then returns dt as it stood. A
                // failure after a successful fetch therefore still hands those rows back.
                WriteLogFile("Excp(ST_GetTransDetails()). Ex -- " + ex.Message.ToString());
                WriteLogFile("ST_GetTransDetails(). --> BatchStatus : " + this.BatchStatus.ToString());
                WriteLogFile("ST_GetTransDetails(). --> TransCompleted : " + this.TransCompleted.ToString());
                WriteLogFile("ST_GetTransDetails(). --> isPrepCompleted : " + this.isPrepCompleted.ToString());
                WriteLogFile("ST_GetTransDetails(). --> Query : " + sSQL.ToString());
                WriteLogFile("ST_GetTransDetails(). --> Batch ConnStrMDB : " + BatchConnStrMDB.ToString());
                return dt;
            }
        }
        #endregion

        #region 24 Feb 2016 Migration version 10.52.0.3.
        /// <summary>
        /// With bRetryInte true, the row with ID intFileID is deleted from [Catalog_Temp] and a
        /// progress text is shown while that runs. With false, the row is moved to stage '5' and
        /// bTransferwithOldClient is set. Failures of the command itself are logged but still give
        /// true; only exceptions outside the inner try blocks give false. sTransferProgress is
        /// cleared on both exits.
        /// </summary>
        bool ClearCatalogTempforServerTransfer_MDB(string sConnString, int intFileID, bool bRetryInte)
        {
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling ClearCatalogTempforServerTransfer_MDB().");
            }
            string sSQL = "";
            try
            {
                using (OleDbConnection con = new OleDbConnection(sConnString))
                {
                    if (bRetryInte)
                    {
                        // OleDb binds parameters by position, so this single ? is filled by the
                        // one parameter added below.
                        sSQL = "Delete from [Catalog_Temp] Where [ID] = ?";
                        // The progress text is read from the culture INI file (section
                        // "frmZalroVel", key "sTransferProgress1", default "Catalogue update...")
                        // only when a culture path is set and the culture is not "English US".
                        // Otherwise the English text is used directly.
                        ini_Culture = new INIFile(sCulturePath);
                        if (ini_Culture.path != null && !String.IsNullOrEmpty(sCulturePath))
                        {
                            if (sCulture != "English US")
                                sTransferProgress = ini_Culture.IniReadValue("frmZalroVel", "sTransferProgress1", "Catalogue update...");
                            else
                                sTransferProgress = "Catalogue update...";
                        }
                        else
                            sTransferProgress = "Catalogue update...";
                    }
                    else
                    {
                        // The flag is set only on this branch and is not reset anywhere in this
                        // method.
                        bTransferwithOldClient = true;
                        sSQL = "Update [Catalog_Temp] Set [ProcessStage] = '5'" +       // '5' - File has to be transferred to secondary backup server.
                                " Where [ID] = ?";
                    }
                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("ClearCatalogTempforServerTransfer_MDB() --> sConnString : " + sConnString);
                        WriteLogFile("ClearCatalogTempforServerTransfer_MDB() --> query : " + sSQL);
                        WriteLogFile("ClearCatalogTempforServerTransfer_MDB() --> intFileID : " + intFileID.ToString());
                    }
                    con.Open();
                    try
                    {
                        using (OleDbCommand CMD = new OleDbCommand(sSQL, con))
                        {
                            // The parameter name is ignored by OleDb; only its position matters,
                            // matching the single ? in either statement.
                            CMD.Parameters.AddWithValue("?", Convert.ToInt32(intFileID));
                            // Locking the instance serializes this execution with the insert in
                            // InsertPrimaryCatalogforServerTransfer_MDB, which locks the same
                            // object.
                            lock (this)
                            {
                                CMD.CommandTimeout = intCommandTimeOut;
                                // iReturn is the number of affected rows. A value of 0 means no
                                // row had that ID. It is only logged, and the method still returns
                                // true.
                                int iReturn = CMD.ExecuteNonQuery();
                                if (strNpLog == "True" || strNpLog == "Trans")
                                {
                                    WriteLogFile("ClearCatalogTempforServerTransfer_MDB() --> query Results: iReturn : " + iReturn);
                                }
                            }
                            CMD.Dispose();
                        }
                    }
                    catch (Exception exParse)
                    {
                        WriteLogFile("Excp(ClearCatalogTempforServerTransfer_MDB(ExecuteNonQuery)). Ex -- " + exParse.Message.ToString());
                    }
                    // The connection is closed explicitly inside the using block, which disposes
                    // it again. Close errors are logged and do not change the return value.
                    try
                    {
                        con.Close();
                        con.Dispose();
                    }
                    catch (Exception exParse)
                    {
                        WriteLogFile("Excp(ClearCatalogTempforServerTransfer_MDB(con.Close)). Ex -- " + exParse.Message.ToString());
                    }
                }
                // Clearing the progress text here limits the "Catalogue update..." message to the
                // time this call runs.
                sTransferProgress = "";
                return true;
            }
            catch (Exception ex)
            {
                WriteLogFile("Excp(ClearCatalogTempforServerTransfer_MDB()). Ex -- " + ex.Message.ToString());
                WriteLogFile("ClearCatalogTempforServerTransfer_MDB() --> sConnString : " + sConnString);
                WriteLogFile("ClearCatalogTempforServerTransfer_MDB() --> query : " + sSQL);
                sTransferProgress = "";
                return false;
            }
        }

        /// <summary>
        /// Copies row number count of objDTtransfer into the main [Catalog] table. count must be a
        /// valid row index; an index outside the table throws and is caught at the outer handler,
        /// returning false. The method also returns false when objDTtransfer is null or empty, or
        /// when the insert itself fails; that failure is logged.
        /// </summary>
        private bool InsertPrimaryCatalogforServerTransfer_MDB(string sTransConnString, int count)
        {
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling InsertPrimaryCatalogforServerTransfer_MDB().");
                WriteLogFile("InsertPrimaryCatalogforServerTransfer_MDB() --> sTransConnString : " + sTransConnString);
            }
            string sSQL = "";
            try
            {
                using (OleDbConnection con = new OleDbConnection(sTransConnString))
                {
                    // With no rows to copy, the method returns false without opening the
                    // connection.
                    if (objDTtransfer != null && objDTtransfer.Rows.Count > 0)
                    {
                        con.Open();
                        // The column list depends on the row. PatchName and Plugin are added only
                        // when the row's value is non-empty, so the statement has 28 columns, 29
                        // with one of them, or 30 with both. The VALUES list and the parameters
                        // below must follow the same conditions in the same order, because OleDb
                        // binds by position, not by @name.
                        sSQL = "INSERT INTO [Catalog] ([DateStamp], [SetNameID], [Extension], [File], [Restore], [Status], [Attributes], [Filename], [StoreMethod], [StoreName], [OrigSize], [PrepSize], [PrepResult], [TrfResult], [EncryptMethod], [SubFolder], [Patch], ";
                        if (!string.IsNullOrEmpty(objDTtransfer.Rows[count]["PatchName"].ToString()))
                        {
                            sSQL += "[PatchName], ";
                        }
                        sSQL += "[FullPFolder], ";
                        if (!string.IsNullOrEmpty(objDTtransfer.Rows[count]["Plugin"].ToString()))
                        {
                            sSQL += "[Plugin], ";
                        }
                        sSQL += "[BackupLocation], [DependentFolder], [DependentSN], [ModifiedDate], [PatchResult], [LPathID], [PartialPurge], [ProcessStage], [FileIndex], [FileVersion])";
                        sSQL += " Values (@DateStamp, @SetNameID, @Extension, @File, @Restore, @Status, @Attributes, @Filename, @StoreMethod, @StoreName, @OrigSize, @PrepSize, @PrepResult, @TrfResult, @EncryptMethod, @SubFolder, @Patch, ";
                        if (!string.IsNullOrEmpty(objDTtransfer.Rows[count]["PatchName"].ToString()))
                        {
                            sSQL += "@PatchName, ";
                        }
                        sSQL += "@FullPFolder, ";
                        if (!string.IsNullOrEmpty(objDTtransfer.Rows[count]["Plugin"].ToString()))
                        {
                            sSQL += "@Plugin, ";
                        }
                        sSQL += "@BackupLocation, @DependentFolder, @DependentSN, @ModifiedDate, @PatchResult, @LPathID, @PartialPurge, @ProcessStage, @FileIndex, @FileVersion)";
                        if (strNpLog == "True" || strNpLog == "Trans")
                        {
                            WriteLogFile("InsertPrimaryCatalogforTransBatch_MDB() --> query : " + sSQL);
                        }
                        using (OleDbCommand CMD = new OleDbCommand(sSQL, con))
                        {
                            try
                            {
                                CMD.Parameters.AddWithValue("@DateStamp", objDTtransfer.Rows[count]["DateStamp"].ToString());
                                // DBNull.ToString() gives "", so a null or empty numeric column is
                                // stored as 0. Non-numeric text makes Convert throw, and that is
                                // caught below, which returns false.
                                if (objDTtransfer.Rows[count]["SetNameID"].ToString() == "")
                                {
                                    CMD.Parameters.AddWithValue("@SetNameID", 0);
                                }
                                else
                                {
                                    CMD.Parameters.AddWithValue("@SetNameID", Convert.ToInt32(objDTtransfer.Rows[count]["SetNameID"].ToString()));
                                }
                                CMD.Parameters.AddWithValue("@Extension", objDTtransfer.Rows[count]["Extension"].ToString());
                                CMD.Parameters.AddWithValue("@File", objDTtransfer.Rows[count]["File"].ToString());
                                // Restore is always written as 0, whatever the source row holds.
                                CMD.Parameters.AddWithValue("@Restore", 0);
                                if (objDTtransfer.Rows[count]["Status"].ToString() == "")
                                {
                                    CMD.Parameters.AddWithValue("@Status", 0);
                                }
                                else
                                {
                                    CMD.Parameters.AddWithValue("@Status", Convert.ToInt32(objDTtransfer.Rows[count]["Status"].ToString()));
                                }
                                CMD.Parameters.AddWithValue("@Attributes", objDTtransfer.Rows[count]["Attributes"].ToString());
                                CMD.Parameters.AddWithValue("@Filename", objDTtransfer.Rows[count]["Filename"].ToString());
                                if (objDTtransfer.Rows[count]["StoreMethod"].ToString() == "")
                                {
                                    CMD.Parameters.AddWithValue("@StoreMethod", 0);
                                }
                                else
                                {
                                    CMD.Parameters.AddWithValue("@StoreMethod", Convert.ToInt32(objDTtransfer.Rows[count]["StoreMethod"].ToString()));
                                }
                                CMD.Parameters.AddWithValue("@StoreName", objDTtransfer.Rows[count]["StoreName"].ToString());
                                if (objDTtransfer.Rows[count]["OrigSize"].ToString() == "")
                                {
                                    CMD.Parameters.AddWithValue("@OrigSize", 0);
                                }
                                else
                                {
                                    // Sizes are parsed as Int64, so values above 2,147,483,647
                                    // fit; the other numeric fields use Int32.
                                    CMD.Parameters.AddWithValue("@OrigSize", Convert.ToInt64(objDTtransfer.Rows[count]["OrigSize"].ToString()));
                                }
                                if (objDTtransfer.Rows[count]["PrepSize"].ToString() == "")
                                {
                                    CMD.Parameters.AddWithValue("@PrepSize", 0);
                                }
                                else
                                {
                                    CMD.Parameters.AddWithValue("@PrepSize", Convert.ToInt64(objDTtransfer.Rows[count]["PrepSize"].ToString()));
                                }
                                if (objDTtransfer.Rows[count]["PrepResult"].ToString() == "")
                                {
                                    CMD.Parameters.AddWithValue("@PrepResult", 0);
                                }
                                else
                                {
                                    CMD.Parameters.AddWithValue("@PrepResult", Convert.ToInt32(objDTtransfer.Rows[count]["PrepResult"].ToString()));
                                }
                                if (objDTtransfer.Rows[count]["TrfResult"].ToString() == "")
                                {
                                    CMD.Parameters.AddWithValue("@TrfResult", 0);
                                }
                                else
                                {
                                    CMD.Parameters.AddWithValue("@TrfResult", Convert.ToInt32(objDTtransfer.Rows[count]["TrfResult"].ToString()));
                                }
                                if (objDTtransfer.Rows[count]["EncryptMethod"].ToString() == "")
                                {
                                    CMD.Parameters.AddWithValue("@EncryptMethod", 0);
                                }
                                else
                                {
                                    CMD.Parameters.AddWithValue("@EncryptMethod", Convert.ToInt32(objDTtransfer.Rows[count]["EncryptMethod"].ToString()));
                                }
                                CMD.Parameters.AddWithValue("@SubFolder", objDTtransfer.Rows[count]["SubFolder"].ToString());
                                if (objDTtransfer.Rows[count]["Patch"].ToString() == "")
                                {
                                    CMD.Parameters.AddWithValue("@Patch", 0);
                                }
                                else
                                {
                                    CMD.Parameters.AddWithValue("@Patch", Convert.ToInt32(objDTtransfer.Rows[count]["Patch"].ToString()));
                                }
                                // Must stay in step with the matching condition in the column list
                                // above, or the remaining values shift by one position.
                                if (!string.IsNullOrEmpty(objDTtransfer.Rows[count]["PatchName"].ToString()))
                                {
                                    CMD.Parameters.AddWithValue("@PatchName", objDTtransfer.Rows[count]["PatchName"].ToString());
                                }
                                CMD.Parameters.AddWithValue("@FullPFolder", objDTtransfer.Rows[count]["FullPFolder"].ToString());
                                if (!string.IsNullOrEmpty(objDTtransfer.Rows[count]["Plugin"].ToString()))
                                {
                                    CMD.Parameters.AddWithValue("@Plugin", objDTtransfer.Rows[count]["Plugin"].ToString());
                                }
                                CMD.Parameters.AddWithValue("@BackupLocation", objDTtransfer.Rows[count]["BackupLocation"].ToString());
                                CMD.Parameters.AddWithValue("@DependentFolder", objDTtransfer.Rows[count]["DependentFolder"].ToString());
                                CMD.Parameters.AddWithValue("@DependentSN", objDTtransfer.Rows[count]["DependentSN"].ToString());
                                CMD.Parameters.AddWithValue("@ModifiedDate", objDTtransfer.Rows[count]["ModifiedDate"].ToString());
                                if (objDTtransfer.Rows[count]["PatchResult"].ToString() == "")
                                {
                                    CMD.Parameters.AddWithValue("@PatchResult", 0);
                                }
                                else
                                {
                                    CMD.Parameters.AddWithValue("@PatchResult", Convert.ToInt32(objDTtransfer.Rows[count]["PatchResult"].ToString()));
                                }
                                if (objDTtransfer.Rows[count]["LPathID"].ToString() == "")
                                {
                                    CMD.Parameters.AddWithValue("@LPathID", 0);
                                }
                                else
                                {
                                    CMD.Parameters.AddWithValue("@LPathID", Convert.ToInt32(objDTtransfer.Rows[count]["LPathID"].ToString()));
                                }
                                // PartialPurge and ProcessStage are copied as text, so the new
                                // [Catalog] row keeps the stage value the row had in the temp
                                // table.
                                CMD.Parameters.AddWithValue("@PartialPurge", objDTtransfer.Rows[count]["PartialPurge"].ToString());
                                CMD.Parameters.AddWithValue("@ProcessStage", objDTtransfer.Rows[count]["ProcessStage"].ToString());
                                int iRegPathID = 0;
                                // DirectoryName is the folder part of the stored path and is used
                                // only to work out FileIndex below.
                                FileInfo fi = new FileInfo(objDTtransfer.Rows[count]["FileName"].ToString());
                                string sDirName = fi.DirectoryName;
                                try
                                {
                                    // iRegPathID takes a positive LPathID. An empty, zero or
                                    // negative value gives 0, and a parse failure here is logged
                                    // and also treated as 0.
                                    if (objDTtransfer.Rows[count]["LPathID"].ToString() == "")
                                    {
                                        iRegPathID = 0;
                                    }
                                    else
                                    {
                                        if (Convert.ToInt32(objDTtransfer.Rows[count]["LPathID"].ToString()) > 0)
                                        {
                                            iRegPathID = Convert.ToInt32(objDTtransfer.Rows[count]["LPathID"].ToString());
                                        }
                                        else
                                        {
                                            iRegPathID = 0;
                                        }
                                    }
                                }
                                catch (Exception exParse)
                                {
                                    WriteLogFile("Excp(InsertPrimaryCatalogforServerTransfer_MDB(LPathID)). Exc -- " + exParse.Message.ToString());
                                    iRegPathID = 0;
                                }
                                // FileIndex is 0 when a positive LPathID exists. Otherwise it is
                                // the length of the trimmed folder path. For "C:\Data\a.doc" the
                                // folder "C:\Data" gives 7. A root folder "C:\" keeps its trailing
                                // separator, so the 3 is replaced by 2. In both cases the value is
                                // the index of the separator before the file name.
                                if (iRegPathID > 0)
                                {
                                    CMD.Parameters.AddWithValue("@FileIndex", Convert.ToInt32(0));
                                }
                                else
                                {
                                    if (sDirName.Trim().Length == 3)
                                    {
                                        CMD.Parameters.AddWithValue("@FileIndex", Convert.ToInt32(2));
                                    }
                                    else
                                    {
                                        CMD.Parameters.AddWithValue("@FileIndex", Convert.ToInt32(sDirName.Trim().Length.ToString()));
                                    }
                                }
                                // FileVersion comes from strVersion on this instance, not from the
                                // source row.
                                CMD.Parameters.AddWithValue("@FileVersion", strVersion);
                                // Same instance lock as the update and delete in
                                // ClearCatalogTempforServerTransfer_MDB, so the two writes never
                                // execute at the same time.
                                lock (this)
                                {
                                    CMD.CommandTimeout = intCommandTimeOut;
                                    CMD.ExecuteNonQuery();
                                }
                                CMD.Dispose();
                            }
                            catch (Exception exParse)
                            {
                                // Any failure while binding values or executing the insert ends
                                // here. The connection string and the generated statement are
                                // logged so the failing column set can be seen.
                                WriteLogFile("Excp(InsertPrimaryCatalogforServerTransfer_MDB()). Ex -- " + exParse.Message.ToString());
                                WriteLogFile("InsertPrimaryCatalogforServerTransfer_MDB() --> Trans. ConnString : " + sTransConnString);
                                WriteLogFile("InsertPrimaryCatalogforServerTransfer_MDB() --> Query : " + sSQL);
                                return false;
                            }
                        }
                        // Errors when closing the connection are logged and ignored, so the return
                        // value reflects only whether the row was copied.
                        try
                        {
                            con.Close();
                            con.Dispose();
                        }
                        catch (Exception exParse)
                        {
                            WriteLogFile("Excp(InsertPrimaryCatalogforServerTransfer_MDB(con.Close)). Ex -- " + exParse.Message.ToString());
                        }
                        // True means the insert ran without an exception; the number of affected
                        // rows is not checked.
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached for failures outside the command block, such as an out-of-range count, a
                // failed con.Open, or building the statement. The query logged may be partial or
                // empty.
                WriteLogFile("Excp(InsertPrimaryCatalogforServerTransfer_MDB()).. Ex -- " + ex.Message.ToString());
                WriteLogFile("InsertPrimaryCatalogforServerTransfer_MDB() --> Trans. ConnString : " + sTransConnString);
                WriteLogFile("InsertPrimaryCatalogforServerTransfer_MDB() --> Query : " + sSQL);
                return false;
            }
        }

        #endregion

    }
}
