/*
 * Copies prepared file records for one set from the Catalog_Temp table into the Catalog table
 * through OleDb on Jet databases, and separately reads SQL Server data into a DataTable through
 * SqlClient. InsertPrimaryCatalogforTransBatch_MDB drives the main path. It asks
 * GetCatalogTempRecordsforBatch for the set's rows at ProcessStage '4', which runs its query
 * through getDataforBatch_OLDB, then inserts each row into Catalog and deletes it from
 * Catalog_Temp. When no rows are ready and isPrepCompleted is set, the record lookup can switch
 * the shared BatchStatus and TransCompleted fields to completed. Trace logging is gated on
 * strNpLog being "True" or "Trans", exceptions are logged regardless, and connection strings
 * written to the log first pass through MaskConnStringPassword.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using VelreVel;
using System.IO;

namespace VelreVel
{
    public partial class TransferLibrary
    {
        #region Misc Functinos

        #region MaskConnStringPassword
        /// <summary>
        /// Returns the connection string with any password value hidden, for logging.
        /// </summary>
        private static string MaskConnStringPassword(string connString)
        {
            // A null or empty string is returned unchanged, so the regular expression never runs
            // on null.
            if (string.IsNullOrEmpty(connString))
            {
                return connString;
            }
            // Matches password or pwd in any letter case, optional spaces, the equals sign and
            // everything up to the next semicolon, and keeps the key as written. For example,
            // "uid=sa;Password = x1;db=a" becomes "uid=sa;Password=****;db=a".
            return System.Text.RegularExpressions.Regex.Replace(connString, @"(password|pwd)\s*=[^;]*", "$1=****", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }
        #endregion

        #region GetData_SQL
        /// <summary>
        /// Executes the SQl query and returns the DataTable populated with the data.
        /// </summary>
        private DataTable GetData_SQL(string sSQL, string sServerName, string sUserName, string sPassword, string sDBName, string srcTableName)
        {
            // Trace lines like this one are written only when strNpLog is "True" or "Trans"; the
            // exception handlers below log whatever that setting is.
            if (strNpLog == "True" || strNpLog == "Trans")
            { WriteLogFile("Calling GetData_SQL().", 0, 1); }

            // Stays null unless a fill produced at least one table, so a null return covers both a
            // failure and a query with no result set.
            DataTable dt = null;

            try
            {
                DataSet dsData = new DataSet();

                SqlConnection sqlConnection = new SqlConnection();

                // Any non-empty user name selects a SQL login with uid and password, and an empty
                // one selects Windows integrated security. A null name is not equal to "" and so
                // takes the SQL login branch.
                if (sUserName != "")
                {
                    // The built string is kept in the shared gSQLConnectionString field, so it
                    // outlives this call and is what the error handlers below log.
                    gSQLConnectionString = "Initial Catalog=" + sDBName + ";Data Source=" + sServerName + ";uid=" + sUserName + ";password=" + sPassword + ";persist security info=false;";
                }
                else
                {
                    gSQLConnectionString = "Initial Catalog=" + sDBName + ";Data Source=" + sServerName + ";integrated security=SSPI;persist security info=false;";
                }

                if (strNpLog == "True" || strNpLog == "Trans")
                { WriteLogFile("GetData_SQL() --> gSQLConnectionString : " + MaskConnStringPassword(gSQLConnectionString), 0, 1); }
                if (strNpLog == "True" || strNpLog == "Trans")
                { WriteLogFile("GetData_SQL() --> sSQL : " + sSQL, 0, 1); }

                try
                {
                    sqlConnection.ConnectionString = gSQLConnectionString;

                    // If opening or filling throws, control goes to the inner catch, which logs
                    // the query and the masked connection string and leaves dt null.
                    sqlConnection.Open();
                    
                    SqlCommand sqlCommand = new SqlCommand(sSQL, sqlConnection);
                    // intCommandTimeOut bounds only the query; opening the connection uses the
                    // connection string's own timeout.
                    sqlCommand.CommandTimeout = intCommandTimeOut;

                    SqlDataAdapter sqlAdapter = new SqlDataAdapter(sqlCommand);
                    // Because the connection is already open, Fill leaves it open afterwards, and
                    // the rows land in a table named srcTableName.
                    sqlAdapter.Fill(dsData, srcTableName);
                    
                    sqlCommand.Dispose();

                    // Cleanup failures are caught on their own, so an error while closing does not
                    // throw away the rows already loaded.
                    try
                    {
                        sqlAdapter.Dispose();
                        sqlConnection.Close();
                        sqlConnection.Dispose();
                    }
                    catch (Exception exx)
                    {
                        WriteLogFile("Excp(GetData_SQL(sqlAdapter)). Exx -- " + exx.Message.ToString(), 0, 1);
                    }

                    try
                    {
                        // dsData was new and filled once, so Tables[0] is the table that Fill
                        // created; a query with no result set leaves the DataSet with no tables
                        // and dt null.
                        if (dsData != null && dsData.Tables != null && dsData.Tables.Count > 0)
                        {
                            dt = dsData.Tables[0];
                        }
                    }
                    catch (Exception ex)
                    {
                        WriteLogFile("Excp(GetData_SQL(ds)). Ex -- " + ex.Message.ToString(), 0, 1);
                        dt = null;
                    }
                }
                catch (Exception ex)
                {
                    WriteLogFile("Excp(GetData_SQL()). Ex. -- " + ex.Message.ToString(), 0, 1);
                    WriteLogFile("GetData_SQL(). --> Query : " + sSQL.ToString(), 0, 1);
                    WriteLogFile("GetData_SQL(). --> Connectionstring : " + MaskConnStringPassword(gSQLConnectionString), 0, 1);
                }

                // Errors while disposing the DataSet are ignored; dt keeps its reference to the
                // extracted table.
                try
                {
                    dsData.Dispose();
                }
                catch (Exception)
                {
                }
            }
            catch (Exception ex)
            {
                // Covers failures outside the inner block, such as building the DataSet or the
                // connection, and also returns null.
                dt = null;
                WriteLogFile("Excp(GetData_SQL()). Ex -- " + ex.Message.ToString(), 0, 1);
                WriteLogFile("GetData_SQL(). --> Query : " + sSQL.ToString(), 0, 1);
                WriteLogFile("GetData_SQL(). --> Connectionstring : " + MaskConnStringPassword(gSQLConnectionString), 0, 1);
            }

            return dt;
        }
        #endregion

        #region UpdatePreparedFiles_OLDB
        /// <summary>
        /// Updates the process stage of a prepared file record.
        /// </summary>
        private int UpdatePreparedFiles_OLDB(long ID, long SetNameID, string sValue, string strDBPath, string strDBName, string strTableName)
        {
            if (strNpLog == "True" || strNpLog == "Trans")
            { WriteLogFile("Calling UpdatePreparedFiles_OLDB().", 0, 1); }

            string sMdbConnString = null;
            int iResult_Q1 = 0;

            try
            {
                // The Jet 4.0 provider opens the file named by AppendBS(strDBPath) joined directly
                // to strDBName, so strDBName has to be the bare file name.
                sMdbConnString = "Provider=Microsoft.Jet.Oledb.4.0;Data Source=" + AppendBS(strDBPath) + strDBName + "; Mode=16";
                if (strNpLog == "True" || strNpLog == "Trans")
                { WriteLogFile("UpdatePreparedFiles_OLDB() --> dbConn : " + MaskConnStringPassword(sMdbConnString), 0, 1); }

                using (OleDbConnection sourceConnection1 = new OleDbConnection(sMdbConnString))
                {
                    string query = "";
                    // The values "3", "0" and "2" build the same statement, which only sets
                    // ProcessStage. Any other value, including null, also sets [Status] to 2 and
                    // TrfResult to 0. For example, sValue "1" resets both fields, while "2" leaves
                    // them as they are.
                    if (sValue == "3")
                    {
                        // SetNameID and ID are written straight into the text; only ProcessStage
                        // goes through the ? placeholder.
                        query = "UPDATE " + strTableName + " SET ProcessStage  = ? WHERE SetNameID = " + SetNameID + " And " + "[ID] = " + ID;
                    }
                    else if(sValue == "0")
                    {
                        query = "UPDATE " + strTableName + " SET ProcessStage  = ? WHERE SetNameID = " + SetNameID + " And " + "[ID] = " + ID;
                    }
                    else if (sValue == "2")
                    {
                        query = "UPDATE " + strTableName + " SET ProcessStage  = ? WHERE SetNameID = " + SetNameID + " And " + "[ID] = " + ID;
                    }
                    else
                    {
                        query = "UPDATE " + strTableName + " SET ProcessStage  = ?, [Status] = 2, TrfResult = 0 WHERE SetNameID = " + SetNameID + " And " + "[ID] = " + ID;
                    }

                    if (strNpLog == "True" || strNpLog == "Trans")
                    { WriteLogFile("UpdatePreparedFiles_OLDB() --> query : " + query.ToString(), 0, 1); }

                    sourceConnection1.Open();
                    using (OleDbCommand command = new OleDbCommand(query, sourceConnection1))
                    {
                        try
                        {
                            // OleDb binds ? placeholders by position, so the parameter name is not
                            // matched to anything. A null sValue is bound as an empty string.
                            command.Parameters.AddWithValue("@ProcessStage", sValue ?? "");

                            // ExecuteNonQuery returns the number of rows updated, so 0 means no
                            // row matched SetNameID and ID together.
                            iResult_Q1 = command.ExecuteNonQuery();

                            if (strNpLog == "True" || strNpLog == "Trans")
                            { WriteLogFile("UpdatePreparedFiles_OLDB() --> AffectedRows : " + iResult_Q1.ToString(), 0, 1); }

                            try
                            {
                                command.Dispose();
                                sourceConnection1.Close();
                                sourceConnection1.Dispose();
                            }
                            catch (Exception exx)
                            {
                                WriteLogFile("Excp(UpdatePreparedFiles_OLDB(con.Close())). Exx -- " + exx.Message.ToString(), 0, 1);
                            }
                            // Each exit returns iResult_Q1. An exception path therefore returns
                            // the same 0 as an update that matched no row.
                            return iResult_Q1;
                        }
                        catch (Exception ex)
                        {
                            WriteLogFile("Excp(UpdatePreparedFiles_OLDB()). Ex -- " + ex.Message.ToString(), 0, 1);
                            WriteLogFile("UpdatePreparedFiles_OLDB(). --> Query : " + query.ToString(), 0, 1);
                            WriteLogFile("UpdatePreparedFiles_OLDB(). --> Connectionstring : " + MaskConnStringPassword(sMdbConnString), 0, 1);

                            try
                            {
                                command.Dispose();
                                sourceConnection1.Close();
                                sourceConnection1.Dispose();
                            }
                            catch (Exception exx)
                            {
                                WriteLogFile("Excp(UpdatePreparedFiles_OLDB(con.Close())).. Exx -- " + exx.Message.ToString(), 0, 1);
                            }
                            return iResult_Q1;
                    }
                        finally
                        {
                            // Disposing again after the explicit Dispose above has no further
                            // effect.
                            if (command != null)
                            {
                                command.Dispose();
                            }
                        }
                    }
                }
                
            }
            catch (Exception ex)
            {
                // Reached when opening the Jet file or creating the command throws; in that case
                // nothing was updated.
                WriteLogFile("Excp(UpdatePreparedFiles_OLDB()).. Ex -- " + ex.Message.ToString(), 0, 1);
                return iResult_Q1;
            }
        }
        #endregion


        #region getDataforBatch_OLDB
        /// <summary>
        /// Executes the query through OleDb and returns the DataTable populated with the data.
        /// </summary>
        private DataTable getDataforBatch_OLDB(string sQuery, string tblName, string sConnString)
        {
            if (strNpLog == "True" || strNpLog == "Trans")
            { WriteLogFile("Calling getDataforBatch_OLDB().", 0, 1); }

            // dsData is declared outside the using block so that its tables can still be read
            // after the connection is disposed.
            DataTable dt = null;
            DataSet dsData = new DataSet();

            try
            {
                using (OleDbConnection OledbConnection1 = new OleDbConnection(sConnString))
                {

                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("getDataforBatch_OLDB() --> sQuery : " + sQuery, 0,1);
                        WriteLogFile("getDataforBatch_OLDB() --> sourceConnection : " + OledbConnection1, 0, 1);
                        WriteLogFile("getDataforBatch_OLDB() --> sConnString : " + MaskConnStringPassword(sConnString), 0, 1);
                    }

                    OleDbCommand OledbCommand1 = new OleDbCommand(sQuery, OledbConnection1);
                    // intCommandTimeOut applies to the query. A failed Open skips to the outer
                    // catch, which returns null.
                    OledbCommand1.CommandTimeout = intCommandTimeOut;

                    OledbConnection1.Open();
                    OleDbDataAdapter oleDbDataAdapter = new OleDbDataAdapter(OledbCommand1);

                    try
                    {
                        // A fill failure is only logged. Processing goes on with whatever tables
                        // dsData holds, and null is returned when none were added.
                        oleDbDataAdapter.Fill(dsData, tblName);
                    }
                    catch(Exception ex)
                    {
                        WriteLogFile("Excp(getDataforBatch_OLDB(adapter.Fill)). Ex -- " + ex.Message.ToString(), 0, 1);
                        WriteLogFile("getDataforBatch_OLDB() --> sQuery : " + sQuery, 0, 1);
                        WriteLogFile("getDataforBatch_OLDB() --> sConnString : " + MaskConnStringPassword(sConnString), 0, 1);
                    }

                    try
                    {
                        // The connection is closed here, before the using block ends, so the using
                        // block's own disposal has nothing left to release.
                        oleDbDataAdapter.Dispose();
                        OledbCommand1.Dispose();
                        OledbConnection1.Close();
                        OledbConnection1.Dispose();
                    }
                    catch (Exception exx)
                    {
                        WriteLogFile("Excp(getDataforBatch_OLDB(adapter.Dispose)). Ex -- " + exx.Message.ToString(), 0, 1);
                    }
                }

                try
                {
                    // Only one Fill ran into this new DataSet, so the first table is the one named
                    // tblName.
                    if (dsData != null && dsData.Tables != null && dsData.Tables.Count > 0)
                    {
                        dt = dsData.Tables[0];
                    }
                }
                catch (Exception ex)
                {
                    WriteLogFile("Excp(getDataforBatch_OLDB(dsData)). Ex -- " + ex.Message.ToString(), 0, 1);
                    dt = null;
                }

                try
                {
                    dsData.Dispose();
                }
                catch (Exception)
                {
                }

                return dt;
            }
            catch (Exception ex)
            {
                // Covers failures outside the fill, such as a bad connection string or a failed
                // Open, and returns the still-null dt.
                WriteLogFile("Excp(getDataforBatch_OLDB()).. Ex -- " + ex.Message.ToString(), 0, 1);
                return dt;
            }

        }
        
        /// <summary>
        /// Returns the Catalog_Temp records of the set that are ready for transfer.
        /// When none are left and preparation is completed, marks the batch as completed.
        /// </summary>
        private DataTable GetCatalogTempRecordsforBatch(string sConnString, int SetID)
        {
            if (strNpLog == "True" || strNpLog == "Trans")
            { WriteLogFile("Calling GetCatalogTempRecordsforBatch().", 0, 1); }

            // dt is set to null before the query runs, so the catch returns null if the call below
            // throws.
            DataTable dt = new DataTable();
            dt = null;
            string sQuery = "";

                try
                {
                    // Picks only rows of SetID whose ProcessStage is the text '4', in ascending ID
                    // order. That order is the order in which the caller copies them into Catalog.
                    sQuery = "SELECT * FROM [Catalog_Temp] WHERE ProcessStage = '4' And [SetNameID] = " + SetID + " ORDER BY [ID]";
                    dt = getDataforBatch_OLDB(sQuery, "Catalog_Temp", sConnString);

                    // A null table and an empty one are both treated as nothing ready.
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        if (strNpLog == "True" || strNpLog == "Trans")
                        { WriteLogFile("GetCatalogTempRecordsforBatch() --> dtCatTemp.Rows.Count - " + dt.Rows.Count.ToString(), 0, 1); }
                    }
                    else
                    {
                        // isPrepCompleted is a shared flag. An empty result leads to the
                        // completion check only when it is true.
                        if (isPrepCompleted == true)
                        {
                            string sCmdTxt_Clw = "";
                            // Counts every row of the set whatever its stage, so rows still at
                            // other stages keep the batch open. For example, two rows at stage 3
                            // give a count of "2" and nothing changes.
                            sCmdTxt_Clw = "SELECT Count(*) FROM [Catalog_Temp] Where SetNameID = " + SetID;

                            DataTable dt_CatTemp_Clw = new DataTable();
                            // This count goes through GetData_MDB against SR_TempDBLocation and
                            // SR_TempDBName, not through sConnString, so the completion check
                            // reads whichever database those fields name.
                            dt_CatTemp_Clw = GetData_MDB(SR_TempDBLocation, SR_TempDBName, sCmdTxt_Clw, "Catalog_Temp");

                            // The count is compared as text with "0"; only a set with no rows left
                            // goes on to UpdateDBTemp_MDB.
                            if (dt_CatTemp_Clw != null && dt_CatTemp_Clw.Rows.Count > 0 && dt_CatTemp_Clw.Rows[0].ItemArray[0].ToString() == "0")
                            {
                                // BatchStatus and TransCompleted change only when UpdateDBTemp_MDB
                                // returns true. Otherwise the batch stays open, and a later call
                                // repeats the check.
                                if (UpdateDBTemp_MDB(ST_DBTempConnString,false))
                                {
                                    BatchStatus = "Completed";
                                    TransCompleted = true;
                                }
                            }
                            try
                            {
                                // If GetData_MDB returned null, this Dispose throws and the empty
                                // catch absorbs it.
                                dt_CatTemp_Clw.Dispose();
                            }
                            catch (Exception)
                            {
                            }
                        }


                        if (strNpLog == "True" || strNpLog == "Trans")
                        { WriteLogFile("GetCatalogTempRecordsforBatch() --> dtCatTemp.Rows.Count - 0", 0, 1); }
                    }

                    

                    // The returned table can be null, empty or filled, so callers check both for
                    // null and for Rows.Count.
                    return dt;
                }
                catch (Exception ex)
                {
                    WriteLogFile("Excp(GetCatalogTempRecordsforBatch()). Ex -- " + ex.Message.ToString(), 0, 1);
                    WriteLogFile("GetCatalogTempRecordsforBatch() --> sQuery : " + sQuery.ToString(), 0, 1);
                    return dt;
                }
            }
        #endregion

        #region ClearCatalogTempforTranspBatch_MDB
        /// <summary>
        /// Deletes every row of Catalog_Temp, for all sets, through the given OleDb connection
        /// string. Returns true when the delete ran, even if it removed no rows, and false when
        /// opening or executing throws. A failure while closing is logged but the method still
        /// returns true.
        /// </summary>
        private bool ClearCatalogTempforTranspBatch_MDB(string sConnString)
        {
            if (strNpLog == "True" || strNpLog == "Trans")
            { WriteLogFile("Calling ClearCatalogTempforTranspBatch_MDB().", 0, 1); }

            string query = "";
            try
            {
                using (OleDbConnection sourceConnection1 = new OleDbConnection(sConnString))
                {
                    query = "Delete from [Catalog_Temp]";
                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("ClearCatalogTempforTranspBatch_MDB() --> sConnString : " + MaskConnStringPassword(sConnString), 0, 1);
                        WriteLogFile("ClearCatalogTempforTranspBatch_MDB() --> query : " + query, 0, 1);
                    }

                    sourceConnection1.Open();
                    using (OleDbCommand command = new OleDbCommand(query, sourceConnection1))
                    {
                        int iResult = 0;
                        command.CommandTimeout = intCommandTimeOut;
                        // The affected-row count is only logged; the method's result does not
                        // depend on it.
                        iResult = command.ExecuteNonQuery();
                        if (strNpLog == "True" || strNpLog == "Trans")
                        { WriteLogFile("ClearCatalogTempforTranspBatch_MDB() --> affectedrows : " + iResult, 0, 1); }

                        // DoEvents processes pending Windows Forms messages at this point, so UI
                        // event handlers can run before this method returns.
                        System.Windows.Forms.Application.DoEvents();
                        command.Dispose();
                    }

                    try
                    {
                        sourceConnection1.Close();
                        sourceConnection1.Dispose();
                    }
                    catch (Exception exx)
                    {
                        WriteLogFile("Excp(ClearCatalogTempforTranspBatch_MDB(con.Close)). Exx -- " + exx.Message.ToString(), 0, 1);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                WriteLogFile("Excp(ClearCatalogTempforTranspBatch_MDB()). Ex -- " + ex.Message.ToString(), 0, 1);
                WriteLogFile("ClearCatalogTempforTranspBatch_MDB() --> sConnString : " + MaskConnStringPassword(sConnString), 0, 1);
                WriteLogFile("ClearCatalogTempforTranspBatch_MDB() --> query : " + query, 0, 1);
                return false;
            }
        }
        #endregion

        #region InsertPrimaryCatalogforTransBatch_MDB
        /// <summary>
        /// Moves the ready Catalog_Temp records of the set into Catalog
        /// </summary>
        private bool InsertPrimaryCatalogforTransBatch_MDB(string sBatchConnString, int setID, string sTransConnString)
        {
            // Inserts each ready row into Catalog and then deletes it from Catalog_Temp, one row
            // at a time. Returns true when ready rows were found and all were inserted. Returns
            // false when none were ready, when a row's insert failed, or on an error outside the
            // per-row handling.
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling InsertPrimaryCatalogforTransBatch_MDB().", 0, 1);
                WriteLogFile("InsertPrimaryCatalogforTransBatch_MDB() --> sTransConnString : " + MaskConnStringPassword(sTransConnString), 0, 1);
                WriteLogFile("InsertPrimaryCatalogforTransBatch_MDB() --> sBatchConnString : " + MaskConnStringPassword(sBatchConnString), 0, 1);
            }
                       

            try
            {
                // One connection object serves the whole loop, and it is opened and closed once
                // for each row.
                using (OleDbConnection sourceConnection2 = new OleDbConnection(sTransConnString))
                {
                    DataTable dtCatTemp = new DataTable();
                    // When no rows are ready, this call can mark the batch completed as a side
                    // effect; this method then returns false.
                    dtCatTemp = GetCatalogTempRecordsforBatch(sBatchConnString, setID);
                    string query = "";
                    
                    if (dtCatTemp != null && dtCatTemp.Rows.Count > 0)
                    {
                        bool bAllInserted = true;
                        // Rows are handled in the ID order set by the record query. A failed
                        // insert is caught per row and does not stop the rows after it.
                        for (int arrCatCnt = 0; arrCatCnt < dtCatTemp.Rows.Count; arrCatCnt++)
                        {
                            query = "";

                            // Open sits outside the per-row try. If it throws, for example because
                            // the previous Close failed, the outer catch returns false, and the
                            // remaining rows stay in Catalog_Temp while rows already moved stay
                            // moved.
                            sourceConnection2.Open();

                            query = "INSERT INTO [Catalog] ([DateStamp], [SetNameID], [Extension], [File], [Restore], [Status], [Attributes], [Filename], [StoreMethod], [StoreName], [LongPathID], [OrigSize], [PrepSize], [PrepResult], [TrfResult], [EncryptMethod], [SubFolder], [Patch], ";

                            // PatchName and Plugin enter the column list only when this row holds
                            // a non-empty value, so both lists are rebuilt for every row. For
                            // example, an empty PatchName with Plugin "x" gives [Patch],
                            // [FullPFolder], [Plugin], [BackupLocation] in that order.
                            if (!string.IsNullOrEmpty(dtCatTemp.Rows[arrCatCnt]["PatchName"].ToString()))
                            {
                                query = query + "[PatchName], ";
                            }

                            query = query + "[FullPFolder], ";

                            if (!string.IsNullOrEmpty(dtCatTemp.Rows[arrCatCnt]["Plugin"].ToString()))
                            {
                                query = query + "[Plugin], ";
                            }

                            query = query + "[BackupLocation], [DependentFolder], [DependentSN], [ModifiedDate], [PatchResult], [LPathID], [PartialPurge], [ProcessStage], [FileIndex], [FileVersion])";

                            // The value list follows the same order and conditions as the column
                            // list because OleDb matches parameters to placeholders by position,
                            // not by name.
                            query = query + " Values (@DateStamp, @SetNameID, @Extension, @File, @Restore, @Status, @Attributes, @Filename, @StoreMethod, @StoreName, @LongPathID, @OrigSize, @PrepSize, @PrepResult, @TrfResult, @EncryptMethod, @SubFolder, @Patch, ";

                            if (!string.IsNullOrEmpty(dtCatTemp.Rows[arrCatCnt]["PatchName"].ToString()))
                            {
                                query = query + "@PatchName, ";
                            }

                            query = query + "@FullPFolder, ";

                            if (!string.IsNullOrEmpty(dtCatTemp.Rows[arrCatCnt]["Plugin"].ToString()))
                            {
                                query = query + "@Plugin, ";
                            }

                            query = query + "@BackupLocation, @DependentFolder, @DependentSN, @ModifiedDate, @PatchResult, @LPathID, @PartialPurge, @ProcessStage, @FileIndex, @FileVersion)";

                            if (strNpLog == "True" || strNpLog == "Trans")
                            { WriteLogFile("InsertPrimaryCatalogforTransBatch_MDB() --> query : " + query, 0, 1); }

                            bool bRowInserted = false;
                            using (OleDbCommand command = new OleDbCommand(query, sourceConnection2))
                            {
                                try
                                {
                                    // Parameters are added in exactly the column order above, and
                                    // moving one shifts later values into the wrong columns.
                                    // DBNull.ToString() is an empty string, so null text columns
                                    // are written as empty strings.
                                    command.Parameters.AddWithValue("@DateStamp", dtCatTemp.Rows[arrCatCnt]["DateStamp"].ToString());
                                    // Every numeric column follows the same rule: empty or DBNull
                                    // becomes 0, and anything else is parsed. Text that is not a
                                    // valid integer throws FormatException and sends this row to
                                    // the catch below.
                                    if (dtCatTemp.Rows[arrCatCnt]["SetNameID"].ToString() == "")
                                    {
                                        command.Parameters.AddWithValue("@SetNameID", 0);
                                    }
                                    else
                                    {
                                        command.Parameters.AddWithValue("@SetNameID", Convert.ToInt32(dtCatTemp.Rows[arrCatCnt]["SetNameID"].ToString()));
                                    }
                                    command.Parameters.AddWithValue("@Extension", dtCatTemp.Rows[arrCatCnt]["Extension"].ToString());
                                    command.Parameters.AddWithValue("@File", dtCatTemp.Rows[arrCatCnt]["File"].ToString());
                                    // Restore is written as 0 whatever Catalog_Temp holds.
                                    command.Parameters.AddWithValue("@Restore", 0);
                                    if (dtCatTemp.Rows[arrCatCnt]["Status"].ToString() == "")
                                    {
                                        command.Parameters.AddWithValue("@Status", 0);
                                    }
                                    else
                                    {
                                        command.Parameters.AddWithValue("@Status", Convert.ToInt32(dtCatTemp.Rows[arrCatCnt]["Status"].ToString()));
                                    }
                                    command.Parameters.AddWithValue("@Attributes", dtCatTemp.Rows[arrCatCnt]["Attributes"].ToString());
                                    command.Parameters.AddWithValue("@Filename", dtCatTemp.Rows[arrCatCnt]["Filename"].ToString());
                                    if (dtCatTemp.Rows[arrCatCnt]["StoreMethod"].ToString() == "")
                                    {
                                        command.Parameters.AddWithValue("@StoreMethod", 0);
                                    }
                                    else
                                    {
                                        command.Parameters.AddWithValue("@StoreMethod", Convert.ToInt32(dtCatTemp.Rows[arrCatCnt]["StoreMethod"].ToString()));
                                    }
                                    command.Parameters.AddWithValue("@StoreName", dtCatTemp.Rows[arrCatCnt]["StoreName"].ToString());
                                    if (dtCatTemp.Rows[arrCatCnt]["LongPathID"].ToString() == "")
                                    {
                                        command.Parameters.AddWithValue("@LongPathID", 0);
                                    }
                                    else
                                    {
                                        command.Parameters.AddWithValue("@LongPathID", Convert.ToInt32(dtCatTemp.Rows[arrCatCnt]["LongPathID"].ToString()));
                                    }
                                    if (dtCatTemp.Rows[arrCatCnt]["OrigSize"].ToString() == "")
                                    {
                                        command.Parameters.AddWithValue("@OrigSize", 0);
                                    }
                                    else
                                    {
                                        // OrigSize and PrepSize are parsed as 64-bit values,
                                        // unlike the other numeric columns, so sizes above the
                                        // Int32 range do not overflow.
                                        command.Parameters.AddWithValue("@OrigSize", Convert.ToInt64(dtCatTemp.Rows[arrCatCnt]["OrigSize"].ToString()));
                                    }
                                    if (dtCatTemp.Rows[arrCatCnt]["PrepSize"].ToString() == "")
                                    {
                                        command.Parameters.AddWithValue("@PrepSize", 0);
                                    }
                                    else
                                    {
                                        command.Parameters.AddWithValue("@PrepSize", Convert.ToInt64(dtCatTemp.Rows[arrCatCnt]["PrepSize"].ToString()));
                                    }
                                    if (dtCatTemp.Rows[arrCatCnt]["PrepResult"].ToString() == "")
                                    {
                                        command.Parameters.AddWithValue("@PrepResult", 0);
                                    }
                                    else
                                    {
                                        command.Parameters.AddWithValue("@PrepResult", Convert.ToInt32(dtCatTemp.Rows[arrCatCnt]["PrepResult"].ToString()));
                                    }
                                    if (dtCatTemp.Rows[arrCatCnt]["TrfResult"].ToString() == "")
                                    {
                                        command.Parameters.AddWithValue("@TrfResult", 0);
                                    }
                                    else
                                    {
                                        command.Parameters.AddWithValue("@TrfResult", Convert.ToInt32(dtCatTemp.Rows[arrCatCnt]["TrfResult"].ToString()));
                                    }
                                    if (dtCatTemp.Rows[arrCatCnt]["EncryptMethod"].ToString() == "")
                                    {
                                        command.Parameters.AddWithValue("@EncryptMethod", 0);
                                    }
                                    else
                                    {
                                        command.Parameters.AddWithValue("@EncryptMethod", Convert.ToInt32(dtCatTemp.Rows[arrCatCnt]["EncryptMethod"].ToString()));
                                    }
                                    command.Parameters.AddWithValue("@SubFolder", dtCatTemp.Rows[arrCatCnt]["SubFolder"].ToString());
                                    if (dtCatTemp.Rows[arrCatCnt]["Patch"].ToString() == "")
                                    {
                                        command.Parameters.AddWithValue("@Patch", 0);
                                    }
                                    else
                                    {
                                        command.Parameters.AddWithValue("@Patch", Convert.ToInt32(dtCatTemp.Rows[arrCatCnt]["Patch"].ToString()));
                                    }
                                    // Guarded by the same test as the column list, which keeps the
                                    // parameter count and order aligned with the placeholders.
                                    if (!string.IsNullOrEmpty(dtCatTemp.Rows[arrCatCnt]["PatchName"].ToString()))
                                    {
                                        command.Parameters.AddWithValue("@PatchName", dtCatTemp.Rows[arrCatCnt]["PatchName"].ToString());
                                    }
                                    command.Parameters.AddWithValue("@FullPFolder", dtCatTemp.Rows[arrCatCnt]["FullPFolder"].ToString());
                                    if (!string.IsNullOrEmpty(dtCatTemp.Rows[arrCatCnt]["Plugin"].ToString()))
                                    {
                                        command.Parameters.AddWithValue("@Plugin", dtCatTemp.Rows[arrCatCnt]["Plugin"].ToString());
                                    }
                                    command.Parameters.AddWithValue("@BackupLocation", dtCatTemp.Rows[arrCatCnt]["BackupLocation"].ToString());
                                    command.Parameters.AddWithValue("@DependentFolder", dtCatTemp.Rows[arrCatCnt]["DependentFolder"].ToString());
                                    command.Parameters.AddWithValue("@DependentSN", dtCatTemp.Rows[arrCatCnt]["DependentSN"].ToString());
                                    // DateStamp and ModifiedDate go in as their ToString text, so
                                    // a DateTime source column is formatted with the current
                                    // culture.
                                    command.Parameters.AddWithValue("@ModifiedDate", dtCatTemp.Rows[arrCatCnt]["ModifiedDate"].ToString());
                                    if (dtCatTemp.Rows[arrCatCnt]["PatchResult"].ToString() == "")
                                    {
                                        command.Parameters.AddWithValue("@PatchResult", 0);
                                    }
                                    else
                                    {
                                        command.Parameters.AddWithValue("@PatchResult", Convert.ToInt32(dtCatTemp.Rows[arrCatCnt]["PatchResult"].ToString()));
                                    }
                                    if (dtCatTemp.Rows[arrCatCnt]["LPathID"].ToString() == "")
                                    {
                                        command.Parameters.AddWithValue("@LPathID", 0);
                                    }
                                    else
                                    {
                                        command.Parameters.AddWithValue("@LPathID", Convert.ToInt32(dtCatTemp.Rows[arrCatCnt]["LPathID"].ToString()));
                                    }
                                    command.Parameters.AddWithValue("@PartialPurge", dtCatTemp.Rows[arrCatCnt]["PartialPurge"].ToString());
                                    command.Parameters.AddWithValue("@ProcessStage", dtCatTemp.Rows[arrCatCnt]["ProcessStage"].ToString());
                                    int iFilename_counter = 0;
                                    // "FileName" differs in case from the "Filename" column used
                                    // above; DataTable resolves it case-insensitively when there
                                    // is no exact match. An empty value makes FileInfo throw, and
                                    // a root path gives a null DirectoryName so Trim throws.
                                    // Either case fails only this row.
                                    FileInfo fiDFile = new FileInfo(dtCatTemp.Rows[arrCatCnt]["FileName"].ToString());
                                    string fname = fiDFile.DirectoryName;

                                    if (iFilename_counter > 0)
                                    {
                                        command.Parameters.AddWithValue("@FileIndex", Convert.ToInt32(0));
                                    }
                                    else if (fname.Trim().Length == 3)
                                    {
                                        command.Parameters.AddWithValue("@FileIndex", Convert.ToInt32(2));
                                    }
                                    else
                                    {
                                        command.Parameters.AddWithValue("@FileIndex", Convert.ToInt32(fname.Trim().Length.ToString()));
                                    }
                                    // strVersion is a shared field, so each row in the batch gets
                                    // the same FileVersion.
                                    command.Parameters.AddWithValue("@FileVersion", strVersion);

                                    command.CommandTimeout = intCommandTimeOut;

                                    // The row counts as inserted only once this returns without
                                    // throwing, and only then may its temp row be deleted below.
                                    command.ExecuteNonQuery();
                                    bRowInserted = true;

                                    try
                                    {
                                        command.Dispose();
                                    }
                                    catch (Exception exx)
                                    {
                                        WriteLogFile("Excp(InsertPrimaryCatalogforTransBatch_MDB(command.Dispose)). Exx -- " + exx.Message.ToString(), 0, 1);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // The failure is logged and the loop goes on to the next
                                    // row; the temp row stays.
                                    bAllInserted = false;
                                    WriteLogFile("Excp(InsertPrimaryCatalogforTransBatch_MDB()). Ex -- " + ex.Message.ToString(), 0, 1);
                                    WriteLogFile("InsertPrimaryCatalogforTransBatch_MDB() --> Trans ConnString : " + MaskConnStringPassword(sTransConnString), 0, 1);
                                    WriteLogFile("InsertPrimaryCatalogforTransBatch_MDB() --> Batch ConnString : " + MaskConnStringPassword(sBatchConnString), 0, 1);
                                    WriteLogFile("InsertPrimaryCatalogforTransBatch_MDB() --> Query : " + query, 0, 1);
                                }
                            }
                            
                            try
                            {
                                // The connection is closed after each row whether or not the
                                // insert succeeded, so the next iteration's Open starts from a
                                // closed connection.
                                sourceConnection2.Close();
                            }
                            catch (Exception exx)
                            {
                                WriteLogFile("Excp(InsertPrimaryCatalogforTransBatch_MDB(con.Close)). Exx -- " + exx.Message.ToString(), 0, 1);
                            }

                            // The temp row is deleted only when its insert succeeded. A failed
                            // delete is retried once, and the second result is not checked.
                            bool Res = !bRowInserted || DeleteCatalogTempforTranspBatch_MDB(sBatchConnString, Convert.ToInt32(dtCatTemp.Rows[arrCatCnt]["ID"].ToString()));
                            if (Res == false)
                            {
                                bool Res1 =DeleteCatalogTempforTranspBatch_MDB(sBatchConnString, Convert.ToInt32(dtCatTemp.Rows[arrCatCnt]["ID"].ToString()));
                            }
                        }

                        try
                        {
                            // Errors while disposing the table are ignored.
                            dtCatTemp.Dispose();
                        }
                        catch (Exception)
                        {
                        }
                        

                        // True here means ready rows were processed and every insert
                        // succeeded.
                        return bAllInserted;
                    }
                    else
                    {
                        // A null or empty record table returns false without opening the Catalog
                        // connection.
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached for failures outside the per-row catch, such as a failed Open or a
                // non-numeric ID in the delete step. Rows handled before the failure are not
                // rolled back.
                WriteLogFile("Excp(InsertPrimaryCatalogforTransBatch_MDB()).. Ex -- " + ex.Message.ToString(), 0, 1);
                WriteLogFile("InsertPrimaryCatalogforTransBatch_MDB() --> Trans ConnString : " + MaskConnStringPassword(sTransConnString), 0, 1);
                WriteLogFile("InsertPrimaryCatalogforTransBatch_MDB() --> Batch ConnString : " + MaskConnStringPassword(sBatchConnString), 0, 1);
                return false;
            }
        }
        #endregion

        #endregion
    }
}
