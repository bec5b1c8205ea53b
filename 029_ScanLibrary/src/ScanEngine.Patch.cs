/*
 * Writes and reads per-file rows of a Patch table for a backup set. UpdatePatch and InsertPatch
 * each branch on intDBType. With 0 they use the shared OleDb connection oleDB_Main inside a retry
 * loop that retries only lock errors. With 1 they open a new SqlConnection from _ConnString_MainDB
 * for a single attempt. Both look up a catalog ID through GetCatalogID first and run their command
 * while holding lockthis. Exceptions caught here are logged and not rethrown, so a caller sees
 * only a false result. GetPatchDetails loads the current set's rows through getDataforBatch_OLDB.
 */
using System;
using System.Linq;
using Xceed.FileSystem;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data;
using System.Windows.Forms;
using System.Windows;
using System.Security.Cryptography;
using System.Diagnostics;
using System.Threading;
using Xceed.Zip;
using Microsoft.Win32;

namespace ScanLibrary
{
    public partial class ScanEngine
    {
        #region "Prep Streaming"

        /// <summary>
        /// Returns true only when the UPDATE changes at least one row that matches intSetNameID and
        /// the file name. If LastBaseName is empty, only PatchCount is rewritten. Otherwise
        /// CatalogID and BasePatchName are rewritten as well. After a successful update, the temp
        /// copies named by GetPatchName and by LastBaseName are deleted from DRATEREL_TEMPPATH. Any
        /// intDBType other than 0 or 1 skips both branches and returns false.
        /// </summary>
        private bool UpdatePatch(long intSetNameID, string sFileName, string sExtension, string BasePatchName, string LastBaseName, Int32 PatchCount, Int32 PatchStatus, string sFilePathforDrateRel)
        {
            // Stays false for a zero-row update, for any caught failure, and when intDBType
            // matches neither branch.
            bool flagreturn = false;

            if (intDBType == 0)
            {
                // The three values "Prep", "PrepP" and "True" turn on step-by-step debug lines
                // written to the prep log file.
                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                {
                    clsLog.WriteLog("[Debug Prep Mod] - UpdatePatch() - Start", Convert.ToInt32(clsLog.LogLevels.DEBUG_PREP), clsLog.FileName_Prep);
                }
                // The DB log modes time this call with swPrepDB. Stopwatch.Start resumes from the
                // current Elapsed rather than from zero, and the matching Stop sits at the end of
                // this branch.
                if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
                {
                    clsLog.WriteLog("Calling UpdatePatch() => Begin.", Convert.ToInt32(clsLog.LogLevels.EXECBACKUP), clsLog.FileName_Exce);
                    swPrepDB.Start();
                }

                string strExt = string.Empty;
                string strExtTmp = string.Empty;
                // Every '/' is removed, not only a leading one. For example, "/doc/" becomes
                // "doc".
                strExt = sExtension.Replace("/", "");

                long intCatalogID = 0;
                string sPatName = "";
                // The unescaped copies are what the OleDb parameters send, because parameters need
                // no quote doubling. The doubled form of sFileName is what GetCatalogID receives
                // in this branch.
                string sFileNameValue = sFileName;
                string sBasePatchNameValue = BasePatchName;
                // Each single quote is doubled. For example, "it's.txt" becomes "it''s.txt".
                sFileName = sFileName.Replace("'", "''");
                BasePatchName = BasePatchName.Replace("'", "''");
                // This call is not inside a try, so an exception from the lookup leaves
                // UpdatePatch without logging. The ID is written only by the query variant that
                // also sets BasePatchName.
                intCatalogID = GetCatalogID(intSetNameID, sFileName, strExt);
                // With PatchCount 1, sPatName stays empty and no earlier patch file is deleted
                // after the update. For any other count, GetPatchName supplies that file name.
                // Note that the set passed here is the SetID field, not the intSetNameID argument.
                if (PatchCount != 1)
                {
                    sPatName = GetPatchName(SetID, sFilePathforDrateRel, strExt, intCatalogID);
                }

                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                {
                    clsLog.WriteLog("[Debug Prep Mod] - UpdatePatch() - intCatalogID : " + intCatalogID.ToString(), Convert.ToInt32(clsLog.LogLevels.DEBUG_PREP), clsLog.FileName_Prep);
                    clsLog.WriteLog("[Debug Prep Mod] - UpdatePatch() - sPatName : " + sPatName.ToString(), Convert.ToInt32(clsLog.LogLevels.DEBUG_PREP), clsLog.FileName_Prep);
                }

                // This first open attempt is guarded. On failure it only logs, and the loop below
                // calls Initiate_MainDB_Connection again before each attempt.
                try
                {
                    if (oleDB_Main.State != ConnectionState.Open)
                    {
                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("[Debug Prep Mod] - UpdatePatch() - Invoke-Initiate_MainDB_Connection", Convert.ToInt32(clsLog.LogLevels.DEBUG_PREP), clsLog.FileName_Prep);
                        }
                        Initiate_MainDB_Connection();
                    }
                }
                catch (Exception Ex_Main)
                {
                    // The message is lower-cased before matching, so the three phrases match in
                    // any case. A match copies the raw message into sPrep_DBError and records it
                    // in the session info through WriteBackupErrorinSessioninfo. Every exception
                    // is logged either way.
                    if (Ex_Main.Message.ToString().ToLower().Contains("system resource exceeded") || Ex_Main.Message.ToString().ToLower().Contains("unspecified error") || Ex_Main.Message.ToString().ToLower().Contains("could not update; currently locked"))
                    {
                        sPrep_DBError = Ex_Main.Message.ToString();
                        WriteBackupErrorinSessioninfo(sPrep_DBError);
                    }
                    clsLog.WriteLog("[Debug Prep Mod] - UpdatePatch-Ex() - Initiate_MainDB_Connection " + Ex_Main.Message.ToString(), Convert.ToInt32(clsLog.LogLevels.EXCEPTIONS), clsLog.FileName_Exce);
                }

                // The loop makes one first attempt plus up to MDB_RETRY_COUNT retries, each after
                // sleeping MDB_DELAY. For example, a limit of 3 allows at most 4 executions.
                int retryCount = 0;

                // Only the continue statements in the two catch blocks repeat the loop. Success, a
                // zero-row result, or any other failure reaches the break at the bottom after one
                // pass.
                while (true)
                {
                    // The finally block below closes and disposes oleDB_Main after every attempt,
                    // so each retry pass must reopen it here. This call sits outside the try, so
                    // an exception from it leaves the method.
                    if (oleDB_Main.State != ConnectionState.Open)
                    {
                        Initiate_MainDB_Connection();
                    }

                    try
                    {
                        string strQry = string.Empty;
                        OleDbCommand objSqlCommand = new OleDbCommand();

                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("[Debug Prep Mod] - UpdatePatch() - strExtension[1] :" + strExt.ToString(), Convert.ToInt32(clsLog.LogLevels.DEBUG_PREP), clsLog.FileName_Prep);
                        }

                        // Keeps at most the first three characters. For example, "docx" gives
                        // "doc" and "gz" stays "gz". The result feeds only the debug log line
                        // below.
                        if (strExt.Length > 3)
                        {
                            strExtTmp = strExt.Substring(0, 3).ToString();
                        }
                        else
                        {
                            strExtTmp = strExt.ToString();
                        }

                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("[Debug Prep Mod] - UpdatePatch() - strExt[2] :" + strExtTmp.ToString(), Convert.ToInt32(clsLog.LogLevels.DEBUG_PREP), clsLog.FileName_Prep);
                            clsLog.WriteLog("[Debug Prep Mod] - UpdatePatch() - strExtension[2] :" + strExt.ToString(), Convert.ToInt32(clsLog.LogLevels.DEBUG_PREP), clsLog.FileName_Prep);
                        }

                        // An empty or null LastBaseName selects the count-only update. Any other
                        // value also rewrites CatalogID and BasePatchName.
                        if (String.IsNullOrEmpty(LastBaseName))
                        {
                            // OleDb binds '?' placeholders by position and ignores the parameter
                            // names. The numeric values are concatenated straight into the text.
                            // For example, set 12 and count 3 give "... PatchCount = 3 Where
                            // [SetNameID] = 12 and FileName = ?".
                            strQry = "Update [Patch] Set PatchCount = " + PatchCount.ToString() + " Where [SetNameID] = " + intSetNameID.ToString() +
                                    " and FileName = ?";
                            objSqlCommand.Parameters.AddWithValue("@FileName", sFileNameValue);
                        }
                        else
                        {
                            strQry = "Update [Patch] Set CatalogID = " + intCatalogID.ToString() + ", BasePatchName = ?, PatchCount = " + PatchCount.ToString() + " Where [SetNameID] = " + intSetNameID.ToString() +
                                    " and FileName = ?";
                            // This order must stay BasePatchName then FileName, because that is
                            // the order in which the two '?' placeholders appear in the query.
                            objSqlCommand.Parameters.AddWithValue("@BasePatchName", sBasePatchNameValue);
                            objSqlCommand.Parameters.AddWithValue("@FileName", sFileNameValue);
                        }

                        objSqlCommand.Connection = oleDB_Main;
                        objSqlCommand.CommandText = strQry;
                        objSqlCommand.CommandTimeout = intCommandTimeOut;

                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("[Debug Prep Mod] - UpdatePatch() - Query = " + strQry, Convert.ToInt32(clsLog.LogLevels.DEBUG_PREP), clsLog.FileName_Prep);
                        }

