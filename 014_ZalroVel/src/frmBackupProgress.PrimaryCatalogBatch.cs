/*
 * Copies a batch of staged catalog records into the Catalog table, through OleDb in one method and
 * SqlClient in the other, and decides when a backup's transfer phase can be declared finished.
 * Both insert methods read the batch with GetCatalogTempRecordsforBatch and set the backup audit
 * once through the shared bSetAudit flag. They then build one INSERT per row, with PatchName and
 * Plugin columns only when the row has them, and log each failed row without stopping the batch.
 * Database errors whose lowercased message matches one of three phrases are also stored in
 * sScan_DBError and passed to WriteBackupErrorinSessioninfo. CallSyncProcess compares the scan,
 * prepare and transfer counters, and when a completion case holds it marks the transfer complete,
 * writes BCComplete to the registry, updates the backup status and enables tmrSynch.
 */
using System;
using System.Globalization;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO;
using System.Security.Principal;
using System.Windows.Forms;


namespace ZalroVel
{
    public partial class frmBackupProgress : System.Windows.Forms.Form
    {

        /// <summary>
        /// Inserts each staged row returned by GetCatalogTempRecordsforBatch(sConnString) into
        /// Catalog over an OleDb connection built from DBConn.ConnectionString, not from
        /// sConnString. Returns false when the batch is null or empty, or when something outside
        /// the per-row and loop handlers throws, such as opening the connection or
        /// set_Backup_Audit. Returns true once a non-empty batch was taken and the connection
        /// opened, even if some or all rows failed, because those failures are logged and absorbed
        /// inside.
        /// </summary>
        private bool InsertPrimaryCatalogforTransBatch_MDB(string sConnString)
        {
            try
            {
                                // The using block disposes the connection on every exit, including
                                // the early false return and an exception from set_Backup_Audit or
                                // Open.
                                using (OleDbConnection oConn = new OleDbConnection(DBConn.ConnectionString))
                                {
                                    DataTable dt = new DataTable();
                                    // The records are read through the connection string passed
                                    // in, while every insert below goes through
                                    // DBConn.ConnectionString, so the batch may come from a
                                    // different database than the one written to.
                                    dt = GetCatalogTempRecordsforBatch(sConnString);
                                    string sSQL_Cat = "";

                                    // A null result and a zero-row table are handled alike: no
                                    // audit, no connection opened, and false is returned.
                                    if (dt != null && dt.Rows.Count > 0)
                                        {
                                            // bSetAudit is a field shared with the SQL variant, so
                                            // set_Backup_Audit runs only when a batch actually has
                                            // rows and is skipped while the flag stays true. If
                                            // set_Backup_Audit throws, the flag stays false, the
                                            // outer catch returns false, and the next call with
                                            // rows tries again.
                                            if (!bSetAudit)
                                            {
                                            set_Backup_Audit();
                                            bSetAudit = true;
                                            }

                                        // Open sits outside the loop's try, so a failure here
                                        // skips that try's finally and lands in the outer catch,
                                        // which returns false; the using block still disposes the
                                        // connection.
                                        oConn.Open();
                                        try
                                        {
                                        // One connection serves the whole batch, while each row
                                        // gets its own SQL text and command. A row lacking the
                                        // PatchName or Plugin column throws while the text is
                                        // built, which is outside the per-row try, so that ends
                                        // the loop and the remaining rows are not inserted.
                                        for( int i = 0 ; i < dt.Rows.Count; i++ )
                                        {
                                            // The column order written here must match both the
                                            // VALUES list and the order in which parameters are
                                            // added below.
                                            sSQL_Cat = "INSERT INTO [Catalog] ([DateStamp], [SetNameID], [Extension], [File], [Restore], [Status], [Attributes], [Filename], [StoreMethod], [StoreName], [LongPathID], [OrigSize], [PrepSize], [PrepResult], [TrfResult], [EncryptMethod], [SubFolder], [Patch], ";

                                            // PatchName is listed only when the row's value is
                                            // non-empty. DBNull converts to an empty string, so a
                                            // null and an empty value are both omitted and the
                                            // column is left to whatever the table stores for an
                                            // omitted column. The same test is repeated for the
                                            // VALUES list and for the parameter, and all three
                                            // must stay identical.
                                            if (!string.IsNullOrEmpty(dt.Rows[i]["PatchName"].ToString()))
                                                sSQL_Cat += "[PatchName], ";

                                            sSQL_Cat += "[FullPFolder], ";

                                            // Plugin follows the same rule as PatchName. Example:
                                            // 18 fixed names, FullPFolder and 9 closing names give
                                            // 28 columns; a row with PatchName "p1" and an empty
                                            // Plugin gets 29, with [PatchName] right after [Patch]
                                            // and no [Plugin].
                                            if (!string.IsNullOrEmpty(dt.Rows[i]["Plugin"].ToString()))
                                                sSQL_Cat += "[Plugin], ";

                                            sSQL_Cat += "[BackupLocation], [DependentFolder], [DependentSN], [ModifiedDate], [PatchResult], [LPathID], [PartialPurge], [ProcessStage], [DrateRelModule])";


                                            // The placeholders mirror the column list one for one.
                                            // With OleDb the names after @ are only markers and
                                            // parameters are bound by the order they are added, so
                                            // the AddWithValue calls below must follow exactly
                                            // this sequence, including the two optional ones.
                                            sSQL_Cat += " Values (@DateStamp, @SetNameID, @Extension, @File, @Restore, @Status, @Attributes, @Filename, @StoreMethod, @StoreName, @LongPathID, @OrigSize, @PrepSize, @PrepResult, @TrfResult, @EncryptMethod, @SubFolder, @Patch, ";

                                            if (!string.IsNullOrEmpty(dt.Rows[i]["PatchName"].ToString()))
                                                sSQL_Cat += "@PatchName, ";

                                            sSQL_Cat += "@FullPFolder, ";

                                            if (!string.IsNullOrEmpty(dt.Rows[i]["Plugin"].ToString()))
                                                sSQL_Cat += "@Plugin, ";
                                            sSQL_Cat += "@BackupLocation, @DependentFolder, @DependentSN, @ModifiedDate, @PatchResult, @LPathID, @PartialPurge, @ProcessStage, @DrateRelModule)";


                                            // A new command per row keeps each row's parameter set
                                            // separate, and the using block disposes it even when
                                            // the row fails.
                                            using (OleDbCommand oCmd = new OleDbCommand(sSQL_Cat, oConn))
                                                {
                                                    // Parameter building and ExecuteNonQuery share this
                                                    // try, so a conversion error, a rejected insert or a
                                                    // locked table affects only the current row, and the
                                                    // loop then moves on.
                                                    try
                                                    {
                                                        // DateStamp is passed as the row value's text, so a
                                                        // date value reaches the provider in the current
                                                        // culture's format for the provider to convert. An
                                                        // empty value goes in as an empty string rather than
                                                        // a default.
                                                        oCmd.Parameters.AddWithValue("@DateStamp", dt.Rows[i]["DateStamp"].ToString());
                                                        // Every numeric column follows one rule: an empty
                                                        // value becomes 0, and anything else must parse as
                                                        // an Int32 (the two sizes as an Int64). Non-numeric
                                                        // text throws FormatException, and a value out of
                                                        // range throws OverflowException. Either one is
                                                        // caught below, which skips only this record.
                                                        if (dt.Rows[i]["SetNameID"].ToString() == "")
                                                            oCmd.Parameters.AddWithValue("@SetNameID", 0);
                                                        else
                                                            oCmd.Parameters.AddWithValue("@SetNameID", Convert.ToInt32(dt.Rows[i]["SetNameID"].ToString()));
                                                        oCmd.Parameters.AddWithValue("@Extension", dt.Rows[i]["Extension"].ToString());
                                                        oCmd.Parameters.AddWithValue("@File", dt.Rows[i]["File"].ToString());
                                                        // Restore is not read from the staged row: every
                                                        // inserted catalog record starts with 0.
                                                        oCmd.Parameters.AddWithValue("@Restore", 0);


                                                        if (dt.Rows[i]["Status"].ToString() == "")
                                                            oCmd.Parameters.AddWithValue("@Status", 0);
                                                        else
                                                            oCmd.Parameters.AddWithValue("@Status", Convert.ToInt32(dt.Rows[i]["Status"].ToString()));
                                                        // Attributes, Filename and StoreName are copied as
                                                        // text; an empty staged value is written as an empty
                                                        // string rather than being omitted.
                                                        oCmd.Parameters.AddWithValue("@Attributes", dt.Rows[i]["Attributes"].ToString());
                                                        oCmd.Parameters.AddWithValue("@Filename", dt.Rows[i]["Filename"].ToString());

                                                        if (dt.Rows[i]["StoreMethod"].ToString() == "")
                                                            oCmd.Parameters.AddWithValue("@StoreMethod", 0);
                                                        else
                                                            oCmd.Parameters.AddWithValue("@StoreMethod", Convert.ToInt32(dt.Rows[i]["StoreMethod"].ToString()));

                                                        oCmd.Parameters.AddWithValue("@StoreName", dt.Rows[i]["StoreName"].ToString());


                                            if (dt.Rows[i]["LongPathID"].ToString() == "")
                                                oCmd.Parameters.AddWithValue("@LongPathID", 0);
                                            else
                                                oCmd.Parameters.AddWithValue("@LongPathID", Convert.ToInt32(dt.Rows[i]["LongPathID"].ToString()));


                                            // The two sizes use Convert.ToInt64, so a value such
                                            // as 5000000000, above Int32's limit of 2147483647, is
                                            // accepted here, while the same text in SetNameID
                                            // would overflow and skip the row.
                                            if (dt.Rows[i]["OrigSize"].ToString() == "")
                                                oCmd.Parameters.AddWithValue("@OrigSize", 0);
                                            else
                                                oCmd.Parameters.AddWithValue("@OrigSize", Convert.ToInt64(dt.Rows[i]["OrigSize"].ToString()));

                        if (dt.Rows[i]["PrepSize"].ToString() == "")
                            oCmd.Parameters.AddWithValue("@PrepSize", 0);
                        else
                            oCmd.Parameters.AddWithValue("@PrepSize", Convert.ToInt64(dt.Rows[i]["PrepSize"].ToString()));

                        if (dt.Rows[i]["PrepResult"].ToString() == "")
                            oCmd.Parameters.AddWithValue("@PrepResult", 0);
                        else
                            oCmd.Parameters.AddWithValue("@PrepResult", Convert.ToInt32(dt.Rows[i]["PrepResult"].ToString()));

                        if (dt.Rows[i]["TrfResult"].ToString() == "")
                            oCmd.Parameters.AddWithValue("@TrfResult", 0);
                        else
                            oCmd.Parameters.AddWithValue("@TrfResult", Convert.ToInt32(dt.Rows[i]["TrfResult"].ToString()));

                        if (dt.Rows[i]["EncryptMethod"].ToString() == "")
                            oCmd.Parameters.AddWithValue("@EncryptMethod", 0);
                        else
                            oCmd.Parameters.AddWithValue("@EncryptMethod", Convert.ToInt32(dt.Rows[i]["EncryptMethod"].ToString()));

                        oCmd.Parameters.AddWithValue("@SubFolder", dt.Rows[i]["SubFolder"].ToString());

                        if (dt.Rows[i]["Patch"].ToString() == "")
                            oCmd.Parameters.AddWithValue("@Patch", 0);
                        else
                            oCmd.Parameters.AddWithValue("@Patch", Convert.ToInt32(dt.Rows[i]["Patch"].ToString()));

                        // Added only under the same non-empty test used for the SQL text, so the
                        // parameter count matches the placeholders. With positional binding,
                        // adding it unconditionally would shift every later value one column
                        // along.
                        if (!string.IsNullOrEmpty(dt.Rows[i]["PatchName"].ToString()))
                                                            oCmd.Parameters.AddWithValue("@PatchName", dt.Rows[i]["PatchName"].ToString());
                        oCmd.Parameters.AddWithValue("@FullPFolder", dt.Rows[i]["FullPFolder"].ToString());

                        // Plugin is paired the same way: its parameter appears exactly when
                        // [Plugin] and @Plugin were emitted, and right after FullPFolder, as in
                        // the text.
                        if (!string.IsNullOrEmpty(dt.Rows[i]["Plugin"].ToString()))
                                                            oCmd.Parameters.AddWithValue("@Plugin", dt.Rows[i]["Plugin"].ToString());
                        oCmd.Parameters.AddWithValue("@BackupLocation", dt.Rows[i]["BackupLocation"].ToString());

                        oCmd.Parameters.AddWithValue("@DependentFolder", dt.Rows[i]["DependentFolder"].ToString());
                        oCmd.Parameters.AddWithValue("@DependentSN", dt.Rows[i]["DependentSN"].ToString());
                        // ModifiedDate, like DateStamp, goes in as the value's text and is not
                        // defaulted when empty.
                        oCmd.Parameters.AddWithValue("@ModifiedDate", dt.Rows[i]["ModifiedDate"].ToString());

                        if (dt.Rows[i]["PatchResult"].ToString() == "")
                            oCmd.Parameters.AddWithValue("@PatchResult", 0);
                        else
                            oCmd.Parameters.AddWithValue("@PatchResult", Convert.ToInt32(dt.Rows[i]["PatchResult"].ToString()));


                        if (dt.Rows[i]["LPathID"].ToString() == "")
                            oCmd.Parameters.AddWithValue("@LPathID", 0);
                        else
                            oCmd.Parameters.AddWithValue("@LPathID", Convert.ToInt32(dt.Rows[i]["LPathID"].ToString()));


                        // PartialPurge and ProcessStage are passed as text, without the
                        // empty-to-zero rule used for the numeric columns.
                        oCmd.Parameters.AddWithValue("@PartialPurge", dt.Rows[i]["PartialPurge"].ToString());
                                                        oCmd.Parameters.AddWithValue("@ProcessStage", dt.Rows[i]["ProcessStage"].ToString());


                                                        // DrateRelModule is the last placeholder, so its
                                                        // parameter must be added last.
                                                        oCmd.Parameters.AddWithValue("@DrateRelModule", dt.Rows[i]["DrateRelModule"].ToString());
                                                        // Each row runs as its own statement with no
                                                        // transaction, so rows inserted before a later
                                                        // failure stay in Catalog.
                                                        oCmd.ExecuteNonQuery();
                                                    }
                                                    catch (Exception Ept2)
                                                    {
                                                        // The message is lowercased before the three
                                                        // substring tests, so matching ignores case. A match
                                                        // overwrites sScan_DBError with the latest such
                                                        // message and reports it through
                                                        // WriteBackupErrorinSessioninfo; a message that
                                                        // matches none is only logged. The same test appears
                                                        // in every handler of both insert methods.
                                                        if (Ept2.Message.ToString().ToLower().Contains("system resource exceeded") || Ept2.Message.ToString().ToLower().Contains("unspecified error") || Ept2.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                                        {
                                                            sScan_DBError = Ept2.Message.ToString();
                                                            WriteBackupErrorinSessioninfo(sScan_DBError);
                                                        }
                                                       // Every row failure is logged whether or not it
                                                       // matched, and the loop then continues with the next
                                                       // row.
                                                       log.WriteLog("Excp(InsertPrimaryCatalogforTransBatch_MDB(ExecuteNonQuery)). Err --- " + Ept2.Message.ToString(), LOG0, SESSION_LOG, "");
                                                    }
                                                    oCmd.Dispose();
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // Catches what escapes the per-row try, such as a
                                            // missing column while the SQL text is built. It ends
                                            // the loop, so later rows are skipped, but the method
                                            // still goes on to return true.
                                            if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                            {
                                                sScan_DBError = ex.Message.ToString();
                                                WriteBackupErrorinSessioninfo(sScan_DBError);
                                            }
                                            log.WriteLog("Excp(InsertPrimaryCatalogforTransBatch_MDB(command)). Err --- " + ex.Message.ToString(), LOG0, SESSION_LOG, "");
                                        }
                                        finally
                                        {
                                            // Close and Dispose run here whether the loop finished
                                            // or stopped early; the enclosing using disposes the
                                            // connection again on exit.
                                            oConn.Close();
                                            oConn.Dispose();
                                        }

                                        try
                                        {
                                            // The staged table is released after the connection. A
                                            // failure here is not logged; it is only recorded
                                            // through sScan_DBError when its message matches a
                                            // phrase, and it does not change the return value.
                                            dt.Dispose();
                                        }
                                        catch (Exception Esql4)
                                        {
                                            if (Esql4.Message.ToString().ToLower().Contains("system resource exceeded") || Esql4.Message.ToString().ToLower().Contains("unspecified error") || Esql4.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                            {
                                                sScan_DBError = Esql4.Message.ToString();
                                                WriteBackupErrorinSessioninfo(sScan_DBError);
                                            }
                                        }
                                        // true reports that a non-empty batch was processed, not
                                        // how many rows were inserted; failed rows show up only in
                                        // the log.
                                        return true;
                                    }   
                                    else

                                    {
                                        // Reached when GetCatalogTempRecordsforBatch gave null or
                                        // no rows; nothing was opened or audited.
                                        return false;
                                    }
                                    
                                }

            }

            catch (Exception ex)
            {
                // Handles failures before or outside the loop, such as set_Backup_Audit, Open, or
                // the batch read if it throws. The same three-phrase test decides whether the
                // error is also recorded for the session.
                if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                    sScan_DBError = ex.Message.ToString();
                    WriteBackupErrorinSessioninfo(sScan_DBError);
                }
                log.WriteLog("Excp(InsertPrimaryCatalogforTransBatch_MDB()). Err --- " + ex.Message.ToString(), LOG0, SESSION_LOG, "");
                // This is the same false an empty batch gives, so only the log tells the two cases
                // apart.
                return false;
            }
        }


        /// <summary>
        /// SqlClient counterpart of the OleDb insert, with the same batch source, the same shared
        /// audit flag, the same per-row isolation and the same return rules. It differs in its
        /// shorter column list and in converting DateStamp and ModifiedDate to dates before
        /// sending.
        /// </summary>
        private bool InsertPrimaryCatalogforTransBatch_SQL(string sConnString)
        {
            try
            {
                 
                                using (SqlConnection oConn_SQL = new SqlConnection(DBConn.ConnectionString))
                                {
                                    DataTable dt = new DataTable();
                                    // As in the OleDb variant, the batch is read with sConnString
                                    // while the inserts use DBConn.ConnectionString.
                                    dt = GetCatalogTempRecordsforBatch(sConnString);
                                    string sSQL_Cat = "";

                                    if (dt != null && dt.Rows.Count > 0)
                                    {
                                            // Because bSetAudit is shared, whichever insert method
                                            // first runs with rows sets the audit, and the other
                                            // then skips it while the flag stays true.
                                            if (!bSetAudit)
                                            {
                                            set_Backup_Audit();
                                            bSetAudit = true;
                                            }

                                        // An Open failure bypasses the finally below and reaches
                                        // the outer catch, which returns false; the using block
                                        // disposes the connection.
                                        oConn_SQL.Open();
                                        try
                                        {
                                        for( int i = 0 ; i < dt.Rows.Count; i++ )
                                        {
                                            // Column count per row: 27 fixed names, plus
                                            // [PatchName] and [Plugin] when present, so a row with
                                            // both values gets 29 and a row with neither gets 27.
                                            sSQL_Cat = "INSERT INTO [Catalog] ([DateStamp], [SetNameID], [Extension], [File], [Restore], [Status], [Attributes], [Filename], [StoreMethod], [StoreName], [LongPathID], [OrigSize], [PrepSize], [PrepResult], [TrfResult], [EncryptMethod], [SubFolder], [Patch], ";

                                            if (!string.IsNullOrEmpty(dt.Rows[i]["PatchName"].ToString()))
                                                sSQL_Cat += "[PatchName], ";

                                            sSQL_Cat += "[FullPFolder], ";

                                            if (!string.IsNullOrEmpty(dt.Rows[i]["Plugin"].ToString()))
                                                sSQL_Cat += "[Plugin], ";

                                            // The SQL Server column list ends at ProcessStage and
                                            // has no DrateRelModule, unlike the Access insert.
                                            // The VALUES list and the parameters below follow this
                                            // shorter set.
                                            sSQL_Cat += "[BackupLocation], [DependentFolder], [DependentSN], [ModifiedDate], [PatchResult], [LPathID], [PartialPurge], [ProcessStage])";

                                            // SqlClient binds parameters by name, so the order of
                                            // the AddWithValue calls does not matter here. Every
                                            // placeholder in this list still needs a parameter of
                                            // the same name, which is why @PatchName and @Plugin
                                            // are added under the same tests used for the text.
                                            sSQL_Cat += " Values (@DateStamp, @SetNameID, @Extension, @File, @Restore, @Status, @Attributes, @Filename, @StoreMethod, @StoreName, @LongPathID, @OrigSize, @PrepSize, @PrepResult, @TrfResult, @EncryptMethod, @SubFolder, @Patch, ";

                                            if (!string.IsNullOrEmpty(dt.Rows[i]["PatchName"].ToString()))
                                                sSQL_Cat += "@PatchName, ";

                                            sSQL_Cat += "@FullPFolder, ";

                                            if (!string.IsNullOrEmpty(dt.Rows[i]["Plugin"].ToString()))
                                                sSQL_Cat += "@Plugin, ";
                                            sSQL_Cat += "@BackupLocation, @DependentFolder, @DependentSN, @ModifiedDate, @PatchResult, @LPathID, @PartialPurge, @ProcessStage)";

                                            // Created per row inside using, so each row's
                                            // parameters start empty and the command is disposed
                                            // even when the row fails.
                                            using (SqlCommand oCmd = new SqlCommand(sSQL_Cat, oConn_SQL))
                                                {
                                                    try
                                                    {
                                                        // DateStamp is sent as a date: the temp table's date
                                                        // as it is, or its text parsed with Convert.ToDateTime
                                                        // under the current culture, so neither this culture
                                                        // nor the server's date format changes it. An
                                                        // empty or unparsable value throws here rather than
                                                        // defaulting, and the per-row catch skips that
                                                        // record.
                                                        oCmd.Parameters.AddWithValue("@DateStamp", Convert.ToDateTime(dt.Rows[i]["DateStamp"]));
                                                        // The empty-to-0, parse-or-throw rule described in
                                                        // the OleDb variant applies to every numeric column
                                                        // here too, with the two sizes parsed as Int64.
                                                        if (dt.Rows[i]["SetNameID"].ToString() == "")
                                                            oCmd.Parameters.AddWithValue("@SetNameID", 0);
                                                        else
                                                            oCmd.Parameters.AddWithValue("@SetNameID", Convert.ToInt32(dt.Rows[i]["SetNameID"].ToString()));
                                                        oCmd.Parameters.AddWithValue("@Extension", dt.Rows[i]["Extension"].ToString());
                                                        oCmd.Parameters.AddWithValue("@File", dt.Rows[i]["File"].ToString());
                                                        // Restore is again fixed at 0 instead of being
                                                        // copied from the staged row.
                                                        oCmd.Parameters.AddWithValue("@Restore", 0);


                                                        if (dt.Rows[i]["Status"].ToString() == "")
                                                            oCmd.Parameters.AddWithValue("@Status", 0);
                                                        else
                                                            oCmd.Parameters.AddWithValue("@Status", Convert.ToInt32(dt.Rows[i]["Status"].ToString()));
                                                        oCmd.Parameters.AddWithValue("@Attributes", dt.Rows[i]["Attributes"].ToString());
                                                        oCmd.Parameters.AddWithValue("@Filename", dt.Rows[i]["Filename"].ToString());

                                                        if (dt.Rows[i]["StoreMethod"].ToString() == "")
                                                            oCmd.Parameters.AddWithValue("@StoreMethod", 0);
                                                        else
                                                            oCmd.Parameters.AddWithValue("@StoreMethod", Convert.ToInt32(dt.Rows[i]["StoreMethod"].ToString()));

                                                        oCmd.Parameters.AddWithValue("@StoreName", dt.Rows[i]["StoreName"].ToString());



                                            if (dt.Rows[i]["LongPathID"].ToString() == "")
                                                oCmd.Parameters.AddWithValue("@LongPathID", 0);
                                            else
                                                oCmd.Parameters.AddWithValue("@LongPathID", Convert.ToInt32(dt.Rows[i]["LongPathID"].ToString()));

                                            if (dt.Rows[i]["OrigSize"].ToString() == "")
                                                oCmd.Parameters.AddWithValue("@OrigSize", 0);
                                            else
                                                oCmd.Parameters.AddWithValue("@OrigSize", Convert.ToInt64(dt.Rows[i]["OrigSize"].ToString()));

                        if (dt.Rows[i]["PrepSize"].ToString() == "")
                            oCmd.Parameters.AddWithValue("@PrepSize", 0);
                        else
                            oCmd.Parameters.AddWithValue("@PrepSize", Convert.ToInt64(dt.Rows[i]["PrepSize"].ToString()));

                        if (dt.Rows[i]["PrepResult"].ToString() == "")
                            oCmd.Parameters.AddWithValue("@PrepResult", 0);
                        else
                            oCmd.Parameters.AddWithValue("@PrepResult", Convert.ToInt32(dt.Rows[i]["PrepResult"].ToString()));

                        if (dt.Rows[i]["TrfResult"].ToString() == "")
                            oCmd.Parameters.AddWithValue("@TrfResult", 0);
                        else
                            oCmd.Parameters.AddWithValue("@TrfResult", Convert.ToInt32(dt.Rows[i]["TrfResult"].ToString()));

                        if (dt.Rows[i]["EncryptMethod"].ToString() == "")
                            oCmd.Parameters.AddWithValue("@EncryptMethod", 0);
                        else
                            oCmd.Parameters.AddWithValue("@EncryptMethod", Convert.ToInt32(dt.Rows[i]["EncryptMethod"].ToString()));

                        oCmd.Parameters.AddWithValue("@SubFolder", dt.Rows[i]["SubFolder"].ToString());

                        if (dt.Rows[i]["Patch"].ToString() == "")
                            oCmd.Parameters.AddWithValue("@Patch", 0);
                        else
                            oCmd.Parameters.AddWithValue("@Patch", Convert.ToInt32(dt.Rows[i]["Patch"].ToString()));

                        // The PatchName and Plugin parameters are added only when their
                        // placeholders were emitted. With named binding, a placeholder without a
                        // parameter makes the server reject the statement, so these tests must
                        // stay in step with the text.
                        if (!string.IsNullOrEmpty(dt.Rows[i]["PatchName"].ToString()))
                                                            oCmd.Parameters.AddWithValue("@PatchName", dt.Rows[i]["PatchName"].ToString());
                        oCmd.Parameters.AddWithValue("@FullPFolder", dt.Rows[i]["FullPFolder"].ToString());

                        if (!string.IsNullOrEmpty(dt.Rows[i]["Plugin"].ToString()))
                                                            oCmd.Parameters.AddWithValue("@Plugin", dt.Rows[i]["Plugin"].ToString());
                        oCmd.Parameters.AddWithValue("@BackupLocation", dt.Rows[i]["BackupLocation"].ToString());

                        oCmd.Parameters.AddWithValue("@DependentFolder", dt.Rows[i]["DependentFolder"].ToString());
                        oCmd.Parameters.AddWithValue("@DependentSN", dt.Rows[i]["DependentSN"].ToString());
                        // ModifiedDate is sent as a date as DateStamp is. An empty
                        // value throws, so the record is skipped instead of being written with a
                        // blank date.
                        oCmd.Parameters.AddWithValue("@ModifiedDate", Convert.ToDateTime(dt.Rows[i]["ModifiedDate"]));

                        if (dt.Rows[i]["PatchResult"].ToString() == "")
                            oCmd.Parameters.AddWithValue("@PatchResult", 0);
                        else
                            oCmd.Parameters.AddWithValue("@PatchResult", Convert.ToInt32(dt.Rows[i]["PatchResult"].ToString()));


                        if (dt.Rows[i]["LPathID"].ToString() == "")
                            oCmd.Parameters.AddWithValue("@LPathID", 0);
                        else
                            oCmd.Parameters.AddWithValue("@LPathID", Convert.ToInt32(dt.Rows[i]["LPathID"].ToString()));


                        oCmd.Parameters.AddWithValue("@PartialPurge", dt.Rows[i]["PartialPurge"].ToString());
                                                        // ProcessStage is the last placeholder in this
                                                        // variant, so the parameter set is complete after
                                                        // this line; both of these values go in as text.
                                                        oCmd.Parameters.AddWithValue("@ProcessStage", dt.Rows[i]["ProcessStage"].ToString());


                                                        // As in the OleDb variant, each row is committed on
                                                        // its own, with no enclosing transaction.
                                                        oCmd.ExecuteNonQuery();
                                                    }
                                                   
                                                   catch (Exception Esql2)
                                                    {
                                                        // Uses the same three-phrase test as the OleDb
                                                        // handlers, applied to the lowercased SqlClient
                                                        // message. Any other failure is only logged before
                                                        // the loop goes on.
                                                        if (Esql2.Message.ToString().ToLower().Contains("system resource exceeded") || Esql2.Message.ToString().ToLower().Contains("unspecified error") || Esql2.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                                        {
                                                            sScan_DBError = Esql2.Message.ToString();
                                                            WriteBackupErrorinSessioninfo(sScan_DBError);
                                                        }
                                                        log.WriteLog("Excp(InsertPrimaryCatalogforTransBatch_SQL(ExecuteNonQuery)) - " + Esql2.Message.ToString(), LOG0, SESSION_LOG, "");
                                                    }

                                                    oCmd.Dispose();
                                                }
                                            }
                                        }
                                        catch (Exception sqlEx3)
                                        {
                                            // Catches what escapes the per-row handler, for
                                            // example a missing PatchName or Plugin column while
                                            // the text is built. The loop stops there, but the
                                            // method still returns true after cleanup.
                                            if (sqlEx3.Message.ToString().ToLower().Contains("system resource exceeded") || sqlEx3.Message.ToString().ToLower().Contains("unspecified error") || sqlEx3.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                            {
                                                sScan_DBError = sqlEx3.Message.ToString();
                                                WriteBackupErrorinSessioninfo(sScan_DBError);
                                            }
                                            log.WriteLog("Excp(InsertPrimaryCatalogforTransBatch_SQL(command)). Err --- " + sqlEx3.Message.ToString(), LOG0, SESSION_LOG, "");
                                        }
                                        finally
                                        {
                                            // Closes the connection whether the loop ended
                                            // normally or early, before the table is disposed.
                                            oConn_SQL.Close();
                                            oConn_SQL.Dispose();
                                        }
                                        try
                                        {
                                            // Disposal errors are recorded only when they match a
                                            // phrase; otherwise they are dropped without a log
                                            // line.
                                            dt.Dispose();
                                        }
                                        catch (Exception Esql4)
                                        {
                                            if (Esql4.Message.ToString().ToLower().Contains("system resource exceeded") || Esql4.Message.ToString().ToLower().Contains("unspecified error") || Esql4.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                            {
                                                sScan_DBError = Esql4.Message.ToString();
                                                WriteBackupErrorinSessioninfo(sScan_DBError);
                                            }
                                         }


                                        // Same meaning as in the OleDb variant: the batch had rows
                                        // and the connection opened, regardless of how many
                                        // inserts succeeded.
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
                // Handles failures before the loop, including Open and set_Backup_Audit. Only
                // messages matching a phrase reach the session error record, while every one is
                // logged before false is returned.
                if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                    sScan_DBError = ex.Message.ToString();
                    WriteBackupErrorinSessioninfo(sScan_DBError);
                }
                log.WriteLog("Excp(InsertPrimaryCatalogforTransBatch_SQL()). Err --- " + ex.Message.ToString(), LOG0, SESSION_LOG, "");
                return false;
            }
        }

        

        /// <summary>
        /// Once scanning has finished, decides whether the transfer phase is complete. If so, it
        /// clears the transfer flags, may make the next remote directory, writes BCComplete,
        /// updates the backup status and enables tmrSynch. Only the label-match case sets
        /// isTransCompleted on its own; every other case acts only when isTransCompleted is already
        /// true. Exceptions are logged and swallowed, and any state changed before the failing step
        /// keeps its new value.
        /// </summary>
        private void CallSyncProcess()
        {
            // These log lines record the four values that drive the decision below before any of
            // them is tested.
            log.WriteLog("Calling CallSyncProcess()...", LOG0, SESSION_LOG, "T");

            log.WriteLog("CallSyncProcess() --> IsScanCompleted : " + IsScanCompleted.ToString(), LOG3, SESSION_LOG, "T");
            log.WriteLog("CallSyncProcess() --> intTotalFilesTransferred : " + intTotalFilesTransferred, LOG3, SESSION_LOG, "T");
            log.WriteLog("CallSyncProcess() --> sBackupProgressStatus : " + sBackupProgressStatus, LOG3, SESSION_LOG, "T");
            log.WriteLog("CallSyncProcess() --> isTransCompleted : " + isTransCompleted.ToString(), LOG3, SESSION_LOG, "T");
            try
            {
                log.WriteLog("CallSyncProcess()...IsScanCompleted = " + IsScanCompleted.ToString(), LOG3, SESSION_LOG, "T");

                // Nothing happens on a call made before IsScanCompleted is true.
                if (IsScanCompleted == true)
                {
                    log.WriteLog("CallSyncProcess()...intTotalFilesTransferred = " + intTotalFilesTransferred.ToString(), LOG3, SESSION_LOG, "T");

                    log.WriteLog("CallSyncProcess() --> Step1", LOG3, SESSION_LOG, "T");
                    // Splits on whether any file was transferred. With transfers, completion is
                    // judged first from the on-screen counters; without any, it is judged from the
                    // prepare and insert counters.
                    if (intTotalFilesTransferred > 0)
                    {
                        log.WriteLog("CallSyncProcess() --> Step2", LOG3, SESSION_LOG, "T");

                        // Compares label texts, not numbers: files-selected must read exactly as
                        // files-transferred, and bytes-prepared exactly as bytes-transferred, for
                        // example "25" and "25". This is the only case that does not require
                        // isTransCompleted to be set already.
                        if ((lblFileSelected.Text == lblFileTransferred.Text) && (lblBytesPrepared.Text == lblBytesTransferred.Text) )
                        {
                            log.WriteLog("CallSyncProcess() --> Step3", LOG3, SESSION_LOG, "T");
                            // Clearing bTransTmr and IsTransStart marks the transfer as no longer
                            // running before the directory step and the status update.
                            bTransTmr = false;
                            IsTransStart = false;

                            // This case tests IsC2D for the remote directory step, while every
                            // other case tests bMDBC2D.
                            if (IsC2D)
                            {
                                // objTransfer is recreated when null, for example after an earlier
                                // completion here set it to null.
                                if (objTransfer == null)
                                {
                                    log.WriteLog("objTransfer : null", LOG0, SESSION_LOG, "");
                                    objTransfer = new VelreVel.TransferLibrary();
                                }

                                // The directory for BackupSet_Info.Next_Extension is made only
                                // after a successful ConnectFTP and only while IsDirExist is
                                // false. IsDirExist becomes true only when DoMakeDirectory does
                                // not return false, so a failed attempt leaves it false for a
                                // later try.
                                if (objTransfer.ConnectFTP())
                                {
                                    if (IsDirExist == false)
                                    {
                                        if (objTransfer.DoMakeDirectory(BackupSet_Info.Next_Extension) != false)
                                        {
                                            IsDirExist = true;
                                        }
                                    }
                                }
                            }

                            // isTransCompleted is set just before it is tested, so in this case
                            // the registry write and UpdateBackupStatus always follow.
                            isTransCompleted = true;

                            if (isTransCompleted == true)
                            {
                                // BCComplete is written as True before UpdateBackupStatus runs.
                                SetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "BCComplete", "True");
                                UpdateBackupStatus();
                            }

                            isTransCompleted = true;
                            // isSkipFreeSpaceThreshold is set in every completion case, once the
                            // transfer is judged complete.
                            isSkipFreeSpaceThreshold = true;

                            // Enabling tmrSynch hands control to the synch timer. This case also
                            // disables tmr_Progress, which the second, cancel and no-database-file
                            // cases leave as it is.
                            tmrSynch.Enabled = true;
                            tmr_Progress.Enabled = false;
                            // Clearing objTransfer means the next use must create a new
                            // TransferLibrary, as the null check above does.
                            objTransfer = null;
                        }
                        else if (((Convert.ToInt32(objPrepSet.FilesPrepared) + Convert.ToInt32(objPrepSet.FilesNotPrepared)) >= Convert.ToInt32(Counter.Files_Inserted)) && (Convert.ToInt32(objPrepSet.FilesPrepared) == (Convert.ToInt64(intTotalFilesTransferred) + Convert.ToInt64(intErrorCount))))
                        {
                            // Second case: every inserted file has been prepared or not prepared,
                            // and the prepared files are all accounted for as transferred or
                            // errored. Example: FilesPrepared 10, FilesNotPrepared 2,
                            // Files_Inserted 12, intTotalFilesTransferred 8 and intErrorCount 2
                            // give 12 >= 12 and 10 == 10, so the case is taken, but it acts only
                            // if isTransCompleted is already true.
                            log.WriteLog("CallSyncProcess() --> Step2", LOG3, SESSION_LOG, "T");
                            if (isTransCompleted == true)
                            {
                                bTransTmr = false;
                                IsTransStart = false;

                                if (bMDBC2D)
                                {
                                    if (objTransfer.ConnectFTP())
                                    {
                                        if (IsDirExist == false)
                                        {
                                            if (objTransfer.DoMakeDirectory(BackupSet_Info.Next_Extension) != false)
                                            {
                                                IsDirExist = true;
                                            }
                                        }
                                    }
                                }

                                isTransCompleted = true;

                                if (isTransCompleted == true)
                                {
                                    SetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "BCComplete", "True");
                                    UpdateBackupStatus();
                                }

                                isSkipFreeSpaceThreshold = true;

                                // tmrSynch is enabled here while tmr_Progress is left unchanged,
                                // unlike the label-match case.
                                tmrSynch.Enabled = true;
                                objTransfer = null;
                            }
                        }
                        
                        else if (sBackupProgressStatus == "Cancel")
                        {
                            // Third case: taken when the two counter cases fail and
                            // sBackupProgressStatus is exactly "Cancel", matched case-sensitively.
                            // It runs the same completion steps, again only when isTransCompleted
                            // is already true, and logs the cancellation.
                            log.WriteLog("CallSyncProcess() --> Step 5", LOG3, SESSION_LOG, "T");
                            if (isTransCompleted == true)
                            {
                                bTransTmr = false;
                                IsTransStart = false;

                                if (bMDBC2D)
                                {
                                    if (objTransfer.ConnectFTP())
                                    {
                                        if (IsDirExist == false)
                                        {
                                            if (objTransfer.DoMakeDirectory(BackupSet_Info.Next_Extension) != false)
                                            {
                                                IsDirExist = true;
                                            }
                                        }
                                    }
                                }

                                log.WriteLog("CallSyncProcess() --> Cancelling backup...", LOG3, SESSION_LOG, "T");
                                isTransCompleted = true;

                                if (isTransCompleted == true)
                                {
                                    SetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "BCComplete", "True");
                                    UpdateBackupStatus();
                                }

                                isSkipFreeSpaceThreshold = true;

                                tmrSynch.Enabled = true;
                                objTransfer = null;
                            }
                        }
                        else if (intTotalDBFiles == 0)
                        {
                            // Fourth case: intTotalDBFiles is 0. Its steps and its "Cancelling
                            // backup" log line match the cancel case, and it too requires
                            // isTransCompleted.
                            log.WriteLog("CallSyncProcess() --> Step 6", LOG3, SESSION_LOG, "T");
                            if (isTransCompleted == true)
                            {
                                bTransTmr = false;
                                IsTransStart = false;

                                if (bMDBC2D)
                                {
                                    if (objTransfer.ConnectFTP())
                                    {
                                        if (IsDirExist == false)
                                        {
                                            if (objTransfer.DoMakeDirectory(BackupSet_Info.Next_Extension) != false)
                                            {
                                                IsDirExist = true;
                                            }
                                        }
                                    }
                                }

                                log.WriteLog("CallSyncProcess() --> Cancelling backup...", LOG3, SESSION_LOG, "T");
                                isTransCompleted = true;

                                if (isTransCompleted == true)
                                {
                                    SetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "BCComplete", "True");
                                    UpdateBackupStatus();
                                }

                                isSkipFreeSpaceThreshold = true;

                                tmrSynch.Enabled = true;
                                objTransfer = null;

                            }
                        }
                    }
                    else
                    {

                        // With no files transferred, this case needs FilesPrepared, Files_Inserted
                        // and intTotalFilesTransferred all equal. Since the transferred count here
                        // is 0 or less, a match means the other two equal it, for example all
                        // three 0.
                        if (Convert.ToInt32(objPrepSet.FilesPrepared) == Convert.ToInt32(Counter.Files_Inserted) && Convert.ToInt32(objPrepSet.FilesPrepared) == Convert.ToInt64(intTotalFilesTransferred))
                        {
                            log.WriteLog("CallSyncProcess() --> Step3", LOG3, SESSION_LOG, "T");
                            // Unlike the label case with transfers, completion here also requires
                            // isTransCompleted to be true already.
                            if (isTransCompleted == true)
                            {
                                bTransTmr = false;
                                IsTransStart = false;

                                if (bMDBC2D)
                                {
                                    // This is the one bMDBC2D path that recreates objTransfer when
                                    // it is null.
                                    if (objTransfer == null)
                                    {
                                        log.WriteLog("objTransfer : null", LOG0, SESSION_LOG, "");
                                        objTransfer = new VelreVel.TransferLibrary();
                                    }

                                    if (objTransfer.ConnectFTP())
                                    {
                                        if (IsDirExist == false)
                                        {
                                            if (objTransfer.DoMakeDirectory(BackupSet_Info.Next_Extension) != false)
                                            {
                                                IsDirExist = true;
                                            }
                                        }
                                    }
                                }

                                isTransCompleted = true;

                                if (isTransCompleted == true)
                                {
                                    SetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "BCComplete", "True");
                                    UpdateBackupStatus();
                                }

                                isTransCompleted = true;
                                isSkipFreeSpaceThreshold = true;

                                tmrSynch.Enabled = true;
                                // Like the label-match case, this case disables tmr_Progress as
                                // well as enabling tmrSynch.
                                tmr_Progress.Enabled = false;
                                objTransfer = null;
                            }
                        }
                        else if (((Convert.ToInt32(objPrepSet.FilesPrepared) + Convert.ToInt32(objPrepSet.FilesNotPrepared)) >= Convert.ToInt32(Counter.Files_Inserted)) && (Convert.ToInt32(objPrepSet.FilesPrepared) == (Convert.ToInt64(intTotalFilesTransferred) + Convert.ToInt64(intErrorCount))))
                        {
                            // Uses the same counter test as the second case of the transfer
                            // branch. With intTotalFilesTransferred at 0 it reduces to
                            // FilesPrepared equal to intErrorCount. Example: 3 prepared, 0 not
                            // prepared, 3 inserted and 3 errors give 3 >= 3 and 3 == 3.
                            log.WriteLog("CallSyncProcess() --> Step4", LOG3, SESSION_LOG, "T");
                            if (isTransCompleted == true)
                            {
                                bTransTmr = false;
                                IsTransStart = false;

                                if (bMDBC2D)
                                {
                                    if (objTransfer.ConnectFTP())
                                    {
                                        if (IsDirExist == false)
                                        {
                                            if (objTransfer.DoMakeDirectory(BackupSet_Info.Next_Extension) != false)
                                            {
                                                IsDirExist = true;
                                            }
                                        }
                                    }
                                }

                                isTransCompleted = true;

                                if (isTransCompleted == true)
                                {
                                    SetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "BCComplete", "True");
                                    UpdateBackupStatus();
                                }

                                isSkipFreeSpaceThreshold = true;

                                tmrSynch.Enabled = true;
                                objTransfer = null;
                            }
                        }
                        else if (sBackupProgressStatus == "Cancel")
                        {
                            // Cancel case for the no-transfer branch, with the same steps and the
                            // same isTransCompleted requirement as the cancel case above.
                            log.WriteLog("CallSyncProcess() --> Step5", LOG3, SESSION_LOG, "T");
                            if (isTransCompleted == true)
                            {
                                bTransTmr = false;
                                IsTransStart = false;

                                if (bMDBC2D)
                                {
                                    if (objTransfer.ConnectFTP())
                                    {
                                        if (IsDirExist == false)
                                        {
                                            if (objTransfer.DoMakeDirectory(BackupSet_Info.Next_Extension) != false)
                                            {
                                                IsDirExist = true;
                                            }
                                        }
                                    }
                                }

                                log.WriteLog("CallSyncProcess() --> Cancelling backup...", LOG3, SESSION_LOG, "T");
                                isTransCompleted = true;

                                if (isTransCompleted == true)
                                {
                                    SetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "BCComplete", "True");
                                    UpdateBackupStatus();
                                }

                                isSkipFreeSpaceThreshold = true;

                                tmrSynch.Enabled = true;
                                objTransfer = null;
                            }
                        }
                        else if (intTotalDBFiles == 0)
                        {
                            // No-database-file case for the no-transfer branch; it matches the
                            // Step 6 case except for its log marker.
                            log.WriteLog("CallSyncProcess() --> Step 7", LOG3, SESSION_LOG, "T");
                            if (isTransCompleted == true)
                            {
                                bTransTmr = false;
                                IsTransStart = false;

                                if (bMDBC2D)
                                {
                                    if (objTransfer.ConnectFTP())
                                    {
                                        if (IsDirExist == false)
                                        {
                                            if (objTransfer.DoMakeDirectory(BackupSet_Info.Next_Extension) != false)
                                            {
                                                IsDirExist = true;
                                            }
                                        }
                                    }
                                }

                                log.WriteLog("CallSyncProcess() --> Cancelling backup...", LOG3, SESSION_LOG, "T");
                                isTransCompleted = true;

                                if (isTransCompleted == true)
                                {
                                    SetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "BCComplete", "True");
                                    UpdateBackupStatus();
                                }

                                isSkipFreeSpaceThreshold = true;

                                tmrSynch.Enabled = true;
                                objTransfer = null;
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                // Any exception, including from the FTP calls, the registry write or the Convert
                // calls on the counters, ends the method here after logging; flags already changed
                // before the failure keep their new values.
                log.WriteLog("Error in CallSyncProcess(). Err --- " + Ex.Message.ToString(), LOG0, SESSION_LOG, "");
            }
        }


    }

}
