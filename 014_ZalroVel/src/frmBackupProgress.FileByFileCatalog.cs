/*
 * Writes one catalog row per backed-up file, dumps a MySQL or PostgreSQL database to a file with
 * that server's command-line tool, and skips files that exceed configured size limits, all as part
 * of the backup progress form. Both catalog methods build the same parameterised INSERT. They run
 * it through OleDb with bounded retries on lock errors when DBConn.DB_Type is 0, and through
 * SqlClient once otherwise; they differ only in how the two date columns are turned into text.
 * Each successful insert advances Counter.Files_Inserted and Counter.Bytes_Inserted, and the file
 * count also feeds the store name of the next row. Process_Other_SQL_Plugins runs the dump tool,
 * checks for the output file and applies LimitExceeded_Filters. It then hands the file to a
 * catalog routine or, for backup type 4, to a separate file handler. Apart from QuoteArgument,
 * each method catches its own exceptions, so callers learn what happened only from counters, logs
 * and sScan_DBError.
 */
using System;
using System.Globalization;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.Management;
using Microsoft.VisualBasic;
using Xceed.Zip;
using Xceed.FileSystem;
using System.Text.RegularExpressions;
using System.ServiceProcess;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        #region BackupCatalog
        /// <summary>
        /// Create file catalog
        /// </summary>
        private void Append_Catalog_File_by_File(string sFilepath, string sExt, long lFileSize, DateTime dtModified, string sPluginType = "", string sDependentFolder = "", string sDependentSN = "")
        {
            // Inserts one row for sFilepath into the table named by strTableName and returns
            // nothing; success shows only as the counters rising by one file and lFileSize bytes.
            // In both branches the connection's Open call sits outside the try blocks that retry
            // or log, so a failure to open is never retried and lands in the method's outer catch.
            try
            {
                // Filled on each attempt. A retry generates the store name again from the same
                // counter value, because the counter advances only after a successful insert.
                string GenStoreName = "";

                // This assigns the shared field, so the temp table name also holds for later calls
                // and other readers of strTableName; nothing here sets it back.
                if (bCatalogTemp == true)
                    strTableName = "[Catalog_Temp]";

                // The table name is concatenated because a parameter cannot name a table; the
                // fifteen column values are all bound as parameters.
                string MySQl_File = "INSERT INTO " + strTableName + "" +
                    "(DateStamp, SetNameID, Extension, [File], Attributes, [Filename], StoreName, OrigSize, EncryptMethod, " +
                    " BackupLocation, ModifiedDate, Plugin, DependentFolder, DependentSN, ProcessStage) " +
                    " VALUES (@DateStamp, @SetNameID, @Extension, @File, @Attributes, @Filename, @StoreName, @OrigSize, @EncryptMethod, " +
                    " @BackupLocation, @ModifiedDate, @Plugin, @DependentFolder, @DependentSN, @ProcessStage)";
                
                // A null sFilepath throws on ToString here, before any database work, and the
                // outer catch logs it, so nothing is inserted.
                log.WriteLog("Append_Catalog_File_by_File FileName : " + sFilepath.ToString(), LOG3, SESSION_LOG, "S");
                // DB_Type 0 takes the OleDb path with retries; any other value takes the SqlClient
                // path with a single attempt.
                if (DBConn.DB_Type == 0)
                {
                    // i counts retries after the "placed in a state by user" error and j counts
                    // retries after the "currently locked" error. Both live outside the loop, so
                    // each kind has its own budget of MDB_RETRY_COUNT retries for the whole call.
                    // For example, if MDB_RETRY_COUNT were 3, alternating errors could give up to
                    // 1 + 3 + 3 = 7 attempts.
                    int i = 0;
                    int j = 0;

                    // Each pass opens a fresh connection and builds a fresh command, so a retry
                    // starts with an empty parameter list. A continue in any catch below leaves
                    // both using blocks, which disposes them, and starts the next pass.
                    while (true)
                    {
                        using (OleDbConnection myConnFile = new OleDbConnection(DBConn.ConnectionString))
                        {
                            // A failure to open leaves the loop at once through the outer catch,
                            // with no retry.
                            myConnFile.Open();
                            try
                            {
                                using (OleDbCommand MyCommandFile = new OleDbCommand(MySQl_File, myConnFile))
                                {
                                    try
                                    {
                                        // ToString() with no format uses the current culture, so
                                        // the text stored for DateStamp and ModifiedDate follows
                                        // the machine's regional settings;
                                        // Append_Catalog_File_by_File_SQLTDB uses a fixed pattern
                                        // instead.
                                        MyCommandFile.Parameters.AddWithValue("@DateStamp", DateTime.Now.ToString());
                                        MyCommandFile.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                                        MyCommandFile.Parameters.AddWithValue("@Extension", BackupSet_Info.Next_Extension);
                                        // File gets the upper-cased path and Filename gets the
                                        // path as given; for example, C:\Data\a.txt is stored as
                                        // C:\DATA\A.TXT and as C:\Data\a.txt.
                                        MyCommandFile.Parameters.AddWithValue("@File", sFilepath.ToUpper());
                                        // Every row gets this same constant Attributes value,
                                        // whatever the file's own attributes are.
                                        MyCommandFile.Parameters.AddWithValue("@Attributes", "89D58DD912730220");
                                        MyCommandFile.Parameters.AddWithValue("@Filename", sFilepath);
                                        try
                                        {

                                            // StoreNameCreate receives the upper-cased extension,
                                            // the number of files inserted so far (read before
                                            // this row's increment), the set's backup type, 0 and
                                            // the plugin type. If the counter starts at 0, the
                                            // first row passes 0 and the next passes 1. An
                                            // exception thrown here goes to the inner catch and is
                                            // handled like a database error.
                                            GenerateStoreName setStore = new GenerateStoreName();
                                            GenStoreName = setStore.StoreNameCreate(sFilepath, sExt.ToUpper(), Counter.Files_Inserted, BackupSet_Info.BackupType, 0, sPluginType);
                                            MyCommandFile.Parameters.AddWithValue("@StoreName", GenStoreName);
                                            MyCommandFile.Parameters.AddWithValue("@OrigSize", lFileSize);
                                            // Encryption method and backup location come from
                                            // form-level fields, so each row carries whatever
                                            // those fields hold at insert time.
                                            MyCommandFile.Parameters.AddWithValue("@EncryptMethod", iEncryptionMethod);
                                            MyCommandFile.Parameters.AddWithValue("@BackupLocation", sBackupLocation);
                                            MyCommandFile.Parameters.AddWithValue("@ModifiedDate", dtModified.ToString());
                                            MyCommandFile.Parameters.AddWithValue("@Plugin", sPluginType);
                                            MyCommandFile.Parameters.AddWithValue("@DependentFolder", sDependentFolder);
                                            MyCommandFile.Parameters.AddWithValue("@DependentSN", "test");
                                            MyCommandFile.Parameters.AddWithValue("@ProcessStage", "0");
                                            MyCommandFile.ExecuteNonQuery();
                                            // The counters rise only after ExecuteNonQuery
                                            // returns, so a failed or retried insert is never
                                            // counted. Bytes_Inserted gains the size the caller
                                            // passed, not a size read again from disk.
                                            Counter.Files_Inserted++;
                                            Counter.Bytes_Inserted += lFileSize;
                                            log.WriteLog("Inserting File(" + Counter.Files_Inserted + ") - " + sFilepath);
                                        }
                                        catch (Exception ex)
                                        {
                                            // Errors are told apart by lower-cased substrings of
                                            // the provider's message, so these checks rely on that
                                            // exact wording. A match with retries left sleeps
                                            // MDB_DELAY and starts a new pass. A match with none
                                            // left logs the full exception and falls through to
                                            // the checks below.
                                            if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                            {
                                                if (i < MDB_RETRY_COUNT)
                                                {
                                                    // The connection from this pass stays open during
                                                    // the sleep; it is closed only when continue leaves
                                                    // the using block.
                                                    Thread.Sleep(MDB_DELAY);
                                                    i += 1;

                                                    continue;
                                                }
                                                else
                                                    log.WriteLog("Excp(Append_Catalog_File_by_File(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                            }

                                            // The same retry pattern applies to the record-lock
                                            // error, using its own counter j.
                                            if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                            {
                                                if (j < MDB_RETRY_COUNT)
                                                {
                                                    Thread.Sleep(MDB_DELAY);
                                                    j += 1;
                                                    continue;
                                                }
                                                else
                                                    log.WriteLog("Excp(Append_Catalog_File_by_File(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                            }

                                            // Reached only when no retry was taken: either the
                                            // message matched no retry case, or a retry budget ran
                                            // out. Because "currently locked" is listed here as
                                            // well, a lock that outlasts its retries is also
                                            // stored in sScan_DBError and written to the session
                                            // info, while an exhausted "placed in a state by user"
                                            // error is only logged.
                                            if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error")
                                                || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                            {
                                                sScan_DBError = ex.Message.ToString();
                                                WriteBackupErrorinSessioninfo(sScan_DBError);
                                            }

                                            // Each error that ends without a retry is logged here.
                                            // An exhausted retry therefore produces two lines: the
                                            // full exception above and this message-only line.
                                            log.WriteLog("Error(Append_Catalog_File_by_File) - " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                        }

                                        MyCommandFile.Dispose();
                                    }
                                    catch (Exception ex)
                                    {
                                        // This catch sees only failures while adding the first six
                                        // parameters, because the inner try covers everything from
                                        // the store name onward. It applies the same three checks.
                                        if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                        {
                                            if (i < MDB_RETRY_COUNT)
                                            {
                                                Thread.Sleep(MDB_DELAY);
                                                i += 1;

                                                continue;
                                            }
                                            else
                                                log.WriteLog("Excp(Append_Catalog_File_by_File(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                        }

                                        if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                        {
                                            if (j < MDB_RETRY_COUNT)
                                            {
                                                Thread.Sleep(MDB_DELAY);
                                                j += 1;
                                                continue;
                                            }
                                            else
                                                log.WriteLog("Excp(Append_Catalog_File_by_File(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                        }

                                        if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error")
                                            || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                        {
                                            sScan_DBError = ex.Message.ToString();
                                            WriteBackupErrorinSessioninfo(sScan_DBError);
                                        }

                                        log.WriteLog("Error(Append_Catalog_File_by_File) - " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Catches what escapes the command's using block, such as a
                                // failure creating the command, with the same retry and
                                // error-recording rules.
                                if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                {
                                    if (i < MDB_RETRY_COUNT)
                                    {
                                        Thread.Sleep(MDB_DELAY);
                                        i += 1;

                                        continue;
                                    }
                                    else
                                        log.WriteLog("Excp(Append_Catalog_File_by_File(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                }

                                if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    if (j < MDB_RETRY_COUNT)
                                    {
                                        Thread.Sleep(MDB_DELAY);
                                        j += 1;
                                        continue;
                                    }
                                    else
                                        log.WriteLog("Excp(Append_Catalog_File_by_File(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                }

                                if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error")
                                    || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    sScan_DBError = ex.Message.ToString();
                                    WriteBackupErrorinSessioninfo(sScan_DBError);
                                }

                                log.WriteLog("Error(Append_Catalog_File_by_File) - " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
                            }
                            finally
                            {
                                // Runs on every exit from the try, including each continue, so no
                                // connection stays open across passes.
                                myConnFile.Close();
                                myConnFile.Dispose();
                            }


                        }
                        // Reached after any attempt that did not ask for a retry, so the loop ends
                        // on success and on a logged failure alike.
                        break;
                    }
                }
                else
                {
                    // The SqlClient path makes exactly one attempt. Its errors go only to the
                    // session log at level 3 and never to sScan_DBError or the session info.
                    using (SqlConnection myConnFile = new SqlConnection(DBConn.ConnectionString))
                    {
                        myConnFile.Open();

                        try
                        {
                            using (SqlCommand myCommandFile = new SqlCommand(MySQl_File, myConnFile))
                            {
                                try
                                {
                                    // SqlClient binds by name, but the dates are still sent as
                                    // culture-formatted text, so any conversion to a date type
                                    // happens on the server.
                                    myCommandFile.Parameters.AddWithValue("@DateStamp", DateTime.Now.ToString());
                                    myCommandFile.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                                    myCommandFile.Parameters.AddWithValue("@Extension", BackupSet_Info.Next_Extension);
                                    myCommandFile.Parameters.AddWithValue("@File", sFilepath.ToUpper());
                                    myCommandFile.Parameters.AddWithValue("@Attributes", "89D58DD912730220");
                                    myCommandFile.Parameters.AddWithValue("@Filename", sFilepath);

                                    try
                                    {
                                        GenerateStoreName setStore = new GenerateStoreName();
                                        GenStoreName = setStore.StoreNameCreate(sFilepath, sExt.ToUpper(), Counter.Files_Inserted, BackupSet_Info.BackupType, 0, sPluginType);
                                        myCommandFile.Parameters.AddWithValue("@StoreName", GenStoreName);
                                        myCommandFile.Parameters.AddWithValue("@OrigSize", lFileSize);
                                        myCommandFile.Parameters.AddWithValue("@EncryptMethod", iEncryptionMethod);
                                        myCommandFile.Parameters.AddWithValue("@BackupLocation", sBackupLocation);
                                        myCommandFile.Parameters.AddWithValue("@ModifiedDate", dtModified.ToString());
                                        myCommandFile.Parameters.AddWithValue("@Plugin", sPluginType);
                                        myCommandFile.Parameters.AddWithValue("@DependentFolder", sDependentFolder);
                                        myCommandFile.Parameters.AddWithValue("@DependentSN", sDependentSN);
                                        myCommandFile.Parameters.AddWithValue("@ProcessStage", "0");
                                        myCommandFile.ExecuteNonQuery();
                                        Counter.Files_Inserted++;
                                        Counter.Bytes_Inserted += lFileSize;
                                        log.WriteLog("Inserting File(" + Counter.Files_Inserted + ") - " + sFilepath);
                                    }
                                    catch (Exception ex)
                                    {
                                        // Failures from the store name onward are logged to the
                                        // session log, not to the backup log as on the OleDb path.
                                        log.WriteLog("Error(Append_Catalog_File_by_File) - " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
                                    }

                                    myCommandFile.Dispose();
                                }
                                catch (Exception ex)
                                {
                                    log.WriteLog("Error(Append_Catalog_File_by_File) - " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
                                }
                            }
                        }
                        catch (Exception) { }
                        finally
                        {
                            myConnFile.Close();
                            myConnFile.Dispose();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Catches a null path, an Open failure on either path and anything else not
                // handled inside; the row is then simply not written.
                log.WriteLog("Error(Append_Catalog_File_by_File) - " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
            }
        }

        /// <summary>
        /// Performs the same insert as Append_Catalog_File_by_File, with the same branching,
        /// retries and counter updates. DateStamp and ModifiedDate are written with a fixed
        /// invariant-culture pattern, so the stored text does not vary with the machine's regional
        /// settings.
        /// </summary>
        private void Append_Catalog_File_by_File_SQLTDB(string sFilepath, string sExt, long lFileSize, DateTime dtModified, string sPluginType = "", string sDependentFolder = "", string sDependentSN = "")
        {
            try
            {
                string GenStoreName = "";

                // As in Append_Catalog_File_by_File, this changes the shared table-name field for
                // later calls too.
                if (bCatalogTemp == true)
                    strTableName = "[Catalog_Temp]";

                string MySQl_File = "INSERT INTO " + strTableName + "" +
                    "(DateStamp, SetNameID, Extension, [File], Attributes, [Filename], StoreName, OrigSize, EncryptMethod, " +
                    " BackupLocation, ModifiedDate, Plugin, DependentFolder, DependentSN, ProcessStage) " +
                    " VALUES (@DateStamp, @SetNameID, @Extension, @File, @Attributes, @Filename, @StoreName, @OrigSize, @EncryptMethod, " +
                    " @BackupLocation, @ModifiedDate, @Plugin, @DependentFolder, @DependentSN, @ProcessStage)";


                // The log text carries the other method's name, so entries from the two variants
                // look identical.
                log.WriteLog("Append_Catalog_File_by_File FileName : " + sFilepath.ToString(), LOG3, SESSION_LOG, "S");
                if (DBConn.DB_Type == 0)
                {
                    // These are separate retry budgets per error kind, kept for the whole call, as
                    // in Append_Catalog_File_by_File.
                    int i = 0;
                    int j = 0;

                    while (true)
                    {
                        using (OleDbConnection myConnFile = new OleDbConnection(DBConn.ConnectionString))
                        {
                            // As before, a failure to open is not retried; it goes straight to the
                            // outer catch.
                            myConnFile.Open();
                            try
                            {
                                using (OleDbCommand MyCommandFile = new OleDbCommand(MySQl_File, myConnFile))
                                {
                                    try
                                    {
                                        // OleDb binds by position here too, so this order must
                                        // match the VALUES list. The pattern takes its '/'
                                        // separator and AM/PM text from the invariant culture.
                                        // For 3 March 2021 14:05:09 it gives
                                        // "03/03/2021 2:05:09 PM".
                                        MyCommandFile.Parameters.AddWithValue("@DateStamp", DateTime.Now.ToString("MM/dd/yyyy h:mm:ss tt", CultureInfo.InvariantCulture));
                                        MyCommandFile.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                                        MyCommandFile.Parameters.AddWithValue("@Extension", BackupSet_Info.Next_Extension);
                                        MyCommandFile.Parameters.AddWithValue("@File", sFilepath.ToUpper());
                                        MyCommandFile.Parameters.AddWithValue("@Attributes", "89D58DD912730220");
                                        MyCommandFile.Parameters.AddWithValue("@Filename", sFilepath);
                                        try
                                        {

                                            GenerateStoreName setStore = new GenerateStoreName();
                                            GenStoreName = setStore.StoreNameCreate(sFilepath, sExt.ToUpper(), Counter.Files_Inserted, BackupSet_Info.BackupType, 0, sPluginType);
                                            MyCommandFile.Parameters.AddWithValue("@StoreName", GenStoreName);
                                            MyCommandFile.Parameters.AddWithValue("@OrigSize", lFileSize);
                                            MyCommandFile.Parameters.AddWithValue("@EncryptMethod", iEncryptionMethod);
                                            MyCommandFile.Parameters.AddWithValue("@BackupLocation", sBackupLocation);
                                            // Uses the same pattern as DateStamp, with no
                                            // time-zone conversion of the value passed. For
                                            // example, a file last written 9 January 2020 at 00:30
                                            // is stored as "01/09/2020 12:30:00 AM".
                                            MyCommandFile.Parameters.AddWithValue("@ModifiedDate", dtModified.ToString("MM/dd/yyyy h:mm:ss tt", CultureInfo.InvariantCulture));
                                            MyCommandFile.Parameters.AddWithValue("@Plugin", sPluginType);
                                            MyCommandFile.Parameters.AddWithValue("@DependentFolder", sDependentFolder);
                                            MyCommandFile.Parameters.AddWithValue("@DependentSN", "test");
                                            MyCommandFile.Parameters.AddWithValue("@ProcessStage", "0");
                                            MyCommandFile.ExecuteNonQuery();
                                            // As in the other variant, the counters advance only
                                            // once the insert has returned.
                                            Counter.Files_Inserted++;
                                            Counter.Bytes_Inserted += lFileSize;
                                            log.WriteLog("Inserting File(" + Counter.Files_Inserted + ") - " + sFilepath);
                                        }
                                        catch (Exception ex)
                                        {
                                            // The retry rules match Append_Catalog_File_by_File:
                                            // sleep and start a new pass while budget remains,
                                            // otherwise log the full exception and fall through.
                                            if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                            {
                                                if (i < MDB_RETRY_COUNT)
                                                {
                                                    Thread.Sleep(MDB_DELAY);
                                                    i += 1;

                                                    continue;
                                                }
                                                else
                                                    log.WriteLog("Excp(Append_Catalog_File_by_File(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                            }

                                            if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                            {
                                                if (j < MDB_RETRY_COUNT)
                                                {
                                                    Thread.Sleep(MDB_DELAY);
                                                    j += 1;
                                                    continue;
                                                }
                                                else
                                                    log.WriteLog("Excp(Append_Catalog_File_by_File(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                            }

                                            // A lock that outlasts its retries, a
                                            // resource-exceeded error or an unspecified error is
                                            // recorded in sScan_DBError and in the session info.
                                            if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error")
                                                || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                            {
                                                sScan_DBError = ex.Message.ToString();
                                                WriteBackupErrorinSessioninfo(sScan_DBError);
                                            }

                                            log.WriteLog("Error(Append_Catalog_File_by_File) - " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                        }

                                        MyCommandFile.Dispose();
                                    }
                                    catch (Exception ex)
                                    {
                                        // Handles failures while adding the first six parameters,
                                        // with the same retry checks.
                                        if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                        {
                                            if (i < MDB_RETRY_COUNT)
                                            {
                                                Thread.Sleep(MDB_DELAY);
                                                i += 1;

                                                continue;
                                            }
                                            else
                                                log.WriteLog("Excp(Append_Catalog_File_by_File(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                        }

                                        if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                        {
                                            if (j < MDB_RETRY_COUNT)
                                            {
                                                Thread.Sleep(MDB_DELAY);
                                                j += 1;
                                                continue;
                                            }
                                            else
                                                log.WriteLog("Excp(Append_Catalog_File_by_File(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                        }

                                        if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error")
                                            || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                        {
                                            sScan_DBError = ex.Message.ToString();
                                            WriteBackupErrorinSessioninfo(sScan_DBError);
                                        }

                                        log.WriteLog("Error(Append_Catalog_File_by_File) - " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Errors from creating the command land here and get the same
                                // retry and sScan_DBError handling as the inner catches.
                                if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                {
                                    if (i < MDB_RETRY_COUNT)
                                    {
                                        Thread.Sleep(MDB_DELAY);
                                        i += 1;

                                        continue;
                                    }
                                    else
                                        log.WriteLog("Excp(Append_Catalog_File_by_File(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                }

                                if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    if (j < MDB_RETRY_COUNT)
                                    {
                                        Thread.Sleep(MDB_DELAY);
                                        j += 1;
                                        continue;
                                    }
                                    else
                                        log.WriteLog("Excp(Append_Catalog_File_by_File(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                }

                                if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error")
                                    || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    sScan_DBError = ex.Message.ToString();
                                    WriteBackupErrorinSessioninfo(sScan_DBError);
                                }
                            }
                            finally
                            {
                                myConnFile.Close();
                                myConnFile.Dispose();
                            }


                        }
                        // Ends the loop after an attempt that asked for no retry.
                        break;
                    }
                }
                else
                {
                    // This branch makes a single attempt and logs only to the session log, as in
                    // Append_Catalog_File_by_File.
                    using (SqlConnection myConnFile = new SqlConnection(DBConn.ConnectionString))
                    {
                        myConnFile.Open();

                        try
                        {
                            using (SqlCommand myCommandFile = new SqlCommand(MySQl_File, myConnFile))
                            {
                                try
                                {
                                    // The value is invariant-culture text, so SQL Server receives
                                    // the same string whatever this machine's regional settings
                                    // are.
                                    myCommandFile.Parameters.AddWithValue("@DateStamp", DateTime.Now.ToString("MM/dd/yyyy h:mm:ss tt", CultureInfo.InvariantCulture));
                                    myCommandFile.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                                    myCommandFile.Parameters.AddWithValue("@Extension", BackupSet_Info.Next_Extension);
                                    myCommandFile.Parameters.AddWithValue("@File", sFilepath.ToUpper());
                                    myCommandFile.Parameters.AddWithValue("@Attributes", "89D58DD912730220");
                                    myCommandFile.Parameters.AddWithValue("@Filename", sFilepath);

                                    try
                                    {
                                        GenerateStoreName setStore = new GenerateStoreName();
                                        GenStoreName = setStore.StoreNameCreate(sFilepath, sExt.ToUpper(), Counter.Files_Inserted, BackupSet_Info.BackupType, 0, sPluginType);
                                        myCommandFile.Parameters.AddWithValue("@StoreName", GenStoreName);
                                        myCommandFile.Parameters.AddWithValue("@OrigSize", lFileSize);
                                        myCommandFile.Parameters.AddWithValue("@EncryptMethod", iEncryptionMethod);
                                        myCommandFile.Parameters.AddWithValue("@BackupLocation", sBackupLocation);
                                        myCommandFile.Parameters.AddWithValue("@ModifiedDate", dtModified.ToString("MM/dd/yyyy h:mm:ss tt", CultureInfo.InvariantCulture));
                                        myCommandFile.Parameters.AddWithValue("@Plugin", sPluginType);
                                        myCommandFile.Parameters.AddWithValue("@DependentFolder", sDependentFolder);
                                        myCommandFile.Parameters.AddWithValue("@DependentSN", sDependentSN);
                                        myCommandFile.Parameters.AddWithValue("@ProcessStage", "0");
                                        myCommandFile.ExecuteNonQuery();
                                        Counter.Files_Inserted++;
                                        Counter.Bytes_Inserted += lFileSize;
                                        log.WriteLog("Inserting File(" + Counter.Files_Inserted + ") - " + sFilepath);
                                    }
                                    catch (Exception ex)
                                    {
                                        // Store-name or insert failures are logged, and the row is
                                        // not counted.
                                        log.WriteLog("Error(Append_Catalog_File_by_File) - " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
                                    }

                                    myCommandFile.Dispose();
                                }
                                catch (Exception ex)
                                {
                                    log.WriteLog("Error(Append_Catalog_File_by_File) - " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
                                }
                            }
                        }
                        catch (Exception) { }
                        finally
                        {
                            myConnFile.Close();
                            myConnFile.Dispose();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                log.WriteLog("Error(Append_Catalog_File_by_File) - " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
            }
        }



        #endregion

        #region Filters
        /// <summary>
        /// Max file size and temp space limit check
        /// </summary>
        private bool LimitExceeded_Filters(string sFilePath, long lFileSize)
        {
            // Returns true when the file is to be skipped, after logging it, adding a backup audit
            // entry and raising the skip counters; false means it may go on. Nothing here stops
            // the file itself, so callers must act on the result.
            bool IsFileMoved = false;

            try
            {
                // This check runs first, so a file over both limits is reported only under the
                // file-size reason. A limit of 0 or less turns its check off, and the test is >=.
                // For example, with MaxFileSizeLimit at 1,048,576, a 1,048,576-byte file is
                // skipped and a 1,048,575-byte file is not.
                if (lFileSize >= RKey.MaxFileSizeLimit && RKey.MaxFileSizeLimit > 0)
                {
                    // N0 adds the current culture's group separators, for example 1,048,576 on an
                    // en-US system.
                    log.WriteLog("SKIPPED(Max file size limit exceeded) - " + sFilePath + " (" + lFileSize.ToString("N0") + " Bytes)", LOG0, BACKUP_LOG, "S");
                    // The audit entry carries a different numeric code for each of the two
                    // reasons: 601 here and 602 below.
                    Append_BackupAuditLog(sFilePath, "Max file size limit exceeded", 601, lFileSize);

                    // A skipped file is counted both as a scan exception and as a skipped file.
                    Counter.Scan_ExcpCount++;
                    Counter.Files_Skipped++;

                    IsFileMoved = true;
                }
                else if (lFileSize >= BackupSetUp_INI_Info.TempSpaceThreshold_Bytes && BackupSetUp_INI_Info.TempSpaceThreshold_Bytes > 0)
                {
                    log.WriteLog("SKIPPED(TempSpace limit exceeded) - " + sFilePath, LOG0, BACKUP_LOG, "S");
                    Append_BackupAuditLog(sFilePath, "TempSpace limit exceeded", 602, lFileSize);

                    Counter.Scan_ExcpCount++;
                    Counter.Files_Skipped++;

                    IsFileMoved = true;
                }
            }
            catch (Exception ex) { log.WriteLog("Excp(LimitExceeded_Filters) - " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S"); }

            // If an exception was caught, the result stays false and the file is treated as within
            // limits.
            return IsFileMoved;
        }

        #endregion

        #region Process_Other_SQL_Plugins:
        /// <summary>
        /// Wraps a value in double quotes so that a program parsing its command line by the usual
        /// Windows rules receives it as one unchanged argument. Backslashes before a quote are
        /// doubled and the quote is escaped, so a\"b becomes "a\\\"b". Trailing backslashes are
        /// doubled so they cannot escape the closing quote, so C:\dir\ becomes "C:\dir\\". Null and
        /// empty both give "".
        /// </summary>
        private static string QuoteArgument(string sValue)
        {
            // $1$1 repeats the captured run of backslashes. A backslash is literal in a .NET
            // replacement string, so \\\" in the C# source emits a backslash followed by a quote.
            string sQuoted = Regex.Replace(sValue ?? "", @"(\\*)""", "$1$1\\\"");
            sQuoted = Regex.Replace(sQuoted, @"(\\+)$", "$1$1");
            return "\"" + sQuoted + "\"";
        }

        /// <summary>
        /// Dumps one database to sFilepath with mysqldump when IsMySQL is true and with pg_dump
        /// otherwise, then passes the file on to filtering and cataloguing. The database name is
        /// the file name without extension, so D:\Dumps\sales.sql dumps the database sales. If no
        /// tool is found, the method returns without running one; if the run fails or no output
        /// appears, nothing is catalogued.
        /// </summary>
        private void Process_Other_SQL_Plugins(string sFilepath, bool IsMySQL = false)
        {
            // Becomes true only once the expected output file is confirmed, and it gates every
            // step after the tool run.
            bool IsFileMoved = false;
            try
            {
                log.WriteLog("Start(Process_Other_SQL_Plugins) - " + sFilepath, LOG3, SESSION_LOG, "S");
                log.WriteLog("IsSQLTempDatabase(Process_Other_SQL_Plugins) - " + BackupSetUp_INI_Info.IsSQLTempDatabase, LOG3, SESSION_LOG, "S");

                // objSQL carries the path, extension and name into the catalog routine, together
                // with the size and UTC modified time once a run succeeds.
                SQLPlugin objSQL = new SQLPlugin();
                objSQL.FilePath = sFilepath;
                objSQL.FileExt = Path.GetExtension(objSQL.FilePath);
                  
                objSQL.FileName = Path.GetFileNameWithoutExtension(objSQL.FilePath);

                // Any file already at the target path is deleted first, because success is later
                // judged by the file existing; a leftover from an earlier run would otherwise pass
                // as fresh output. A failed delete throws to the outer catch and ends the method.
                if (File.Exists(objSQL.FilePath))
                {
                    File.Delete(objSQL.FilePath);
                }
                  
                

                string sEXEPath = "";
                string sCMD_Args = "";
                string sNewDBPath = "";
                getEXEPath_OtherSQL(IsMySQL);

                if (IsMySQL)
                {
                    log.WriteLog("EXE_Path - " + BackupSet_Info.MySQL_EXE_Path, LOG3, SESSION_LOG, "S");

                    // A missing configured path falls back to a fixed default install location.
                    // The fallback is written into BackupSet_Info, so later calls in the run start
                    // from it.
                    if (!Delimon.Win32.IO.File.Exists(BackupSet_Info.MySQL_EXE_Path))
                        BackupSet_Info.MySQL_EXE_Path = "C:\\Program Files\\MySQL\\MySQL Server 8.0\\bin\\mysqldump.exe";
                    if (!Delimon.Win32.IO.File.Exists(BackupSet_Info.MySQL_EXE_Path))
                    {
                        log.WriteLog("[FAILED] : File not exist - " + BackupSet_Info.MySQL_EXE_Path, LOG0, SESSION_LOG, "S");
                        log.WriteLog("[FAILED] : Please add mysqldump.exe path manually to BackupSetUp.ini. Section: [NGClient] KeyName: MySQLExePath=<Exe Path>", LOG0, BACKUP_LOG, "S");
                        // Returning here skips the dump and catalog steps, and the deleted target
                        // is not replaced.
                        return;
                    }
                    // In the format below, {5} is the port and is placed second. Every value goes
                    // through QuoteArgument, so a password with spaces or quotes still reaches the
                    // tool as one argument.
                    sEXEPath = BackupSet_Info.MySQL_EXE_Path;
                    // -p is joined directly to the password; with a space between them, mysqldump
                    // would prompt for it instead. Passing it on the command line is what makes
                    // mysqldump write its password warning to stderr.
                    // the port the set keeps goes with the host over TCP (as the tool connects on Windows, also to "localhost");
                    // the result file as a full path of this system (mysqldump, a native program, takes it as it is)
                    sCMD_Args = String.Format("-h{0} --port={5} --protocol=tcp -u{1} -p{2} {3} --result-file={4}", QuoteArgument(BackupSet_Info.MySQL_Instance), QuoteArgument(BackupSet_Info.MySQL_User),
                        QuoteArgument(BackupSet_Info.MySQL_Pass), QuoteArgument(objSQL.FileName), QuoteArgument(Path.GetFullPath(objSQL.FilePath)), QuoteArgument(BackupSet_Info.MySQL_Port));

                }
                else
                {
                    log.WriteLog("EXE_Path - " + BackupSet_Info.PSQL_EXE_Path, LOG3, SESSION_LOG, "S");
                    // pg_dump writes a tar archive next to the target, e.g. D:\Dumps\sales.tar for
                    // D:\Dumps\sales.sql. After a successful run it is copied over the target.
                    // Path.Combine: pg_dump, a native program, takes the path as it is (no backslash mapping off Windows)
                    sNewDBPath = Path.Combine(Path.GetDirectoryName(objSQL.FilePath), objSQL.FileName + ".tar");
                    // Applies the same fallback as for MySQL, with its own default path.
                    if (!Delimon.Win32.IO.File.Exists(BackupSet_Info.PSQL_EXE_Path))
                        BackupSet_Info.PSQL_EXE_Path = "C:\\Program Files\\PostgreSQL\\11\\bin\\pg_dump.exe";
                    if (!Delimon.Win32.IO.File.Exists(BackupSet_Info.PSQL_EXE_Path))
                    {
                        log.WriteLog("[FAILED] : File not exist - " + BackupSet_Info.PSQL_EXE_Path, LOG0, SESSION_LOG, "S");
                        log.WriteLog("[FAILED] : Please add pg_dump.exe path manually to BackupSetUp.ini. Section: [NGClient] KeyName: PSQLExePath=<Exe Path>", LOG0, BACKUP_LOG, "S");
                        return;
                    }
                    sEXEPath = BackupSet_Info.PSQL_EXE_Path;

                    // -F t requests tar format and --blobs includes large objects. The password is
                    // not on the command line; it is passed through PGPASSWORD below.
                    sCMD_Args = String.Format("--host {0} --username {1} --port {2} --file={3}  -F t --blobs --dbname {4}", 
                        QuoteArgument(BackupSet_Info.PSQL_Instance), QuoteArgument(BackupSet_Info.PSQL_User), QuoteArgument(Convert.ToString(BackupSet_Info.PSQL_Port)),
                        QuoteArgument(sNewDBPath), QuoteArgument(objSQL.FileName));
                    // Sets the variable for this whole process, so the pg_dump child started below
                    // inherits it.
                    Environment.SetEnvironmentVariable("PGPASSWORD", BackupSet_Info.PSQL_Pass);
                    log.WriteLog("FilePath - " + objSQL.FilePath, LOG3, DEBUG_LOG, "S");
                }

                log.WriteLog("sEXEPath - " + sEXEPath, LOG3, DEBUG_LOG, "S");
                // Masks the password by replacing -p followed by the quoted password, so -p"abc"
                // is logged as -p****. PostgreSQL arguments carry no password and are logged as
                // built.
                log.WriteLog("sCMD_Args - " + (IsMySQL ? sCMD_Args.Replace("-p" + QuoteArgument(BackupSet_Info.MySQL_Pass), "-p****") : sCMD_Args), LOG3, DEBUG_LOG, "S");
                

                // Redirecting both streams requires UseShellExecute to be false. No window or
                // error dialog is shown, so a tool that cannot start surfaces as an exception in
                // the outer catch.
                using (Process p = new Process()) {
                        p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        p.StartInfo.RedirectStandardError = true;
                        p.StartInfo.RedirectStandardOutput = true;
                        p.StartInfo.UseShellExecute = false;
                        p.StartInfo.CreateNoWindow = true;
                        p.StartInfo.ErrorDialog = false;
                        p.StartInfo.FileName = sEXEPath;
                        p.StartInfo.Arguments = sCMD_Args;
                        p.StartInfo.Verb = "runas";
                        p.Start();
                        // stdout is drained as it comes and stderr read to its end before the wait, so a
                        // tool that writes more than a pipe holds is not left blocked while this waits
                        p.BeginOutputReadLine();

                        // Each stderr line is wrapped in <p> tags as it is added, so the collected
                        // text reads as HTML when logged.
                        string e_Output = string.Empty;
                        // The loop ends only when the tool closes its stderr, which normally
                        // happens when it exits.
                        while (!p.StandardError.EndOfStream)
                        {
                            e_Output += "<p>" + p.StandardError.ReadLine() + "</p>";
                            try
                            {
                                // Progress logging is skipped for text that contains mysqldump's
                                // password warning.
                                if (!e_Output.Contains("Using a password on the command line interface can be insecure"))
                                {
                                    log.WriteLog("Processing backup... - " + e_Output, LOG0, SESSION_LOG, "S");
                                }
                            }
                            catch { }
                        }
                        // int.MaxValue milliseconds is about 24.8 days, so in practice this waits
                        // until the tool exits.
                        p.WaitForExit(int.MaxValue);
                        int exitCode = p.ExitCode;
                    log.WriteLog("ExitCode - " + exitCode, LOG3, DEBUG_LOG, "S");
                    // A run counts as failed only when stderr has text and the exit code is
                    // non-zero. Otherwise success is judged by the expected output file existing.
                    // mysqldump writes its password warning on every run, so a failed run's
                    // output holds it too and is logged whole.
                    if (!String.IsNullOrEmpty(e_Output) && exitCode != 0)
                    {
                        try
                        {
                            log.WriteLog("Excp(Process_Other_SQL_Plugins) - " + e_Output, LOG0, SESSION_LOG, "S");
                        }
                        catch { }
                    }
                    else
                    {
                        if (!IsMySQL)
                        {
                            // pg_dump's tar file is copied over the target path, overwriting it.
                            // The tar is deleted only after the copy is confirmed, and size and
                            // UTC last-write time are then read from the target, not from the tar.
                            if (File.Exists(sNewDBPath))
                            {
                                log.WriteLog("NewDBPath - " + sNewDBPath, LOG3, DEBUG_LOG, "S");
                                log.WriteLog("FilePath  - " + objSQL.FilePath, LOG3, DEBUG_LOG, "S");
                                File.Copy(sNewDBPath, objSQL.FilePath, true);

                                if (File.Exists(objSQL.FilePath))
                                {
                                    if (File.Exists(sNewDBPath))
                                        File.Delete(sNewDBPath);
                                    objSQL.FileSize = new FileInfo(objSQL.FilePath).Length;
                                    objSQL.ModifiedDate = File.GetLastWriteTimeUtc(objSQL.FilePath);
                                    IsFileMoved = true;
                                }
                            }
                        }
                        else
                        {
                            // mysqldump writes straight to the target through --result-file, so
                            // the target's existence is the only check.
                            if (File.Exists(objSQL.FilePath))
                            {
                                objSQL.FileSize = new FileInfo(objSQL.FilePath).Length;
                                objSQL.ModifiedDate = File.GetLastWriteTimeUtc(objSQL.FilePath);
                                IsFileMoved = true;
                            }
                        }
                    }


                    p.Close();
                    p.Dispose();
                }

                // Still false when the run failed or no output file appeared; nothing is then
                // catalogued or handed on.
                if (IsFileMoved == true)
                {
                    // Backup type 4 bypasses the limit check and the catalog and hands the dump
                    // file to process_DrateRel_File_Delimon instead.
                    if (BackupSet_Info.BackupType != 4)
                    {
                        // Limits are checked against the dump's size as just read. A true result
                        // means the file was skipped and has already been logged and audited.
                        if (!LimitExceeded_Filters(sFilepath, objSQL.FileSize))
                        {
                            // IsSQLTempDatabase selects the SQLTDB catalog routine followed by
                            // Update_BTemp_Table; otherwise the plain routine runs and no table
                            // update follows.
                            if (BackupSetUp_INI_Info.IsSQLTempDatabase == true)
                            {
                                Append_Catalog_Other_SQL_Plugins_SQLTDB(objSQL, IsMySQL);
                                Update_BTemp_Table();
                            }
                            else
                            {
                                Append_Catalog_Other_SQL_Plugins(objSQL, IsMySQL);
                            }
                        }
                    }
                    else
                    {
                        process_DrateRel_File_Delimon(objSQL.FilePath);
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception, such as a failed delete, a tool that cannot start or a failed
                // copy, ends the method with one log line and skips the later steps.
                log.WriteLog("Excp(Process_Other_SQL_Plugins) - " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
            }
        }
        #endregion
      
    }
}