                        try
                        {
                            // Holding lockthis makes this execution and the file deletions that
                            // follow one step, so they cannot run in parallel with other code that
                            // locks the same object.
                            lock (lockthis)
                            {
                                int status = objSqlCommand.ExecuteNonQuery();
                                objSqlCommand.Dispose();

                                // status is the number of affected rows. Zero means no row matched
                                // SetNameID and FileName; the method then returns false and
                                // deletes nothing.
                                if (status > 0)
                                {
                                    flagreturn = true;
                                    if (!string.IsNullOrEmpty(sPatName))
                                    {
                                        // Each path joins DRATEREL_TEMPPATH, through AppendBS,
                                        // with the bare name returned by GetPatchName.
                                        DelFileAndFolder(AppendBS(DRATEREL_TEMPPATH) + sPatName);
                                    }
                                    if (!string.IsNullOrEmpty(LastBaseName))
                                    {
                                        DelFileAndFolder(AppendBS(DRATEREL_TEMPPATH) + LastBaseName);
                                    }
                                }
                            }
                        }
                        catch (Exception Ex_db_main)
                        {
                            if (Ex_db_main.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                if (retryCount < MDB_RETRY_COUNT)
                                {
                                    Thread.Sleep(MDB_DELAY);
                                    retryCount++;
                                    continue;
                                }
                                // Once the retries are used up, the lock error is only logged.
                                // Control falls through to the break, and the method returns
                                // false.
                                clsLog.WriteLog("Excp(UpdatePatch(DB)) - " + Ex_db_main.Message.ToString(), Convert.ToInt32(clsLog.LogLevels.EXCEPTIONS), clsLog.FileName_Exce);
                            }
                            else
                            {
                                if (Ex_db_main.Message.ToString().ToLower().Contains("system resource exceeded") || Ex_db_main.Message.ToString().ToLower().Contains("unspecified error") || Ex_db_main.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    sPrep_DBError = Ex_db_main.Message.ToString();
                                    WriteBackupErrorinSessioninfo(sPrep_DBError);
                                }
                                clsLog.WriteLog("[Debug Prep Mod] - UpdatePatch() - ExecuteNonQuery Ex = " + Ex_db_main.Message.ToString(), Convert.ToInt32(clsLog.LogLevels.EXCEPTIONS), clsLog.FileName_Exce);
                            }
                        }
                        finally
                        {
                            // This runs after every attempt, including successful ones. It leaves
                            // oleDB_Main closed for whichever caller uses it next, and that caller
                            // depends on the state checks that reopen it.
                            oleDB_Main.Close();
                            oleDB_Main.Dispose();
                        }

                    }
                    catch (Exception Ex_Main)
                    {
                        // This outer catch sees failures raised while building or binding the
                        // command, outside the inner try. It applies the same lock-retry rule and
                        // shares the same retryCount.
                        if (Ex_Main.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            if (retryCount < MDB_RETRY_COUNT)
                            {
                                Thread.Sleep(MDB_DELAY);
                                retryCount++;
                                continue;
                            }
                            clsLog.WriteLog("[Debug] UpdatePatch(DB) - Qry Ex = " + Ex_Main.ToString(), Convert.ToInt32(clsLog.LogLevels.EXCEPTIONS), clsLog.FileName_Exce);
                        }
                        else
                        {
                            if (Ex_Main.Message.ToString().ToLower().Contains("system resource exceeded") || Ex_Main.Message.ToString().ToLower().Contains("unspecified error") || Ex_Main.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                sPrep_DBError = Ex_Main.Message.ToString();
                                WriteBackupErrorinSessioninfo(sPrep_DBError);
                            }
                            clsLog.WriteLog("[Debug] UpdatePatch() - Qry Ex = " + Ex_Main.ToString(), Convert.ToInt32(clsLog.LogLevels.EXCEPTIONS), clsLog.FileName_Exce);
                        }
                    }
                    // This break is reached after any pass that does not continue, so it ends the
                    // loop on success and on final failure alike.
                    break;
                }//End - while (true)

                // Stops the timer and logs the elapsed time formatted by
                // FormattedTimeFromMilliSecond. Because the timer only resumes on Start, this
                // figure covers every timed span so far.
                if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
                {
                    swPrepDB.Stop();
                    string duration = FormattedTimeFromMilliSecond(swPrepDB.Elapsed);
                    clsLog.WriteLog("UpdatePatch() => swPrepDB : " + duration, Convert.ToInt32(clsLog.LogLevels.EXECBACKUP), clsLog.FileName_Exce);
                    clsLog.WriteLog("UpdatePatch() => End.", Convert.ToInt32(clsLog.LogLevels.EXECBACKUP), clsLog.FileName_Exce);
                    clsLog.WriteLog(" ", Convert.ToInt32(clsLog.LogLevels.EXECBACKUP), clsLog.FileName_Exce);
                }
            }
            else if (intDBType == 1)
            {
                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                {
                    clsLog.WriteLog("[Debug Prep Mod] - UpdatePatch() - Start", Convert.ToInt32(clsLog.LogLevels.DEBUG_PREP), clsLog.FileName_Prep);
                }
                if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
                {
                    clsLog.WriteLog("Calling UpdatePatch() => Begin.", Convert.ToInt32(clsLog.LogLevels.EXECBACKUP), clsLog.FileName_Exce);
                    swPrepDB.Start();
                }

                string strExt = string.Empty;
                string strExtTmp = string.Empty;
                strExt = sExtension.Replace("/", "");

                long intCatalogID = 0;
                string sPatName = "";
                // As in the other branch, the lookup is outside any try, so its exceptions leave
                // the method.
                intCatalogID = GetCatalogID(intSetNameID, sFileName, strExt);
                if (PatchCount != 1)
                {
                    sPatName = GetPatchName(SetID, sFilePathforDrateRel, strExt, intCatalogID);
                }


                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                {
                    clsLog.WriteLog("[Debug Prep Mod] - UpdatePatch() - intCatalogID : " + intCatalogID.ToString(), Convert.ToInt32(clsLog.LogLevels.DEBUG_PREP), clsLog.FileName_Prep);
                    clsLog.WriteLog("[Debug Prep Mod] - UpdatePatch() - sPatName : " + sPatName.ToString(), Convert.ToInt32(clsLog.LogLevels.DEBUG_PREP), clsLog.FileName_Prep);
                }

                #region "MS SQL Insert Code"
                try
                {
                    string strQry = string.Empty;
                    SqlCommand objSqlCommand = new SqlCommand();

                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        clsLog.WriteLog("[Debug Prep Mod] - UpdatePatch() - strExtension[1] :" + strExt.ToString(), Convert.ToInt32(clsLog.LogLevels.DEBUG_PREP), clsLog.FileName_Prep);
                    }

                    if (strExt.Length > 3)
                    {
                        strExtTmp = strExt.Substring(0, 3).ToString();
                    }
                    else
                    {
                        strExtTmp = strExt.ToString();
                    }

                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        clsLog.WriteLog("[Debug Prep Mod] - UpdatePatch() - strExt[2] :" + strExtTmp.ToString(), Convert.ToInt32(clsLog.LogLevels.DEBUG_PREP), clsLog.FileName_Prep);
                        clsLog.WriteLog("[Debug Prep Mod] - UpdatePatch() - strExtension[2] :" + strExt.ToString(), Convert.ToInt32(clsLog.LogLevels.DEBUG_PREP), clsLog.FileName_Prep);
                    }

                    if (String.IsNullOrEmpty(LastBaseName))
                    {
                        // SqlClient binds by name, so "@FileName" in the text must match the
                        // parameter name added below. The order of the parameters does not matter.
                        strQry = "Update [Patch] Set PatchCount = " + PatchCount.ToString() + " Where [SetNameID] = " + intSetNameID.ToString() +
                                " and [FileName] = @FileName";
                        objSqlCommand.Parameters.AddWithValue("@FileName", sFileName);
                    }
                    else
                    {
                        strQry = "Update [Patch] Set CatalogID = " + intCatalogID.ToString() + ", BasePatchName = @BasePatchName, PatchCount = " + PatchCount.ToString() + " Where [SetNameID] = " + intSetNameID.ToString() +
                                " and [FileName] = @FileName";
                        objSqlCommand.Parameters.AddWithValue("@BasePatchName", BasePatchName);
                        objSqlCommand.Parameters.AddWithValue("@FileName", sFileName);
                    }

                    // Each call opens its own connection from _ConnString_MainDB. The finally
                    // block closes it, and the using block then disposes it again.
                    using (SqlConnection connectiondb = new SqlConnection(_ConnString_MainDB))
                    {
                        // If Open fails, control goes to the outer catch, the command never runs,
                        // and the method returns false.
                        connectiondb.Open();

                        objSqlCommand.Connection = connectiondb;
                        objSqlCommand.CommandText = strQry;
                        objSqlCommand.CommandTimeout = intCommandTimeOut;

                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("[Debug Prep Mod] - UpdatePatch() - Query = " + strQry, Convert.ToInt32(clsLog.LogLevels.DEBUG_PREP), clsLog.FileName_Prep);
                        }

                        try
                        {

                            // The command runs under the same lockthis used by the OleDb branch.
                            // The temp-file cleanup after a successful update happens inside the
                            // lock.
                            lock (lockthis)
                            {
                                int status = objSqlCommand.ExecuteNonQuery();
                                objSqlCommand.Dispose();

                                if (status > 0)
                                {
                                    flagreturn = true;
                                    if (!string.IsNullOrEmpty(sPatName))
                                    {
                                        DelFileAndFolder(AppendBS(DRATEREL_TEMPPATH) + sPatName);
                                    }
                                    if (!string.IsNullOrEmpty(LastBaseName))
                                    {
                                        DelFileAndFolder(AppendBS(DRATEREL_TEMPPATH) + LastBaseName);
                                    }
                                }
                            }

                        }
                        catch (Exception Ex_db)
                        {
                            // There is no retry here: a lock error is classified and logged once,
                            // like any other error.
                            if (Ex_db.Message.ToString().ToLower().Contains("system resource exceeded") || Ex_db.Message.ToString().ToLower().Contains("unspecified error") || Ex_db.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                sPrep_DBError = Ex_db.Message.ToString();
                                WriteBackupErrorinSessioninfo(sPrep_DBError);
                            }
                            clsLog.WriteLog("[Debug Prep Mod] - UpdatePatch() - ExecuteNonQuery Ex = " + Ex_db.Message.ToString(), Convert.ToInt32(clsLog.LogLevels.EXCEPTIONS), clsLog.FileName_Exce);
                        }
                        finally
                        {
                            connectiondb.Close();
                            connectiondb.Dispose();
                        }
                    }//End - Using - connectiondb

                }
                catch (Exception Ex_Main)
                {
                    if (Ex_Main.Message.ToString().ToLower().Contains("system resource exceeded") || Ex_Main.Message.ToString().ToLower().Contains("unspecified error") || Ex_Main.Message.ToString().ToLower().Contains("could not update; currently locked"))
                    {
                        sPrep_DBError = Ex_Main.Message.ToString();
                        WriteBackupErrorinSessioninfo(sPrep_DBError);
                    }
                    clsLog.WriteLog("[Debug] UpdatePatch() - Qry Ex = " + Ex_Main.ToString(), Convert.ToInt32(clsLog.LogLevels.EXCEPTIONS), clsLog.FileName_Exce);
                }
                #endregion

                if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
                {
                    swPrepDB.Stop();
                    string duration = FormattedTimeFromMilliSecond(swPrepDB.Elapsed);
                    clsLog.WriteLog("UpdatePatch() => swPrepDB : " + duration, Convert.ToInt32(clsLog.LogLevels.EXECBACKUP), clsLog.FileName_Exce);
                    clsLog.WriteLog("UpdatePatch() => End.", Convert.ToInt32(clsLog.LogLevels.EXECBACKUP), clsLog.FileName_Exce);
                    clsLog.WriteLog(" ", Convert.ToInt32(clsLog.LogLevels.EXECBACKUP), clsLog.FileName_Exce);
                }

            }

            return flagreturn;
        }

        /// <summary>
        /// Adds one Patch row with the set ID, catalog ID, file name, base patch name, count and
        /// status. Returns true when the insert reports at least one affected row. Unlike
        /// UpdatePatch, a failed catalog lookup is caught, and the insert then proceeds with
        /// CatalogID 0. No temp files are deleted here.
        /// </summary>
        private bool InsertPatch(long intSetNameID, string sFileName, string sExtension, string BasePatchName, string LastBaseName, Int32 PatchCount, Int32 PatchStatus, string sFilePathforDrateRel)
        {
            bool flagreturn = false;

            if (intDBType == 0)
            {
                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                {
                    clsLog.WriteLog("[Debug Prep Mod] - InsertPatch() - Start", Convert.ToInt32(clsLog.LogLevels.DEBUG_PREP), clsLog.FileName_Prep);
                }
                if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
                {
                    clsLog.WriteLog("Calling InsertPatch() => Begin.", Convert.ToInt32(clsLog.LogLevels.EXECBACKUP), clsLog.FileName_Exce);
                    swPrepDB.Start();
                }

                string strExt = string.Empty;
                string strExtTmp = string.Empty;
                // Removes every '/' from the extension, the same way UpdatePatch does.
                strExt = sExtension.Replace("/", "");

                long intCatalogID = 0;
                // If GetCatalogID throws, intCatalogID keeps its initial 0. That 0 is then written
                // into the row instead of the insert being aborted.
                try
                {
                    intCatalogID = GetCatalogID(intSetNameID, sFileName, strExt);
                }
                catch (Exception Ex1_db)
                {
                    if (Ex1_db.Message.ToString().ToLower().Contains("system resource exceeded") || Ex1_db.Message.ToString().ToLower().Contains("unspecified error") || Ex1_db.Message.ToString().ToLower().Contains("could not update; currently locked"))
                    {
                        sPrep_DBError = Ex1_db.Message.ToString();
                        WriteBackupErrorinSessioninfo(sPrep_DBError);
                    }
                    clsLog.WriteLog("[Debug Prep Mod] - InsertPatch() - Exc --> GetCatalogID() : " + Ex1_db.Message.ToString(), Convert.ToInt32(clsLog.LogLevels.EXCEPTIONS), clsLog.FileName_Exce);
                }

                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                {
                    clsLog.WriteLog("[Debug Prep Mod] - InsertPatch() - intCatalogID : " + intCatalogID.ToString(), Convert.ToInt32(clsLog.LogLevels.DEBUG_PREP), clsLog.FileName_Prep);
                }

                // This open attempt only logs on failure; the loop below tries to open the
                // connection again before executing.
                try
                {
                    if (oleDB_Main.State != ConnectionState.Open)
                    {
                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("[Debug Prep Mod] - InsertPatch() - Invoke-Initiate_MainDB_Connection", Convert.ToInt32(clsLog.LogLevels.DEBUG_PREP), clsLog.FileName_Prep);
                        }
                        Initiate_MainDB_Connection();
                    }
                }
                catch (Exception Ex_Main)
                {
                    if (Ex_Main.Message.ToString().ToLower().Contains("system resource exceeded") || Ex_Main.Message.ToString().ToLower().Contains("unspecified error") || Ex_Main.Message.ToString().ToLower().Contains("could not update; currently locked"))
                    {
                        sPrep_DBError = Ex_Main.Message.ToString();
                        WriteBackupErrorinSessioninfo(sPrep_DBError);
                    }
                    clsLog.WriteLog("[Debug Prep Mod] - InsertPatch-Ex() - Initiate_MainDB_Connection " + Ex_Main.Message.ToString(), Convert.ToInt32(clsLog.LogLevels.EXCEPTIONS), clsLog.FileName_Exce);
                }

                // The retry budget matches UpdatePatch: one attempt plus up to MDB_RETRY_COUNT
                // retries on lock errors, each after MDB_DELAY.
                int retryCount = 0;

                while (true)
                {
                    // The connection must be reopened on each pass, because the finally block
                    // below closes and disposes it after every attempt.
                    if (oleDB_Main.State != ConnectionState.Open)
                    {
                        Initiate_MainDB_Connection();
                    }

                    try
                    {
                        string strQry = string.Empty;
                        OleDbCommand objSqlCommand = new OleDbCommand();

                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("[Debug Prep Mod] - InsertPatch() - strExtension[1] :" + strExt.ToString(), Convert.ToInt32(clsLog.LogLevels.EXECBACKUP), clsLog.FileName_Prep);
                        }

                        if (strExt.Length > 3)
                        {
                            strExtTmp = strExt.Substring(0, 3).ToString();
                        }
                        else
                        {
                            strExtTmp = strExt.ToString();
                        }

                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("[Debug Prep Mod] - InsertPatch() - strExt[2] :" + strExtTmp.ToString(), Convert.ToInt32(clsLog.LogLevels.EXECBACKUP), clsLog.FileName_Prep);
                            clsLog.WriteLog("[Debug Prep Mod] - InsertPatch() - strExtension[2] :" + strExt.ToString(), Convert.ToInt32(clsLog.LogLevels.EXECBACKUP), clsLog.FileName_Prep);
                        }

                        // The numbers are concatenated into the text and the two strings go
                        // through '?' placeholders. For example, set 12, catalog 40, count 1 and
                        // status 0 give "Values (12, 40, ?, ?, 1, 0)".
                        strQry = "INSERT INTO [Patch] ([SetNameID], [CatalogID], [FileName], [BasePatchName], [PatchCount], [PatchStatus]) Values (" +
                                intSetNameID + ", " + intCatalogID + ", ?, ?, " + PatchCount + ", " + PatchStatus + ")";
                        // The parameters bind by position, so FileName must be added before
                        // BasePatchName, matching the column order. The name is passed exactly as
                        // received, with no quote doubling.
                        objSqlCommand.Parameters.AddWithValue("@FileName", sFileName);
                        objSqlCommand.Parameters.AddWithValue("@BasePatchName", BasePatchName);

                        objSqlCommand.Connection = oleDB_Main;
                        objSqlCommand.CommandText = strQry;
                        objSqlCommand.CommandTimeout = intCommandTimeOut;

                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("[Debug Prep Mod] - InsertPatch() - Query = " + strQry, Convert.ToInt32(clsLog.LogLevels.EXECBACKUP), clsLog.FileName_Prep);
                        }

                        try
                        {
                            lock (lockthis)
                            {
                                // Holding lockthis keeps this insert from running in parallel with
                                // the update path or any other code that locks the same object.
                                int status = objSqlCommand.ExecuteNonQuery();
                                objSqlCommand.Dispose();

                                if (status > 0)
                                {
                                    flagreturn = true;
                                }
                            }
                        }
                        catch (Exception Ex_db_main)
                        {
                            // A lock error is retried after a pause. The finally block runs before
                            // the continue takes effect, so the next pass finds the connection
                            // closed and reopens it.
                            if (Ex_db_main.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                if (retryCount < MDB_RETRY_COUNT)
                                {
                                    Thread.Sleep(MDB_DELAY);
                                    retryCount++;
                                    continue;
                                }
                                clsLog.WriteLog("[Debug Prep Mod] - InsertPatch(DB) - ExecuteNonQuery Ex = " + Ex_db_main.Message.ToString(), Convert.ToInt32(clsLog.LogLevels.EXCEPTIONS), clsLog.FileName_Exce);
                            }
                            else
                            {
                                if (Ex_db_main.Message.ToString().ToLower().Contains("system resource exceeded") || Ex_db_main.Message.ToString().ToLower().Contains("unspecified error") || Ex_db_main.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    sPrep_DBError = Ex_db_main.Message.ToString();
                                    WriteBackupErrorinSessioninfo(sPrep_DBError);
                                }
                                clsLog.WriteLog("[Debug Prep Mod] - InsertPatch() - ExecuteNonQuery Ex = " + Ex_db_main.Message.ToString(), Convert.ToInt32(clsLog.LogLevels.EXCEPTIONS), clsLog.FileName_Exce);
                            }
                        }
                        finally
                        {
                            // Closes and disposes the shared connection after each attempt,
                            // whether it succeeded or failed.
                            oleDB_Main.Close();
                            oleDB_Main.Dispose();
                        }

                    }
                    catch (Exception Ex_Main)
                    {
                        // Exceptions from building the command land here. Lock errors are retried
                        // under the same counter as the inner catch.
                        if (Ex_Main.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            if (retryCount < MDB_RETRY_COUNT)
                            {
                                Thread.Sleep(MDB_DELAY);
                                retryCount++;
                                continue;
                            }
                            clsLog.WriteLog("[Debug] InsertPatch() - Qry Ex = " + Ex_Main.ToString(), Convert.ToInt32(clsLog.LogLevels.EXCEPTIONS), clsLog.FileName_Exce);
                        }
                        else
                        {
                            if (Ex_Main.Message.ToString().ToLower().Contains("system resource exceeded") || Ex_Main.Message.ToString().ToLower().Contains("unspecified error") || Ex_Main.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                sPrep_DBError = Ex_Main.Message.ToString();
                                WriteBackupErrorinSessioninfo(sPrep_DBError);
                            }
                            clsLog.WriteLog("[Debug] InsertPatch() - Qry Ex = " + Ex_Main.ToString(), Convert.ToInt32(clsLog.LogLevels.EXCEPTIONS), clsLog.FileName_Exce);
                        }
                    }
                    // Ends the loop after any pass that did not continue.
                    break;
                }//End - while (true)

                if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
                {
                    swPrepDB.Stop();
                    string duration = FormattedTimeFromMilliSecond(swPrepDB.Elapsed);
                    clsLog.WriteLog("InsertPatch() => swPrepDB : " + duration, Convert.ToInt32(clsLog.LogLevels.EXECBACKUP), clsLog.FileName_Exce);
                    clsLog.WriteLog("InsertPatch() => End.", Convert.ToInt32(clsLog.LogLevels.EXECBACKUP), clsLog.FileName_Exce);
                    clsLog.WriteLog(" ", Convert.ToInt32(clsLog.LogLevels.EXECBACKUP), clsLog.FileName_Exce);
                }

            }
            else if (intDBType == 1)
            {
                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                {
                    clsLog.WriteLog("[Debug Prep Mod] - InsertPatch() - Start", Convert.ToInt32(clsLog.LogLevels.DEBUG_PREP), clsLog.FileName_Prep);
                }
                if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
                {
                    clsLog.WriteLog("Calling InsertPatch() => Begin.", Convert.ToInt32(clsLog.LogLevels.EXECBACKUP), clsLog.FileName_Exce);
                    swPrepDB.Start();
                }

                string strExt = string.Empty;
                string strExtTmp = string.Empty;
                strExt = sExtension.Replace("/", "");

                long intCatalogID = 0;
                // As in the OleDb branch, a lookup failure leaves intCatalogID at 0 and the insert
                // still runs.
                try
                {
                    intCatalogID = GetCatalogID(intSetNameID, sFileName, strExt);
                }
                catch (Exception Ex1_db)
                {
                    if (Ex1_db.Message.ToString().ToLower().Contains("system resource exceeded") || Ex1_db.Message.ToString().ToLower().Contains("unspecified error") || Ex1_db.Message.ToString().ToLower().Contains("could not update; currently locked"))
                    {
                        sPrep_DBError = Ex1_db.Message.ToString();
                        WriteBackupErrorinSessioninfo(sPrep_DBError);
                    }
                    clsLog.WriteLog("[Debug Prep Mod] - InsertPatch() - Exc --> GetCatalogID() : " + Ex1_db.Message.ToString(), Convert.ToInt32(clsLog.LogLevels.EXCEPTIONS), clsLog.FileName_Exce);
                }

                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                {
                    clsLog.WriteLog("[Debug Prep Mod] - InsertPatch() - intCatalogID : " + intCatalogID.ToString(), Convert.ToInt32(clsLog.LogLevels.DEBUG_PREP), clsLog.FileName_Prep);
                }

                #region "MS SQL Insert Code"
                try
                {
                    string strQry = string.Empty;
                    SqlCommand objSqlCommand = new SqlCommand();

                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        clsLog.WriteLog("[Debug Prep Mod] - InsertPatch() - strExtension[1] :" + strExt.ToString(), Convert.ToInt32(clsLog.LogLevels.EXECBACKUP), clsLog.FileName_Prep);
                    }

                    if (strExt.Length > 3)
                    {
                        strExtTmp = strExt.Substring(0, 3).ToString();
                    }
                    else
                    {
                        strExtTmp = strExt.ToString();
                    }

                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        clsLog.WriteLog("[Debug Prep Mod] - InsertPatch() - strExt[2] :" + strExtTmp.ToString(), Convert.ToInt32(clsLog.LogLevels.EXECBACKUP), clsLog.FileName_Prep);
                        clsLog.WriteLog("[Debug Prep Mod] - InsertPatch() - strExtension[2] :" + strExt.ToString(), Convert.ToInt32(clsLog.LogLevels.EXECBACKUP), clsLog.FileName_Prep);
                    }

                    // The placeholders are named, so SqlClient matches "@FileName" and
                    // "@BasePatchName" by name rather than by position.
                    strQry = "INSERT INTO [Patch] ([SetNameID], [CatalogID], [FileName], [BasePatchName], [PatchCount], [PatchStatus]) Values (" +
                                intSetNameID + ", " + intCatalogID + ", @FileName, @BasePatchName, " + PatchCount + ", " + PatchStatus + ")";
                    objSqlCommand.Parameters.AddWithValue("@FileName", sFileName);
                    objSqlCommand.Parameters.AddWithValue("@BasePatchName", BasePatchName);

                    // A failure in Open is caught by the outer catch, and the method then returns
                    // false.
                    using (SqlConnection connectiondb = new SqlConnection(_ConnString_MainDB))
                    {
                        connectiondb.Open();

                        objSqlCommand.Connection = connectiondb;
                        objSqlCommand.CommandText = strQry;
                        objSqlCommand.CommandTimeout = intCommandTimeOut;

                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("[Debug Prep Mod] - InsertPatch() - Query = " + strQry, Convert.ToInt32(clsLog.LogLevels.EXECBACKUP), clsLog.FileName_Prep);
                        }

                        try
                        {

                            // Serializes the insert with the other executions in this class that
                            // lock lockthis.
                            lock (lockthis)
                            {
                                int status = objSqlCommand.ExecuteNonQuery();
                                objSqlCommand.Dispose();

                                if (status > 0)
                                {
                                    flagreturn = true;
                                }
                            }

                        }
                        catch (Exception Ex_db)
                        {
                            // Any failure is classified and logged once; this path has no lock
                            // retry.
                            if (Ex_db.Message.ToString().ToLower().Contains("system resource exceeded") || Ex_db.Message.ToString().ToLower().Contains("unspecified error") || Ex_db.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                sPrep_DBError = Ex_db.Message.ToString();
                                WriteBackupErrorinSessioninfo(sPrep_DBError);
                            }
                            clsLog.WriteLog("[Debug Prep Mod] - InsertPatch() - ExecuteNonQuery Ex = " + Ex_db.Message.ToString(), Convert.ToInt32(clsLog.LogLevels.EXCEPTIONS), clsLog.FileName_Exce);
                        }
                        finally
                        {
                            connectiondb.Close();
                            connectiondb.Dispose();
                        }
                    }//End - Using - connectiondb

                }
                catch (Exception Ex_Main)
                {
                    if (Ex_Main.Message.ToString().ToLower().Contains("system resource exceeded") || Ex_Main.Message.ToString().ToLower().Contains("unspecified error") || Ex_Main.Message.ToString().ToLower().Contains("could not update; currently locked"))
                    {
                        sPrep_DBError = Ex_Main.Message.ToString();
                        WriteBackupErrorinSessioninfo(sPrep_DBError);
                    }
                    clsLog.WriteLog("[Debug] InsertPatch() - Qry Ex = " + Ex_Main.ToString(), Convert.ToInt32(clsLog.LogLevels.EXCEPTIONS), clsLog.FileName_Exce);
                }
                #endregion

                if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
                {
                    swPrepDB.Stop();
                    string duration = FormattedTimeFromMilliSecond(swPrepDB.Elapsed);
                    clsLog.WriteLog("InsertPatch() => swPrepDB : " + duration, Convert.ToInt32(clsLog.LogLevels.EXECBACKUP), clsLog.FileName_Exce);
                    clsLog.WriteLog("InsertPatch() => End.", Convert.ToInt32(clsLog.LogLevels.EXECBACKUP), clsLog.FileName_Exce);
                    clsLog.WriteLog(" ", Convert.ToInt32(clsLog.LogLevels.EXECBACKUP), clsLog.FileName_Exce);
                }

            }

            return flagreturn;
        }

        /// <summary>
        /// Reads the Patch rows for the set in the SetID field. When IsSQLTempDatabase is false, it
        /// builds an OleDb connection string for the database file at DBPath_MDB and DBName_MDB.
        /// That string is also saved in sActiveTempDBConnString. The rows are then loaded through
        /// getDataforBatch_OLDB. Failures are logged, and the empty table is returned instead.
        /// </summary>
        private DataTable GetPatchDetails()
        {

            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
            {
                clsLog.WriteLog("[Debug-Prep] - GetPatchDetails() Begin ", Convert.ToInt32(clsLog.LogLevels.EXECBACKUP), clsLog.FileName_Prep);
            }
            if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
            {
                clsLog.WriteLog("Calling GetPatchDetails() => Begin.", Convert.ToInt32(clsLog.LogLevels.EXECBACKUP), clsLog.FileName_Exce);
                swPrepDB.Start();
            }

            string sBatchConnStringMDB = "";
            string strQry = string.Empty;
            // This empty table is what comes back if loading the rows throws.
            DataTable objDT = new DataTable();

            if (IsSQLTempDatabase)
            {
                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                {
                    clsLog.WriteLog("[Debug-Prep] - GetPatchDetails - Invoke", Convert.ToInt32(clsLog.LogLevels.EXECBACKUP), clsLog.FileName_Prep);
                    clsLog.WriteLog("[Debug-Prep] - GetPatchDetails - sBatchConnSQLStringMDB = " + sActiveSQLTempDBConnString.ToString(), Convert.ToInt32(clsLog.LogLevels.EXECBACKUP), clsLog.FileName_Prep);
                }
            }
            else
            {
                try
                {
                    // The folder and file name are joined through AppendBS. The same string is
                    // kept in the shared sActiveTempDBConnString field.
                    sBatchConnStringMDB = "Provider=Microsoft.Jet.Oledb.4.0; Data Source=" + AppendBS(DBPath_MDB) + DBName_MDB + "; Mode=16";
                    sActiveTempDBConnString = sBatchConnStringMDB;
                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        clsLog.WriteLog("[Debug-Prep] - GetPatchDetails - Invoke", Convert.ToInt32(clsLog.LogLevels.EXECBACKUP), clsLog.FileName_Prep);
                        clsLog.WriteLog("[Debug-Prep] - GetPatchDetails - sBatchConnStringMDB = " + sBatchConnStringMDB.ToString(), Convert.ToInt32(clsLog.LogLevels.EXECBACKUP), clsLog.FileName_Prep);
                    }
                }
                catch (Exception Ex1_db)
                {
                    if (Ex1_db.Message.ToString().ToLower().Contains("system resource exceeded") || Ex1_db.Message.ToString().ToLower().Contains("unspecified error") || Ex1_db.Message.ToString().ToLower().Contains("could not update; currently locked"))
                    {
                        sPrep_DBError = Ex1_db.Message.ToString();
                        WriteBackupErrorinSessioninfo(sPrep_DBError);
                    }
                    clsLog.WriteLog("[Debug] GetPatchDetails() - Qry Ex = " + Ex1_db.ToString(), Convert.ToInt32(clsLog.LogLevels.EXCEPTIONS), clsLog.FileName_Exce);
                }
            }

            try
            {
                if (IsSQLTempDatabase)
                {
                    strQry = "SELECT * FROM [Patch] WHERE SetNameID = " + SetID;
                    return objDT;
                }
                else
                {
                    // Selects every column of every row whose SetNameID equals the SetID field.
                    // getDataforBatch_OLDB receives "Patch" as the table name along with the
                    // connection string built above.
                    strQry = "SELECT * FROM [Patch] WHERE SetNameID = " + SetID.ToString();
                    objDT = getDataforBatch_OLDB(strQry, "Patch", sBatchConnStringMDB);
                }
            }
            catch (Exception Ex1_db)
            {
                // On failure objDT keeps the empty table created at the start of the method, so
                // callers get zero rows rather than an exception.
                if (Ex1_db.Message.ToString().ToLower().Contains("system resource exceeded") || Ex1_db.Message.ToString().ToLower().Contains("unspecified error") || Ex1_db.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                    sPrep_DBError = Ex1_db.Message.ToString();
                    WriteBackupErrorinSessioninfo(sPrep_DBError);
                }
                clsLog.WriteLog("[Debug] GetPatchDetails() - Qry Ex. = " + Ex1_db.ToString(), Convert.ToInt32(clsLog.LogLevels.EXCEPTIONS), clsLog.FileName_Exce);
            }

            // Stops the shared timer and logs its formatted elapsed time for the DB log modes.
            if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
            {
                swPrepDB.Stop();
                string duration = FormattedTimeFromMilliSecond(swPrepDB.Elapsed);
                clsLog.WriteLog("GetPatchDetails() => swPrepDB : " + duration, Convert.ToInt32(clsLog.LogLevels.EXECBACKUP), clsLog.FileName_Exce);
                clsLog.WriteLog("GetPatchDetails() => End.", Convert.ToInt32(clsLog.LogLevels.EXECBACKUP), clsLog.FileName_Exce);
                clsLog.WriteLog(" ", Convert.ToInt32(clsLog.LogLevels.EXECBACKUP), clsLog.FileName_Exce);
            }

            return objDT;

        }

        #endregion
    }
}
