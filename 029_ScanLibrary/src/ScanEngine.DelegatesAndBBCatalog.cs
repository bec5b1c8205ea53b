/*
 * Declares the callback signatures the scan engine uses to report encryption, compression, file
 * selection and errors, and holds the helpers that persist upload progress in the Catalog and
 * BBCatalog tables. UpdateToBBCatalog builds one UPDATE statement. It runs it against Access
 * through the shared oleDB_Main connection or against SQL Server through a fresh connection. Once
 * a Catalog row is marked done, it clears the source file's Archive attribute through
 * ResetArchieveBit. SelectFromBBCatalog reads one BBCatalog row back into the instance fields
 * BBCatIDStatus, TotalChunckTransferCount, TotalChunckCount and BBOrigName, the reverse of the
 * FileSize value UpdateToBBCatalog writes. getModifiedFileDateTime supplies the file's last-write
 * time, clamped and formatted for the database type, and strNpLog values such as "True", "Trans"
 * and "Prep" gate the trace logging throughout.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO;
using System.Threading;

namespace ScanLibrary
{
    public partial class ScanEngine
    {
        /// <summary>
        /// Static, so one list is shared by every ScanEngine instance in the process rather than
        /// one per engine.
        /// </summary>
        public static List<cFile_List> lstcFile_List = new List<cFile_List>();
        private static string splitprogress = string.Empty;
        /// <summary>
        /// Public, static and writable, so a change made by any caller applies to all instances at
        /// once.
        /// </summary>
        public static string sOneDriveDownloadFileIDText = "[DL: OneDrive]";

        /// <summary>
        /// Extra attempts the Access paths make after a "currently locked" error, so one statement
        /// runs at most 6 times. With MDB_DELAY at 2000 ms, a table that stays locked costs about
        /// 10 s of sleeping before the error is logged.
        /// </summary>
        public static int MDB_RETRY_COUNT = 5;
        /// <summary>
        /// Milliseconds passed to Thread.Sleep between lock retries; public static and writable, so
        /// changing it affects every instance.
        /// </summary>
        public static int MDB_DELAY = 2000;

        /// <summary>
        /// The encryption callbacks pass every value as a string, byte counts and dates included,
        /// so a subscriber that needs numbers must parse them back.
        /// </summary>
        public delegate void CEncryptComplete(string filename, string storename, string totalbytes, string cbytes, string lastmoddate, string bUpdate);
        public delegate void CEncryptError(string filename, string compname, string moddate, string excepmessage);
        public delegate void CEncryptProgress(string filename, string totalbytes);
        /// <summary>
        /// Compression callbacks in the same all-string style; ZipProgess below carries the same
        /// progress as long values instead.
        /// </summary>
        public delegate void CZipComplete(string filename, string bytesprocessed, string totalbytes);
        public delegate void CZipFileException(string filename, string compname, string moddate, string excp);
        public delegate void CZipProgess(string filename, string bytesprocessed, string totalbytes);
        /// <summary>
        /// FileException hands over typed dates and the Exception object itself, while
        /// FileExcpEvent carries the same facts preformatted as strings.
        /// </summary>
        public delegate void FileException(string filename, string sourceFilename, DateTime modifiedDate, DateTime accessedDate, DateTime createdDate, Exception excpmessage);
        public delegate void FileExcpEvent(string filename, string sourcefilename, string lastmodDate, string lastAccDate, string createdDate, string excpmessage);
        /// <summary>
        /// Three forms of one selection report: FileSelected with typed dates, SelectedFile adding
        /// a long size, and SelectedFileInfo with every value as a string.
        /// </summary>
        public delegate void FileSelected(string filename, string sourceFilename, DateTime modifiedDate, DateTime accessedDate, DateTime createdDate);
        public delegate void ScanningFolderEvent(string filename, string sourcefilename);
        public delegate void SelectedFile(string filename, string sourceFilename, DateTime modifiedDate, DateTime accessedDate, DateTime createdDate, long FileSize);
        public delegate void SelectedFileInfo(string filename, string sourcefilename, string lastmodDate, string lastAccDate, string createdDate, string Filesize);
        public delegate void ZipProgess(string filename, long bytesprocessed, long totalbytes);

        ///
        ///Reset the file Archive Attribute after Upload
        ///
        private void ResetArchieveBit_OLD(string filePath)
        {
            // Same clearing rule as ResetArchieveBit, but without the existence check or trace
            // logging; a failure in the fallback call lands in the outer catch.
            try
            {
                // The bit is cleared only for a non-differential run, when PatchMode is not 1 and
                // ArchieveBit is enabled.
                if (!IsDifferential && PatchMode != 1 && ArchieveBit)
                {
                    try
                    {
                        // Clears just the Archive flag and keeps the rest, e.g. ReadOnly|Archive
                        // (0x21) & ~Archive (0x20) gives ReadOnly (0x01).
                        System.IO.File.SetAttributes(filePath, System.IO.File.GetAttributes(filePath) & ~System.IO.FileAttributes.Archive);
                    }
                    catch(Exception excp)
                    {
                        // Retries the same bit operation through the Delimon file API when the
                        // System.IO call throws.
                        Delimon.Win32.IO.File.SetAttributes(filePath, Delimon.Win32.IO.File.GetAttributes(filePath) & ~Delimon.Win32.IO.FileAttributes.Archive);
                    }                    
                }
            }
            catch (Exception excp)
            {
                // Logs both the message and the path; nothing is rethrown, so the caller cannot
                // tell whether the bit was cleared.
                clsLog.WriteLog("Excp(ResetArchieveBit()) Ex : " + excp.Message.ToString(), 0, 1);
                clsLog.WriteLog("ResetArchieveBit() filePath : " + filePath , 0, 1);
            }
        }

        /// <summary>
        /// Called from UpdateToBBCatalog after a Catalog row has been marked Status 2 for a
        /// non-plugin file, so the file counts as backed up. Windows sets Archive again whenever
        /// the file is written.
        /// </summary>
        private void ResetArchieveBit(string filePath)
        {
            try
            {
                // Existence is checked through Delimon before any attribute is touched; a missing
                // file is only logged and left alone.
                if (Delimon.Win32.IO.File.Exists(filePath))
                {
                    // Entry tracing is written for strNpLog "True" or "Trans"; the success line
                    // further down is written only for "True".
                    if (this.strNpLog == "True" || this.strNpLog == "Trans")
                    {
                        clsLog.WriteLog("Calling ResetArchieveBit().", 0, 2);
                        clsLog.WriteLog("ResetArchieveBit(). --> filePath : " + filePath.ToString(), 0, 2);
                    }

                    try
                    {
                        // A differential set is everything changed since the last full backup, so
                        // the Archive bit must stay set when IsDifferential is true, or the next
                        // differential would miss the file.
                        if (!IsDifferential && PatchMode != 1 && ArchieveBit)
                        {
                            try
                            {
                                // E.g. Hidden|Archive (0x22) becomes Hidden (0x02); only the
                                // Archive flag is removed.
                                System.IO.File.SetAttributes(filePath, System.IO.File.GetAttributes(filePath) & ~System.IO.FileAttributes.Archive);
                            }
                            catch(Exception excp)
                            {
                                // Fallback through the Delimon API when System.IO throws; if this
                                // also throws, the middle catch logs it.
                                Delimon.Win32.IO.File.SetAttributes(filePath, Delimon.Win32.IO.File.GetAttributes(filePath) & ~Delimon.Win32.IO.FileAttributes.Archive);
                            }
                            if (this.strNpLog == "True")
                            {
                                clsLog.WriteLog("ResetArchieveBit(). --> Successful.", 0, 2);
                            }
                        }
                    }
                    catch (Exception excp)
                    {
                        clsLog.WriteLog("Excp(ResetArchieveBit()). Ex -- " + excp.Message.ToString(), 0, 1);
                        clsLog.WriteLog("ResetArchieveBit(). --> File Path : " + filePath.ToString(), 0, 1);
                    }
                }
                else
                {
                    // Both lines record the same path; the first states the reason.
                    clsLog.WriteLog("ResetArchieveBit() --> File not exists : " + filePath.ToString(), 0, 1);
                    clsLog.WriteLog("ResetArchieveBit() --> filePath : " + filePath.ToString(), 0, 1);
                }
            }
            catch (Exception excp)
            {
                clsLog.WriteLog("Excp(ResetArchieveBit()). Ex1 -- " + excp.Message.ToString(), 0, 1);
                clsLog.WriteLog("ResetArchieveBit(). --> File Path1 : " + filePath.ToString(), 0, 1);
            }
        }

        # region  "BBCatalog Functions"
        /// <summary>
        /// Updates Record to BBCatalog Table
        /// </summary>
        private bool UpdateToBBCatalog(long BBCatID, int TotalChunckCount, int TotalChunckTransferCount, string BBOriginalName, string Extension, bool IsCatalogTable, bool IsLastFile, bool IsPlugin)
        {
            // Result starts false and stays false when intDBType is neither 0 nor 1, because
            // neither database branch runs and the outer loop breaks at once.
            bool Result = false;
            String SQL_Query = "";
            String SQL_Query_Retry = "";
            // False on the first pass; set true only for the Catalog table's second pass, which
            // swaps in SQL_Query_Retry for SQL_Query.
            bool bRetry_SQLQuery = false;
            string str_BBModifiedDate = "";
            string str_DBNow = "";

            #region " Take Catalog Date Time where file is saving "
            DateTime myDateTime;

            // Three modes. The Catalog table gets Status 2, the dates and the chunk count, keyed
            // on BBCatID and Extension. The last file of a BBCatalog entry gets its date, size and
            // Status 2. Any other BBCatalog call updates only the transferred count.
            if (IsCatalogTable)
            {
                if (IsPlugin)
                {
                    // A plugin source has no local file to read a time from, so the update time in
                    // UTC is used; ToUniversalTime leaves a Utc value unchanged.
                    myDateTime = System.DateTime.UtcNow;
                    myDateTime = myDateTime.ToUniversalTime();
                    if (this.intDBType == 1)
                    {
                        // SQL Server gets a fixed pattern, e.g. 14:05:09 renders its time part as
                        // "2:05:09 PM", with an unpadded hour and the current culture's AM/PM
                        // designator. Other database types get the culture's default DateTime
                        // text.
                        str_BBModifiedDate = myDateTime.ToString("MM/dd/yyyy h:mm:ss tt");
                    }
                    else
                    {
                        str_BBModifiedDate = myDateTime.ToString();
                    }
                }
                else
                {
                    // For a real file, the last-write time comes from getModifiedFileDateTime,
                    // already clamped and formatted for intDBType.
                    str_BBModifiedDate = getModifiedFileDateTime(BBOriginalName);
                }

                // DateStamp is local time, not UTC, and always uses the fixed pattern whatever the
                // database type, unlike ModifiedDate above.
                str_DBNow = System.DateTime.Now.ToString("MM/dd/yyyy h:mm:ss tt");

                // Values are spliced into the text: BBCatID and the count as numbers, Extension
                // with its quotes doubled, so "it's" becomes 'it''s' and a null Extension becomes
                // ''. E.g. BBCatID 42 and count 7 end in "[BBChunkCount] = 7 WHERE [BBCatID] = 42
                // AND [Extension] = 'txt'".
                SQL_Query = "UPDATE [Catalog] SET [Status] = 2"
                                        + ", [ModifiedDate] = '" + str_BBModifiedDate+ "'"
                                        +   ", [DateStamp] = '" + str_DBNow + "'"
                                        +   ", [BBChunkCount] = " + TotalChunckTransferCount
                                        + " WHERE [BBCatID] = " + BBCatID
                                        + " AND [Extension] = '" + (Extension ?? "").Replace("'", "''") + "'" ;
                // Identical to SQL_Query except for the extra Status = 3 filter, so the second
                // pass only touches a row still at status 3 when it runs.
                SQL_Query_Retry = "UPDATE [Catalog] SET [Status] = 2"
                                        + ", [ModifiedDate] = '" + str_BBModifiedDate + "'"
                                        + ", [DateStamp] = '" + str_DBNow + "'"
                                        + ", [BBChunkCount] = " + TotalChunckTransferCount
                                        + " WHERE [BBCatID] = " + BBCatID
                                        + " AND [Status] = 3"
                                        + " AND [Extension] = '" + (Extension ?? "").Replace("'", "''") + "'";
            }
            else if (IsLastFile)
            {
                // The last-file branch picks the date the same way as the Catalog branch, plugin
                // time or file time.
                if (IsPlugin)
                {
                    myDateTime = System.DateTime.UtcNow;
                    myDateTime = myDateTime.ToUniversalTime();
                    if (this.intDBType == 1)
                    {
                        str_BBModifiedDate = myDateTime.ToString("MM/dd/yyyy h:mm:ss tt");
                    }
                    else
                    {
                        str_BBModifiedDate = myDateTime.ToString();
                    }
                }
                else
                {
                    str_BBModifiedDate = getModifiedFileDateTime(BBOriginalName);
                }

                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                {
                    clsLog.WriteLog("UpdateToBBCatalog => BBOriginalName-ModifiedFileDateTime: " + str_BBModifiedDate.ToString(), 0, 2);
                }

                // On BBCatalog, DateStamp receives the file's modified time rather than the
                // current time, and FileSize stores the transferred chunk count, not a byte size.
                SQL_Query = "UPDATE [BBCatalog] SET [DateStamp] = '" + str_BBModifiedDate + "'"
                                            + ", [FileSize] = " + TotalChunckTransferCount
                                            + ", [Status] = 2"
                                            + " WHERE [BBCatID] = " + BBCatID;
            }
            else
            {
                // Intermediate progress: only the chunk count is written and Status is left as it
                // is. SelectFromBBCatalog reads this column back into TotalChunckTransferCount.
                SQL_Query = "UPDATE [BBCatalog] SET [FileSize] = " + TotalChunckTransferCount
                                            + " WHERE [BBCatID] = " + BBCatID;
            }
            #endregion

            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
            {
                clsLog.WriteLog("UpdateToBBCatalog => Query: " + SQL_Query.ToString(), 0, 2);
            }
            // The outer loop runs once, or twice for the Catalog table; each database branch
            // either continues for the second pass or breaks out.
            while (true)
            {
                if (bRetry_SQLQuery)
                {
                    if (this.strNpLog == "True" || this.strNpLog == "Trans")
                    {
                        clsLog.WriteLog("UpdateToBBCatalog => QueryRetry: " + SQL_Query_Retry.ToString(), 0, 2);
                    }
                }

                if (intDBType == 0)//0-MSAccess
                {
                    try
                    {
                        // A failure to open here is only logged, because the inner loop checks
                        // State again before each attempt.
                        if (oleDB_Main.State != ConnectionState.Open)
                        {
                            Initiate_MainDB_Connection();
                        }
                    }
                    catch (Exception excp)
                    {
                        clsLog.WriteLog("Excp(UpdateToBBCatalog()) Initiate_MainDB_Connection Ex: " + excp.Message.ToString(), 0, 2);
                    }

                    try
                    {
                        // Counts lock retries within one pass; it is declared inside the try, so
                        // the Catalog second pass starts again from 0.
                        int iRetry = 0;
                        while (true)
                        {
                            if (oleDB_Main.State != ConnectionState.Open)
                            {
                                Initiate_MainDB_Connection();
                            }
                            try
                            {
                                // A new command per attempt, bound to the current oleDB_Main.
                                // CommandTimeout 0 means ADO.NET waits without limit.
                                OleDbCommand cmd = new OleDbCommand();
                                cmd.Connection = oleDB_Main;
                                if (bRetry_SQLQuery)
                                {
                                    cmd.CommandText = SQL_Query_Retry;
                                }
                                else
                                {
                                    cmd.CommandText = SQL_Query;
                                }
                                cmd.CommandTimeout = 0;

                                // Execution is serialized with any other code that locks lockthis,
                                // so statements on the shared connection do not overlap.
                                lock (lockthis)
                                {
                                    int retVal = cmd.ExecuteNonQuery();
                                    if (this.strNpLog == "True" || this.strNpLog == "Trans")
                                    {
                                        clsLog.WriteLog("UpdateToBBCatalog => retVal: " + retVal.ToString(), 0, 2);
                                    }
                                    // On the first pass, success means at least one row changed.
                                    // On the guarded second pass, zero rows keeps the result of
                                    // the first pass.
                                    if (retVal != 0)
                                        Result = true;
                                    else if (!bRetry_SQLQuery)
                                        Result = false;
                                    cmd.Dispose();
                                }
                            }
                            catch (Exception excp)
                            {
                                // A lock is detected by lowercased message text. The continue
                                // passes through the finally, which closes oleDB_Main, so the
                                // State check at the loop top reopens it before the retry.
                                if (excp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    if (iRetry < MDB_RETRY_COUNT)
                                    {
                                        Thread.Sleep(ScanEngine.MDB_DELAY);
                                        iRetry++;
                                        continue;
                                    }
                                    else
                                    { 
                                        // After MDB_RETRY_COUNT lock retries the error is logged
                                        // and the loop breaks; Result keeps its earlier value,
                                        // which is false on the first pass.
                                        clsLog.WriteLog("Excp(UpdateToBBCatalog(DB)) Ex: " + excp.Message.ToString(), 0, 2);
                                        clsLog.WriteLog("Excp(UpdateToBBCatalog()) Query: " + SQL_Query.ToString(), 0, 2);
                                    }
                                }
                                else
                                {
                                    // Resource and unspecified errors are copied to sPrep_DBError
                                    // and written to the session info; every non-lock error is
                                    // logged with the query.
                                    if (excp.Message.ToString().ToLower().Contains("system resource exceeded") ||
                                            excp.Message.ToString().ToLower().Contains("unspecified error") ||
                                            excp.Message.ToString().ToLower().Contains("could not update; currently locked"))// write memory errors in session history info
                                    {
                                        sPrep_DBError = excp.Message.ToString();
                                        WriteBackupErrorinSessioninfo(sPrep_DBError);
                                    }
                                    clsLog.WriteLog("Excp(UpdateToBBCatalog()) Ex: " + excp.Message.ToString(), 0, 2);
                                    clsLog.WriteLog("Excp(UpdateToBBCatalog()) Query: " + SQL_Query.ToString(), 0, 2);
                                }
                            }
                            finally
                            {
                                // Runs after every attempt, success or failure, so oleDB_Main
                                // leaves this method closed and later calls depend on the State
                                // check to reopen it.
                                oleDB_Main.Close();
                                oleDB_Main.Dispose();
                            }
                            // Any outcome other than a lock retry ends the attempt loop after a
                            // single execution.
                            break;
                        }

                        // After the first pass on the catalog table, the method waits 2 s and runs
                        // the Status 3 guarded statement as well. That second pass sets Result
                        // only when it changes a row; otherwise the first pass decides.
                        if (IsCatalogTable)
                        {
                            if (!bRetry_SQLQuery)
                            {
                                bRetry_SQLQuery = true;
                                Thread.Sleep(2000);
                                continue;
                            }
                        }
                    }
                    catch (Exception excp)
                    {
                        // Also catches a throw from Initiate_MainDB_Connection inside the loop;
                        // the method then breaks out without running the Catalog second pass.
                        clsLog.WriteLog("Excp(UpdateToBBCatalog()) Ex: " + excp.Message.ToString(), 0, 2);
                    }
                    break;
                }
                else if (intDBType == 1)//1-SQLServer
                {
                    try
                    {
                        // SQL Server opens its own connection for each pass from
                        // _ConnString_MainDB; there is no lock-retry loop, so any error is logged
                        // once and the pass ends.
                        using (SqlConnection conn = new SqlConnection(_ConnString_MainDB))
                        {
                            conn.Open();
                            try
                            {
                                SqlCommand cmd;
                                if (bRetry_SQLQuery)
                                {
                                    cmd = new SqlCommand(SQL_Query_Retry, conn);
                                }
                                else
                                {
                                    cmd = new SqlCommand(SQL_Query, conn);
                                }
                                cmd.CommandType = System.Data.CommandType.Text;
                                cmd.CommandTimeout = 0;
                                lock (lockthis)
                                {
                                    // Same result rule as the Access branch: a nonzero count sets
                                    // Result, and zero only clears it on the first pass.
                                    int retVal = cmd.ExecuteNonQuery();
                                    if (this.strNpLog == "True" || this.strNpLog == "Trans")
                                    {
                                        clsLog.WriteLog("UpdateToBBCatalog => retVal: " + retVal.ToString(), 0, 2);
                                    }
                                    if (retVal != 0)
                                        Result = true;
                                    else if (!bRetry_SQLQuery)
                                        Result = false;

                                    cmd.Dispose();
                                }
                            }
                            catch (Exception excp)
                            {
                                clsLog.WriteLog("Excp(UpdateToBBCatalog()) Ex: " + excp.Message.ToString(), 0, 2);
                                clsLog.WriteLog("Excp(UpdateToBBCatalog()) Query: " + SQL_Query.ToString(), 0, 2);
                            }
                            finally
                            {
                                conn.Close();
                                conn.Dispose();
                            }
                        }

                        // The same two-pass rule as for Access; the second pass reopens a new
                        // connection because the using block has already closed this one.
                        if (IsCatalogTable)
                        {
                            if (!bRetry_SQLQuery)
                            {
                                bRetry_SQLQuery = true;
                                Thread.Sleep(2000);
                                continue;
                            }
                        }
                    }
                    catch (Exception excp)
                    {
                        clsLog.WriteLog("Excp(UpdateToBBCatalog()) Ex: " + excp.Message.ToString(), 0, 2);
                    }
                    break;
                }
                // Reached only for an unrecognized intDBType; nothing was executed and Result
                // stays false.
                break;
            }

            if (this.strNpLog == "True" || this.strNpLog == "Trans")
            {
                clsLog.WriteLog("UpdateToBBCatalog => BBOriginalName: " + BBOriginalName.ToString(), 0, 2);
                clsLog.WriteLog("UpdateToBBCatalog => bReturn: " + Result.ToString(), 0, 2);
                clsLog.WriteLog("UpdateToBBCatalog => IsCatalogTable: " + IsCatalogTable.ToString(), 0, 2);
            }

            // Uses the final Result after both passes. E.g. first pass 0 rows and second pass 1
            // row gives true and clears the bit, while first pass 1 row and second pass 0 rows
            // also stays true.
            if (IsCatalogTable & Result)
            {

                if (this.strNpLog == "True" || this.strNpLog == "Trans")
                {
                    clsLog.WriteLog("UpdateToBBCatalog => BBOriginalName: " + BBOriginalName.ToString(), 0, 2);
                    clsLog.WriteLog("UpdateToBBCatalog => bReturn: " + Result.ToString(), 0, 2);
                    clsLog.WriteLog("UpdateToBBCatalog => IsCatalogTable: " + IsCatalogTable.ToString(), 0, 2);
                }

                // Plugin sources and empty names have no local file whose attribute could be
                // reset.
                if (!IsPlugin && !string.IsNullOrEmpty(BBOriginalName))
                {
                    ResetArchieveBit(BBOriginalName);
                }
                
            }
            return Result;
        }

        /// <summary>
        /// Select A Single File from BBCatalog Table
        /// </summary>
        private void SelectFromBBCatalog(long BBCatID)
        {
            // dt is created before either branch, filled by whichever database branch runs, read
            // afterwards, and disposed in the finally.
            string SQL_Query = "";
            DataTable dt = new DataTable();
            // BBCatID is spliced into the text as a number; at most the first returned row is used
            // below.
            SQL_Query = "SELECT * FROM [BBCatalog] WHERE [BBCatID] = " + BBCatID;

            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
            {
                clsLog.WriteLog("SelectFromBBCatalog => Query: " + SQL_Query.ToString(), 0, 2);
            }
            if (intDBType == 0)//0-MSAccess
            {
                int iRetry = 0;
                // One command object is reused across lock retries; its connection and text are
                // reassigned at each attempt.
                OleDbCommand cmd = new OleDbCommand();

                try
                {
                    if (oleDB_Main.State != ConnectionState.Open)
                    {
                        Initiate_MainDB_Connection();
                    }
                }
                catch (Exception excp)
                {
                    clsLog.WriteLog("Excp(SelectFromBBCatalog()) Initiate_MainDB_Connection Ex: " + excp.Message.ToString(), 0, 2);
                }

                try
                {
                    while (true)
                    {
                        if (oleDB_Main.State != ConnectionState.Open)
                        {
                            Initiate_MainDB_Connection();
                        }

                        try
                        {
                            cmd.Connection = oleDB_Main;
                            cmd.CommandText = SQL_Query;
                            // Uses the configured intCommandTimeOut instead of the unlimited 0
                            // used by UpdateToBBCatalog.
                            cmd.CommandTimeout = this.intCommandTimeOut;
                            OleDbDataAdapter da = new OleDbDataAdapter(cmd);
                            da.Fill(dt);
                            da.Dispose();
                        }
                        catch (Exception excp)
                        {
                            // Same lock retry as the update path, but with no finally here
                            // oleDB_Main stays open between attempts and after the method returns.
                            if (excp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                if (iRetry < MDB_RETRY_COUNT)
                                {
                                    Thread.Sleep(ScanEngine.MDB_DELAY);
                                    iRetry++;
                                    continue;
                                }
                                else
                                { 
                                    clsLog.WriteLog("Excp(SelectFromBBCatalog(DB)) Query: " + SQL_Query.ToString(), 0, 2); 
                                }
                            }
                            else
                            {
                                if (excp.Message.ToString().ToLower().Contains("system resource exceeded") ||
                                        excp.Message.ToString().ToLower().Contains("unspecified error") ||
                                        excp.Message.ToString().ToLower().Contains("could not update; currently locked"))// write memory errors in session history info
                                {
                                    sPrep_DBError = excp.Message.ToString();
                                    WriteBackupErrorinSessioninfo(sPrep_DBError);
                                }
                                clsLog.WriteLog("Excp(SelectFromBBCatalog()) Ex: " + excp.Message.ToString(), 0, 2);
                                clsLog.WriteLog("Excp(SelectFromBBCatalog()) Query: " + SQL_Query.ToString(), 0, 2);
                            }
                        }
                        // Success or any non-lock error ends the loop; an error leaves dt empty,
                        // so the fields below stay as they were.
                        break;
                    }
                }
                catch (Exception excp)
                {
                    clsLog.WriteLog("Excp(SelectFromBBCatalog()) Ex: " + excp.Message.ToString(), 0, 2);
                }
            }
            else if (intDBType == 1)//1-SQLServer
            {
                SqlCommand cmd = new SqlCommand();
                try
                {
                    // SQL Server path: a fresh connection and a single attempt, with errors logged
                    // and not retried.
                    using (SqlConnection conn = new SqlConnection(_ConnString_MainDB))
                    {
                        conn.Open();
                        try
                        {
                            cmd.Connection = conn;
                            cmd.CommandText = SQL_Query;
                            cmd.CommandTimeout = this.intCommandTimeOut;
                            SqlDataAdapter da = new SqlDataAdapter(cmd);
                            da.Fill(dt);
                            da.Dispose();
                        }
                        catch (Exception excp)
                        {
                            clsLog.WriteLog("Excp(SelectFromBBCatalog()) Ex: " + excp.Message.ToString(), 0, 2);
                            clsLog.WriteLog("Excp(SelectFromBBCatalog()) Query: " + SQL_Query.ToString(), 0, 2);
                        }
                        finally
                        {
                            conn.Close();
                            conn.Dispose();
                        }
                    }
                }
                catch (Exception excp)
                {
                    clsLog.WriteLog("Excp(SelectFromBBCatalog()) Ex: " + excp.Message.ToString(), 0, 2);
                }
            }

            try
            {
                if (dt != null)
                {
                    // When no row matches or a read failed, the four fields keep whatever values
                    // they held before the call.
                    if (dt.Rows.Count > 0)
                    {
                        // A DBNull Status yields "" and maps to 0; a stored 3 yields 3.
                        if (string.IsNullOrEmpty(dt.Rows[0]["Status"].ToString()) == true)
                        {
                            BBCatIDStatus = 0;
                        }
                        else
                        {
                            BBCatIDStatus = Convert.ToInt32(dt.Rows[0]["Status"].ToString());
                        }
                        // FileSize holds the transferred chunk count written by UpdateToBBCatalog;
                        // Convert.ToString turns DBNull into "", which maps to 0.
                        if (Convert.ToString(dt.Rows[0]["FileSize"]) == "")
                        {
                            TotalChunckTransferCount = 0;
                        }
                        else
                        {
                            TotalChunckTransferCount = Convert.ToInt32(dt.Rows[0]["FileSize"].ToString());
                        }
                        // FileCount supplies TotalChunckCount, the expected number of chunks for
                        // the entry.
                        if (Convert.ToString(dt.Rows[0]["FileCount"]) == "")
                        {
                            TotalChunckCount = 0;
                        }
                        else
                        {
                            TotalChunckCount = Convert.ToInt32(dt.Rows[0]["FileCount"].ToString());
                        }
                        // FileName becomes BBOrigName, the path passed to UpdateToBBCatalog as
                        // BBOriginalName.
                        if (Convert.ToString(dt.Rows[0]["FileName"]) == "")
                        {
                            BBOrigName = "";
                        }
                        else
                        {
                            BBOrigName = Convert.ToString(dt.Rows[0]["FileName"].ToString());
                        }
                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("SelectFromBBCatalog => BBCatIDStatus: " + BBCatIDStatus.ToString(), 0, 2);
                            clsLog.WriteLog("SelectFromBBCatalog => TotalChunckTransferCount: " + TotalChunckTransferCount.ToString(), 0, 2);
                            clsLog.WriteLog("SelectFromBBCatalog => TotalChunckCount: " + TotalChunckCount.ToString(), 0, 2);
                            clsLog.WriteLog("SelectFromBBCatalog => BBOrigName: " + BBOrigName.ToString(), 0, 2);
                        }
                    }
                }
                return;
            }
            catch (Exception excp)
            {
                // A non-numeric value, e.g. Status "x", throws in Convert.ToInt32 and stops here;
                // fields already assigned during this call keep their new values.
                clsLog.WriteLog("Excp(SelectFromBBCatalog()) Final Ex: " + excp.Message.ToString(), 0, 2);
                return;
            }
            finally
            {
                // Errors while disposing the table are swallowed, so they never reach the caller.
                try
                {
                    dt.Dispose();
                }
                catch (Exception excp)
                {
                }
            }
        }

        #endregion

        /// <summary>
        /// These settings are static, so one set of values is shared by every ScanEngine instance
        /// in the process.
        /// </summary>
        private static string sDropbox_AccessKey = "";
        private static string sDropbox_SecretKey = "";
        private static string sDropbox_RedirectUri = "";
        private static string sDropbox_RefreshToken = "";
        private static string sDropbox_AccessToken = "";
        /// <summary>
        /// 50 * 1024 * 1024 = 52,428,800 bytes, which fits in an int.
        /// </summary>
        private static int iDropbox_ChunkSize = 50 * 1024 * 1024;
        private static int iDropbox_Timeout = 0;
        private static int iDropbox_RetryCount = 5;

        private static String sAWSRegionEndpoint = "";
        private static String sAWSAccessKey = "";
        private static String sAWSSecretKey = "";
        private static String sAWSBucketName = "";
        
        private static String sFtpUsernName = "";
        private static String chunksize = string.Empty;
        private static String SfileExtension = string.Empty;
        private static String sDrateRelType = string.Empty;
        private static int sPluginType = 0;
        private static int sBackuptype = 0;
        private static long fcount = 0;

        /// <summary>
        /// Always returns a string: an unreadable file falls back to the current UTC time rather
        /// than failing.
        /// </summary>
        private string getModifiedFileDateTime(string filename)
        {
            string str_BBModifiedDate = "";
            DateTime myDateTime;
            // Upper bound; any time beyond it is replaced below.
            DateTime MaxDate = new DateTime(2108, 01, 01);
            try
            {
                // Any failure reading the file, such as a missing path or denied access, is caught
                // and replaced with the current UTC time.
                myDateTime = (new Delimon.Win32.IO.FileInfo(filename)).LastWriteTimeUtc;
            }
            catch (Exception excp)
            {
                myDateTime = System.DateTime.UtcNow;
            }

            // The floor literal is parsed with the current culture; any earlier time is raised to
            // it.
            if (myDateTime < Convert.ToDateTime("01/01/1900 11:59:00 AM"))
            {
                myDateTime = Convert.ToDateTime("01/01/1900 11:59:00 AM");
            }

            // A Utc-kind value is unchanged. The clamped floor has Unspecified kind, which
            // ToUniversalTime treats as local time and shifts by the local offset.
            myDateTime = myDateTime.ToUniversalTime();

            try
            {
                // A time past MaxDate becomes local DateTime.Now, not UTC, and the file's own
                // last-write time is set to now. A failure to set it is ignored.
                if (myDateTime > MaxDate)
                {
                    myDateTime = DateTime.Now;
                    try
                    {
                        File.SetLastWriteTime(filename, myDateTime);
                    }
                    catch (Exception excp)
                    {
                    }
                }
            }
            catch (Exception excp)
            {
            }
            // The string pattern matches the one UpdateToBBCatalog uses for plugin times: fixed
            // for SQL Server, the culture's default text otherwise.
            if (this.intDBType == 1)
            {
                str_BBModifiedDate = myDateTime.ToString("MM/dd/yyyy h:mm:ss tt");
            }
            else
            {
                str_BBModifiedDate = myDateTime.ToString();
            }

            return str_BBModifiedDate;
        }
    }
}
