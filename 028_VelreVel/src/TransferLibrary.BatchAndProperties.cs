/*
 * Runs the transfer side of a backup job. FileTransfer chooses the normal, integrity-retry or
 * old-client upload path for one file and reports progress through the shared TransferStatus,
 * OriTransferStatus and TransferProgress fields. TransferBatchProcess starts StartBatchTransfer on
 * a background thread. That thread may first exchange a session info file with the server to get a
 * login record ID, then copies a batch database's catalog into the main Access or SQL Server store
 * and reports through BatchStatus. Helpers read FTP preferences and pending catalog rows, write
 * ProcessStage values, decrypt stored strings and check running processes, and the properties
 * expose the settings and counters.
 */
using System;
using System.Threading;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using Delimon.Win32.IO;
using System.Diagnostics.Eventing;
using Xceed.FileSystem;
using System.Runtime.ConstrainedExecution;
using Xceed.Compression;
using Xceed.Zip;
using System.Text.RegularExpressions;
using System.IO.Compression;
using System.Data.OleDb;
using System.Runtime.CompilerServices;

namespace VelreVel
{
    public partial class TransferLibrary
    {

        #region Transfer

        /// <summary>
        /// Returns true only when the chosen upload call reports success. Exceptions are caught
        /// here and become false with TransferError set, so callers never see them. TransferStatus
        /// and OriTransferStatus are always written together, so readers of either see the same
        /// stage.
        /// </summary>
        private bool FileTransfer(string sSourcePath, string sSubFolder, string sDestFileName,  string sOrgFilename, long lngTraPrepSize, bool bIntegrityRetry)
        {
            // Trace lines are written only when strNpLog is exactly "True" or "Trans", and the
            // same test guards every trace block in these methods. Exception logs are written
            // regardless.
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling FileTransfer().", 0, 1);
                WriteLogFile("FileTransfer(). --> sSourcePath : " + sSourcePath, 0, 1);
                WriteLogFile("FileTransfer(). --> sSubFolder : " + sSubFolder, 0, 1);
                WriteLogFile("FileTransfer(). --> sDestFileName : " + sDestFileName, 0, 1);
            }
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("FileTransfer(). --> TransferStatus : " + TransferStatus, 0, 1);
            }
            // Progress moves through fixed checkpoints: 0 at start, 10 before the upload, then 90
            // and 100 after it, with no values in between from the upload itself.
            TransferStatus = "Started";
            OriTransferStatus = "Started";
            TransferProgress = 0;
            bool funRetVal = false;
            try
            {
                TransferStatus = "Running";
                OriTransferStatus = "Running";
                if (strNpLog == "True" || strNpLog == "Trans")
                {
                    WriteLogFile("FileTransfer(). --> TransferStatus : " + TransferStatus, 0, 1);
                }
                TransferProgress = 10;

                bTransferwithOldClient = false;
                if (bTransferwithOldClient)
                {
                    if (RetryIntegrityFailedFileswithOldClient(sSourcePath, sSubFolder, sDestFileName, Throttle, Timeout, sOrgFilename, lngTraPrepSize))
                    {
                        funRetVal = true;
                    }
                    else
                    {
                        funRetVal = false;
                    }

                }

                else if (bIntegrityRetry)
                {
                    // An integrity retry goes through RetryIntegrityFailedFiles when
                    // bOverrideTransfer is set, and otherwise falls back to the old-client retry
                    // below.
                    if (bOverrideTransfer)
                    {
                        if (RetryIntegrityFailedFiles(sSourcePath, sSubFolder, sDestFileName, Throttle, Timeout, sOrgFilename, lngTraPrepSize))
                        {
                            funRetVal = true;
                        }
                        else
                        {
                            funRetVal = false;
                        }

                    }

                    else
                    {
                        // The shared flag stays true after this method returns, until the next
                        // FileTransfer call sets it back to false at the top of the try.
                        bTransferwithOldClient = true;
                        //Integrity failed for the file. Since OverrideTransfer is false, File will be transferred using old client
                        if (RetryIntegrityFailedFileswithOldClient(sSourcePath, sSubFolder, sDestFileName, Throttle, Timeout, sOrgFilename, lngTraPrepSize))
                        {
                            funRetVal = true;
                        }
                        else
                        {
                            funRetVal = false;
                        }

                    }

                }

                else
                {
                    // The normal path, taken when no integrity retry is requested, hands the file
                    // to TransferFiletoServer with the instance's Throttle and Timeout.
                    if (TransferFiletoServer(sSourcePath, sSubFolder, sDestFileName, Throttle, Timeout, sOrgFilename, lngTraPrepSize))
                    {
                        funRetVal = true;

                    }
                    else
                    {
                        funRetVal = false;
                    }
                }
                TransferStatus = "Running";
                OriTransferStatus = "Running";
                TransferProgress = 90;
                if (strNpLog == "True" || strNpLog == "Trans")
                {
                    WriteLogFile("FileTransfer(). --> TransferStatus : " + TransferStatus, 0, 1);
                }
                // Completed is set whenever no exception escaped, even if the upload call returned
                // false. The status therefore only says the attempt finished, and the return value
                // carries success.
                OriTransferStatus = "Completed";
                TransferStatus = "Completed";
                TransferProgress = 100;
                if (strNpLog == "True" || strNpLog == "Trans")
                {
                    WriteLogFile("FileTransfer(). --> TransferStatus : " + TransferStatus, 0, 1);
                }
            }
            catch (System.Exception excep)
            {
                // On any exception, progress drops back to 0 and the message is kept in
                // TransferError for callers. The logged parameters identify which file failed.
                TransferStatus = "Error";
                OriTransferStatus = "Error";
                TransferProgress = 0;
                funRetVal = false;

                TransferError = excep.Message.ToString();

                WriteLogFile("Excp(FileTransfer()). Ex -- " + excep.Message.ToString(), 0, 1);
                WriteLogFile("FileTransfer(). --> Source Path : " + sSourcePath, 0, 1);
                WriteLogFile("FileTransfer(). --> Sub Folder : " + sSubFolder, 0, 1);
                WriteLogFile("FileTransfer(). --> Dest. FileName : " + sDestFileName, 0, 1);
            }
            return funRetVal;
        }

        /// <summary>
        /// Writes a ProcessStage value for the row identified by the instance's FileID and SetID,
        /// either through the Access helper or as a SQL Server update on RBBACKUP. Failures and
        /// exceptions are only logged, so the caller gets no signal that the row was left
        /// unchanged.
        /// </summary>
        private void UpdatedTransferredRecords(string sValue)
        {
            const string TABLE_CATALOG = "[Catalog]";
            string sQuery = "";

            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling UpdatedTransferredRecords().", 0, 1);
                WriteLogFile("UpdatedTransferredRecords(). --> sValue : " + sValue, 0, 1);
            }

            try
            {

                // DBType 0 selects the Access database at MDBPath and MDBName, and any other value
                // goes to SQL Server.
                if (DBType == 0)//MDB
                {

                    // A positive return from the helper counts as success, meaning at least one
                    // row was affected.
                    if (UpdatePreparedFiles_OLDB(FileID, SetID, sValue, MDBPath, MDBName, TABLE_CATALOG) > 0)
                    {
                        if (strNpLog == "True" || strNpLog == "Trans")
                        {
                            WriteLogFile("UpdatedTransferredRecords(). --> The records updaed successfully.", 0, 1);
                        }
                    }
                    else
                    {
                        if (strNpLog == "True" || strNpLog == "Trans")
                        {
                            WriteLogFile("UpdatedTransferredRecords(). --> Updation failed.", 0, 1);
                        }
                    }
                }
                else
                {
                    // Stages "3", "2" and "0" update only ProcessStage and are inserted as given.
                    // Any other value also sets Status to 2 and TrfResult to 0, and has its single
                    // quotes doubled. For example, sValue "1" with SetID 5 and FileID 42 builds
                    // UPDATE [Catalog] SET ProcessStage  = '1', [Status] = 2, TrfResult = 0 WHERE
                    // SetNameID = 5 And [ID] = 42.
                    if (sValue == "3")
                    {
                        sQuery = "UPDATE " + TABLE_CATALOG + " SET ProcessStage  = '" + sValue + "' WHERE SetNameID = " + SetID + " And [ID] = " + FileID;
                    }
                    else if (sValue == "2")
                    {
                        sQuery = "UPDATE " + TABLE_CATALOG + " SET ProcessStage  = '" + sValue + "' WHERE SetNameID = " + SetID + " And [ID] = " + FileID;
                    }
                    else if (sValue == "0")
                    {
                        sQuery = "UPDATE " + TABLE_CATALOG + " SET ProcessStage  = '" + sValue + "' WHERE SetNameID = " + SetID + " And [ID] = " + FileID;
                    }
                    else
                    {
                        // A null sValue lands here, because the comparisons above are false for
                        // null, and it is written as an empty ProcessStage.
                        sQuery = "UPDATE " + TABLE_CATALOG + " SET ProcessStage  = '" + (sValue ?? "").Replace("'", "''") + "', [Status] = 2, TrfResult = 0 WHERE SetNameID = " + SetID + " And [ID] = " + FileID;
                    }
                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("UpdatedTransferredRecords(). --> sQuery : " + sQuery, 0, 1);
                    }
                    // As on the Access path, success means the update touched more than zero rows.
                    if (UpdateRecordstoSQLDB(sQuery, "RBBACKUP", SQLServerName, SQLUserName, SQLPassword) > 0)
                    {
                        if (strNpLog == "True" || strNpLog == "Trans")
                        {
                            WriteLogFile("UpdatedTransferredRecords(). --> The records updaed successfully.", 0, 1);
                        }
                    }
                    else
                    {
                        if (strNpLog == "True" || strNpLog == "Trans")
                        {
                            WriteLogFile("UpdatedTransferredRecords(). --> Updation failed.", 0, 1);
                        }
                    }
                }
            }
            catch (System.Exception excep)
            {
                WriteLogFile("Excp(UpdatedTransferredRecords()). Ex -- " + excep.Message.ToString(), 0, 1);
                WriteLogFile("UpdatedTransferredRecords(). --> Value : " + sValue , 0, 1);
            }
        }

        /// <summary>
        /// Returns the state to Ready and clears the original status and last error, so a following
        /// FileTransfer starts without stale values. TransferProgress is left unchanged.
        /// </summary>
        private void ResetTransfer()
        {
            TransferStatus = "Ready";
            OriTransferStatus = "";
            TransferError = "";
        }

        /// <summary>
        /// Reads the FTP login, password, server URL, port, authentication and temp path from the
        /// Preferences table of whichever database DBType selects. On failure the exception is
        /// logged and the empty DataTable created up front is returned, never null, so callers
        /// should check Rows.Count.
        /// </summary>
        public DataTable GetFTPDetails()
        {
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling GetFTPDetails().", 0, 1);
                WriteLogFile("GetFTPDetails(). --> DBType : " + DBType, 0, 1);
            }
            DataTable dbTable = new DataTable();
            string sSQL = "";
            try
            {
                sSQL = "SELECT FTPLogin, FTPPassword, ServerURL, FTPPort, Authentication, TempPath FROM Preferences";
                if (strNpLog == "True" || strNpLog == "Trans")
                {
                    WriteLogFile("GetFTPDetails(). --> sSQL : " + sSQL, 0, 1);
                }

                if (DBType == 0)//MDB
                {
                    dbTable = GetData_MDB(MDBPath, MDBName, sSQL, "Preferences");
                }
                else
                {
                    dbTable = GetData_SQL(sSQL, SQLServerName, SQLUserName, SQLPassword, "RBBACKUP", "Preferences");
                }
                return dbTable;
            }
            catch (System.Exception excep)
            {
                WriteLogFile("Excp(GetFTPDetails()). Ex -- " + excep.Message.ToString(), 0, 1);
                WriteLogFile("GetFTPDetails(). --> DBType : " + DBType, 0, 1);
                WriteLogFile("GetFTPDetails(). --> Query : " + sSQL, 0, 1);
                return dbTable;
            }
        }

        /// <summary>
        /// Returns the decrypted text, or an empty string for empty input or on any failure. Input
        /// made only of hex digits goes to desNEW.DecryptBYTES. Anything else is treated as raw
        /// text: it and the fixed key text are converted to hex, DES-decrypted in ECB mode, turned
        /// back from hex, and stripped of trailing spaces and NUL characters.
        /// </summary>
        public string DecryptString(string sIn)
        {
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling DecryptString().", 0, 1);
                WriteLogFile("DecryptString(). --> sIn : " + sIn, 0, 1);
            }
            string mMachine = "", m_strInput_src = "", m_strInput_dst = "";
            string outRes = "";

            char[] delimiterChars = { ' ', '\0' };
            try
            {
                mMachine = "<DESKEY>";

                // Only the empty string returns early. A null input fails in the hex test below,
                // and the catch then returns the empty result.
                if (sIn == "")
                {
                    return outRes;
                }

                if (OnlyHexInString(sIn))
                {
                    outRes = desNEW.DecryptBYTES(ref sIn);
                }
                else
                {
                    m_strInput_src = sIn;

                    // Both the input and the key text are hex-encoded because the CryptoSysAPI DES
                    // call is given hex data and a hex key.
                    string engMach = CryptoSysAPI.Cnv.ToHex(m_strInput_src); ;
                    string engClock = CryptoSysAPI.Cnv.ToHex(mMachine);

                    m_strInput_dst = new string(' ', engMach.Length);
                    // ECB takes no initialization vector, which is why null is passed as the last
                    // argument.
                    m_strInput_dst = CryptoSysAPI.Des.Decrypt(engMach, engClock, CryptoSysAPI.Mode.ECB, null);

                    string A_Str = CryptoSysAPI.Cnv.StringFromHex(m_strInput_dst);
                    outRes = A_Str.TrimEnd(delimiterChars);
                }

            }
            catch (Exception excep)
            {
                // The error is logged only while no result has been produced. Either way the
                // method returns whatever outRes holds.
                if (outRes == null || outRes == "")
                {
                    WriteLogFile("Excp(DecryptString()). Ex : " + excep.Message.ToString(), 0, 1);
                    WriteLogFile("DecryptString(). --> sIn : " + sIn, 0, 1);
                }
            }
            return outRes;
        }

        /// <summary>
        /// True only when the whole string is one or more hex digits: "0A1f" matches, while "0A
        /// 1f", "0x1F" and the empty string do not. \Z also lets one trailing newline pass, and a
        /// null argument makes Regex.IsMatch throw ArgumentNullException.
        /// </summary>
        private bool OnlyHexInString(string test)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(test, @"\A\b[0-9a-fA-F]+\b\Z");
        }

        /// <summary>
        /// Wraps DoMkdir so that any exception becomes a false return plus a log entry. True means
        /// DoMkdir returned without throwing.
        /// </summary>
        public bool DoMakeDirectory(string sSubFolder)
        {
            bool blnRetVal = false;
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling DoMakeDirectory().", 0, 1);
                WriteLogFile("DoMakeDirectory(). --> sSubFolder : " + sSubFolder, 0, 1);
            }
            try
            {
                DoMkdir(sSubFolder);
                blnRetVal = true;

            }
            catch (System.Exception excep)
            {
                blnRetVal = false;

                WriteLogFile("Unable to create the folder for server backup. Exc1 : " + excep.Message.ToString(), 0, 1);
                WriteLogFile("DoMakeDirectory(). --> Sub Folder : " + sSubFolder, 0, 1);
            }
            return blnRetVal;
        }

        /// <summary>
        /// Returns true as soon as the worker thread starts, not when the batch ends. The worker's
        /// own result is discarded, so progress and outcome must be read from BatchStatus. Being a
        /// background thread, it will not keep the process alive if the application exits
        /// mid-batch.
        /// </summary>
        public bool TransferBatchProcess(string Batch_MDBPath, string Batch_MDBName)
        {
            // The version, backup log path and log size are copied before the first trace call so
            // that the trace calls use the current values.
            strVersion = Version;
            strBackupLog = BackupLogPath;
            lngLogSize = ST_LogSize;
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling TransferBatchProcess().", 0, 1);
                WriteLogFile("TransferBatchProcess(). --> Batch_MDBPath : " + Batch_MDBPath, 0, 1);
                WriteLogFile("TransferBatchProcess(). --> Batch_MDBName : " + Batch_MDBName, 0, 1);
            }
            try
            {
                // The lambda captures the two path arguments, so the thread works on the values
                // passed to this call. BatchThread holds only the most recently started thread.
                BatchThread = new System.Threading.Thread(() =>
                {
                    StartBatchTransfer(Batch_MDBPath, Batch_MDBName);
                });
                BatchThread.IsBackground = true;
                BatchThread.Start();
                return true;

            }
            catch (System.Exception excep)
            {
                WriteLogFile("Excp(TransferBatchProcess()). Ex -- " + excep.Message.ToString(), 0, 1);
                return false;
            }

        }

        /// <summary>
        /// Runs on the thread started by TransferBatchProcess. Exceptions set BatchStatus to Error
        /// and return false. Every other path sets it to Completed, except a cancel whose database
        /// update returns false, which leaves it at Running.
        /// </summary>
        private bool StartBatchTransfer(string Batch_MDBPath, string Batch_MDBName)
        {
            // When a log folder is set, trace output moves to Transfer.log inside it; otherwise
            // strLog keeps its earlier value.
            if (ST_LOGFolder != null && ST_LOGFolder != "")
            {
                strLog = ST_LOGFolder + "\\Transfer.log";
            }
            strBackupLog = BackupLogPath;
            lngLogSize = ST_LogSize;

            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling StartBatchTransfer().", 0, 1);
                WriteLogFile("StartBatchTransfer(). --> Batch_MDBPath : " + Batch_MDBPath, 0, 1);
                WriteLogFile("StartBatchTransfer(). --> Batch_MDBName : " + Batch_MDBName, 0, 1);
                WriteLogFile("StartBatchTransfer(). --> DBType : " + DBType, 0, 1);
            }

            BatchStatus = "Running";
            bool funRetVal = false;
            string sBatchConnString = "";
            string sTransConnString = "";

            try
            {
                // ConnectHSFTP is always called first, and the session exchange runs only when it
                // succeeds and no login record ID is stored yet. A null sLoginRcdID makes Trim
                // throw, which ends in the catch with BatchStatus set to Error.
                if (ConnectHSFTP() && sLoginRcdID.Trim() == "")
                {
                    // The session file is uploaded from, and downloaded back to, the same local
                    // path under MDBPath. RcdID is read from it only after both steps return true.
                    TransferLibrary.INIFile objSessionIni = new TransferLibrary.INIFile(AppendBS(MDBPath) + "%session$info.ini");
                    if (SendSessionInfo(AppendBS(MDBPath) + "%session$info.ini", "%session$info.ini"))
                    {
                        if (DownloadSessionInfo("%session$info.ini", AppendBS(MDBPath) + "%session$info.ini"))
                        {
                            string sRcdID = "";
                            sRcdID = objSessionIni.IniReadValue("Session", "RcdID");
                            // A missing or empty RcdID leaves ST_LoginRcdID unchanged, so the
                            // exchange is tried again on the next batch.
                            if (!string.IsNullOrEmpty(sRcdID))
                            {
                                ST_LoginRcdID = sRcdID;
                                WriteLogFile("RCDProcess(). --> RCDID : " + sRcdID, 3, 1);
                                objSessionIni.IniWriteValue("Session", "RcdID", sRcdID.ToString());
                            }



                        }

                    }
                }
                // Cancel and Pause are checked before any catalog work, so neither copies rows. A
                // cancel marks the batch Completed and TransCompleted only when UpdateDBTemp_MDB
                // succeeds, and it still returns false. A pause returns true.
                if (BackupProgressStatus == "Cancel")
                {
                    if (UpdateDBTemp_MDB(ST_DBTempConnString, true))
                    {
                        BatchStatus = "Completed";
                        TransCompleted = true;
                    }
                }
                else if (BackupProgressStatus == "Pause")
                {
                    BatchStatus = "Completed";
                    funRetVal = true;
                }
                else if (DBType == 1)
                {
                    // Here DBType 1 selects SQL Server and every other value the Access path. The
                    // other methods test DBType 0 for Access, so a value other than 0 or 1 is
                    // handled as Access here and as SQL Server there. The batch file is always an
                    // Access database opened through Jet with Mode=16, ADO's share-deny-none mode.
                    sBatchConnString = "Provider=Microsoft.Jet.Oledb.4.0; Data Source=" + AppendBS(Batch_MDBPath) + Batch_MDBName + "; Mode=16";
                    // A non-empty SQLUserName selects SQL Server authentication, and an empty one
                    // switches to Windows integrated security.
                    if (SQLUserName != "")
                    {
                        sTransConnString = "Initial Catalog=RBBACKUP;Data Source=" + SQLServerName + ";uid=" + SQLUserName + ";password=" + SQLPassword + ";persist security info=false;";
                    }
                    else
                    {
                        sTransConnString = "Initial Catalog=RBBACKUP;Data Source=" + SQLServerName + ";integrated security=SSPI;persist security info=false;";
                    }
                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("StartBatchTransfer(). --> sBatchConnString : " + sBatchConnString, 0, 1);
                        // The password is masked by replacing the exact ;password=...; segment.
                        // This matches because the string was built with that same segment.
                        WriteLogFile("StartBatchTransfer(). --> sTransConnString : " + sTransConnString.Replace(";password=" + SQLPassword + ";", ";password=****;"), 0, 1);
                    }
                    // The batch is reported Completed and true whether or not the insert
                    // succeeded. The insert's result only decides whether the temp records are
                    // read under ST_DrateRel.
                    if (InsertPrimaryCatalogforTransBatch_SQL(sBatchConnString, SetID, sTransConnString))
                    {
                        if (ST_DrateRel)
                        {

                            DataTable dt_Batch = new DataTable();
                            dt_Batch = GetCatalogTempRecordsforBatch(sBatchConnString, SetID);

                            for (int i = 0, loopTo = dt_Batch.Rows.Count - 1; i <= loopTo; i++)
                            {
                            }

                            // Dispose errors are swallowed so they cannot turn a finished insert
                            // into a batch Error.
                            try
                            {
                                dt_Batch.Dispose();
                            }
                            catch (System.Exception)
                            {
                            }
                        }

                        BatchStatus = "Completed";
                        funRetVal = true;
                    }
                    else
                    {
                        BatchStatus = "Completed";
                        funRetVal = true;
                    }
                }
                else
                {
                    // Both connection strings point at Access files: the batch file, and the main
                    // catalog at MDBPath and MDBName.
                    sBatchConnString = "Provider=Microsoft.Jet.Oledb.4.0; Data Source=" + AppendBS(Batch_MDBPath) + Batch_MDBName + "; Mode=16";
                    sTransConnString = "Provider=Microsoft.Jet.Oledb.4.0; Data Source=" + AppendBS(MDBPath) + MDBName + "; Mode=16";
                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("StartBatchTransfer(). --> sBatchConnString : " + sBatchConnString, 0, 1);
                        WriteLogFile("StartBatchTransfer(). --> sTransConnString : " + sTransConnString, 0, 1);
                    }

                    // As in the SQL Server branch, the outcome is Completed and true whatever the
                    // insert returns.
                    if (InsertPrimaryCatalogforTransBatch_MDB(sBatchConnString, SetID, sTransConnString))
                    {

                        if (ST_DrateRel)
                        {

                            DataTable dt_Batch = new DataTable();
                            dt_Batch = GetCatalogTempRecordsforBatch(sBatchConnString, SetID);

                            for (int i = 0, loopTo1 = dt_Batch.Rows.Count - 1; i <= loopTo1; i++)
                            {
                            }

                            try
                            {
                                dt_Batch.Dispose();
                            }
                            catch (System.Exception)
                            {
                            }
                        }

                        BatchStatus = "Completed";
                        funRetVal = true;
                    }
                    else
                    {
                        BatchStatus = "Completed";
                        funRetVal = true;
                    }
                }


            }
            catch (System.Exception excep)
            {
                WriteLogFile("Exch(StartBatchTransfer()). Ex -- " + excep.Message.ToString(), 0, 1);
                BatchStatus = "Error";
                funRetVal = false;
            }
            return funRetVal;
        }

        #region Session Info
        /// <summary>
        /// Passes through the result of Send_SessionInfoFile and turns any exception into a logged
        /// false. StartBatchTransfer calls it before DownloadSessionInfo.
        /// </summary>
        public bool SendSessionInfo(string strSourceFile, string strServerFilename)
        {
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling SendSessionInfo().", 0, 1);
                WriteLogFile("SendSessionInfo(). --> strSourceFile : " + strSourceFile, 0, 1);
                WriteLogFile("SendSessionInfo(). --> strServerFilename : " + strServerFilename, 0, 1);
            }
            try
            {
                if (Send_SessionInfoFile(strSourceFile, strServerFilename))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (System.Exception excep)
            {
                WriteLogFile("Exch(SendSessionInfo()). Ex -- " + excep.Message.ToString(), 0, 1);
                WriteLogFile("SendSessionInfo(). --> strSourceFile : " + strSourceFile, 0, 1);
                WriteLogFile("SendSessionInfo(). --> strServerFilename : " + strServerFilename, 0, 1);
                return false;
            }

        }

        /// <summary>
        /// Passes through the result of Download_SessionInfoFile and turns exceptions into false.
        /// The local file written here is the one StartBatchTransfer then reads for RcdID.
        /// </summary>
        public bool DownloadSessionInfo(string strRemoteFileName, string strLocalFileName)
        {
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling DownloadSessionInfo().", 0, 1);
                WriteLogFile("DownloadSessionInfo(). --> strRemoteFileName : " + strRemoteFileName, 0, 1);
                WriteLogFile("DownloadSessionInfo(). --> strLocalFileName : " + strLocalFileName, 0, 1);
            }
            try
            {

                if (Download_SessionInfoFile(strRemoteFileName, strLocalFileName))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (System.Exception excep)
            {
                WriteLogFile("Excp(DownloadSessionInfo()). Ex -- " + excep.Message.ToString(), 0, 1);
                WriteLogFile("DownloadSessionInfo(). --> strRemoteFileName : " + strRemoteFileName, 0, 1);
                WriteLogFile("DownloadSessionInfo(). --> strLocalFileName : " + strLocalFileName, 0, 1);
                return false;
            }
        }

        /// <summary>
        /// Wraps Check_SessionInfoFile in the same way, so any exception reads as false.
        /// </summary>
        public bool CheckSessionInfo(string strServerFilename)
        {
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling CheckSessionInfo().", 0, 1);
                WriteLogFile("CheckSessionInfo(). --> strServerFilename : " + strServerFilename, 0, 1);
            }
            try
            {
                if (Check_SessionInfoFile(strServerFilename))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (System.Exception excep)
            {
                WriteLogFile("Exch(CheckSessionInfo()). Ex -- " + excep.Message.ToString(), 0, 1);
                WriteLogFile("CheckSessionInfo(). --> strServerFilename : " + strServerFilename, 0, 1);
                return false;
            }
        }
        #endregion



        /// <summary>
        /// Returns up to NoofFiles Catalog_Temp rows of the current set whose ProcessStage is '2',
        /// ordered by FileName. For example, NoofFiles 50 builds SELECT TOP 50 .... On failure the
        /// empty table is returned after logging. Brackets are stripped for the SQL Server call, so
        /// the same name Catalog_Temp is passed as on the Access path.
        /// </summary>
        private DataTable GetTransDetails(int NoofFiles)
        {
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling GetTransDetails().", 0, 1);
                WriteLogFile("GetTransDetails(). --> NoofFiles : " + NoofFiles.ToString(), 0, 1);
            }
            DataTable dbTable = new DataTable();
            string strQuery = "";
            try
            {
                string strTableName = "[Catalog_Temp]";
                strQuery = "SELECT TOP " + NoofFiles.ToString() + " ID, SetNameID, Extension, [File], [FileName], StoreName, OrigSize, PrepSize, SubFolder, BackupLocation, ProcessStage FROM " + strTableName + " WHERE ProcessStage = '2' AND SetNameID = " + SetID + " ORDER BY [FileName]";
                if (DBType == 0)//MDB
                {
                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("GetTransDetails(). --> sSQL : " + strQuery.ToString(), 0, 1);
                        WriteLogFile("GetTransDetails(). --> MDBPath : " + MDBPath.ToString(), 0, 1);
                        WriteLogFile("GetTransDetails(). --> MDBName : " + MDBName.ToString(), 0, 1);
                    }
                    dbTable = GetData_MDB(MDBPath, MDBName, strQuery, "Catalog_Temp");
                }
                else
                {
                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("GetTransDetails(). --> sSQL : " + strQuery.ToString(), 0, 1);
                        WriteLogFile("GetTransDetails(). --> SQLServerName : " + SQLServerName.ToString(), 0, 1);
                        WriteLogFile("GetTransDetails(). --> SQLUserName : " + SQLUserName.ToString(), 0, 1);
                        WriteLogFile("GetTransDetails(). --> SQLPassword : ********", 0, 1);
                        WriteLogFile("GetTransDetails(). --> SQLDBName : " + SQLDBName.ToString(), 0, 1);
                        WriteLogFile("GetTransDetails(). --> strTableName : " + strTableName.ToString(), 0, 1);
                    }
                    dbTable = GetData_SQL(strQuery, SQLServerName, SQLUserName, SQLPassword, "RBBACKUP", strTableName.Replace("[", "").Replace("]", ""));
                }
                return dbTable;
            }
            catch (System.Exception excep)
            {
                WriteLogFile("Excp(GetTransDetails()). Ex -- " + excep.Message.ToString(), 0, 1);
                WriteLogFile("GetTransDetails(). --> Query : " + strQuery.ToString(), 0, 1);
                return dbTable;
            }
        }

        /// <summary>
        /// Scans every running process and reports whether any lowercased process name contains
        /// name as a substring, so "back" would match a process named "backup". Only the process
        /// names are lowercased, so name must be given in lower case to match. Errors are logged
        /// and leave the result as last set.
        /// </summary>
        public bool IsProcessOpen_OLD(string name)
        {
            bool blnRetVal = false;
            try
            {
                foreach (Process clsProcess in Process.GetProcesses())
                {
                    if (clsProcess.ProcessName.ToLower().Contains(name))
                    {
                        blnRetVal = true;
                        break;
                    }
                    else
                    {
                        blnRetVal = false;
                    }
                }
            }
            catch (Exception excep)
            {
                WriteLogFile("Exch(IsProcessOpen()). Ex -- " + excep.Message.ToString(), 0, 1);
            }

            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("IsProcessOpen(). Result : " + blnRetVal.ToString(), 0, 1);
            }
            return blnRetVal;
        }


        /// <summary>
        /// Matches whole process names through Process.GetProcessesByName, which expects the name
        /// without the .exe extension. Any failure is logged and reported as false.
        /// </summary>
        public bool IsProcessOpen(string name)
        {
            bool blnRetVal = false;
            System.Diagnostics.Process[] localByName;
            try
            {
                localByName = Process.GetProcessesByName(name);
                if (localByName.Length > 0)
                {
                    blnRetVal = true;
                }

                else
                {
                    blnRetVal = false;
                }


            }
            catch (Exception excep)
            {
                WriteLogFile("Error in IsProcessOpen(): Process Name: " + name + " - Error: " + excep.Message.ToString(), 0, 1);

            }
            localByName = null;
            return blnRetVal;
        }

        #endregion
        #region Properties



        /// <summary>
        /// Copied into lngLogSize by TransferBatchProcess and StartBatchTransfer, so a change takes
        /// effect when the next batch starts.
        /// </summary>
        public long ST_LogSize
        {
            set
            {
                mlngLogSize = value;
            }
            get
            {
                return mlngLogSize;
            }
        }

        /// <summary>
        /// StartBatchTransfer runs the session info exchange only while this is empty, and stores
        /// here the RcdID it reads.
        /// </summary>
        public string ST_LoginRcdID
        {
            set
            {
                sLoginRcdID = value;
            }
            get
            {
                return sLoginRcdID;
            }
        }

        /// <summary>
        /// When non-empty, StartBatchTransfer writes its trace to Transfer.log in this folder.
        /// </summary>
        public string ST_LOGFolder
        {
            set
            {
                sLOGFolder = value;
            }
            get
            {
                return sLOGFolder;
            }
        }

        /// <summary>
        /// Read by StartBatchTransfer after a successful catalog insert to decide whether the
        /// batch's temp records are read.
        /// </summary>
        public bool ST_DrateRel
        {
            set
            {
                bDrateRel = value;
            }
            get
            {
                return bDrateRel;
            }
        }

        public bool ST_EnableTrace
        {
            set
            {
                bEnableTrace = value;
            }
            get
            {
                return bEnableTrace;
            }
        }

        public bool ST_OverrideHS
        {
            set
            {
                bOverrideHS = value;
            }
            get
            {
                return bOverrideHS;
            }
        }

        public bool ST_VerifyEach
        {
            set
            {
                bVerifyEach = value;
            }
            get
            {
                return bVerifyEach;
            }
        }

        public bool ST_VerifyBaseFileinServer
        {
            set
            {
                bVerifyBaseFileinServer = value;
            }
            get
            {
                return bVerifyBaseFileinServer;
            }
        }

        public bool ST_VerifyFileinServer
        {
            set
            {
                bVerifyFileinServer = value;
            }
            get
            {
                return bVerifyFileinServer;
            }
        }

        public string ST_FileExt
        {
            set
            {
                sFileExt = value;
            }
            get
            {
                return sFileExt;
            }
        }

        public bool ST_WKey
        {
            set
            {
                bWKey = value;
            }
            get
            {
                return bWKey;
            }
        }

        public string ST_TransferProgress
        {
            set
            {
                sTransferProgress = value;
            }
            get
            {
                return sTransferProgress;
            }
        }

        public int ST_IntegrityMaxRetry
        {
            set
            {
                intIntegrityMaxRetry = value;
            }
            get
            {
                return intIntegrityMaxRetry;
            }
        }

        public int CommandTimeOut
        {
            set
            {
                intCommandTimeOut = value;
            }
            get
            {
                return intCommandTimeOut;
            }
        }

        public int ConnectionTimeOut
        {
            set
            {
                intConnectionTimeOut = value;
            }
            get
            {
                return intConnectionTimeOut;
            }
        }

        public bool ST_UsePassive
        {
            set
            {
                bUsePassive = value;
            }
            get
            {
                return bUsePassive;
            }
        }

        public int ST_PatchMode
        {
            set
            {
                intPatchMode = value;
            }
            get
            {
                return intPatchMode;
            }
        }

        public string ST_AltSerialNo
        {
            get
            {
                return sAltSerialNo;
            }
            set
            {
                sAltSerialNo = value;
            }
        }

        /// <summary>
        /// Backed by strServerTransferStatus, which is separate from the TransferStatus field that
        /// FileTransfer updates.
        /// </summary>
        public string ST_TransferStatus
        {
            get
            {
                return strServerTransferStatus;
            }
            set
            {
                strServerTransferStatus = value;
            }
        }

        public string ST_AttemptWindow
        {
            get
            {
                return sAttemptWindow;
            }
            set
            {
                sAttemptWindow = value;
            }
        }

        public string ST_WelcomeMessage
        {
            set
            {
                sWelcomeMessage = value;
            }
            get
            {
                return sWelcomeMessage;
            }
        }

        public string ST_ServerQuotaError
        {
            set
            {
                sServerQuotaError = value;
            }
            get
            {
                return sServerQuotaError;
            }
        }

        public string TC_ServerQuotaError
        {
            set
            {
                sTCServerQuotaError = value;
            }
            get
            {
                return sTCServerQuotaError;
            }
        }

        public bool TC_bTestConn
        {
            set
            {
                bTestConn = value;
            }
            get
            {
                return bTestConn;
            }
        }

        public string ST_ServerStatus
        {
            get
            {
                return sServerStatus;
            }
            set
            {
                sServerStatus = value;
            }
        }

        public string ST_ProductName
        {
            get
            {
                return sProductName;
            }
            set
            {
                sProductName = value;
            }
        }

        public string ST_ServerURL
        {
            get
            {
                return sServerURL;
            }
            set
            {
                sServerURL = value;
            }
        }

        public string ST_Port
        {
            get
            {
                return sPort;
            }
            set
            {
                sPort = value;
            }
        }

        /// <summary>
        /// The increment helpers below only add to these counters, so a caller clears them through
        /// the setters.
        /// </summary>
        public Int64 FilesTransferred
        {
            get
            {
                return mlngFilesTransferred;
            }
            set
            {
                mlngFilesTransferred = value;
            }
        }

        public Int64 BytesTransferred
        {
            get
            {
                return mlngBytesTransferred;
            }
            set
            {
                mlngBytesTransferred = value;
            }
        }

        /// <summary>
        /// Reset to 0 by IncrementFilesTransferred each time a file is counted as transferred.
        /// </summary>
        public Int64 FTPBytesTransferred
        {
            get
            {
                return mlngFTPBytesTransferred;
            }
            set
            {
                mlngFTPBytesTransferred = value;
            }
        }

        public Int64 FTPFileRetry
        {
            get
            {
                return mlngFTPFileRetry;
            }
            set
            {
                mlngFTPFileRetry = value;
            }
        }


        /// <summary>
        /// Exposes mlngFileRetryAfter as an int.
        /// </summary>
        public int FTPFileRetryAfter
        {
            get
            {
                return mlngFileRetryAfter;
            }
            set
            {
                mlngFileRetryAfter = value;
            }
        }

        public bool ST_OverrideNGTransfer
        {
            get
            {
                return bOverrideNGTransfer;
            }
            set
            {
                bOverrideNGTransfer = value;
            }
        }

        public Int64 BytesPrepared
        {
            get
            {
                return mlngBytesPrepared;
            }
            set
            {
                mlngBytesPrepared = value;
            }
        }

        public Int64 FilesNotTransferred
        {
            get
            {
                return mlngFilesNotTransferred;
            }
            set
            {
                mlngFilesNotTransferred = value;
            }
        }

        public Int64 BytesNotTransferred
        {
            get
            {
                return mlngBytesNotTransferred;
            }
            set
            {
                mlngBytesNotTransferred = value;
            }
        }


        /// <summary>
        /// Counts one transferred file, adds its transferred and prepared byte amounts to the
        /// running totals, and clears the per-file FTP byte count. After files of 1000 and 2500
        /// bytes, FilesTransferred is 2 and BytesTransferred is 3500.
        /// </summary>
        void IncrementFilesTransferred(long filesTransferred, long filesPrepared)
        {
            mlngFTPBytesTransferred = 0;
            mlngFilesTransferred += 1;
            mlngBytesTransferred += filesTransferred;
            mlngBytesPrepared += filesPrepared;
        }

        /// <summary>
        /// Counts one failed file and adds its byte amount to BytesNotTransferred. Two failures of
        /// 300 and 700 bytes give totals of 2 and 1000.
        /// </summary>
        void IncrementFilesNotTransferred(long filesNotTransferred)
        {
            mlngFilesNotTransferred += 1;
            mlngBytesNotTransferred += filesNotTransferred;
        }

        /// <summary>
        /// Deletes every Catalog_Temp row whose ProcessStage is '0', across all sets, from the
        /// Access database named by sConnString. Returns false only when opening the connection or
        /// running the command throws. An error while closing is logged separately and still
        /// returns true.
        /// </summary>
        private bool CleanCatalogTemp_MDB(string sConnString)
        {
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling CleanCatalogTemp_MDB().", 0, 1);
            }

            string mstrQuery = "";
            try
            {
                // The using block still disposes the connection if the delete throws, before the
                // outer catch logs the error.
                using (OleDbConnection objConnection = new OleDbConnection(sConnString))
                {
                    mstrQuery = "Delete from [Catalog_Temp] Where [ProcessStage] = '0'";
                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("CleanCatalogTemp_MDB() --> sConnString : " + sConnString, 0, 1);
                        WriteLogFile("CleanCatalogTemp_MDB() --> query : " + mstrQuery, 0, 1);
                    }

                    objConnection.Open();

                    using (OleDbCommand objCommand = new OleDbCommand(mstrQuery, objConnection))
                    {
                        if (strNpLog == "True" || strNpLog == "Trans")
                        {
                            WriteLogFile("CleanCatalogTemp_MDB() --> query : " + mstrQuery, 0, 1);
                        }

                        objCommand.ExecuteNonQuery();
                        objCommand.Dispose();

                    }
                    try
                    {
                        objConnection.Close();
                        objConnection.Dispose();
                    }

                    catch (System.Exception excep)
                    {
                        WriteLogFile("Excp(CleanCatalogTemp_MDB(con.Close)). Exx -- " + excep.Message.ToString(), 0, 1);
                    }
                }
                return true;
            }
            catch (System.Exception excep)
            {
                WriteLogFile("Excp(CleanCatalogTemp_MDB()). Ex -- " + excep.Message.ToString(), 0, 1);
                WriteLogFile("CleanCatalogTemp_MDB() --> sConnString : " + sConnString, 0, 1);
                WriteLogFile("CleanCatalogTemp_MDB() --> query : " + mstrQuery, 0, 1);
                return false;
            }

        }



    }




}
    #endregion
