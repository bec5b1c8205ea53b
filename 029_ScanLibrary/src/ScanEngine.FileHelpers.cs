/*
 * Provides the scan engine's file-system and database helpers: recursive folder clearing and
 * deletion, checks for running processes, reading VSS backup state from an INI file, writing rows
 * to the BackupAuditLog table, resolving long paths stored in LongPaths256, and formatting byte
 * counts for display. The two database methods branch on intDBType. When it is 0 they use the
 * shared oleDB_Main OleDb connection and retry a bounded number of times on lock errors; when it
 * is 1 they open a fresh SqlConnection for each call. The OleDb branches close and dispose
 * oleDB_Main when done, so any later OleDb work depends on reopening it through
 * Initiate_MainDB_Connection whenever its State is not Open. Database errors whose messages
 * contain one of three known phrases are copied into sPrep_DBError and passed to
 * WriteBackupErrorinSessioninfo, which records them in the session INI file, while strNpLog only
 * switches extra logging and swPrepDB timing on or off.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;

namespace ScanLibrary
{
    public partial class ScanEngine
    {
        /// <summary>
        /// Deletes every file under the directory, walking into subdirectories, but leaves the
        /// directory itself and every subdirectory in place. There is no catch here, so a failing
        /// Delete, for example on a read-only file whose attributes are not reset, propagates to
        /// the caller and stops the walk.
        /// </summary>
        private void EmptyFolder(DirectoryInfo directoryInfo)
        {
            foreach (FileInfo fileInfo in directoryInfo.GetFiles())
            {
                fileInfo.Delete();
            }
            foreach (DirectoryInfo subDirectory in directoryInfo.GetDirectories())
            {
                EmptyFolder(subDirectory);
            }
        }

        /// <summary>
        /// Creates the directory only when it is missing; CreateDirectory also builds any missing
        /// parent folders along the way.
        /// </summary>
        private void CreateFolder(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>
        /// Removes a whole directory tree from the bottom up: files first, then each subdirectory
        /// recursively, then the now-empty directory itself.
        /// </summary>
        public static void DeleteDirectory(string target_dir)
        {
            string[] files = Directory.GetFiles(target_dir);
            string[] directories = Directory.GetDirectories(target_dir);
            foreach (string file in files)
            {
                // Resetting attributes to Normal clears read-only and similar flags so that
                // File.Delete does not refuse the file.
                File.SetAttributes(file, FileAttributes.Normal);
                File.Delete(file);
            }
            foreach (string target_dir2 in directories)
            {
                ScanEngine.DeleteDirectory(target_dir2);
            }
            // A non-recursive delete works here only because the loops above have already emptied
            // the directory; any entry left behind makes it throw.
            Directory.Delete(target_dir, false);
        }

        /// <summary>
        /// Scans all running processes and returns true at the first one whose lowercased name
        /// contains name as a substring; name itself is used as given. Any exception while
        /// enumerating is swallowed and the result reached so far is returned.
        /// </summary>
        public bool IsProcessOpen_OLD(string name)
        {
            bool result = false;
            try
            {
                foreach (Process process in Process.GetProcesses())
                {
                    if (process.ProcessName.ToLower().Contains(name))
                    {
                        result = true;
                        break;
                    }
                    result = false;
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Asks for processes with exactly this name, given without an .exe suffix as
        /// GetProcessesByName expects, and returns true when at least one exists. On an exception
        /// the error is logged with the name and false is returned.
        /// </summary>
        public bool IsProcessOpen(string name)
        {
            bool result = false;
            try
            {
                Process[] processesByName = Process.GetProcessesByName(name);
                if (processesByName.Length > 0)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception ex)
            {
                clsLog.WriteLog("Error in IsProcessOpen(): Process Name: " + name + " - Error: " + ex.Message.ToString(), 0, 1);
            }
            return result;
        }

        /// <summary>
        /// Deletes the file only if it exists, clearing its attributes first. If the file is still
        /// present right after the first delete, one more attempt is made. Only a removal confirmed
        /// after the first attempt is logged, and exceptions from either delete are not caught
        /// here. A missing file is a no-op.
        /// </summary>
        public static void DeleteFileS(string target_file)
        {
            if (File.Exists(target_file))
            {
                File.SetAttributes(target_file, FileAttributes.Normal);
                File.Delete(target_file);
                if (File.Exists(target_file))
                {
                    File.SetAttributes(target_file, FileAttributes.Normal);
                    File.Delete(target_file);
                }
                else
                {
                    clsLog.WriteLog("[DeleteFileS] - File Removed - " + target_file.ToString(), 3, 2);
                }
            }
        }

        /// <summary>
        /// Loads the VSS backup flags from the given INI file into isVssBackupRunning and
        /// isVssBackupSuccess as text, defaulting both to "False" when the file is absent.
        /// </summary>
        private void GetVssStatus(string filepath)
        {
            if (File.Exists(filepath))
            {
                IniReadWrite iniReadWrite = new IniReadWrite(filepath);
                this.isVssBackupRunning = iniReadWrite.IniReadValue("VSSBackup", "BackupRunning");
                this.isVssBackupSuccess = iniReadWrite.IniReadValue("VSSBackup", "BackupSuccess");
            }
            else
            {
                this.isVssBackupRunning = "False";
                this.isVssBackupSuccess = "False";
            }

            // Corrects a stale running flag. If the INI says "True" but no rbVssLibrary process
            // exists, both flags are forced to "False". The comparison is exact, so a value such
            // as "true" is left as read.
            if (this.isVssBackupRunning == "True" && !IsProcessOpen("rbVssLibrary"))
            {
                this.isVssBackupRunning = "False";
                this.isVssBackupSuccess = "False";
            }
        }

        /// <summary>
        /// Inserts one BackupAuditLog row describing a failed file: set id, a three-character
        /// extension, file path and name, error text and error code. intDBType selects the OleDb
        /// branch (0) or the SqlClient branch (1); any other value writes nothing. Connection and
        /// query errors are caught and logged, and those matching the three known messages are also
        /// pushed to the session INI.
        /// </summary>
        private void WriteException(long iSetID, string sExtension, string sFile, string sFileName, string sErrorMessage, long sErrorCode)
        {
            clsLog.WriteLog("[Debug Prep Mod] - WriteException() - Start", 3, 2);

            if (this.intDBType == 0)
            {
                // Begin/end logging and swPrepDB timing happen only in the DB logging modes; the
                // matching Stop and elapsed-time log sit at the end of this branch.
                if (this.strNpLog == "DB" || this.strNpLog == "DB-PrepComp" || this.strNpLog == "DB-Prep")
                {
                    clsLog.WriteLog("Calling WriteException() => Begin.", 0, 1);
                    swPrepDB.Start();
                }
               
                // The first open attempt is wrapped so that a failure is logged, and saved to the
                // session INI when it matches a known message, instead of aborting the audit
                // write.
                try
                {
                    if (oleDB_Main.State != ConnectionState.Open)
                    {
                        clsLog.WriteLog("[Debug Prep Mod] - WriteException() - Invoke-Initiate_MainDB_Connection", 3, 2);
                        Initiate_MainDB_Connection();
                    }
                }
                catch (Exception ex)
                {
                    if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                    {
                       
                        this.sPrep_DBError = ex.Message.ToString();
                        WriteBackupErrorinSessioninfo(this.sPrep_DBError);
                    }
                    clsLog.WriteLog("[Debug Prep Mod] - WriteException-Error() - Initiate_MainDB_Connection " + ex.Message.ToString(), 0, 1);
                }

                // Counts retries for lock errors only; once it reaches MDB_RETRY_COUNT the lock
                // error is logged and the loop ends.
                int mdb_retryCount = 0;

                // Each pass reopens oleDB_Main if needed, builds a fresh command and tries the
                // insert once. The finally block below closes the connection on every pass,
                // including when continue starts a retry, so the reopen at the top of the loop is
                // what lets a retry run. The break at the bottom ends the loop after success or
                // after any failure that is not retried.
                while (true)
                {
                    try
                    {
                        if (this.oleDB_Main.State != ConnectionState.Open)
                        {
                            this.Initiate_MainDB_Connection();
                        }
                    }
                    catch (Exception ex)
                    {
                        clsLog.WriteLog("[Debug Prep Mod] - WriteException-Error() - Initiate_MainDB_Connection " + ex.Message.ToString(), 0, 1);
                    }
                    try
                    {
                        string queryC = string.Empty;
                        // A new command is built on each pass rather than reusing one that was
                        // disposed after the previous execute.
                        OleDbCommand oleDB_Cmd = new OleDbCommand();
                        string strext = string.Empty;
                        string strExt = string.Empty;

                        // The extension is stored with slashes removed and cut to its first three
                        // characters, for example "/docx" becomes "docx" and then "doc", while
                        // "/js" stays "js".
                        strext = sExtension.Replace("/", "");
                        if (this.strNpLog == "Prep" || this.strNpLog == "PrepP" || this.strNpLog == "True")
                        {
                            clsLog.WriteLog("[Debug Prep Mod] - WriteException() - strExtension[1] :" + strext.ToString(), 0, 2);
                        }

                        if (strext.Length > 3)
                        {
                            strExt = strext.Substring(0, 3).ToString();
                        }
                        else
                        {
                            strExt = strext.ToString();
                        }
                        if (this.strNpLog == "Prep" || this.strNpLog == "PrepP" || this.strNpLog == "True")
                        {
                            clsLog.WriteLog("[Debug Prep Mod] - WriteException() - strExt[2] :" + strExt.ToString(), 0, 2);
                            clsLog.WriteLog("[Debug Prep Mod] - WriteException() - strExtension[2] :" + strext.ToString(), 0, 2);
                        }

                        // Only the timestamp, set id and error code are concatenated into the SQL
                        // text, and they come from DateTime and numeric arguments. The four text
                        // values use positional ? markers, which OleDb binds by order. The
                        // AddWithValue calls below must therefore stay in column order (Extension,
                        // File, Filename, Exception); their names are not used for matching.
                        queryC = string.Concat( new object[]
						{
							"INSERT INTO [BackupAuditLog] ([DateStamp], [SetNameID], [Extension], [File], [Filename], [Exception], [ExcepCode]) Values ('",
							DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
							"',",
							iSetID,
							",?,?,?,?,",
							sErrorCode,
							")"
						});
                        oleDB_Cmd.Parameters.AddWithValue("@Extension", strExt);
                        oleDB_Cmd.Parameters.AddWithValue("@File", sFile);
                        oleDB_Cmd.Parameters.AddWithValue("@Filename", sFileName);
                        oleDB_Cmd.Parameters.AddWithValue("@Exception", sErrorMessage);
                        oleDB_Cmd.Connection = oleDB_Main;
                        oleDB_Cmd.CommandText = queryC;
                        oleDB_Cmd.CommandTimeout = intCommandTimeOut;
                        if (this.strNpLog == "Prep" || this.strNpLog == "PrepP" || this.strNpLog == "True")
                        {
                            clsLog.WriteLog("[Debug Prep Mod] - WriteException() - Query = " + queryC, 0, 2);
                        }
                        try
                        {
                            try
                            {
                                // Holding lockthis keeps concurrent calls through this instance
                                // from executing on the shared connection at the same moment.
                                lock (this.lockthis)
                                {
                                    oleDB_Cmd.ExecuteNonQuery();
                                    oleDB_Cmd.Dispose();
                                }
                            }
                            catch (Exception ex)
                            {
                                // A lock error with retries left sleeps MDB_DELAY, bumps the
                                // counter and restarts the loop. If MDB_RETRY_COUNT were 3, for
                                // example, the insert would run up to four times in total.
                                if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    if (mdb_retryCount < MDB_RETRY_COUNT)
                                    {
                                        Thread.Sleep(MDB_DELAY);
                                        mdb_retryCount = mdb_retryCount + 1;
                                        continue;
                                    }
                                    else
                                    {
                                        clsLog.WriteLog("Excp(WriteException(DB)) - " + ex.ToString(), 0, 1);
                                    }
                                }
                                else
                                {
                                    // Errors other than lock errors reach here. Those containing
                                    // "system resource exceeded" or "unspecified error" are saved
                                    // to sPrep_DBError and the session INI, and every one is
                                    // logged together with the query text.
                                    if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                    {
                                        this.sPrep_DBError = ex.Message.ToString();
                                        WriteBackupErrorinSessioninfo(this.sPrep_DBError);
                                    }
                                    clsLog.WriteLog("Excp(WriteException()) - Ex = " + ex.Message.ToString(), 0, 1);
                                    clsLog.WriteLog("Excp(WriteException()) - Query = " + queryC.ToString(), 0, 1);
                                }
                            }
                        }
                        finally
                        {
                            // Closing and disposing the shared connection after each attempt means
                            // the next OleDb use must reopen it, which the State checks before use
                            // take care of.
                            this.oleDB_Main.Close();
                            this.oleDB_Main.Dispose();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Catches anything thrown while preparing the command, in the inner
                        // handler or in the finally block, and applies the same lock-retry and
                        // reporting rules.
                        if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            if (mdb_retryCount < MDB_RETRY_COUNT)
                            {
                                Thread.Sleep(MDB_DELAY);
                                mdb_retryCount = mdb_retryCount + 1;
                                continue;
                            }
                            else
                            {
                                clsLog.WriteLog("Excp(WriteException(DB)) - " + ex.ToString(), 0, 1);
                            }
                        }
                        else
                        {
                            if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                this.sPrep_DBError = ex.Message.ToString();
                                WriteBackupErrorinSessioninfo(this.sPrep_DBError);
                            }

                            clsLog.WriteLog("[Debug] WriteException - Qry Error = " + ex.ToString(), 0, 1);
                        }
                    }
                    break;
                }

                // Stops the timer started at the top of this branch and logs the elapsed time as
                // formatted by FormattedTimeFromMilliSecond.
                if (this.strNpLog == "DB" || this.strNpLog == "DB-PrepComp" || this.strNpLog == "DB-Prep")
                {
                    swPrepDB.Stop();
                    string timetaken = FormattedTimeFromMilliSecond(swPrepDB.Elapsed);
                    clsLog.WriteLog("WriteException() => swPrepDB : " + timetaken, 0, 1);
                    clsLog.WriteLog("WriteException() => End.", 0, 1);
                    clsLog.WriteLog(" ", 0, 1);
                }
               
            }
            else if (this.intDBType == 1)
            {
                // The SqlClient branch writes the same row with named @ parameters, an ISO 8601
                // timestamp with a T separator, and a new SqlConnection built from
                // _ConnString_MainDB on each call. There is no retry loop, so a failure is
                // reported once.
                if (this.strNpLog == "DB" || this.strNpLog == "DB-PrepComp" || this.strNpLog == "DB-Prep")
                {
                    clsLog.WriteLog("Calling WriteException() => Begin.", 0, 1);
                    swPrepDB.Start();
                }
               
                try
                {
                    string queryC = string.Empty;
                    SqlCommand cmdMainDB = new SqlCommand();
                    string strext = string.Empty;
                    string strExt = string.Empty;

                    strext = sExtension.Replace("/", "");
                    if (this.strNpLog == "Prep" || this.strNpLog == "PrepP" || this.strNpLog == "True")
                    {
                        clsLog.WriteLog("[Debug Prep Mod] - WriteException() - strExtension[1] :" + strext.ToString(), 0, 2);
                    }

                    if (strext.Length > 3)
                    {
                        strExt = strext.Substring(0, 3).ToString();
                    }
                    else
                    {
                        strExt = strext.ToString();
                    }
                    if (this.strNpLog == "Prep" || this.strNpLog == "PrepP" || this.strNpLog == "True")
                    {
                        clsLog.WriteLog("[Debug Prep Mod] - WriteException() - strExt[2] :" + strExt.ToString(), 0, 2);
                        clsLog.WriteLog("[Debug Prep Mod] - WriteException() - strExtension[2] :" + strext.ToString(), 0, 2);

                    }

                    // The named markers let SqlClient bind by name, so here parameter order does
                    // not matter, unlike in the OleDb branch.
                    queryC = string.Concat(new object[]
						{
							"INSERT INTO [BackupAuditLog] ([DateStamp], [SetNameID], [Extension], [File], [Filename], [Exception], [ExcepCode]) Values ('",
							DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture),
							"',",
							iSetID,
							",@Extension,@File,@Filename,@Exception,",
							sErrorCode,
							")"
						});
                    cmdMainDB.Parameters.AddWithValue("@Extension", strExt);
                    cmdMainDB.Parameters.AddWithValue("@File", sFile);
                    cmdMainDB.Parameters.AddWithValue("@Filename", sFileName);
                    cmdMainDB.Parameters.AddWithValue("@Exception", sErrorMessage);

                    // The using block disposes the connection even if Open or the command throws;
                    // the explicit Close and Dispose in the finally block run before it.
                    using (SqlConnection _conMainDB = new SqlConnection(_ConnString_MainDB))
                    {
                        _conMainDB.Open();
                        cmdMainDB.Connection = _conMainDB;
                        cmdMainDB.CommandText = queryC;
                        cmdMainDB.CommandTimeout = intCommandTimeOut;
                        if (this.strNpLog == "Prep" || this.strNpLog == "PrepP" || this.strNpLog == "True")
                        {
                            clsLog.WriteLog("[Debug Prep Mod] - WriteException() - Query = " + queryC, 0, 2);
                        }
                        try
                        {
                            try
                            {
                                lock (this.lockthis)
                                {
                                    cmdMainDB.ExecuteNonQuery();
                                    cmdMainDB.Dispose();
                                }
                            }
                            catch (Exception ex)
                            {
                                if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    this.sPrep_DBError = ex.Message.ToString();
                                    WriteBackupErrorinSessioninfo(this.sPrep_DBError);
                                }
                                clsLog.WriteLog("Excp(WriteException()) - Ex = " + ex.Message.ToString(), 0, 1);
                                clsLog.WriteLog("Excp(WriteException()) - Query = " + queryC.ToString(), 0, 1);
                            }
                        }
                        finally
                        {
                            _conMainDB.Close();
                            _conMainDB.Dispose();
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                    {
                        this.sPrep_DBError = ex.Message.ToString();
                        WriteBackupErrorinSessioninfo(this.sPrep_DBError);
                    }
                    clsLog.WriteLog("[Debug] WriteException - Qry Error = " + ex.ToString(), 0, 1);
                }
                if (this.strNpLog == "DB" || this.strNpLog == "DB-PrepComp" || this.strNpLog == "DB-Prep")
                {
                    swPrepDB.Stop();
                    string timetaken = FormattedTimeFromMilliSecond(swPrepDB.Elapsed);
                    clsLog.WriteLog("WriteException() => swPrepDB : " + timetaken, 0, 1);
                    clsLog.WriteLog("WriteException() => End.", 0, 1);
                    clsLog.WriteLog(" ", 0, 1);
                }
            }
        }

        /// <summary>
        /// Computes only DestCount, the number of destination slots for the job. bIsServerTrans
        /// adds two and bIsLocalTrans, bIsC2DTrans and bIsCloudTrans add one each. For example, a
        /// server transfer plus a local transfer plus S3 gives 2 + 2 + 1 = 5.
        /// </summary>
        private void getDestinationPath()
        {
            // Resetting to zero first makes repeated calls recount rather than add to the previous
            // total.
            DestCount = 0;

            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
            {
                clsLog.WriteLog("getDestinationPath - Begin", 0, 2);
                clsLog.WriteLog("getDestinationPath - bIsServerTrans : " + bIsServerTrans.ToString(), 0, 2);
                clsLog.WriteLog("getDestinationPath - bIsLocalTrans : " + bIsLocalTrans.ToString(), 0, 2);
                clsLog.WriteLog("getDestinationPath - bIsC2DTrans : " + bIsC2DTrans.ToString(), 0, 2);
                clsLog.WriteLog("getDestinationPath - bIsCloudTrans : " + bIsCloudTrans.ToString(), 0, 2);
            }

            try
            {
                if (bIsServerTrans)
                {
                    DestCount += 2;
                }
                // The four service flags together add two, not two each, so S3 plus Dropbox still
                // adds only 2.
                if (IsS3Transfer || IsGoogleDriveTransfer || IsOneDriveTransfer || IsDropboxTransfer)
                {
                    DestCount += 2;
                }
                if (bIsLocalTrans)
                {
                    DestCount++;
                }
                if (bIsC2DTrans)
                {
                    DestCount++;
                }
                if (bIsCloudTrans)
                {
                    DestCount++;
                }

                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                {
                    clsLog.WriteLog("getDestinationPath - DestCount = " + DestCount.ToString(), 0, 2);
                }
            }
            catch (Exception ex)
            {
                clsLog.WriteLog("getDestinationPath - Error : " + ex.ToString(), 0, 1);
            }
        }

        /// <summary>
        /// Records a database error in %session$info.ini under the app folder, in the Error
        /// section. BackupError is set to one of three fixed phrases, tested in order, so a message
        /// containing several keeps the first match. A message containing none writes no
        /// BackupError but still writes ErrorMod as Prep and MP from Multiprocessor. Null or empty
        /// input does nothing, and write failures are only logged.
        /// </summary>
        private void WriteBackupErrorinSessioninfo(string strError)
        {
            try
            {
                if (!string.IsNullOrEmpty(strError))
                {
                    IniReadWrite iniReadWrite = new IniReadWrite(AppendBS(this.sAppFolder) + "%session$info.ini");

                    if (strError.ToString().ToLower().Contains("system resource exceeded"))
                    {
                        iniReadWrite.IniWriteValue("Error", "BackupError", "system resource exceeded");
                    }
                    else if (strError.ToString().ToLower().Contains("unspecified error"))
                    {
                        iniReadWrite.IniWriteValue("Error", "BackupError", "unspecified error");
                    }
                    else if (strError.ToString().ToLower().Contains("could not update; currently locked"))
                    {
                        iniReadWrite.IniWriteValue("Error", "BackupError", "could not update; currently locked");
                    }

                    iniReadWrite.IniWriteValue("Error", "ErrorMod", "Prep");
                    iniReadWrite.IniWriteValue("Error", "MP", this.Multiprocessor.ToString());

                }
            }
            catch (Exception ex)
            {
                clsLog.WriteLog("Excp(WriteBackupErrorinSessioninfo) => Ex : " + ex.ToString(), 0, 0);
            }
        }

        /// <summary>
        /// Forces a full collection, waits for pending finalizers, then collects again so that
        /// objects released by those finalizers are reclaimed too.
        /// </summary>
        public void CallGC()
        {
            try
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
            catch (Exception ex)
            {
                clsLog.WriteLog("Excp(CallGC()): " + ex.Message.ToString(), 0, 0);
            }
        }

        /// <summary>
        /// Looks up a LongPaths256 row by LPathID and returns SourceFolder and SourceFile joined
        /// with a backslash. When no row is found or the query fails, both parts stay empty. If
        /// several rows match, the last one read wins. intDBType selects OleDb (0) or SqlClient
        /// (1), as in WriteException.
        /// </summary>
        private string getLongPathName(double lngPathId)
        {
            string result = string.Empty;
            string strSourceFile = string.Empty;

            if (this.intDBType == 0)
            {
                if (this.strNpLog == "DB" || this.strNpLog == "DB-PrepComp" || this.strNpLog == "DB-Prep")
                {
                    clsLog.WriteLog("Calling getLongPathName() => Begin.", 0, 1);
                    swPrepDB.Start();
                }
                
                clsLog.WriteLog("[Debug Prep Mod] - getLongPathName() - Start", 3, 2);
                OleDbDataReader oleDB_Reader = null;
                string queryC = string.Empty;
                OleDbCommand oleDB_Cmd = new OleDbCommand();

                try
                {
                    clsLog.WriteLog("[Debug Prep Mod] - getLongPathName() - oleDB_Main.State : " + oleDB_Main.State.ToString(), 3, 2);
                    if (oleDB_Main.State != ConnectionState.Open)
                    {
                        clsLog.WriteLog("[Debug Prep Mod] - getLongPathName() - Invoke-Initiate_MainDB_Connection", 3, 2);
                        Initiate_MainDB_Connection();
                    }
                }
                catch (Exception ex)
                {
                    clsLog.WriteLog("[Debug Prep Mod] - getLongPathName-Error() - Initiate_MainDB_Connection : " + ex.Message.ToString(), 0, 1);
                }

                // Lock errors on the OleDb query are retried up to MDB_RETRY_COUNT times, with
                // MDB_DELAY between attempts.
                int mdb_retryCount = 0;

                while (true)
                {
                    // This reopen is needed because the finally block closes the connection on
                    // every pass. Unlike the first attempt above it is not inside a try, so a
                    // failure here leaves the method with an exception.
                    if (oleDB_Main.State != ConnectionState.Open)
                    {
                        Initiate_MainDB_Connection();
                    }
                    try
                    {
                        queryC = "Select SourceFolder,SourceFile From [LongPaths256] Where LPathID= ?";
                        // The same command object is reused across retries, so its parameters are
                        // cleared on each pass to avoid binding a stale duplicate; OleDb binds the
                        // value to the ? marker by position.
                        oleDB_Cmd.Parameters.Clear();
                        oleDB_Cmd.Parameters.AddWithValue("@LPathID", lngPathId);
                        oleDB_Cmd.Connection = oleDB_Main;
                        oleDB_Cmd.CommandText = queryC;
                        oleDB_Cmd.CommandTimeout = intCommandTimeOut;
                        try
                        {
                            oleDB_Reader = oleDB_Cmd.ExecuteReader();
                            oleDB_Cmd.Dispose();
                        }
                        catch (Exception ex)
                        {
                            if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                if (mdb_retryCount < MDB_RETRY_COUNT)
                                {
                                    Thread.Sleep(MDB_DELAY);
                                    mdb_retryCount = mdb_retryCount + 1;
                                    continue;
                                }
                                else
                                {
                                    clsLog.WriteLog("Excp(getLongPathName(DB)) - " + ex.ToString(), 0, 1);
                                }
                            }
                            else
                            {
                                if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    this.sPrep_DBError = ex.Message.ToString();
                                    WriteBackupErrorinSessioninfo(this.sPrep_DBError);
                                }
                                clsLog.WriteLog("[Debug-Prep] - getLongPathName() - Select Qry Errror = " + ex.ToString(), 0, 1);
                            }
                            oleDB_Reader = null;
                        }
                        // Read loops over every returned row, each one overwriting the folder and
                        // file values taken from the previous row.
                        if (oleDB_Reader != null && oleDB_Reader.HasRows)
                        {
                            while (oleDB_Reader.Read())
                            {
                                result = oleDB_Reader.GetString(oleDB_Reader.GetOrdinal("SourceFolder"));
                                strSourceFile = oleDB_Reader.GetString(oleDB_Reader.GetOrdinal("SourceFile"));
                            }
                        }
                        oleDB_Reader.Close();
                        oleDB_Reader.Dispose();
                        // Leaves the loop after one successful read; the finally block below still
                        // closes and disposes oleDB_Main.
                        break;
                    }
                    catch (Exception ex)
                    {
                        clsLog.WriteLog("[Debug] getLongPathName - Qry Error = " + ex.ToString(), 0, 1);
                        break;
                    }
                    finally
                    {
                        // Runs on every exit from the try, including a continue for a retry, which
                        // is why the loop reopens the connection at its top.
                        oleDB_Main.Close();
                        oleDB_Main.Dispose();
                    }
                }

                if (this.strNpLog == "DB" || this.strNpLog == "DB-PrepComp" || this.strNpLog == "DB-Prep")
                {
                    swPrepDB.Stop();
                    string timetaken = FormattedTimeFromMilliSecond(swPrepDB.Elapsed);
                    clsLog.WriteLog("getLongPathName() => swPrepDB : " + timetaken, 0, 1);
                    clsLog.WriteLog("getLongPathName() => End.", 0, 1);
                    clsLog.WriteLog(" ", 0, 1);
                }
                
            }
            else if (this.intDBType == 1)
            {
                if (this.strNpLog == "DB" || this.strNpLog == "DB-PrepComp" || this.strNpLog == "DB-Prep")
                {
                    clsLog.WriteLog("Calling getLongPathName() => Begin.", 0, 1);
                    swPrepDB.Start();
                }
               
                clsLog.WriteLog("[Debug Prep Mod] - getLongPathName() - Start", 3, 2);
                SqlDataReader oleDB_Reader = null;
                string queryC = string.Empty;
                SqlCommand oleDB_Cmd = new SqlCommand();
                // The SqlClient path uses its own connection and makes a single attempt. Open sits
                // outside the try, so an open failure propagates to the caller.
                using (SqlConnection _conMainDB = new SqlConnection(_ConnString_MainDB))
                {
                    _conMainDB.Open();
                    try
                    {
                        queryC = "Select SourceFolder,SourceFile From [LongPaths256] Where LPathID= @LPathID";
                        oleDB_Cmd.Parameters.AddWithValue("@LPathID", lngPathId);
                        oleDB_Cmd.Connection = _conMainDB;
                        oleDB_Cmd.CommandText = queryC;
                        oleDB_Cmd.CommandTimeout = intCommandTimeOut;
                        try
                        {
                            oleDB_Reader = oleDB_Cmd.ExecuteReader();
                            oleDB_Cmd.Dispose();
                        }
                        catch (Exception ex)
                        {
                            if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                this.sPrep_DBError = ex.Message.ToString();
                                WriteBackupErrorinSessioninfo(this.sPrep_DBError);
                            }
                            oleDB_Reader = null;
                            clsLog.WriteLog("[Debug-Prep] - getLongPathName() - Select Qry Errror = " + ex.ToString(), 0, 1);
                        }
                        if (oleDB_Reader != null && oleDB_Reader.HasRows)
                        {
                            while (oleDB_Reader.Read())
                            {
                                result = oleDB_Reader.GetString(oleDB_Reader.GetOrdinal("SourceFolder"));
                                strSourceFile = oleDB_Reader.GetString(oleDB_Reader.GetOrdinal("SourceFile"));
                            }
                        }
                        oleDB_Reader.Close();
                        oleDB_Reader.Dispose();
                    }
                    catch (Exception ex)
                    {
                        clsLog.WriteLog("[Debug] getLongPathName - Qry Error = " + ex.ToString(), 0, 1);
                    }
                    finally
                    {
                        _conMainDB.Close();
                        _conMainDB.Dispose();
                    }
                }
                if (this.strNpLog == "DB" || this.strNpLog == "DB-PrepComp" || this.strNpLog == "DB-Prep")
                {
                    swPrepDB.Stop();
                    string timetaken = FormattedTimeFromMilliSecond(swPrepDB.Elapsed);
                    clsLog.WriteLog("getLongPathName() => swPrepDB : " + timetaken, 0, 1);
                    clsLog.WriteLog("getLongPathName() => End.", 0, 1);
                    clsLog.WriteLog(" ", 0, 1);
                }
                
            }
            // With both parts empty the result is a single backslash, so an empty string never
            // signals a missing row.
            return result + "\\" + strSourceFile;
        }

        /// <summary>
        /// Formats a byte count with two decimals as Bytes, KB, MB, GB or TB, dividing by 1024
        /// while the rounded quotient stays above zero and stopping at TB.
        /// </summary>
        public static string FileSize(double dblSize)
        {
            double divisor = 1024.0;
            int unitIndex = 0;
            double value = dblSize;
            double nextValue = dblSize;
            long wholePart = 0L;
            string result = dblSize.ToString() + "Bytes";
            try
            {
                // Convert.ToInt64 rounds to the nearest whole number, with halves going to even,
                // so a quotient above 0.5 already moves up a unit. For example, 500 gives 0.49,
                // which rounds to 0, so the result is "500.00 Bytes". 600 gives 0.59, which rounds
                // to 1, so "0.59 KB". 1572864 gives 1536, then 1.5, which rounds to 2, so "1.50
                // MB".
                nextValue = dblSize / divisor;
                wholePart = Convert.ToInt64(nextValue);
                while (wholePart > 0L)
                {
                    value = nextValue;
                    unitIndex++;
                    // Caps the unit at TB, so values of 1024 TB or more are still shown in TB.
                    if (unitIndex == 4)
                    {
                        break;
                    }
                    nextValue = value / divisor;
                    wholePart = Convert.ToInt64(nextValue);
                }
                // N2 formats with the current culture, so decimal and thousands separators depend
                // on the machine's settings.
                if (unitIndex == 0)
                {
                    result = dblSize.ToString("N2") + " Bytes";
                }
                else if (unitIndex == 1)
                {
                    result = value.ToString("N2") + " KB";
                }
                else if (unitIndex == 2)
                {
                    result = value.ToString("N2") + " MB";
                }
                else if (unitIndex == 3)
                {
                    result = value.ToString("N2") + " GB";
                }
                else if (unitIndex == 4)
                {
                    result = value.ToString("N2") + " TB";
                }
                else
                {
                    result = nextValue.ToString("N2") + " Bytes";
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// The properties from here on pass values straight to and from their backing fields
        /// without any checks.
        /// </summary>
        public string DrateRelTemppath
        {
            get
            {
                return DRATEREL_TEMPPATH;
            }

            set
            {
                DRATEREL_TEMPPATH = value;
            }
        }
        public bool DrateRel
        {
            get
            {
                return bDrateRel;
            }

            set
            {
                bDrateRel = value;
            }
        }
        public bool ArchieveBit
        {
            get
            {
                return bArchieveBit;
            }

            set
            {
                bArchieveBit = value;
            }
        }
        public int PatchMode
        {
            get
            {
                return intPatchMode;
            }

            set
            {
                intPatchMode = value;
            }
        }
        public bool IsDifferential
        {
            get
            {
                return bIsDifferential;
            }

            set
            {
                bIsDifferential = value;
            }
        }
    }
}
