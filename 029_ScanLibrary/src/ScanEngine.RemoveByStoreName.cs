/*
 * Deletes catalog rows that match a set ID, subfolder and store name, where the store name comes
 * from a file name. The target is either a SQL Server temp table or an OLE DB catalog database.
 * The file name is cut to its last path segment and ".zip" is removed to form the store name. The
 * SQL Server branch runs one delete on a fresh connection and returns. The OLE DB branch wraps its
 * delete in nested retry loops driven by error-message text, sleeping MDB_DELAY between attempts.
 * Database exceptions are caught and logged, each ExecuteNonQuery runs under lockthis, and
 * resource, unspecified or lock errors are also stored in sPrep_DBError and passed to
 * WriteBackupErrorinSessioninfo.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Threading;

namespace ScanLibrary
{
    public partial class ScanEngine
    {
        #region Removing Catalog Entry based on Store Name
        /// <summary>
        /// Removes the scan-stage catalog rows for one stored file. Nothing is returned, so a
        /// caller cannot tell whether any row was deleted or the delete failed.
        /// </summary>
        private void RemoveCatalogEntry_StoreName(long lSetID, string sSubFolder, string sFileName)
        {
            clsLog.WriteLog("[Debug-Prep] RemoveCatalogEntry_StoreName - Begin sFileName: " + sFileName, 0, 2);

            #region  Removing State informatino and paths
            try
            {
                // Only a backslash triggers stripping, so "C:\scan\a.zip" becomes "a.zip" while a
                // name using forward slashes is kept whole. If GetFileName throws, the name is
                // left as passed.
                if (sFileName.Contains("\\"))
                {
                    sFileName = System.IO.Path.GetFileName(sFileName);
                }
            }
            catch (Exception) { }
           

            #endregion

            string sSql = String.Empty;
            try
            {
                // The SQL Server path ends with the return below, so the OLE DB retry logic never
                // applies to it.
                if (IsSQLTempDatabase)
                {
                    if (sqlDB.State != ConnectionState.Open)
                    {
                        Initiate_TempDB_Connection();
                    }

                    SqlCommand mySQLCommand = new SqlCommand();

                    // The set ID is a long and is concatenated directly into the text. Subfolder
                    // and store name go in as named parameters, and only rows flagged IsScan = 1
                    // are removed.
                    sSql = @"Delete From [" + SqlTempTableName + @"] Where [SetNameID] = " + lSetID + @" And [SubFolder] = @SubFolder And [IsScan] = 1 And [StoreName] = @StoreName";
                    mySQLCommand.Parameters.AddWithValue("@SubFolder", sSubFolder ?? "");
                    // Replace removes every ".zip" anywhere in the name and is case-sensitive, so
                    // "a.zip" gives "a" but "A.ZIP" is unchanged.
                    mySQLCommand.Parameters.AddWithValue("@StoreName", sFileName.Replace(@".zip", @""));

                    // The query text is logged only when strNpLog is exactly "Prep", "PrepP" or
                    // "True".
                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        clsLog.WriteLog("[Debug-Prep] RemoveCatalogEntry_StoreName - Delete Query = " + sSql.ToString(), 0, 2);
                    }

                    // The delete runs on its own connection built from _ConnString, not on sqlDB,
                    // and that connection is released when the block ends.
                    using (SqlConnection con = new SqlConnection(_ConnString))
                    {
                        con.Open();
                        mySQLCommand.Connection = con;
                        mySQLCommand.CommandText = sSql;

                        try
                        {
                            // Holding lockthis serialises this delete with any other code in the
                            // class that locks the same object.
                            lock (lockthis)
                            {
                                int result = mySQLCommand.ExecuteNonQuery();

                                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                {
                                    clsLog.WriteLog("[Debug-Prep] RemoveCatalogEntry : Qry Result = " + result.ToString(), 0, 2);
                                }

                                mySQLCommand.Dispose();
                            }
                        }
                        catch (Exception ex)
                        {
                            //we are ignoring the sql error here.
                            //But we are checking the connection error and in such case writing the error in
                            //sessioninfo to indicate that the prep operations are failing.
                            if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                // Only these message texts are reported through the session info.
                                // Any other SQL error is just logged and ignored.
                                sPrep_DBError = ex.Message.ToString();
                                WriteBackupErrorinSessioninfo(sPrep_DBError);
                            }
                            clsLog.WriteLog("Excp(RemoveCatalogEntry_StoreName(1)) Ex: " + ex.ToString(), 0, 1);
                        }
                        finally
                        {
                            con.Close();
                            con.Dispose();
                        }
                    }
                    return;
                }

                // The two counters are declared outside both loops, so their counts carry over
                // across retries. The "placed in a state" counter is shared by the inner and outer
                // catch blocks.
                int iDBConnectRetryCount = 0;
                int iDBTempConnectRetryCounter = 0;
                // Each pass of the outer loop builds a new command. A "placed in a state by user"
                // error from the inner loop comes back here through bRetryConnect.
                while (true)
                {
                    try
                    {
                        if (oleDB.State != ConnectionState.Open)
                        {
                            Initiate_TempDB_Connection();
                        }

                        OleDbCommand myOleDBCommand = new OleDbCommand();

                        #region Comment

                        // With IsOneLocation the rows are removed from Catalog, otherwise from
                        // Catalog_Temp. In both cases only rows at ProcessStage '0' or '1' are
                        // deleted.
                        if (IsOneLocation)
                        {
                            sSql = @"Delete From [Catalog] Where SetNameID=" + lSetID + " And SubFolder=? And (ProcessStage='0' OR ProcessStage='1') And StoreName=?";
                        }
                        else
                        {
                            sSql = @"Delete From [Catalog_Temp] Where SetNameID=" + lSetID + " And SubFolder=? And (ProcessStage='0' OR ProcessStage='1') And StoreName=?";
                        }
                        // OLE DB binds "?" markers by position, not by name, so SubFolder must be
                        // added before StoreName to match the order in the SQL.
                        myOleDBCommand.Parameters.AddWithValue("@SubFolder", sSubFolder ?? "");
                        myOleDBCommand.Parameters.AddWithValue("@StoreName", sFileName.Replace(@".zip", @""));

                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("[Debug-Prep] RemoveCatalogEntry_StoreName - Delete Query = " + sSql.ToString(), 0, 2);
                        }

                        bool bRetryConnect = false;
                        // The inner loop retries the same command on lock errors and exits by
                        // break on success, exhaustion or any other error.
                        while (true)
                        {
                            if (oleDB.State != ConnectionState.Open)
                            {
                                Initiate_TempDB_Connection();
                            }

                            try
                            {
                                //Forensic Improvements
                                myOleDBCommand.Connection = oleDB;
                                myOleDBCommand.CommandText = sSql;
                                lock (lockthis)
                                {
                                    int result = myOleDBCommand.ExecuteNonQuery();
                                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                    {
                                        clsLog.WriteLog("[Debug-Prep] RemoveCatalogEntry_StoreName : Qry Result = " + result.ToString(), 0, 2);
                                    }
                                    myOleDBCommand.Dispose();
                                }
                            }
                            catch (Exception ex)
                            {
                                // Errors are matched by lower-cased message text, so a provider
                                // message worded differently takes the generic branch.
                                if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                {
                                    if (iDBConnectRetryCount < MDB_RETRY_COUNT)
                                    {
                                        Thread.Sleep(MDB_DELAY);
                                        ++iDBConnectRetryCount;
                                        bRetryConnect = true;
                                        // Leaving the inner loop with bRetryConnect set makes the
                                        // outer loop rebuild the command and try again.
                                        break;
                                    }
                                    else
                                    {
                                        // Once this counter reaches MDB_RETRY_COUNT, control falls
                                        // into the else branch below, which logs again and stops.
                                        clsLog.WriteLog("Excp(RemoveCatalogEntry_StoreName(DB)) - " + ex.Message.ToString(), 0, 1);
                                    }
                                }

                                if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    if (iDBTempConnectRetryCounter < MDB_RETRY_COUNT)
                                    {
                                        Thread.Sleep(MDB_DELAY);
                                        ++iDBTempConnectRetryCounter;
                                        // The finally block closes and disposes oleDB before this
                                        // continue takes effect, so the next pass reopens it
                                        // through Initiate_TempDB_Connection. If MDB_RETRY_COUNT
                                        // were 3, a lasting lock would give four executions and
                                        // three sleeps before the log and break.
                                        continue;
                                    }
                                    else
                                    {
                                        clsLog.WriteLog("Excp(RemoveCatalogEntry_StoreName(DB)) - " + ex.Message.ToString(), 0, 1);
                                        break;
                                    }
                                }
                                else
                                {
                                    if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error")
                                        || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                    {
                                        sPrep_DBError = ex.Message.ToString();
                                        WriteBackupErrorinSessioninfo(sPrep_DBError);
                                    }
                                    clsLog.WriteLog("Excp(RemoveCatalogEntry_StoreName(3)) Ex: " + ex.ToString(), 0, 1);
                                    break;
                                }
                            }
                            finally
                            {
                                // This runs after every attempt, including success, continue and
                                // break, so oleDB is never left open by this method.
                                oleDB.Close();
                                oleDB.Dispose();
                            }
                            // This is reached only after a successful execute, and it ends the
                            // inner loop.
                            break;
                        }
                        #endregion

                        // Only the "placed in a state" retry sets this flag. Every other exit from
                        // the inner loop also ends the outer loop.
                        if (bRetryConnect)
                        {
                            continue;
                        }
                        break;
                    }
                    catch (Exception excp)
                    {
                        // This catch mostly sees failures outside the inner try, for example
                        // Initiate_TempDB_Connection throwing. It uses the same shared retry
                        // budget as the inner catch.
                        if (excp.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                        {
                            if (iDBConnectRetryCount < MDB_RETRY_COUNT)
                            {
                                Thread.Sleep(MDB_DELAY);
                                ++iDBConnectRetryCount;
                                continue;
                            }
                            else
                            {
                                clsLog.WriteLog("Excp(RemoveCatalogEntry_StoreName(DB)) - " + excp.Message.ToString(), 0, 1);
                            }
                        }
                        else
                        {
                            if (excp.Message.ToString().ToLower().Contains("system resource exceeded") || excp.Message.ToString().ToLower().Contains("unspecified error") 
                                || excp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                sPrep_DBError = excp.Message.ToString();
                                WriteBackupErrorinSessioninfo(sPrep_DBError);
                            }
                            clsLog.WriteLog("Excp(RemoveCatalogEntry_StoreName(4)) Ex: " + excp.ToString(), 0, 1);
                        }
                        // Both a logged error and an exhausted "placed in a state" retry end the
                        // loop here.
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // This catches failures outside the inner handlers, such as opening the connection
                // in the SQL Server branch. They are reported the same way, and the method then
                // returns without throwing.
                if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") 
                    || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                    sPrep_DBError = ex.Message.ToString();
                    WriteBackupErrorinSessioninfo(sPrep_DBError);
                }
                clsLog.WriteLog("Excp(RemoveCatalogEntry_StoreName(5)) Ex: " + ex.ToString(), 0, 1);
            }
        }
        #endregion
    }
}
