/*
 * Writes one row of the shared objDTtransfer table, picked by the count index, into a SQL Server
 * Catalog table as a single parameterized INSERT. It returns true on success and false on any
 * failure. Empty numeric cells become 0, and text cells are passed as their string form. FileIndex
 * is derived from the row's LPathID and the directory part of its file name. Failures are logged
 * with the query and with a connection string whose password has been removed by
 * ConnectionStringForLog. The insert runs under lock(this), so calls on one instance that reach
 * that point run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Dart.PowerTCP.Ftp;
using Xceed.Zip;
using Xceed.FileSystem;

namespace VelreVel
{
    public partial class TransferLibrary
    {
        #region "------ Transfer Batch and Archive Catalog Database Table : StoreLib ------"

        // Insert Primary Catalog for Client to Server Transfer In SQL for Upload Now
        private bool InsertPrimaryCatalogforServerTransfer_SQL_OLD(string sTransConnectionString, int count)
        {
            // Entry logging happens only when strNpLog is "True" or "Trans"; exception logging
            // further down is unconditional.
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling InsertPrimaryCatalogforServerTransfer_SQL().", 0, 1);
                WriteLogFile("InsertPrimaryCatalogforServerTransfer_SQL() --> sTransConnectionString : " + ConnectionStringForLog(sTransConnectionString), 0, 1);
            }
            // strQ is declared outside the try so the outer catch can log whatever part of the
            // statement was built before the failure; it is still empty if the failure comes
            // first.
            string strQ = "";
            try
            {
                // The using block disposes the connection on every path, including the early
                // returns inside it.
                using (SqlConnection con = new SqlConnection(sTransConnectionString))
                {
                    // A null or empty table returns false without opening a connection. The count
                    // index is not compared with Rows.Count; an index outside the rows throws when
                    // a row is read, and the outer catch returns false.
                    if (objDTtransfer != null && objDTtransfer.Rows.Count > 0)
                    {
                        con.Open();
                        // The column list and the value list are built in the same order.
                        // PatchName and Plugin appear in both only when the row holds a non-empty
                        // value for them.
                        strQ = "INSERT INTO [Catalog] ([DateStamp], [SetNameID], [Extension], [File], [Restore], [Status], [Attributes], [Filename], [StoreMethod], [StoreName], [OrigSize], [PrepSize], [PrepResult], [TrfResult], [EncryptMethod], [SubFolder], [Patch], ";

                        // This PatchName test is repeated for the value list and for the
                        // parameter; all three must stay identical, or SQL Server rejects the
                        // statement for a column/value count mismatch or an undeclared parameter.
                        if (!string.IsNullOrEmpty(objDTtransfer.Rows[count]["PatchName"].ToString()))
                        {
                            strQ = strQ + "[PatchName], ";
                        }
                        strQ = strQ + "[FullPFolder], ";
                        // The Plugin test likewise appears three times and must match in each
                        // place.
                        if (!string.IsNullOrEmpty(objDTtransfer.Rows[count]["Plugin"].ToString()))
                        {
                            strQ = strQ + "[Plugin], ";
                        }

                        strQ = strQ + "[BackupLocation], [DependentFolder], [DependentSN], [ModifiedDate], [PatchResult], [LPathID], [PartialPurge], [ProcessStage], [FileIndex], [FileVersion])";

                        // Value placeholders follow exactly the column order above, since the
                        // INSERT pairs columns and values by position.
                        strQ = strQ + " Values (@DateStamp, @SetNameID, @Extension, @File, @Restore, @Status, @Attributes, @Filename, @StoreMethod, @StoreName, @OrigSize, @PrepSize, @PrepResult, @TrfResult, @EncryptMethod, @SubFolder, @Patch, ";
                        if (!string.IsNullOrEmpty(objDTtransfer.Rows[count]["PatchName"].ToString()))
                        {
                            strQ = strQ + "@PatchName, ";
                        }
                        strQ = strQ + "@FullPFolder, ";
                        if (!string.IsNullOrEmpty(objDTtransfer.Rows[count]["Plugin"].ToString()))
                        {
                            strQ = strQ + "@Plugin, ";
                        }

                        strQ = strQ + "@BackupLocation, @DependentFolder, @DependentSN, @ModifiedDate, @PatchResult, @LPathID, @PartialPurge, @ProcessStage, @FileIndex, @FileVersion)";

                        // The finished statement holds only placeholders, so logging it exposes no
                        // row data.
                        if (strNpLog == "True" || strNpLog == "Trans")
                        {
                            WriteLogFile("InsertPrimaryCatalogforTransBatch_SQL() --> query : " + strQ, 0, 1);
                        }

                        using (SqlCommand DBCmd = new SqlCommand(strQ, con))
                        {
                            try
                            {
                                // The date is parsed with the current culture and sent as a
                                // DateTime value, so SQL Server does not parse any date text.
                                // An empty DateStamp throws and skips the
                                // insert.
                                DBCmd.Parameters.AddWithValue("@DateStamp", Convert.ToDateTime(objDTtransfer.Rows[count]["DateStamp"].ToString()));

                                // Numeric columns follow this pattern: an empty string becomes 0,
                                // and anything else goes through Convert.ToInt32. A DBNull cell's
                                // ToString() is empty, so null cells also become 0. A non-numeric
                                // value such as "abc" throws a FormatException, caught below, and
                                // the row is not inserted.
                                if (objDTtransfer.Rows[count]["SetNameID"].ToString() == "")
                                {
                                    DBCmd.Parameters.AddWithValue("@SetNameID", 0);
                                }
                                else
                                {
                                    DBCmd.Parameters.AddWithValue("@SetNameID", Convert.ToInt32(objDTtransfer.Rows[count]["SetNameID"].ToString()));
                                }

                                DBCmd.Parameters.AddWithValue("@Extension", objDTtransfer.Rows[count]["Extension"].ToString());
                                DBCmd.Parameters.AddWithValue("@File", objDTtransfer.Rows[count]["File"].ToString());
                                // Restore is always sent as 0, whatever the row holds.
                                DBCmd.Parameters.AddWithValue("@Restore", 0);

                                if (objDTtransfer.Rows[count]["Status"].ToString() == "")
                                {
                                    DBCmd.Parameters.AddWithValue("@Status", 0);
                                }
                                else
                                {
                                    DBCmd.Parameters.AddWithValue("@Status", Convert.ToInt32(objDTtransfer.Rows[count]["Status"].ToString()));
                                }

                                // Text columns are sent as ToString() results, so a DBNull cell is
                                // stored as an empty string rather than SQL NULL.
                                DBCmd.Parameters.AddWithValue("@Attributes", objDTtransfer.Rows[count]["Attributes"].ToString());
                                DBCmd.Parameters.AddWithValue("@Filename", objDTtransfer.Rows[count]["Filename"].ToString());
                                if (objDTtransfer.Rows[count]["StoreMethod"].ToString() == "")
                                {
                                    DBCmd.Parameters.AddWithValue("@StoreMethod", 0);
                                }
                                else
                                {
                                    DBCmd.Parameters.AddWithValue("@StoreMethod", Convert.ToInt32(objDTtransfer.Rows[count]["StoreMethod"].ToString()));
                                }

                                DBCmd.Parameters.AddWithValue("@StoreName", objDTtransfer.Rows[count]["StoreName"].ToString());

                                // Sizes use Convert.ToInt64, so a value such as 5000000000 that
                                // exceeds the int range still fits; the empty case sends an int 0.
                                if (objDTtransfer.Rows[count]["OrigSize"].ToString() == "")
                                {
                                    DBCmd.Parameters.AddWithValue("@OrigSize", 0);
                                }
                                else
                                {
                                    DBCmd.Parameters.AddWithValue("@OrigSize", Convert.ToInt64(objDTtransfer.Rows[count]["OrigSize"].ToString()));
                                }

                                if (objDTtransfer.Rows[count]["PrepSize"].ToString() == "")
                                {
                                    DBCmd.Parameters.AddWithValue("@PrepSize", 0);
                                }
                                else
                                {
                                    DBCmd.Parameters.AddWithValue("@PrepSize", Convert.ToInt64(objDTtransfer.Rows[count]["PrepSize"].ToString()));
                                }

                                if (objDTtransfer.Rows[count]["PrepResult"].ToString() == "")
                                {
                                    DBCmd.Parameters.AddWithValue("@PrepResult", 0);
                                }
                                else
                                {
                                    DBCmd.Parameters.AddWithValue("@PrepResult", Convert.ToInt32(objDTtransfer.Rows[count]["PrepResult"].ToString()));
                                }

                                if (objDTtransfer.Rows[count]["TrfResult"].ToString() == "")
                                {
                                    DBCmd.Parameters.AddWithValue("@TrfResult", 0);
                                }
                                else
                                {
                                    DBCmd.Parameters.AddWithValue("@TrfResult", Convert.ToInt32(objDTtransfer.Rows[count]["TrfResult"].ToString()));
                                }

                                if (objDTtransfer.Rows[count]["EncryptMethod"].ToString() == "")
                                {
                                    DBCmd.Parameters.AddWithValue("@EncryptMethod", 0);
                                }
                                else
                                {
                                    DBCmd.Parameters.AddWithValue("@EncryptMethod", Convert.ToInt32(objDTtransfer.Rows[count]["EncryptMethod"].ToString()));
                                }

                                DBCmd.Parameters.AddWithValue("@SubFolder", objDTtransfer.Rows[count]["SubFolder"].ToString());

                                if (objDTtransfer.Rows[count]["Patch"].ToString() == "")
                                {
                                    DBCmd.Parameters.AddWithValue("@Patch", 0);
                                }
                                else
                                {
                                    DBCmd.Parameters.AddWithValue("@Patch", Convert.ToInt32(objDTtransfer.Rows[count]["Patch"].ToString()));
                                }

                                if (!string.IsNullOrEmpty(objDTtransfer.Rows[count]["PatchName"].ToString()))
                                {
                                    DBCmd.Parameters.AddWithValue("@PatchName", objDTtransfer.Rows[count]["PatchName"].ToString());
                                }

                                DBCmd.Parameters.AddWithValue("@FullPFolder", objDTtransfer.Rows[count]["FullPFolder"].ToString());

                                if (!string.IsNullOrEmpty(objDTtransfer.Rows[count]["Plugin"].ToString()))
                                {
                                    DBCmd.Parameters.AddWithValue("@Plugin", objDTtransfer.Rows[count]["Plugin"].ToString());
                                }


                                DBCmd.Parameters.AddWithValue("@BackupLocation", objDTtransfer.Rows[count]["BackupLocation"].ToString());
                                DBCmd.Parameters.AddWithValue("@DependentFolder", objDTtransfer.Rows[count]["DependentFolder"].ToString());
                                DBCmd.Parameters.AddWithValue("@DependentSN", objDTtransfer.Rows[count]["DependentSN"].ToString());
                                // ModifiedDate is sent as a DateTime value, like
                                // DateStamp.
                                DBCmd.Parameters.AddWithValue("@ModifiedDate", Convert.ToDateTime(objDTtransfer.Rows[count]["ModifiedDate"].ToString()));

                                if (objDTtransfer.Rows[count]["PatchResult"].ToString() == "")
                                {
                                    DBCmd.Parameters.AddWithValue("@PatchResult", 0);
                                }
                                else
                                {
                                    DBCmd.Parameters.AddWithValue("@PatchResult", Convert.ToInt32(objDTtransfer.Rows[count]["PatchResult"].ToString()));
                                }

                                // LPathID is parsed here for the column and again below to choose
                                // FileIndex; a non-numeric LPathID already throws at this point.
                                if (objDTtransfer.Rows[count]["LPathID"].ToString() == "")
                                {
                                    DBCmd.Parameters.AddWithValue("@LPathID", 0);
                                }
                                else
                                {
                                    DBCmd.Parameters.AddWithValue("@LPathID", Convert.ToInt32(objDTtransfer.Rows[count]["LPathID"].ToString()));
                                }

                                DBCmd.Parameters.AddWithValue("@PartialPurge", objDTtransfer.Rows[count]["PartialPurge"].ToString());
                                DBCmd.Parameters.AddWithValue("@ProcessStage", objDTtransfer.Rows[count]["ProcessStage"].ToString());


                                // FolderIndex is the LPathID when it is positive, otherwise 0; it
                                // only decides how FileIndex is computed.
                                int FolderIndex = 0;
                                // FileInfo yields the directory part of the stored file name. An
                                // empty name throws, and a bare root such as "C:\" gives a null
                                // DirectoryName, which makes the Trim below throw. Either way the
                                // catch below returns false.
                                FileInfo oFI = new FileInfo(objDTtransfer.Rows[count]["FileName"].ToString());
                                string oFile = oFI.DirectoryName;

                                // Any parse failure of LPathID is logged and treated as no long
                                // path, so FolderIndex falls back to 0.
                                try
                                {
                                    if (objDTtransfer.Rows[count]["LPathID"].ToString() == "")
                                    {
                                        FolderIndex = 0;
                                    }
                                    else if (Convert.ToInt32(objDTtransfer.Rows[count]["LPathID"].ToString()) > 0) //Getting the long Path Id from this field
                                    {
                                        FolderIndex = Convert.ToInt32(objDTtransfer.Rows[count]["LPathID"].ToString());
                                    }
                                    else
                                    {
                                        FolderIndex = 0;
                                    }
                                }
                                catch (Exception Ex)
                                {
                                    WriteLogFile("Excp(InsertPrimaryCatalogforServerTransfer_SQL(LPathID)). Ex -- " + Ex.Message.ToString(), 0, 1);

                                    FolderIndex = 0;
                                }

                                int FileLengh;

                                // FileIndex cases, traced: a positive LPathID such as 7 gives 0.
                                // For "C:\a.txt" the directory is "C:\", length 3, which gives 2.
                                // For "C:\Data\a.txt" the directory is "C:\Data", length 7, which
                                // gives 7. For such full paths, the value is the position of the
                                // backslash before the file name.
                                if (FolderIndex > 0)
                                {
                                    DBCmd.Parameters.AddWithValue("@FileIndex", Convert.ToInt32(0));
                                }
                                else if (oFile.Trim().Length == 3)
                                {
                                    DBCmd.Parameters.AddWithValue("@FileIndex", Convert.ToInt32(2));
                                }
                                else
                                {
                                    FileLengh = oFile.Trim().Length;
                                    DBCmd.Parameters.AddWithValue("@FileIndex", Convert.ToInt32(FileLengh.ToString()));
                                }

                                // strVersion is the same for every row this instance inserts.
                                DBCmd.Parameters.AddWithValue("@FileVersion", strVersion);
                                // The lock serializes command execution across threads that share
                                // this TransferLibrary instance, even though each call has its own
                                // connection. intCommandTimeOut replaces the default command
                                // timeout, in seconds.
                                lock (this)
                                {
                                    DBCmd.CommandTimeout = intCommandTimeOut;
                                    DBCmd.ExecuteNonQuery();
                                }
                                DBCmd.Dispose();
                            }
                            catch (Exception Ex)
                            {
                                WriteLogFile("Excp(InsertPrimaryCatalogforServerTransfer_SQL()). Ex -- " + Ex.Message.ToString(), 0, 1);
                                WriteLogFile("InsertPrimaryCatalogforServerTransfer_SQL() --> Trans. ConnectionString : " + ConnectionStringForLog(sTransConnectionString), 0, 1);
                                WriteLogFile("InsertPrimaryCatalogforServerTransfer_SQL() --> Query : " + strQ, 0, 1);
                                return false;
                            }
                        }

                        // A failure while closing is only logged; it does not change the result,
                        // because the insert has already succeeded at this point.
                        try
                        {
                            con.Close();
                            con.Dispose();
                        }
                        catch (Exception Ex)
                        {
                            WriteLogFile("Excp(InsertPrimaryCatalogforServerTransfer_SQL(con.Close)). Exx -- " + Ex.Message.ToString(), 0, 1);
                        }

                        // True means the row was inserted; a failed insert is logged above and
                        // returns false.
                        return true;
                    }
                    else
                    {
                        // An empty or null table returns the same false as a failed insert, so a
                        // caller cannot tell the two apart from the result alone.
                        return false;
                    }
                }
            }
            catch (Exception Ex)
            {
                WriteLogFile("Excp(InsertPrimaryCatalogforServerTransfer_SQL()).. Ex -- " + Ex.Message.ToString(), 0, 1);
                WriteLogFile("InsertPrimaryCatalogforServerTransfer_SQL() --> Trans. ConnectionString : " + ConnectionStringForLog(sTransConnectionString), 0, 1);
                WriteLogFile("InsertPrimaryCatalogforServerTransfer_SQL() --> Query : " + strQ, 0, 1);
                return false;
            }
        }

        // Connection string without its password, for logging
        private static string ConnectionStringForLog(string connectionString)
        {
            // Any parse failure of a malformed connection string yields "", so logging never
            // throws from here; a null input is parsed as an empty string.
            try
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString ?? "");
                // The builder stores synonyms such as Pwd under the standard Password key, so this
                // one Remove drops the password however it was written. Remove does nothing when
                // there is no password. The rebuilt string keeps the remaining keys.
                builder.Remove("Password");
                return builder.ConnectionString;
            }
            catch (Exception)
            {
                return "";
            }
        }
        #endregion
    }
}
