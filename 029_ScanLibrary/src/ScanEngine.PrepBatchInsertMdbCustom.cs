/*
 * Copies one batch of queued file records into the Catalog_Temp table of an OLE DB database, as
 * one partial method of ScanEngine. GetCatalogRecordsforBatch supplies the rows. For each row the
 * method first clears a matching Catalog_Temp entry through RemoveCatalogTempEntry, then builds a
 * literal INSERT whose column list and value list must line up, and runs it on one shared open
 * connection. The INSERT and the later RemoveTransactionCatalogEntry call run together under the
 * shared lockthis lock, and a TempSpaces limit checked against the running Total_OrgSize can skip
 * rows. Cancellation is read from sBackupProgressStatus between rows, and three recognised
 * database error texts are copied to sPrep_DBError and passed to WriteBackupErrorinSessioninfo.
 * When the batch is empty, a one-row query on Catalog_Temp decides whether the caller still has
 * work.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.ServiceProcess;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Net.Sockets;
using Microsoft.Win32;
using DBModule;
using System.Data.SqlClient;

//Added Xceed ZIP libraries to replace DotNetZip, since it has file path length limitations.
using Xceed.Zip;

using Xceed.Compression;
using Xceed.FileSystem;
//End Xceed ZIP libraries

//Added for Long Path File Resolution which had issues with System.IO
using Delimon.Win32.IO;
using FileInfo = Delimon.Win32.IO.FileInfo;
using DirectoryInfo = Delimon.Win32.IO.DirectoryInfo;
using CFileStream = System.IO.FileStream;
using File = Delimon.Win32.IO.File;
using Directory = Delimon.Win32.IO.Directory;
using Path = Delimon.Win32.IO.Path;
//End of Delimon.Win32.IO, Ticket#6287


namespace ScanLibrary
{
    public partial class ScanEngine
    {
        /// <summary>
        /// Copies one batch of rows from GetCatalogRecordsforBatch into Catalog_Temp, one INSERT
        /// per row. Returns true when rows were processed, or when the batch was empty but
        /// Catalog_Temp already holds at least one row for SetNameID. Returns false when nothing is
        /// queued or an outer error occurs.
        /// </summary>
        private bool InsertCatalogforPerpBatch_MDB_Cust(string sConnString, long BatchCount, long SetNameID, string Active_TransDB_Name, string sTempDBName, string DB_Path, bool IsScanCompleted)
        {
            // Every debug log in this method is gated on strNpLog being exactly "Prep", "PrepP" or
            // "True". Any other value, including a different case, turns the extra logging off.
            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
            {
                // Error paths in this method pass 0, 1 as the last two WriteLog arguments, while
                // the traces pass 0, 2 or 3, 2.
                clsLog.WriteLog("[Debug-Prep] - InsertCatalogforPerpBatch_MDB: Begin", 0, 2);
            }
            // Declared outside the try so one variable serves every row. Each row overwrites it
            // with a fresh column-list prefix, so no text from the previous row's statement
            // carries over.
            string sqlStatement = string.Empty;
            // Resets the running size on each call. The queue-limit check below reads
            // Total_OrgSize against TempSpaces.
            Total_OrgSize = 0;
            // status has no initial value. Every branch inside the try and the outer catch assigns
            // it, which the compiler's definite-assignment rule requires before the final return.
            bool status;
            // Any exception that escapes the per-row handlers lands in the outer catch and makes
            // the method return false. Examples are errors from GetCatalogRecordsforBatch,
            // connection.Open, or the SetNameID conversion that sits before the inner try.
            try
            {
                // This trace is written on every call, unlike the gated debug lines around it.
                clsLog.WriteLog("Calling InsertCatalogforPerpBatch_MDB()...", 3, 2);
                // The using block disposes the connection on every exit path, including exceptions
                // handled by the outer catch. Creating the connection does not open it; only the
                // non-empty branch calls Open.
                using (OleDbConnection connection = new OleDbConnection(sConnString))
                {
                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        // Only the DataSource part of the connection string is logged, so the rest
                        // of the string stays out of the log file.
                        clsLog.WriteLog("Calling InsertCatalogforPerpBatch_MDB()...sConnString = " + new OleDbConnectionStringBuilder(sConnString).DataSource, 0, 2);
                        clsLog.WriteLog("Calling InsertCatalogforPerpBatch_MDB()...BatchCount = " + BatchCount.ToString(), 0, 2);
                        clsLog.WriteLog("Calling InsertCatalogforPerpBatch_MDB()...SetNameID = " + SetNameID.ToString(), 0, 2);
                        // With logging on, the string parameters go through ToString(). A null
                        // Active_TransDB_Name, sTempDBName or DB_Path then throws
                        // NullReferenceException here, and the outer catch returns false before
                        // any row is read.
                        clsLog.WriteLog("Calling InsertCatalogforPerpBatch_MDB()...Active_TransDB_Name = " + Active_TransDB_Name.ToString(), 0, 2);
                        clsLog.WriteLog("Calling InsertCatalogforPerpBatch_MDB()...sTempDBName = " + sTempDBName.ToString(), 0, 2);
                        clsLog.WriteLog("Calling InsertCatalogforPerpBatch_MDB()...DB_Path = " + DB_Path.ToString(), 0, 2);
                        clsLog.WriteLog("Calling InsertCatalogforPerpBatch_MDB()...IsScanCompleted = " + IsScanCompleted.ToString(), 0, 2);
                        // The value logged here is bIsResumeLast, while the check below reads
                        // IsResumeLast. They are separate members and are not compared in this
                        // method.
                        clsLog.WriteLog("Calling InsertCatalogforPerpBatch_MDB()...bIsResumeLast = " + bIsResumeLast.ToString(), 0, 2);
                    }

                    // On resume, seeds mlngBytesPrepared from lngBytesPrepared only when it has no
                    // positive value yet. A count already built up in this run is never
                    // overwritten.
                    if (IsResumeLast == true && mlngBytesPrepared <= 0)
                    {
                        // Example: on resume with mlngBytesPrepared at 0 and lngBytesPrepared at
                        // 40960, mlngBytesPrepared becomes 40960. A later call in the same run
                        // that finds 40960 already set leaves it unchanged.
                        mlngBytesPrepared = lngBytesPrepared;
                    }

                    // The empty table created here is replaced at once by the result of
                    // GetCatalogRecordsforBatch, which may also be null.
                    System.Data.DataTable dtCatTemp = new System.Data.DataTable();

                    // All seven arguments are passed on unchanged. Which rows make up the batch,
                    // and how BatchCount limits them, is decided inside GetCatalogRecordsforBatch.
                    dtCatTemp = GetCatalogRecordsforBatch(sConnString, BatchCount, SetNameID, Active_TransDB_Name, sTempDBName, DB_Path, IsScanCompleted);

                    // This wil prepare the insert into Catalog query and values to be inserted
                    sqlStatement = "";
                    // i is declared outside the for statement so the cancel branch can assign it.
                    // After the loop ends its value is never read.
                    int i;

                    // The connection is opened only when there are rows to insert. A null or empty
                    // batch goes to the Catalog_Temp check in the else branch.
                    if (dtCatTemp != null && dtCatTemp.Rows.Count > 0)
                    {
                        // One open connection serves every INSERT in the batch. If Open throws,
                        // the outer catch returns false and no row is touched.
                        connection.Open();
                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            // The connection is already open when this trace is written, so a
                            // failed Open never produces it.
                            clsLog.WriteLog("Calling InsertCatalogforPerpBatch_MDB() --> Insertion in progress.", 0, 2);
                        }
                        // The loop re-checks sBackupProgressStatus on every row, so a cancel takes
                        // effect between rows and not partway through one.
                        for (i = 0; i < dtCatTemp.Rows.Count; i++)
                        {
                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                // With logging on, a null sBackupProgressStatus throws
                                // NullReferenceException here and ends the call through the outer
                                // catch. With logging off, the comparison below treats null as not
                                // Cancel and keeps inserting.
                                clsLog.WriteLog("Debug InsertCatalogforPerpBatch_MDB(): sBackupProgressStatus --> " + sBackupProgressStatus.ToString(), 0, 2);
                            }
                            //Ticket# 25530 - 2017-11-26
                            if (sBackupProgressStatus != "Cancel")
                            {
                                // These three are declared inside the loop, so each row starts
                                // from 0 and empty strings. No value from an earlier row can reach
                                // this row's removal calls.
                                long lngID = 0;
                                string sFilename = string.Empty;
                                string sSubfolder = string.Empty;
                                // An empty SetNameID is read as 0, which matches the value written
                                // into the INSERT for the same case. Both RemoveCatalogTempEntry
                                // and RemoveTransactionCatalogEntry get this same lngID.
                                if (dtCatTemp.Rows[i]["SetNameID"].ToString() == string.Empty)
                                {
                                    lngID = 0;
                                }
                                else
                                {
                                    // This conversion sits outside the inner try. SetNameID text
                                    // that is not a whole number, or that exceeds the Int32 range,
                                    // throws straight to the outer catch. The remaining rows are
                                    // then abandoned, the using block disposes the connection, and
                                    // the method returns false.
                                    lngID = Convert.ToInt32(dtCatTemp.Rows[i]["SetNameID"].ToString());
                                }

                                // Reading a column the table does not have throws
                                // ArgumentException, which also reaches the outer catch. A DBNull
                                // cell reads as the empty string. RemoveCatalogTempEntry runs
                                // outside the lockthis lock that guards the insert further down.
                                sFilename = dtCatTemp.Rows[i]["Filename"].ToString();
                                sSubfolder = dtCatTemp.Rows[i]["SubFolder"].ToString();

                                // Any existing Catalog_Temp entry for the same set, subfolder and
                                // filename is removed before the insert, so a re-queued file is
                                // not catalogued twice. A failure here is only logged, and the
                                // insert still runs.
                                try
                                {
                                    //Bugfix#34043: DEF-26219: To remove the Catalog_Temp if any entries is already exists with the same filename or same subfolder
                                    RemoveCatalogTempEntry(lngID, sSubfolder, sFilename, sConnString);
                                }
                                catch (Exception exp)
                                {
                                    // Only InnerException is logged here. When the exception has
                                    // no inner one, the message adds nothing.
                                    clsLog.WriteLog("Calling InsertCatalogforPerpBatch_MDB() --> RemoveCatalogTempEntry -- Error : " + exp.InnerException, 0, 1);
                                }

                                // Create the insert into SQL statement
                                sqlStatement = @"INSERT INTO [Catalog_Temp] ([CatID], [DateStamp], [SetNameID], [Extension], [File], [Restore], [Status], [Attributes], [Filename], [StoreMethod], [StoreName], [LongPathID], [OrigSize], [PrepSize], [PrepResult], [TrfResult], [EncryptMethod], [SubFolder], [Patch], ";

                                // Patch
                                if (!string.IsNullOrEmpty(dtCatTemp.Rows[i]["PatchName"].ToString()))
                                {
                                    // PatchName is tested with the same IsNullOrEmpty expression
                                    // here and again in the value list, so its column and its
                                    // value are either both present or both absent. A DBNull cell
                                    // gives an empty string and counts as empty.
                                    sqlStatement = sqlStatement + "[PatchName], ";
                                }

                                // FullPFolder is always listed, unlike PatchName and Plugin. When
                                // it is empty, its value falls back to '' instead of being
                                // dropped.
                                sqlStatement = sqlStatement + "[FullPFolder], ";
                                // Plugin
                                if (!string.IsNullOrEmpty(dtCatTemp.Rows[i]["Plugin"].ToString()))
                                {
                                    // Example: a row with PatchName empty and Plugin set lists
                                    // [Patch], [FullPFolder], [Plugin], [BackupLocation] in that
                                    // order. The value list below skips PatchName in the same way.
                                    sqlStatement = sqlStatement + "[Plugin], ";
                                }

                                // BBCatID must stay the last column. Its value is appended without
                                // a trailing comma, just before the closing parenthesis.
                                sqlStatement = sqlStatement + "[BackupLocation], [DependentFolder], [DependentSN], [ModifiedDate], [PatchResult], [LPathID], [PartialPurge], [ProcessStage], [Split], [DrateRelModule], [CloudBackupLocation], [S3ID], [ODID], [GDID], [OneDriveFileID], [GoogleDriveFileID], [ExchFileName], [BBOrigName], [BBCatID])" + // ticket#35018
                                                                     " Values (";

                                // Values are appended in exactly the order of the column list
                                // above. Adding, removing or reordering a column means changing
                                // both places together.
                                try
                                {
                                    // Numeric columns follow one rule: an empty cell becomes
                                    // literal 0, and anything else goes through Convert.ToInt32 or
                                    // Convert.ToInt64. A non-numeric or out-of-range text throws
                                    // and lands in the catch below.
                                    if (Convert.ToString(dtCatTemp.Rows[i]["ID"]) == string.Empty)
                                    {
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug Prep Mod] - InsertCatalogforPerpBatch_MDB() - ID = 0", 3, 2);
                                        }
                                        // The source column ID fills CatID, the first column in
                                        // the list, so an empty ID gives a CatID of 0.
                                        sqlStatement = sqlStatement + "0, ";
                                    }
                                    else
                                    {
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug Prep Mod] - InsertCatalogforPerpBatch_MDB() - ID = " + dtCatTemp.Rows[i]["ID"].ToString(), 3, 2);
                                        }
                                        // Example: ID text 1234 appends "1234, ". Text such as 12a
                                        // throws FormatException and 3000000000 throws
                                        // OverflowException. Both are handled by the catch that
                                        // follows the value list.
                                        sqlStatement = sqlStatement + Convert.ToInt32(dtCatTemp.Rows[i]["ID"].ToString()) + ", ";
                                    }
                                    // Text columns are quoted, and each embedded single quote is
                                    // doubled. For example, O'Brien becomes 'O''Brien', which
                                    // keeps the literal intact.
                                    sqlStatement = sqlStatement + "'" + dtCatTemp.Rows[i]["DateStamp"].ToString().Replace("'", "''") + "', ";
                                    // SetNameID is converted a second time for the statement. A
                                    // value that failed the earlier lngID conversion has already
                                    // left through the outer catch, so here it either is empty or
                                    // parses.
                                    if (dtCatTemp.Rows[i]["SetNameID"].ToString() == string.Empty)
                                    {
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug Prep Mod] - InsertCatalogforPerpBatch_MDB() - SetNameID = 0", 3, 2);
                                        }
                                        sqlStatement = sqlStatement + "0, ";
                                    }
                                    else
                                    {
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug Prep Mod] - InsertCatalogforPerpBatch_MDB() - SetNameID = " + dtCatTemp.Rows[i]["SetNameID"].ToString(), 3, 2);
                                        }
                                        sqlStatement = sqlStatement + Convert.ToInt32(dtCatTemp.Rows[i]["SetNameID"].ToString()) + ", ";
                                    }
                                    // Extension, File, Attributes, StoreName and the other text
                                    // columns are always quoted. An empty cell therefore writes ''
                                    // rather than 0.
                                    sqlStatement = sqlStatement + "'" + dtCatTemp.Rows[i]["Extension"].ToString().Replace("'", "''") + "', ";
                                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                    {
                                        clsLog.WriteLog("[Debug-Prep] - InsertCatalogforPerpBatch_MDB: @Extension = " + dtCatTemp.Rows[i]["Extension"].ToString(), 0, 2);
                                    }
                                    sqlStatement = sqlStatement + "'" + dtCatTemp.Rows[i]["File"].ToString().Replace("'", "''") + "', ";
                                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                    {
                                        clsLog.WriteLog("[Debug-Prep] - InsertCatalogforPerpBatch_MDB: @File = " + dtCatTemp.Rows[i]["File"].ToString(), 0, 2);
                                    }
                                    // Restore = 0
                                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                    {
                                        clsLog.WriteLog("[Debug Prep Mod] - InsertCatalogforPerpBatch_MDB() - Restore = 0", 3, 2);
                                    }
                                    // Restore is always written as 0 for newly queued rows,
                                    // whatever the source row holds.
                                    sqlStatement = sqlStatement + "0, ";
                                    // Status keeps the source value, unlike Restore, and an empty
                                    // cell becomes 0.
                                    if (dtCatTemp.Rows[i]["Status"].ToString() == string.Empty)
                                    {
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug Prep Mod] - InsertCatalogforPerpBatch_MDB() - Status = 0", 3, 2);
                                        }
                                        sqlStatement = sqlStatement + "0, ";
                                    }
                                    else
                                    {
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug Prep Mod] - InsertCatalogforPerpBatch_MDB() - Status = " + dtCatTemp.Rows[i]["Status"].ToString(), 3, 2);
                                        }
                                        // The cell's text is parsed, not the cell itself. A
                                        // fractional numeric cell such as 2.5 gives text that
                                        // Convert.ToInt32 rejects, so it throws instead of
                                        // rounding.
                                        sqlStatement = sqlStatement + Convert.ToInt32(dtCatTemp.Rows[i]["Status"].ToString()) + ", ";
                                    }
                                    // Attributes is written as quoted text whatever the type of
                                    // the source cell, because the value is taken through
                                    // ToString.
                                    sqlStatement = sqlStatement + "'" + dtCatTemp.Rows[i]["Attributes"].ToString().Replace("'", "''") + "', ";
                                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                    {
                                        clsLog.WriteLog("[Debug-Prep] - InsertCatalogforPerpBatch_MDB: @Attributes = " + dtCatTemp.Rows[i]["Attributes"].ToString(), 0, 2);
                                    }
                                    // This is the same text held in sFilename for the removal
                                    // calls, but here with its single quotes doubled.
                                    sqlStatement = sqlStatement + "'" + dtCatTemp.Rows[i]["Filename"].ToString().Replace("'", "''") + "', ";

                                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                    {
                                        clsLog.WriteLog("[Debug-Prep] - InsertCatalogforPerpBatch_MDB: @Filename = " + dtCatTemp.Rows[i]["Filename"].ToString(), 0, 2);
                                    }

                                    // StoreMethod, LongPathID, Status, PrepResult, TrfResult,
                                    // EncryptMethod, Patch, PatchResult, LPathID, S3ID, ODID and
                                    // GDID all follow the Int32 rule. Each must fit between
                                    // -2,147,483,648 and 2,147,483,647.
                                    if (dtCatTemp.Rows[i]["StoreMethod"].ToString() == string.Empty)
                                    {
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug Prep Mod] - InsertCatalogforPerpBatch_MDB() - StoreMethod = 0", 3, 2);
                                        }
                                        sqlStatement = sqlStatement + "0, ";
                                    }
                                    else
                                    {
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug Prep Mod] - InsertCatalogforPerpBatch_MDB() - StoreMethod = " + dtCatTemp.Rows[i]["StoreMethod"].ToString(), 3, 2);
                                        }
                                        sqlStatement = sqlStatement + Convert.ToInt32(dtCatTemp.Rows[i]["StoreMethod"].ToString()) + ", ";
                                    }
                                    sqlStatement = sqlStatement + "'" + dtCatTemp.Rows[i]["StoreName"].ToString().Replace("'", "''") + "', ";
                                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                    {
                                        clsLog.WriteLog("[Debug-Prep] - InsertCatalogforPerpBatch_MDB: @StoreName = " + dtCatTemp.Rows[i]["StoreName"].ToString(), 0, 2);
                                    }
                                    // LongPathID and LPathID are separate source columns that fill
                                    // separate target columns, and each is converted on its own.
                                    if (dtCatTemp.Rows[i]["LongPathID"].ToString() == string.Empty)
                                    {
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug Prep Mod] - InsertCatalogforPerpBatch_MDB() - LongPathID = 0", 3, 2);
                                        }
                                        sqlStatement = sqlStatement + "0, ";
                                    }
                                    else
                                    {
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug Prep Mod] - InsertCatalogforPerpBatch_MDB() - LongPathID = " + dtCatTemp.Rows[i]["LongPathID"].ToString(), 3, 2);
                                        }
                                        sqlStatement = sqlStatement + Convert.ToInt32(dtCatTemp.Rows[i]["LongPathID"].ToString()) + ", ";
                                    }
                                    // The same OrigSize text is parsed again after a successful
                                    // insert to grow Total_OrgSize, so the written value and the
                                    // running total use one source.
                                    if (dtCatTemp.Rows[i]["OrigSize"].ToString() == string.Empty)
                                    {
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug Prep Mod] - InsertCatalogforPerpBatch_MDB() - OrigSize = 0", 3, 2);
                                        }
                                        // An empty OrigSize writes 0 here and also adds nothing to
                                        // Total_OrgSize after the insert.
                                        sqlStatement = sqlStatement + "0, ";
                                    }
                                    else
                                    {
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug Prep Mod] - InsertCatalogforPerpBatch_MDB() - OrigSize = " + dtCatTemp.Rows[i]["OrigSize"].ToString(), 3, 2);
                                        }
                                        // OrigSize and PrepSize use Convert.ToInt64 because file
                                        // sizes can exceed the Int32 range. For example, a 3 GB
                                        // file is about 3,221,225,472 bytes.
                                        sqlStatement = sqlStatement + Convert.ToInt64(dtCatTemp.Rows[i]["OrigSize"].ToString()) + ", ";
                                    }
                                    // PrepSize is copied from the source row as it stands. This
                                    // method does not compute it.
                                    if (dtCatTemp.Rows[i]["PrepSize"].ToString() == string.Empty)
                                    {
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug Prep Mod] - InsertCatalogforPerpBatch_MDB() - PrepSize = 0", 3, 2);
                                        }
                                        sqlStatement = sqlStatement + "0, ";
                                    }
                                    else
                                    {
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug Prep Mod] - InsertCatalogforPerpBatch_MDB() - PrepSize = " + dtCatTemp.Rows[i]["PrepSize"].ToString(), 3, 2);
                                        }
                                        sqlStatement = sqlStatement + Convert.ToInt64(dtCatTemp.Rows[i]["PrepSize"].ToString()) + ", ";
                                    }
                                    if (dtCatTemp.Rows[i]["PrepResult"].ToString() == string.Empty)
                                    {
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug Prep Mod] - InsertCatalogforPerpBatch_MDB() - PrepResult = 0", 3, 2);
                                        }
                                        sqlStatement = sqlStatement + "0, ";
                                    }
                                    else
                                    {
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug Prep Mod] - InsertCatalogforPerpBatch_MDB() - PrepResult = " + dtCatTemp.Rows[i]["PrepResult"].ToString(), 3, 2);
                                        }
                                        sqlStatement = sqlStatement + Convert.ToInt32(dtCatTemp.Rows[i]["PrepResult"].ToString()) + ", ";
                                    }

                                    if (dtCatTemp.Rows[i]["TrfResult"].ToString() == string.Empty)
                                    {
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug Prep Mod] - InsertCatalogforPerpBatch_MDB() - TrfResult = 0", 3, 2);
                                        }
                                        sqlStatement = sqlStatement + "0, ";
                                    }
                                    else
                                    {
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug Prep Mod] - InsertCatalogforPerpBatch_MDB() - TrfResult = " + dtCatTemp.Rows[i]["TrfResult"].ToString(), 3, 2);
                                        }
                                        sqlStatement = sqlStatement + Convert.ToInt32(dtCatTemp.Rows[i]["TrfResult"].ToString()) + ", ";
                                    }

                                    if (dtCatTemp.Rows[i]["EncryptMethod"].ToString() == string.Empty)
                                    {
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug Prep Mod] - InsertCatalogforPerpBatch_MDB() - EncryptMethod = 0", 3, 2);
                                        }
                                        sqlStatement = sqlStatement + "0, ";
                                    }
                                    else
                                    {
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug Prep Mod] - InsertCatalogforPerpBatch_MDB() - EncryptMethod = " + dtCatTemp.Rows[i]["EncryptMethod"].ToString(), 3, 2);
                                        }
                                        sqlStatement = sqlStatement + Convert.ToInt32(dtCatTemp.Rows[i]["EncryptMethod"].ToString()) + ", ";
                                    }
                                    // SubFolder is quoted here, while the unquoted sSubfolder copy
                                    // is what the removal calls receive.
                                    sqlStatement = sqlStatement + "'" + dtCatTemp.Rows[i]["SubFolder"].ToString().Replace("'", "''") + "', ";

                                    if (dtCatTemp.Rows[i]["Patch"].ToString() == string.Empty)
                                    {
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug Prep Mod] - InsertCatalogforPerpBatch_MDB() - Patch = 0", 3, 2);
                                        }
                                        sqlStatement = sqlStatement + "0, ";
                                    }
                                    else
                                    {
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug Prep Mod] - InsertCatalogforPerpBatch_MDB() - Patch = " + dtCatTemp.Rows[i]["Patch"].ToString(), 3, 2);
                                        }
                                        sqlStatement = sqlStatement + Convert.ToInt32(dtCatTemp.Rows[i]["Patch"].ToString()) + ", ";
                                    }
                                    // No value is appended when PatchName is empty, matching the
                                    // column that was left out of the list above.
                                    if (string.IsNullOrEmpty(dtCatTemp.Rows[i]["PatchName"].ToString()))
                                    {
                                        // no patch name so enter nothing
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug Prep Mod] - InsertCatalogforPerpBatch_MDB() - PatchName = Empty", 3, 2);
                                        }
                                    }
                                    else
                                    {
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug Prep Mod] - InsertCatalogforPerpBatch_MDB() - PatchName = " + dtCatTemp.Rows[i]["PatchName"].ToString(), 3, 2);
                                        }
                                        // When present, the PatchName value comes right after the
                                        // Patch value, matching its place in the column list.
                                        sqlStatement = sqlStatement + "'" + dtCatTemp.Rows[i]["PatchName"].ToString().Replace("'", "''") + "', ";
                                    }

                                    // FullPFolder

                                    if (string.IsNullOrEmpty(dtCatTemp.Rows[i]["FullPFolder"].ToString()))
                                    {
                                        // no full patch folder so enter an empty string
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug Prep Mod] - InsertCatalogforPerpBatch_MDB() - FullPFolder = Empty", 3, 2);
                                        }
                                        // Writing '' keeps FullPFolder's place in the value list,
                                        // because the column is listed unconditionally.
                                        sqlStatement = sqlStatement + "'', ";
                                    }
                                    else
                                    {
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug Prep Mod] - InsertCatalogforPerpBatch_MDB() - FullPFolder = " + dtCatTemp.Rows[i]["FullPFolder"].ToString(), 3, 2);
                                        }
                                        sqlStatement = sqlStatement + "'" + dtCatTemp.Rows[i]["FullPFolder"].ToString().Replace("'", "''") + "', ";
                                    }

                                    // Plugin
                                    if (string.IsNullOrEmpty(dtCatTemp.Rows[i]["Plugin"].ToString()))
                                    {
                                        // no plugin name so enter nothing
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug Prep Mod] - InsertCatalogforPerpBatch_MDB() - Plugin = Empty", 3, 2);
                                        }
                                    }
                                    else
                                    {
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug Prep Mod] - InsertCatalogforPerpBatch_MDB() - Plugin = " + dtCatTemp.Rows[i]["Plugin"].ToString(), 3, 2);
                                        }
                                        // When present, the Plugin value follows FullPFolder and
                                        // comes before BackupLocation, the same position it has in
                                        // the column list.
                                        sqlStatement = sqlStatement + "'" + dtCatTemp.Rows[i]["Plugin"].ToString().Replace("'", "''") + "', ";
                                    }
                                    // From BackupLocation to the end, every column is listed and
                                    // valued unconditionally, so the two lists stay in a fixed
                                    // order.
                                    sqlStatement = sqlStatement + "'" + dtCatTemp.Rows[i]["BackupLocation"].ToString().Replace("'", "''") + "', ";
                                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                    {
                                        clsLog.WriteLog("[Debug-Prep] - InsertCatalogforPerpBatch_MDB: @BackupLocation = " + dtCatTemp.Rows[i]["BackupLocation"].ToString(), 0, 2);
                                    }
                                    sqlStatement = sqlStatement + "'" + dtCatTemp.Rows[i]["DependentFolder"].ToString().Replace("'", "''") + "', ";
                                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                    {
                                        clsLog.WriteLog("[Debug-Prep] - InsertCatalogforPerpBatch_MDB: @DependentFolder = " + dtCatTemp.Rows[i]["DependentFolder"].ToString(), 0, 2);
                                    }
                                    // DependentSN
                                    sqlStatement = sqlStatement + "'" + dtCatTemp.Rows[i]["DependentSN"].ToString().Replace("'", "''") + "', ";
                                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                    {
                                        clsLog.WriteLog("[Debug-Prep] - InsertCatalogforPerpBatch_MDB: @DependentSN = " + dtCatTemp.Rows[i]["DependentSN"].ToString(), 0, 2);
                                    }
                                    // ModifiedDate, like DateStamp, is inserted as quoted text
                                    // from ToString. If the cell holds a DateTime, that text
                                    // follows the current culture's date format, and the database
                                    // receives it in that form.
                                    sqlStatement = sqlStatement + "'" + dtCatTemp.Rows[i]["ModifiedDate"].ToString().Replace("'", "''") + "', ";
                                    //bugfix#DEF10132
                                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                    {
                                        clsLog.WriteLog("[Debug-Prep] - InsertCatalogforPerpBatch_MDB: @ModifiedDate = " + dtCatTemp.Rows[i]["ModifiedDate"].ToString(), 0, 2);
                                    }
                                    if (dtCatTemp.Rows[i]["PatchResult"].ToString() == string.Empty)
                                    {
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug Prep Mod] - InsertCatalogforPerpBatch_MDB() - PatchResult = 0", 3, 2);
                                        }
                                        sqlStatement = sqlStatement + "0, ";
                                    }
                                    else
                                    {
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            // This log line converts PatchResult itself. With
                                            // logging on, a value that cannot be parsed throws
                                            // here, before the append; either way the catch after
                                            // the value list handles it.
                                            clsLog.WriteLog("[Debug Prep Mod] - InsertCatalogforPerpBatch_MDB() - PatchResult = " + Convert.ToInt32(dtCatTemp.Rows[i]["PatchResult"].ToString()), 3, 2);
                                        }
                                        sqlStatement = sqlStatement + Convert.ToInt32(dtCatTemp.Rows[i]["PatchResult"].ToString()) + ", ";
                                    }
                                    if (dtCatTemp.Rows[i]["LPathID"].ToString() == string.Empty)
                                    {
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug Prep Mod] - InsertCatalogforPerpBatch_MDB() - LPathID = 0", 3, 2);
                                        }
                                        sqlStatement = sqlStatement + "0, ";
                                    }
                                    else
                                    {
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug Prep Mod] - InsertCatalogforPerpBatch_MDB() - LPathID = " + Convert.ToInt32(dtCatTemp.Rows[i]["LPathID"].ToString()), 3, 2);
                                        }
                                        sqlStatement = sqlStatement + Convert.ToInt32(dtCatTemp.Rows[i]["LPathID"].ToString()) + ", ";
                                    }
                                    // PartialPurge and ProcessStage are quoted as text, so a
                                    // numeric or boolean source cell is written in its string
                                    // form, such as '1' or 'True'.
                                    sqlStatement = sqlStatement + "'" + dtCatTemp.Rows[i]["PartialPurge"].ToString().Replace("'", "''") + "', ";
                                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                    {
                                        clsLog.WriteLog("[Debug-Prep] - InsertCatalogforPerpBatch_MDB: @PartialPurge = " + dtCatTemp.Rows[i]["PartialPurge"].ToString(), 0, 2);
                                    }
                                    sqlStatement = sqlStatement + "'" + dtCatTemp.Rows[i]["ProcessStage"].ToString().Replace("'", "''") + "', ";
                                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                    {
                                        clsLog.WriteLog("[Debug-Prep] - InsertCatalogforPerpBatch_MDB: @ProcessStage = " + dtCatTemp.Rows[i]["ProcessStage"].ToString(), 0, 2);
                                    }
                                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                    {
                                        // Both running values are logged for each row before this
                                        // row's OrigSize is added. They are the same figures the
                                        // queue-limit test uses for this row.
                                        clsLog.WriteLog("[Debug-Prep] - InsertCatalogforPerpBatch_MDB: TempSpaces = " + TempSpaces.ToString(), 0, 2); clsLog.WriteLog("[Debug-Prep] - InsertCatalogforPerpBatch_MDB: Total_OrgSize = " + Total_OrgSize.ToString(), 0, 2);
                                    }
                                    // A null Split is written as 0. Otherwise the value's truth
                                    // decides between 1 and 0.
                                    if (Convert.ToBoolean(dtCatTemp.Rows[i]["Split"] == DBNull.Value))
                                    {
                                        sqlStatement = sqlStatement + "0, ";
                                    }
                                    else if (Convert.ToBoolean(dtCatTemp.Rows[i]["Split"]))
                                    {
                                        sqlStatement = sqlStatement + "1, ";
                                    }
                                    else
                                    {
                                        sqlStatement = sqlStatement + "0, ";
                                    }
                                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                    {
                                        clsLog.WriteLog("[Debug-Prep] - InsertCatalogforPerpBatch_MDB: @Split = " + dtCatTemp.Rows[i]["Split"].ToString(), 0, 2);
                                    }
                                    // A null DrateRelModule is written as 0. Otherwise the cell
                                    // is converted to Int16.
                                    sqlStatement = sqlStatement + Convert.ToInt16(dtCatTemp.Rows[i]["DrateRelModule"] != DBNull.Value ? Convert.ToInt16(dtCatTemp.Rows[i]["DrateRelModule"]) : 0);
                                    // The separator is added on its own because the previous
                                    // statement appends only the number.
                                    sqlStatement = sqlStatement + ", ";
                                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                    {
                                        clsLog.WriteLog("[Debug-Prep] - InsertCatalogforPerpBatch_MDB: @DrateRelModule = " + dtCatTemp.Rows[i]["DrateRelModule"].ToString(), 0, 2);
                                    }
                                    // CloudBackupLocation is quoted even when empty, so it never
                                    // becomes 0.
                                    sqlStatement = sqlStatement + "'" + dtCatTemp.Rows[i]["CloudBackupLocation"].ToString().Replace("'", "''") + "', ";
                                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                    {
                                        clsLog.WriteLog("[Debug-Prep] - InsertCatalogforPerpBatch_MDB: @CloudBackupLocation = " + dtCatTemp.Rows[i]["CloudBackupLocation"].ToString(), 0, 2);
                                    }
                                    // S3ID, ODID and GDID each become 0 when empty and otherwise
                                    // go through Convert.ToInt32. The separator is appended
                                    // together with the value in both branches.
                                    if (dtCatTemp.Rows[i]["S3ID"].ToString() == string.Empty)
                                    {
                                        sqlStatement = sqlStatement + "0, ";
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug-Prep] - InsertCatalogforPerpBatch_MDB: @S3ID = 0", 0, 2);
                                        }
                                    }
                                    else
                                    {
                                        sqlStatement = sqlStatement + Convert.ToInt32(dtCatTemp.Rows[i]["S3ID"].ToString()) + ", ";
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug-Prep] - InsertCatalogforPerpBatch_MDB: @S3ID = " + dtCatTemp.Rows[i]["S3ID"].ToString(), 0, 2);
                                        }
                                    }
                                    if (dtCatTemp.Rows[i]["ODID"].ToString() == string.Empty)
                                    {
                                        sqlStatement = sqlStatement + "0, ";
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug-Prep] - InsertCatalogforPerpBatch_MDB: @ODID = 0", 0, 2);
                                        }
                                    }
                                    else
                                    {
                                        sqlStatement = sqlStatement + Convert.ToInt32(dtCatTemp.Rows[i]["ODID"].ToString()) + ", ";
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug-Prep] - InsertCatalogforPerpBatch_MDB: @ODID = " + dtCatTemp.Rows[i]["ODID"].ToString(), 0, 2);
                                        }
                                    }
                                    if (dtCatTemp.Rows[i]["GDID"].ToString() == string.Empty)
                                    {
                                        sqlStatement = sqlStatement + "0, ";
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug-Prep] - InsertCatalogforPerpBatch_MDB: @GDID = 0", 0, 2);
                                        }
                                    }
                                    else
                                    {
                                        sqlStatement = sqlStatement + Convert.ToInt32(dtCatTemp.Rows[i]["GDID"].ToString()) + ", ";
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug-Prep] - InsertCatalogforPerpBatch_MDB: @GDID = " + dtCatTemp.Rows[i]["GDID"].ToString(), 0, 2);
                                        }
                                    }
                                    // Empty OneDriveFileID, GoogleDriveFileID, ExchFileName and
                                    // BBOrigName become the empty text '' and not 0, because these
                                    // are text columns.
                                    if (dtCatTemp.Rows[i]["OneDriveFileID"].ToString() == string.Empty)
                                    {
                                        sqlStatement = sqlStatement + "'', ";
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug-Prep] - InsertCatalogforPerpBatch_MDB: @OneDriveFileID = 0", 0, 2);
                                        }
                                    }
                                    else
                                    {
                                        // A non-empty value is quoted with its single quotes
                                        // doubled, like the other text columns.
                                        sqlStatement = sqlStatement + "'" + dtCatTemp.Rows[i]["OneDriveFileID"].ToString().Replace("'", "''") + "', ";
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug-Prep] - InsertCatalogforPerpBatch_MDB: @OneDriveFileID = " + dtCatTemp.Rows[i]["OneDriveFileID"].ToString(), 0, 2);
                                        }
                                    }
                                    if (dtCatTemp.Rows[i]["GoogleDriveFileID"].ToString() == string.Empty)
                                    {
                                        sqlStatement = sqlStatement + "'', ";
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug-Prep] - InsertCatalogforPerpBatch_MDB: @GoogleDriveFileID = 0", 0, 2);
                                        }
                                    }
                                    else
                                    {
                                        sqlStatement = sqlStatement + "'" + dtCatTemp.Rows[i]["GoogleDriveFileID"].ToString().Replace("'", "''") + "', ";
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug-Prep] - InsertCatalogforPerpBatch_MDB: @GoogleDriveFileID = " + dtCatTemp.Rows[i]["GoogleDriveFileID"].ToString(), 0, 2);
                                        }
                                    }
                                    if (dtCatTemp.Rows[i]["ExchFileName"].ToString() == string.Empty)
                                    {
                                        sqlStatement = sqlStatement + "'', ";
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug-Prep] - InsertCatalogforPerpBatch_MDB: @ExchFileName = ''", 0, 2);
                                        }
                                    }
                                    else
                                    {
                                        sqlStatement = sqlStatement + "'" + dtCatTemp.Rows[i]["ExchFileName"].ToString().Replace("'", "''") + "', ";
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug-Prep] - InsertCatalogforPerpBatch_MDB: @ExchFileName = " + dtCatTemp.Rows[i]["ExchFileName"].ToString(), 0, 2);
                                        }
                                    }
                                    //start ticket#35018
                                    if (dtCatTemp.Rows[i]["BBOrigName"].ToString() == string.Empty)
                                    {
                                        sqlStatement = sqlStatement + "'', ";
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug-Prep] - InsertCatalogforPerpBatch_MDB: @BBOrigName = ''", 0, 2);
                                        }
                                    }
                                    else
                                    {
                                        sqlStatement = sqlStatement + "'" + dtCatTemp.Rows[i]["BBOrigName"].ToString().Replace("'", "''") + "', ";
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug-Prep] - InsertCatalogforPerpBatch_MDB: @BBOrigName = " + dtCatTemp.Rows[i]["BBOrigName"].ToString(), 0, 2);
                                        }
                                    }
                                    // Last value: no trailing comma, so the closing ")" on the
                                    // next append completes the statement.
                                    if (dtCatTemp.Rows[i]["BBCatID"].ToString() == string.Empty)
                                    {
                                        sqlStatement = sqlStatement + "0";
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug-Prep] - InsertCatalogforPerpBatch_MDB: @BBCatID = 0", 0, 2);
                                        }
                                    }
                                    else
                                    {
                                        // A non-empty BBCatID is parsed as Int64, unlike the Int32
                                        // identifier columns, so values up to
                                        // 9,223,372,036,854,775,807 are accepted.
                                        sqlStatement = sqlStatement + Convert.ToInt64(dtCatTemp.Rows[i]["BBCatID"].ToString());
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug-Prep] - InsertCatalogforPerpBatch_MDB: @BBCatID = " + dtCatTemp.Rows[i]["BBCatID"].ToString(), 0, 2);
                                        }
                                    }
                                    //end ticket#35018
                                    sqlStatement = sqlStatement + ")";
                                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                    {
                                        // The full statement, including every path and file name,
                                        // is logged when tracing is on, so the log grows with both
                                        // batch size and path length.
                                        clsLog.WriteLog("InsertCatalogforPerpBatch_MDB() => query : " + sqlStatement.ToString(), 0, 2);
                                    }
                                }
                                catch (Exception e2)
                                {
                                    // A conversion error only logs here. Execution then continues
                                    // to the command below with the statement as built so far.
                                    clsLog.WriteLog("Excp([InsertCatalogforPrepBatch_Mdb]) [Error] - 3 : " + e2.Message.ToString(), 0, 1);
                                }
                                // Each row gets its own command on the connection opened before
                                // the loop. The using block disposes it at the end of the row, and
                                // the earlier Dispose calls inside the lock run only after a
                                // successful insert.
                                using (OleDbCommand command = new OleDbCommand(sqlStatement, connection))
                                {
                                    // The limited path has its own inner catch, so this handler
                                    // receives errors from the path with no limit below.
                                    try
                                    {
                                        //Bugfix#25490 - Starts
                                        if (TempSpaces > 0)
                                        {
                                            // Total_OrgSize is reset to 0 at the start of every
                                            // call, so the limit applies per batch. The first row
                                            // of a batch always passes while TempSpaces is
                                            // positive.
                                            double total_OrgSizde_KB = 0;
                                            try
                                            {
                                                // The test runs before this row's size is added.
                                                // Example with TempSpaces 100: a 90 KB row passes at
                                                // 0 KB and a 50 KB row passes at 90 KB. Every later
                                                // row then fails at 140 KB, so a batch can end above
                                                // the limit by its last inserted row.
                                                if (Total_OrgSize > 0)
                                                {
                                                    // Converts the byte total to KB before comparing it
                                                    // with TempSpaces. For example, Total_OrgSize
                                                    // 5,242,880 gives 5120 KB, so the row is inserted
                                                    // only while TempSpaces is above 5120.
                                                    total_OrgSizde_KB = Total_OrgSize / 1024;
                                                }
                                                else
                                                {
                                                    total_OrgSizde_KB = 0;
                                                }
                                                // When the limit is reached, the row is skipped and
                                                // logged, not inserted. Its transaction entry is
                                                // also left in place.
                                                if ((total_OrgSizde_KB < TempSpaces))
                                                {
                                                    // The insert and the removal of the transaction
                                                    // entry run under lockthis as one step, so other
                                                    // holders of the same lock never see a row in both
                                                    // tables or in neither.
                                                    lock (lockthis)
                                                    {
                                                        // RemoveTransactionCatalogEntry runs only after
                                                        // ExecuteNonQuery returns. If the insert throws, the
                                                        // transaction entry is kept for a later pass.
                                                        command.ExecuteNonQuery();
                                                        //Bugfix#32175: DEF-25321: To remove the entry of file from Transaction_DB that has already be processed
                                                        RemoveTransactionCatalogEntry(lngID, sSubfolder, sFilename, sConnString);
                                                        // Only inserted rows count toward Total_OrgSize;
                                                        // skipped or failed rows add nothing. Once the total
                                                        // reaches TempSpaces, every remaining row in the
                                                        // batch is skipped.
                                                        if (dtCatTemp.Rows[i]["OrigSize"].ToString() != string.Empty)
                                                        {
                                                            Total_OrgSize = Total_OrgSize + Convert.ToInt64(dtCatTemp.Rows[i]["OrigSize"].ToString());
                                                        }
                                                        // The same command object is disposed here, inside
                                                        // the lock, and again when its using block ends.
                                                        command.Dispose();
                                                        // DoEvents lets the Windows Forms message loop run
                                                        // between rows, so the UI can respond and a cancel
                                                        // can be set while a long batch is inserting.
                                                        System.Windows.Forms.Application.DoEvents();
                                                    }
                                                }
                                                else
                                                {
                                                    // A skipped row does not change the return value, so
                                                    // status stays true for the batch.
                                                    clsLog.WriteLog("File skipped for Queue limit [total_OrgSizde_KB] = " + total_OrgSizde_KB.ToString(), 3, 2);
                                                    clsLog.WriteLog("File skipped for Queue limit [TempSpaces] = " + TempSpaces.ToString(), 3, 2);
                                                    clsLog.WriteLog("File skipped for Queue limit [FileName] = " + dtCatTemp.Rows[i]["Filename"].ToString(), 0, 2);
                                                }
                                            }
                                            catch (Exception ep1)
                                            {
                                                // Only these three database messages are recorded in
                                                // sPrep_DBError and shown through
                                                // WriteBackupErrorinSessioninfo. Matching is on
                                                // lower-cased message text, so a change in wording
                                                // stops the match. All other errors are only logged.
                                                if (ep1.Message.ToString().ToLower().Contains("system resource exceeded") || ep1.Message.ToString().ToLower().Contains("unspecified error") || ep1.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                                {
                                                    // sPrep_DBError keeps only the latest recognised
                                                    // message. A later match in this call or another
                                                    // replaces it.
                                                    sPrep_DBError = ep1.Message.ToString();
                                                    //Bugfix#29824: DEF-21135: To write the error in Sessioninfo table to be shown to the user in WebUI dashboard
                                                    WriteBackupErrorinSessioninfo(sPrep_DBError);
                                                }
                                                // Every error on this path is logged, recognised or
                                                // not, and the loop moves on to the next row.
                                                clsLog.WriteLog("Excp([InsertCatalogforPrepBatch_Mdb]) [Error] - 4 : " + ep1.Message.ToString(), 0, 1);
                                            }
                                        }
                                        else
                                        {
                                            // With TempSpaces at zero or below there is no queue
                                            // limit. Total_OrgSize is never increased on this
                                            // path, so the debug log keeps showing 0.
                                            lock (lockthis)
                                            {
                                                // No size is recorded on this path, and
                                                // RemoveTransactionCatalogEntry is reached only when
                                                // ExecuteNonQuery returns without throwing.
                                                command.ExecuteNonQuery();
                                                //Bugfix#32175: DEF-25321: To remove the entry of file from Transaction_DB that has already be processed
                                                RemoveTransactionCatalogEntry(lngID, sSubfolder, sFilename, sConnString);
                                                command.Dispose();
                                                // DoEvents runs while lockthis is held. Any message
                                                // handler that runs during it executes on this
                                                // thread with the lock already taken.
                                                System.Windows.Forms.Application.DoEvents();
                                            }
                                        }
                                        //Bugfix#25490 - Ends
                                    }
                                    catch (Exception e)
                                    {
                                        // Same three-message filter as above, applied to errors
                                        // from the unlimited insert path.
                                        if (e.Message.ToString().ToLower().Contains("system resource exceeded") || e.Message.ToString().ToLower().Contains("unspecified error") || e.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                        {
                                            sPrep_DBError = e.Message.ToString();
                                            //Bugfix#29824: DEF-21135: To write the error in Sessioninfo table to be shown to the user in WebUI dashboard
                                            WriteBackupErrorinSessioninfo(sPrep_DBError);
                                        }
                                        // If ExecuteNonQuery threw, RemoveTransactionCatalogEntry
                                        // was not reached and the source entry remains. If the
                                        // removal itself threw, the inserted row stays in
                                        // Catalog_Temp.
                                        clsLog.WriteLog("Excp([InsertCatalogforPrepBatch_Mdb]) [Error] - 5 : " + e.Message.ToString(), 0, 1);
                                    }
                                }
                            }
                            else
                            {
                                // Reached only when sBackupProgressStatus equals Cancel exactly,
                                // with matching case. Any other text, such as cancel, keeps
                                // inserting.
                                try
                                {
                                    // On cancel, bTransTmr is set and the loop stops. The
                                    // remaining rows of the batch are not inserted, and the method
                                    // still returns true.
                                    bTransTmr = true;
                                    // Setting i and dtCatTemp has no effect on the loop, which
                                    // ends at the break. The null table matters only to the
                                    // cleanup after the loop.
                                    i = 0;
                                    dtCatTemp = null;
                                    break;
                                }
                                catch (Exception)
                                {
                                    // The catch mirrors the try: either way bTransTmr is set and
                                    // the loop ends.
                                    bTransTmr = true;
                                    break;
                                }
                            }
                        }
                        try
                        {
                            // Explicit close and dispose ahead of the using block's own dispose.
                            // Any error from them is ignored.
                            connection.Close(); // closed connection
                            // Close and Dispose run both after normal completion and after a
                            // cancel. If either throws, dtCatTemp.Dispose is skipped as well,
                            // because it sits inside the same outer try.
                            connection.Dispose(); // disposed connection
                            try
                            {
                                // After a cancel, dtCatTemp is null here, so this call throws
                                // NullReferenceException and the empty catch ignores it.
                                dtCatTemp.Dispose(); // disposed dataset
                            }
                            catch (Exception)
                            {
                            }
                        }
                        catch (Exception)
                        {
                        }
                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("Calling InsertCatalogforPerpBatch_MDB() --> Insertion completed.", 0, 2);
                        }
                        // True here means the batch was iterated. It stays true even when
                        // individual rows failed, were skipped for the queue limit, or the batch
                        // was cancelled.
                        status = true;
                    }
                    else
                    {
                        // This branch runs when GetCatalogRecordsforBatch returned null or no
                        // rows. No INSERT is built, and the connection from the using block is
                        // never opened.
                        string sqlStatement_sinfTmr = string.Empty; //Bugfix 31809
                        // With no new rows, the result depends on whether Catalog_Temp already has
                        // any row for this set. One row (TOP 1) is enough to decide.
                        sqlStatement_sinfTmr = "SELECT TOP 1 * FROM [Catalog_Temp] WHERE [SetNameID] = " + SetNameID + " ORDER BY [ID]"; // Bugfix 31809

                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("[Debug-Prep] - GetCatalogRecordsforBatch: Query[sConnString] = " + new OleDbConnectionStringBuilder(sConnString).DataSource, 0, 2);
                            clsLog.WriteLog("[Debug-Prep] - GetCatalogRecordsforBatch: Query[Catalog_Temp] = " + sqlStatement_sinfTmr.ToString(), 0, 2);
                        }

                        //Bugfix 31809
                        System.Data.DataTable dtCheckCat = new System.Data.DataTable();
                        // Setting null discards the table just created. dtCheckCat is assigned
                        // again from the query on the next line.
                        dtCheckCat = null;

                        // The check goes through getDataforBatch_OLDB with sConnString, not
                        // through the connection from the using block. SetNameID is a long, so the
                        // text joined into the query holds only digits and an optional minus sign.
                        dtCheckCat = getDataforBatch_OLDB(sqlStatement_sinfTmr, "Catalog_Temp", sConnString);
                        // A null result is treated like an empty one and leads to false.
                        if (dtCheckCat != null && dtCheckCat.Rows.Count > 0)
                        {
                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("GetCatalogRecordsforBatch () --> dtCatTemp.Rows.Count - " + dtCheckCat.Rows.Count, 0, 2);
                            }
                            try
                            {
                                dtCheckCat.Dispose(); // disposed dataset
                            }
                            catch (Exception)
                            {
                            }
                            // Earlier queued rows still exist for this set, so the caller is told
                            // there is work.
                            status = true;
                        }
                        else
                        {
                            try
                            {
                                // When getDataforBatch_OLDB returned null, this Dispose throws,
                                // the empty catch ignores it, and status still becomes false.
                                dtCheckCat.Dispose(); // disposed dataset
                            }
                            catch (Exception)
                            {
                            }
                            // Nothing new and nothing already queued for this set.
                            status = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                //Bugfix#29824: DEF-21135: To write the error in Sessioninfo table to be shown to the user in WebUI dashboard
                if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                    // Unlike the per-row handlers, this one ends the whole call, so any remaining
                    // rows are not processed.
                    sPrep_DBError = ex.Message.ToString();
                    WriteBackupErrorinSessioninfo(sPrep_DBError);
                }
                clsLog.WriteLog("Error in InsertCatalogforPerpBatch_MDB(). Err --- " + ex.Message.ToString(), 0, 1);
                // A false from here looks the same to the caller as the false for an empty batch.
                // Only the log tells them apart, and sPrep_DBError does too when the message
                // matched.
                status = false;
            }
            // status is the method's only direct output. Per-row outcomes show up only through the
            // log, sPrep_DBError, bTransTmr and the shared counters Total_OrgSize and
            // mlngBytesPrepared.
            return status;
        }
    }
}
