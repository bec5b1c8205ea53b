/*
 * Copies staged catalog rows for one set from the batch store into the Catalog table of the
 * transfer SQL Server database, one parameterized INSERT per row. It reads the staged rows with
 * GetCatalogTempRecordsforBatch, fills each INSERT's parameters from the row, and deletes the
 * staged row through DeleteCatalogTempforTranspBatch_MDB only after its insert succeeded. A failed
 * row is logged and left staged while the loop goes on to the next row. MaskConnStringForLog is
 * used for every connection string written to the log, so passwords are hidden.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Windows.Forms;
using diCrSysAPINet;
using Microsoft.Win32;

namespace VelreVel
{
    partial class TransferLibrary
    {
        /// <summary>
        /// Inserting into catalog table
        /// </summary>
        private bool InsertPrimaryCatalogforTransBatch_SQL_OLD(string sBatchConnString, int intSetID, string sTransConnectionString)
        {
            // Progress lines are logged only when strNpLog is "True" or "Trans"; errors further
            // down are logged whatever its value.
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling InsertPrimaryCatalogforTransBatch_SQL().", 0, 1);
                WriteLogFile("InsertPrimaryCatalogforTransBatch_SQL() --> sBatchConnString : " + MaskConnStringForLog(sBatchConnString), 0, 1);
                WriteLogFile("InsertPrimaryCatalogforTransBatch_SQL() --> sTransConnectionString : " + MaskConnStringForLog(sTransConnectionString), 0, 1);
            }

            try
            {
                // The connection is created once but opened and closed for each row, so the
                // connection is open only while one INSERT runs.
                using (SqlConnection connection = new SqlConnection(sTransConnectionString))
                {
                    System.Data.DataTable dtPrimaryCatalog = new System.Data.DataTable();
                    // The rows come from the batch connection, not from the transfer connection,
                    // and are filtered by intSetID; a null or empty table ends the method with
                    // false before any connection is opened.
                    dtPrimaryCatalog = GetCatalogTempRecordsforBatch(sBatchConnString, intSetID);

                    string strCatalogQuery = "";
                    if ((dtPrimaryCatalog != null) && (dtPrimaryCatalog.Rows.Count > 0))
                    {
                        // Starts true and becomes false on the first row whose parameters or
                        // insert throw, so the result reports whether every staged row went in.
                        bool bAllInserted = true;
                        for (int i = 0; i < dtPrimaryCatalog.Rows.Count; i++)
                        {
                            // Open sits outside the per-row try, so a failure to open ends the
                            // whole loop through the outer catch with false, and this row and all
                            // later rows stay staged.
                            connection.Open();
                            // The column list and the VALUES list are built in the same order, and
                            // PatchName and Plugin are added to both only when that row has a
                            // value for them. Each row can therefore get a different statement.
                            strCatalogQuery = "INSERT INTO [Catalog] " +
                                     "([DateStamp], [SetNameID], [Extension], [File], [Restore], [Status], [Attributes], [Filename], [StoreMethod], " +
                                     "[StoreName], [LongPathID], [OrigSize], [PrepSize], [PrepResult], [TrfResult], [EncryptMethod], [SubFolder], [Patch], ";
                            // A DBNull cell gives an empty string from ToString, so a NULL
                            // PatchName leaves the column out of the INSERT and the table supplies
                            // whatever it gives an omitted column.
                            if (!string.IsNullOrEmpty(dtPrimaryCatalog.Rows[i]["PatchName"].ToString()))
                            {
                                strCatalogQuery += "[PatchName], ";
                            }
                            strCatalogQuery += "[FullPFolder], ";
                            if (!string.IsNullOrEmpty(dtPrimaryCatalog.Rows[i]["Plugin"].ToString()))
                            {
                                strCatalogQuery += "[Plugin], ";
                            }
                            strCatalogQuery += "[BackupLocation], [DependentFolder], [DependentSN], [ModifiedDate], " +
                                                     "[PatchResult], [LPathID], [PartialPurge], " +
                                                     "[ProcessStage], [FileIndex], [FileVersion])" +
                                     " Values " +
                                     "(@DateStamp, @SetNameID, @Extension, @File, @Restore, @Status, @Attributes, @Filename, @StoreMethod, " +
                                     "@StoreName, @LongPathID, @OrigSize, @PrepSize, @PrepResult, @TrfResult, @EncryptMethod, @SubFolder, @Patch, ";
                            if (!string.IsNullOrEmpty(dtPrimaryCatalog.Rows[i]["PatchName"].ToString()))
                            {
                                strCatalogQuery += "@PatchName, ";
                            }
                            strCatalogQuery += "@FullPFolder, ";
                            if (!string.IsNullOrEmpty(dtPrimaryCatalog.Rows[i]["Plugin"].ToString()))
                            {
                                strCatalogQuery += "@Plugin, ";
                            }
                            strCatalogQuery += "@BackupLocation, @DependentFolder, @DependentSN, @ModifiedDate," +
                                               " @PatchResult, @LPathID, @PartialPurge, " +
                                               "@ProcessStage, @FileIndex, @FileVersion)";
                            // The logged query holds only parameter names, so no row values reach
                            // the log here.
                            if (strNpLog == "True" || strNpLog == "Trans")
                            {
                                WriteLogFile("InsertPrimaryCatalogforTransBatch_SQL() --> query : " + strCatalogQuery, 0, 1);
                            }
                            // Set only after ExecuteNonQuery returns, and it alone decides whether
                            // the staged row is deleted below.
                            bool bRowInserted = false;
                            using (SqlCommand command = new SqlCommand(strCatalogQuery, connection))
                            {
                                try
                                {
                                    // The date is sent as a DateTime value, so the server parses
                                    // no date text. An empty or unparsable staged date throws
                                    // here, so the row is logged and skipped.
                                    command.Parameters.AddWithValue("@DateStamp", Convert.ToDateTime(dtPrimaryCatalog.Rows[i]["DateStamp"].ToString()));
                                    // Numeric cells follow one pattern: an empty or NULL cell
                                    // sends 0, otherwise the text is converted. Text that is not a
                                    // whole number in range makes Convert throw, so the row is
                                    // logged and stays staged; for example "12" sends 12, "" sends
                                    // 0 and "1.5" skips the row.
                                    if (dtPrimaryCatalog.Rows[i]["SetNameID"].ToString() == "")
                                    {
                                        command.Parameters.AddWithValue("@SetNameID", 0);
                                    }
                                    else
                                    {
                                        command.Parameters.AddWithValue("@SetNameID", Convert.ToInt32(dtPrimaryCatalog.Rows[i]["SetNameID"].ToString()));
                                    }
                                    command.Parameters.AddWithValue("@Extension", dtPrimaryCatalog.Rows[i]["Extension"].ToString());
                                    command.Parameters.AddWithValue("@File", dtPrimaryCatalog.Rows[i]["File"].ToString());
                                    // Restore does not come from the staged row; every inserted
                                    // row gets 0.
                                    command.Parameters.AddWithValue("@Restore", 0);
                                    if (dtPrimaryCatalog.Rows[i]["Status"].ToString() == "")
                                    {
                                        command.Parameters.AddWithValue("@Status", 0);
                                    }
                                    else
                                    {
                                        command.Parameters.AddWithValue("@Status", Convert.ToInt32(dtPrimaryCatalog.Rows[i]["Status"].ToString()));
                                    }
                                    command.Parameters.AddWithValue("@Attributes", dtPrimaryCatalog.Rows[i]["Attributes"].ToString());
                                    command.Parameters.AddWithValue("@Filename", dtPrimaryCatalog.Rows[i]["Filename"].ToString());
                                    if (dtPrimaryCatalog.Rows[i]["StoreMethod"].ToString() == "")
                                    {
                                        command.Parameters.AddWithValue("@StoreMethod", 0);
                                    }
                                    else
                                    {
                                        command.Parameters.AddWithValue("@StoreMethod", Convert.ToInt32(dtPrimaryCatalog.Rows[i]["StoreMethod"].ToString()));
                                    }
                                    command.Parameters.AddWithValue("@StoreName", dtPrimaryCatalog.Rows[i]["StoreName"].ToString());
                                    if (dtPrimaryCatalog.Rows[i]["LongPathID"].ToString() == "")
                                    {
                                        command.Parameters.AddWithValue("@LongPathID", 0);
                                    }
                                    else
                                    {
                                        command.Parameters.AddWithValue("@LongPathID", Convert.ToInt32(dtPrimaryCatalog.Rows[i]["LongPathID"].ToString()));
                                    }
                                    // The two size columns use Int64, so sizes beyond the Int32
                                    // range are accepted, while the other numeric columns use
                                    // Int32.
                                    if (dtPrimaryCatalog.Rows[i]["OrigSize"].ToString() == "")
                                    {
                                        command.Parameters.AddWithValue("@OrigSize", 0);
                                    }
                                    else
                                    {
                                        command.Parameters.AddWithValue("@OrigSize", Convert.ToInt64(dtPrimaryCatalog.Rows[i]["OrigSize"].ToString()));
                                    }
                                    if (dtPrimaryCatalog.Rows[i]["PrepSize"].ToString() == "")
                                    {
                                        command.Parameters.AddWithValue("@PrepSize", 0);
                                    }
                                    else
                                    {
                                        command.Parameters.AddWithValue("@PrepSize", Convert.ToInt64(dtPrimaryCatalog.Rows[i]["PrepSize"].ToString()));
                                    }
                                    if (dtPrimaryCatalog.Rows[i]["PrepResult"].ToString() == "")
                                    {
                                        command.Parameters.AddWithValue("@PrepResult", 0);
                                    }
                                    else
                                    {
                                        command.Parameters.AddWithValue("@PrepResult", Convert.ToInt32(dtPrimaryCatalog.Rows[i]["PrepResult"].ToString()));
                                    }
                                    if (dtPrimaryCatalog.Rows[i]["TrfResult"].ToString() == "")
                                    {
                                        command.Parameters.AddWithValue("@TrfResult", 0);
                                    }
                                    else
                                    {
                                        command.Parameters.AddWithValue("@TrfResult", Convert.ToInt32(dtPrimaryCatalog.Rows[i]["TrfResult"].ToString()));
                                    }
                                    if (dtPrimaryCatalog.Rows[i]["EncryptMethod"].ToString() == "")
                                    {
                                        command.Parameters.AddWithValue("@EncryptMethod", 0);
                                    }
                                    else
                                    {
                                        command.Parameters.AddWithValue("@EncryptMethod", Convert.ToInt32(dtPrimaryCatalog.Rows[i]["EncryptMethod"].ToString()));
                                    }
                                    command.Parameters.AddWithValue("@SubFolder", dtPrimaryCatalog.Rows[i]["SubFolder"].ToString());
                                    if (dtPrimaryCatalog.Rows[i]["Patch"].ToString() == "")
                                    {
                                        command.Parameters.AddWithValue("@Patch", 0);
                                    }
                                    else
                                    {
                                        command.Parameters.AddWithValue("@Patch", Convert.ToInt32(dtPrimaryCatalog.Rows[i]["Patch"].ToString()));
                                    }
                                    // Each parameter is added only under the same test that put
                                    // its name in the SQL text, so the statement and its
                                    // parameters stay matched.
                                    if (!string.IsNullOrEmpty(dtPrimaryCatalog.Rows[i]["PatchName"].ToString()))
                                    {
                                        command.Parameters.AddWithValue("@PatchName", dtPrimaryCatalog.Rows[i]["PatchName"].ToString());
                                    }
                                    command.Parameters.AddWithValue("@FullPFolder", dtPrimaryCatalog.Rows[i]["FullPFolder"].ToString());
                                    if (!string.IsNullOrEmpty(dtPrimaryCatalog.Rows[i]["Plugin"].ToString()))
                                    {
                                        command.Parameters.AddWithValue("@Plugin", dtPrimaryCatalog.Rows[i]["Plugin"].ToString());
                                    }
                                    command.Parameters.AddWithValue("@BackupLocation", dtPrimaryCatalog.Rows[i]["BackupLocation"].ToString());
                                    command.Parameters.AddWithValue("@DependentFolder", dtPrimaryCatalog.Rows[i]["DependentFolder"].ToString());
                                    command.Parameters.AddWithValue("@DependentSN", dtPrimaryCatalog.Rows[i]["DependentSN"].ToString());
                                    // Unlike the numeric columns, there is no default for an empty
                                    // ModifiedDate: an empty or unparsable value throws, so the
                                    // row is logged and stays staged.
                                    command.Parameters.AddWithValue("@ModifiedDate", Convert.ToDateTime(dtPrimaryCatalog.Rows[i]["ModifiedDate"].ToString()));
                                    if (dtPrimaryCatalog.Rows[i]["PatchResult"].ToString() == "")
                                    {
                                        command.Parameters.AddWithValue("@PatchResult", 0);
                                    }
                                    else
                                    {
                                        command.Parameters.AddWithValue("@PatchResult", Convert.ToInt32(dtPrimaryCatalog.Rows[i]["PatchResult"].ToString()));
                                    }
                                    if (dtPrimaryCatalog.Rows[i]["LPathID"].ToString() == "")
                                    {
                                        command.Parameters.AddWithValue("@LPathID", 0);
                                    }
                                    else
                                    {
                                        command.Parameters.AddWithValue("@LPathID", Convert.ToInt32(dtPrimaryCatalog.Rows[i]["LPathID"].ToString()));
                                    }
                                    // PartialPurge and ProcessStage are sent as text exactly as
                                    // staged, with no empty-to-zero handling.
                                    command.Parameters.AddWithValue("@PartialPurge", dtPrimaryCatalog.Rows[i]["PartialPurge"].ToString());
                                    command.Parameters.AddWithValue("@ProcessStage", dtPrimaryCatalog.Rows[i]["ProcessStage"].ToString());
                                    int FileIndex = 0;
                                    // FileIndex is taken from the length of the file's directory
                                    // path, with surrounding spaces trimmed.
                                    FileInfo fleInfo = new FileInfo(dtPrimaryCatalog.Rows[i]["FileName"].ToString());
                                    string file_dir = fleInfo.DirectoryName;
                                    if (FileIndex > 0)
                                    {
                                        command.Parameters.AddWithValue("@FileIndex", Convert.ToInt32(0));
                                    }
                                    else if (file_dir.Trim().Length == 3)	//--X:\
                                    {
                                        // A directory of three characters is a drive root, so
                                        // "C:\a.txt" has directory "C:\" and gets 2.
                                        command.Parameters.AddWithValue("@FileIndex", Convert.ToInt32(2));
                                    }
                                    else
                                    {
                                        // Any other directory gives its trimmed length:
                                        // "C:\data\a.txt" has directory "C:\data" and gets 7.
                                        command.Parameters.AddWithValue("@FileIndex", Convert.ToInt32(file_dir.Trim().Length.ToString()));
                                    }
                                    // FileVersion is the same instance value, strVersion, for
                                    // every row of the batch.
                                    command.Parameters.AddWithValue("@FileVersion", strVersion);
                                    // Locking on the instance makes inserts from threads that
                                    // share this object run one at a time, and the command timeout
                                    // is set just before each run.
                                    lock (this)
                                    {
                                        command.CommandTimeout = intCommandTimeOut;
                                        command.ExecuteNonQuery();
                                    }
                                    // Set before the explicit Dispose, so an error while disposing
                                    // is only logged and still counts the row as inserted.
                                    bRowInserted = true;
                                    try
                                    {
                                        command.Dispose();
                                    }
                                    catch (Exception exCmdDispose)
                                    {
                                        WriteLogFile("Excp(InsertPrimaryCatalogforTransBatch_SQL(command.Dispose)). Exx -- " + exCmdDispose.Message.ToString(), 0, 1);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Any throw from parameter building or the insert lands here,
                                    // so only this row is lost and the loop continues with the
                                    // next one.
                                    bAllInserted = false;
                                    WriteLogFile("Excp(InsertPrimaryCatalogforTransBatch_SQL()). Ex -- " + ex.Message.ToString(), 0, 1);
                                    WriteLogFile("InsertPrimaryCatalogforTransBatch_SQL() --> Trans ConnString : " + MaskConnStringForLog(sTransConnectionString), 0, 1);
                                    WriteLogFile("InsertPrimaryCatalogforTransBatch_SQL() --> Batch ConnString : " + MaskConnStringForLog(sBatchConnString), 0, 1);
                                    WriteLogFile("InsertPrimaryCatalogforTransBatch_SQL() --> Query : " + strCatalogQuery, 0, 1);
                                }
                            }

                            // The close runs for failed rows as well, so that the next row's Open
                            // finds a closed connection; a close error is only logged.
                            try
                            {
                                connection.Close();
                            }
                            catch (Exception exConClose)
                            {
                                WriteLogFile("Excp(InsertPrimaryCatalogforTransBatch_SQL(con.Close)). Exx -- " + exConClose.Message.ToString(), 0, 1);
                            }

                            //Delete Catalog_Temp
                            if (bRowInserted && !DeleteCatalogTempforTranspBatch_MDB(sBatchConnString, Convert.ToInt32(dtPrimaryCatalog.Rows[i]["ID"].ToString())))
                            {
                                // When the first delete of the staged row by its ID reports
                                // failure, one more attempt is made, and the result of that
                                // attempt is not checked.
                                DeleteCatalogTempforTranspBatch_MDB(sBatchConnString, Convert.ToInt32(dtPrimaryCatalog.Rows[i]["ID"].ToString()));
                            }
                            //Delete Catalog_Temp
                        }
                        // Reached only after every row has been tried, whatever its outcome.
                        try
                        {
                            dtPrimaryCatalog.Dispose();
                        }
                        catch (Exception) { }
                        // True means there were staged rows and every one was inserted; a failed
                        // row stays staged and makes the result false.
                        return bAllInserted;
                    }
                    else
                    {
                        // No staged rows counts as a failure, so a caller cannot tell an empty set
                        // from a failed insert by the return value alone.
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches errors outside the per-row handling, such as a failed Open or a failed
                // read of the staged rows. The log gets the masked connection strings, and the
                // method returns false without handling later rows.
                WriteLogFile("Excp(InsertPrimaryCatalogforTransBatch_SQL()).. Ex -- " + ex.Message.ToString(), 0, 1);
                WriteLogFile("InsertPrimaryCatalogforTransBatch_SQL() --> Trans ConnString : " + MaskConnStringForLog(sTransConnectionString), 0, 1);
                WriteLogFile("InsertPrimaryCatalogforTransBatch_SQL() --> Batch ConnString : " + MaskConnStringForLog(sBatchConnString), 0, 1);
                return false;
            }
        }

        /// <summary>
        /// Returns the connection string with any password value hidden, for logging.
        /// </summary>
        private static string MaskConnStringForLog(string sConnString)
        {
            try
            {
                // The builder parses the connection string into key/value pairs, so a password can
                // be replaced wherever it appears in the string.
                System.Data.Common.DbConnectionStringBuilder builder = new System.Data.Common.DbConnectionStringBuilder();
                builder.ConnectionString = sConnString;
                // The three names cover the usual SQL Server password keys and the Jet database
                // password key, and each one found is overwritten with asterisks.
                foreach (string key in new string[] { "Password", "Pwd", "Jet OLEDB:Database Password" })
                {
                    if (builder.ContainsKey(key))
                    {
                        builder[key] = "*****";
                    }
                }
                // Rebuilt from the parsed pairs, so the text can differ in layout from the input
                // even when no password was present.
                return builder.ConnectionString;
            }
            catch (Exception)
            {
                // A string the builder cannot parse is never logged as it is; only a fixed
                // placeholder is returned.
                return "(hidden)";
            }
        }
    }
}
