using System;
using System.IO;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Text.RegularExpressions;
using Xceed.Zip;
using Microsoft.Win32;
using System.Linq.Expressions;
using Dart.PowerTCP.Ftp;
using Keys = System.Windows.Forms.Keys;

namespace VelreVel
{
    public partial class TransferLibrary
    {

        #region RBDocumentImage

        #region Variables

        /// <summary>
        /// Integer percent of Current over Maximum, truncated toward zero. For example, 2 of 3
        /// gives 66. It returns 0 when Current exceeds Maximum or Maximum is 0, so overruns read as
        /// 0 rather than more than 100.
        /// </summary>
        private static long GetPercentage(long Current, long Maximum)
        {
            long iPercentage = 0;

            if (Current <= Maximum)
                if (Maximum != 0)
                {
                    iPercentage = Convert.ToInt64((int)((Convert.ToDouble(Current)/Convert.ToDouble(Maximum))*100));
                }

            return iPercentage;

        }

        /// <summary>
        /// Formats bytes per second. Above 1048576 it shows MBps, above 1000 it shows KBps (divided
        /// by 1024), and otherwise Bps. For example, 1536 becomes "1.5 KBps" and 1000 stays "1000
        /// Bps". Zero or negative values give an empty string. The decimal type keeps the divisions
        /// from truncating to whole numbers.
        /// </summary>
        private static string GetTransferRate(long TransferRate)
        {
            decimal iTransferRate = TransferRate;

            if (iTransferRate > 0)
            {
                if (iTransferRate > 1048576)
                {
                    var TransferRateMBps = Math.Round(iTransferRate / 1048576, 1);
                    return TransferRateMBps + " MBps";
                }
                if (iTransferRate > 1000)
                {
                    var TransferrateKBps = Math.Round(iTransferRate / 1024, 1);
                    return TransferrateKBps + " KBps";
                }
                return Math.Round(iTransferRate, 2) + " Bps";
            }
            return "";

        }

        /// <summary>
        /// Tracks the transfer position only for Waiting events and ignores the session info file.
        /// All other statuses are no-ops, and any exception is swallowed so progress reporting
        /// cannot break a transfer.
        /// </summary>
        void ftpClient_Progress(object sender, FtpProgressEventArgs e)
        {
            try
            {
                if (e.FileName != "%session$info.ini")
                {
                    switch (e.Status)
                    {
                        case FtpFileStatus.Waiting:
                            this.FTPBytesTransferred = e.Position;
                            break;
                        case FtpFileStatus.Starting:
                            break;
                        case FtpFileStatus.Required:
                            break;
                        case FtpFileStatus.Replaced:
                            break;
                        case FtpFileStatus.Skipped:
                            break;
                        case FtpFileStatus.Redirected:
                            break;
                        case FtpFileStatus.Failed:
                            break;
                        case FtpFileStatus.Denied:
                            break;
                        case FtpFileStatus.Success:
                            break;
                        default:
                            break;
                    }
                }

            }
            catch (Exception) { }
        }

        /// <summary>
        /// Older trace format: each entry gets a timestamp and the strVersion prefix, plus a
        /// direction marker on its own line.
        /// </summary>
        private void ftpClnt_Trace_Old(object sender, SegmentEventArgs e)
        {
            if (ST_EnableTrace)
            {
                var timestamp = DateTime.Now;
                var log_timestamp = timestamp.ToShortDateString() + " " + timestamp.ToLongTimeString() + " " + strVersion + " ";

                FileStream fs = new FileStream(AppendBS(ST_LOGFolder) + "Trace" + System.DateTime.Now.ToString("dd-MM-yyyy").Replace("-", "") + ".log", FileMode.OpenOrCreate,
                FileAccess.ReadWrite);

                byte[] recv = System.Text.Encoding.ASCII.GetBytes("\r\n" + log_timestamp + "Received <-- ");
                byte[] sent = System.Text.Encoding.ASCII.GetBytes("\r\n" + log_timestamp + "Sent --> ");

                fs.Position = fs.Length;

                String sTraceText = System.Text.Encoding.UTF8.GetString(e.Segment.Buffer, e.Segment.Offset, e.Segment.Count);

                int Offset;

                if (!String.IsNullOrEmpty(sTraceText))
                {
                    Offset = e.Segment.Offset;
                    int Count = e.Segment.Count;

                    // sBuffer is shared between both trace handlers, so the duplicate check
                    // compares against the last segment seen by either one.
                    if (sBuffer != sTraceText)
                    {
                        if (e.Segment.Sent)
                            fs.Write(sent, 0, sent.Length);
                        else
                            fs.Write(recv, 0, recv.Length);

                        sBuffer = sTraceText;
                        sTraceText = "\r\n" + log_timestamp + sTraceText;
                        // The count written is sTraceText.Length, so the trailing "\r\n" added inside
                        // GetBytes is not written.
                        fs.Write(System.Text.Encoding.ASCII.GetBytes(sTraceText + "\r\n"), 0, sTraceText.Length);
                    }
                }

                fs.Close();
            }

        }

        /// <summary>
        /// Appends raw FTP control traffic to a daily trace file named Trace + ddMMyyyy + ".log" in
        /// ST_LOGFolder. A segment whose text equals the previous one (sBuffer) is skipped, so
        /// repeated identical replies are logged once. Each call opens and closes the file, which
        /// costs one open per segment while tracing is on.
        /// </summary>
        private void ftpClnt_Trace(object sender, SegmentEventArgs e)
        {
            if (ST_EnableTrace)
            {

                FileStream fs = new FileStream(AppendBS(ST_LOGFolder) + "Trace" + System.DateTime.Now.ToString("dd-MM-yyyy").Replace("-", "") + ".log", FileMode.OpenOrCreate,
                FileAccess.ReadWrite);

                byte[] recv = System.Text.Encoding.ASCII.GetBytes("RECV:");
                byte[] sent = System.Text.Encoding.ASCII.GetBytes("SEND: ");

                fs.Position = fs.Length;

                String sTraceText = System.Text.Encoding.UTF8.GetString(e.Segment.Buffer, e.Segment.Offset, e.Segment.Count);

                int Offset;

                if (!String.IsNullOrEmpty(sTraceText))
                {
                    Offset = e.Segment.Offset;
                    int Count = e.Segment.Count;

                    if (sBuffer != sTraceText)
                    {
                        if (e.Segment.Sent)
                            fs.Write(sent, 0, sent.Length);
                        else
                            fs.Write(recv, 0, recv.Length);

                        sBuffer = sTraceText;
                        // The length passed is the character count of sTraceText, not the byte count.
                        // ASCII encoding yields one byte per char, so they match, but non-ASCII
                        // characters are written as '?'.
                        fs.Write(System.Text.Encoding.ASCII.GetBytes(sTraceText), 0, sTraceText.Length);
                    }
                }

                fs.Close();
            }

        }

        private void ftpClnt_ConnectedChanged(object sender, EventArgs e)
        {

        }

        public int FTPQueueLimit
        {
            get
            {
                return this.mlngFTPQueueLimit;
            }

            set
            {
                this.mlngFTPQueueLimit = value;

            }
        }

        public string ST_DBTempConnString
        {
            get
            {
                return sDBTempConnString;
            }
            set
            {
                this.sDBTempConnString = value;
            }
        }

#if REPEAT_OF_CATALOGPATCHES // repeat of MaskConnString in TransferLibrary.CatalogPatches.cs (the fuller DbConnectionStringBuilder copy): that copy builds
        /// <summary>
        /// Replaces the value of any password= or pwd= key, whatever its case, with ***** before
        /// the connection string goes to the log. The value runs up to the next ';'. A null or
        /// empty string is returned as is.
        /// </summary>
        private static string MaskConnString(string sConnString)
        {
            if (string.IsNullOrEmpty(sConnString))
                return sConnString;
            return Regex.Replace(sConnString, @"(password|pwd)\s*=\s*[^;]*", "$1=*****", RegexOptions.IgnoreCase);
        }
#endif

        #region DB related Functions

        #region DBTemp Table

        /// <summary>
        /// With isCancel, every DBNames row not already at status '4' is set to '5'. Otherwise only
        /// the row for SR_TempDBName is set to '4'; a null name becomes "" and so matches no real
        /// row. Returns false on any error, after logging the masked connection string and the
        /// query.
        /// </summary>
        private bool UpdateDBTemp_MDB(string sConnString, bool isCancel)
        {

            string sql = "";
            if (strNpLog == "True" || strNpLog == "Trans")
            { WriteLogFile("Calling UpdateDBTemp_MDB().", 0, 1); }

            try
            {
                using (OleDbConnection connection = new OleDbConnection(sConnString))
                {
                    if (isCancel)
                    {
                        sql = "Update [DBNames] Set [Status] = '5' Where [Status] <> '4'";
                    }
                    else
                    {
                        sql = "Update [DBNames] Set [Status] = '4' Where [DBName] = ?";
                    }
                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("UpdateDBTemp_MDB() --> sConnString : " + MaskConnString(sConnString), 0, 1);
                        WriteLogFile("UpdateDBTemp_MDB() --> query : " + sql, 0, 1);
                    }
                    connection.Open();
                    using (OleDbCommand command = new OleDbCommand(sql, connection))
                    {
                        command.CommandTimeout = intCommandTimeOut;
                        if (!isCancel)
                        {
                            command.Parameters.AddWithValue("?", SR_TempDBName ?? "");
                        }
                        command.ExecuteNonQuery();
                        command.Dispose();
                    }
                    try
                    {
                        connection.Close();
                        connection.Dispose();
                    }
                    catch (Exception ex)
                    {
                        WriteLogFile("Excp(UpdateDBTemp_MDB(con.Close)). Ex -- " + ex.Message.ToString(), 0, 1);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                WriteLogFile("Excp(UpdateDBTemp_MDB()). Ex -- " + ex.Message.ToString(), 0, 1);
                WriteLogFile("UpdateDBTemp_MDB() --> sConnString : " + MaskConnString(sConnString), 0, 1);
                WriteLogFile("UpdateDBTemp_MDB() --> query : " + sql, 0, 1);
                return false;
            }
        }

        #endregion

        #region Catalog_Temp
        /// <summary>
        /// Deletes one Catalog_Temp row by ID. If the first attempt throws, it reopens the
        /// connection and tries once more, ignoring errors. The method then returns true even if
        /// that retry failed too. Only a failure to open the connection produces false.
        /// </summary>
        private bool DeleteCatalogTempforTranspBatch_MDB(string sConnString, int intFileID)
        {
            if (strNpLog == "True" || strNpLog == "Trans")
            { WriteLogFile("Calling DeleteCatalogTempforTranspBatch_MDB().", 0, 1); }

            string sql = "";

            try
            {
                using (OleDbConnection connection = new OleDbConnection(sConnString))
                {
                    sql = "Delete from [Catalog_Temp] Where [ID] = ?";
                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("DeleteCatalogTempforTranspBatch_MDB() --> sConnString : " + MaskConnString(sConnString), 0, 1);
                        WriteLogFile("DeleteCatalogTempforTranspBatch_MDB() --> query : " + sql, 0, 1);
                        WriteLogFile("DeleteCatalogTempforTranspBatch_MDB() --> intFileID : " + intFileID.ToString(), 0, 1);
                    }

                    connection.Open();
                    try
                    {
                        using (OleDbCommand command = new OleDbCommand(sql, connection))
                        {
                            command.CommandTimeout = intCommandTimeOut;

                            command.Parameters.AddWithValue("?", Convert.ToInt32(intFileID));
                            int iReturn = command.ExecuteNonQuery();
                            if (strNpLog == "True" || strNpLog == "Trans")
                            { WriteLogFile("DeleteCatalogTempforTranspBatch_MDB() --> query Results: iReturn : " + iReturn, 0, 1); }
                            command.Dispose();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Dispose comes before Open here. Whether a disposed OleDbConnection can
                        // be reopened depends on the provider state, and any failure falls to the
                        // outer catch, which returns false.
                        WriteLogFile("Excp(DeleteCatalogTempforTranspBatch_MDB(command)). Ex -- " + ex.Message.ToString(), 0, 1);
                        connection.Close();
                        connection.Dispose();
                        connection.Open();
                        try
                        {
                            using (OleDbCommand command = new OleDbCommand(sql, connection))
                            {
                                command.CommandTimeout = intCommandTimeOut;

                                command.Parameters.AddWithValue("?", Convert.ToInt32(intFileID));
                                command.ExecuteNonQuery();

                                command.Dispose();
                            }

                        }
                        catch
                        {
                        }
                    }

                    try
                    {
                        connection.Close();
                        connection.Dispose();
                    }
                    catch (Exception ex)
                    {
                        WriteLogFile("Excp(DeleteCatalogTempforTranspBatch_MDB(con.Close)). Ex -- " + ex.Message.ToString(), 0, 1);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                WriteLogFile("Excp(DeleteCatalogTempforTranspBatch_MDB()). Ex -- " + ex.Message.ToString(), 0, 1);
                WriteLogFile("DeleteCatalogTempforTranspBatch_MDB() --> sConnString : " + MaskConnString(sConnString), 0, 1);
                WriteLogFile("DeleteCatalogTempforTranspBatch_MDB() --> query : " + sql, 0, 1);
                return false;
            }
        }

        #endregion

        #region LongPaths256

        //Table : LongPaths256
        //Method : ST_GetFileName_256_MDB
        //  Functionality : Get FileName from the LongPaths256 table and 
        //                  Returns full path with the file name
        //  Input         : iLongPathID - LongPath ID for the file
        private string ST_GetFileName_256_MDB(string sConnString, long iLongPathID)
        {
            string sFolder = "";
            string sFile = "";
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling ST_GetFileName_256_MDB().", 0, 1);
                WriteLogFile("ST_GetFileName_256_MDB() --> iLongPathID : " + iLongPathID, 0, 1);
            }

            string query = "";

            try
            {
                using (OleDbConnection connection = new OleDbConnection(sConnString))
                {
                    query = "SELECT SourceFolder, SourceFile FROM [LongPaths256] WHERE LPathID = " + iLongPathID.ToString();
                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("ST_GetFileName_256_MDB() --> sConnString : " + MaskConnString(sConnString), 0, 1);
                        WriteLogFile("ST_GetFileName_256_MDB() --> query : " + query, 0, 1);
                    }
                    DataSet ds = new DataSet();
                    OleDbCommand cmd = new OleDbCommand(query, connection);
                    connection.Open();
                    cmd.CommandTimeout = intCommandTimeOut;
                    OleDbDataAdapter adapter = new OleDbDataAdapter(cmd);
                    try
                    {
                        adapter.Fill(ds, "[LongPaths256]");
                        // This checks the table count but not the row count. When no row matches
                        // LPathID, Rows[0] throws, the error is logged, and the result is
                        // AppendBS("") + "".
                        if (ds != null && ds.Tables.Count > 0)
                        {
                            sFolder = Convert.ToString(ds.Tables[0].Rows[0].ItemArray[0].ToString());
                            sFile = Convert.ToString(ds.Tables[0].Rows[0].ItemArray[1].ToString());
                        }
                    }

                    catch (Exception ex)
                    {
                        WriteLogFile("Error in ST_GetFileName_256_MDB(adapter). Err.. -- " + ex.Message.ToString(), 0, 1);
                    }
                    finally
                    {
                        cmd.Dispose();
                        adapter.Dispose();
                        connection.Close();
                        connection.Dispose();
                        try
                        {
                            ds.Dispose();
                        }
                        catch (Exception)
                        { }

                    }
                }

                return AppendBS(sFolder) + sFile;

            }
            catch (Exception ex)
            {
                WriteLogFile("Excp(ST_GetFileName_256_MDB()). Ex -- " + ex.Message.ToString(), 0, 1);
                WriteLogFile("ST_GetFileName_256_MDB() --> sConnString : " + MaskConnString(sConnString), 0, 1);
                WriteLogFile("ST_GetFileName_256_MDB() --> query : " + query, 0, 1);
                return "";
            }

        }

        /// <summary>
        /// SQL Server counterpart of ST_GetFileName_256_MDB, reading from the RBBACKUP database.
        /// Here a missing row is checked, so the result is just AppendBS("") applied to empty
        /// strings.
        /// </summary>
        private string ST_GetFileName_256_SQL(long iLongPathID)
        {
            string sFolder = "";
            string sFile = "";
            if (strNpLog == "True" || strNpLog == "Trans")
            { WriteLogFile("Calling ST_GetFileName_256_SQL().", 0, 1); }

            string query = "";

            try
            {
                query = query = "SELECT SourceFolder, SourceFile FROM [LongPaths256] WHERE LPathID = " + iLongPathID.ToString();
                if (strNpLog == "True" || strNpLog == "Trans")
                { WriteLogFile("ST_GetFileName_256_SQL(). --> query : " + query, 0, 1); }

                DataTable dtCatalog = new DataTable();

                dtCatalog = GetData_SQL(query, SQLServerName, SQLUserName, SQLPassword, "RBBACKUP", "LongPaths256");

                if (dtCatalog != null && dtCatalog.Rows.Count > 0)
                {
                    sFolder = Convert.ToString(dtCatalog.Rows[0].ItemArray[0].ToString());
                    sFile = Convert.ToString(dtCatalog.Rows[0].ItemArray[1].ToString());
                }

                try
                {
                    dtCatalog.Dispose();
                }
                catch { }



                return AppendBS(sFolder) + sFile;

            }
            catch (Exception ex)
            {
                WriteLogFile("Excp(ST_GetFileName_256_SQL()). Ex -- " + ex.Message.ToString(), 0, 1);
                WriteLogFile("ST_GetFileName_256_SQL(). --> query : " + query, 0, 1);
                return "";
            }

        }

        private bool DeleteLongPath256_MDB(string sConnString, long intLPathID)
        {
            if (strNpLog == "True" || strNpLog == "Trans")
            { WriteLogFile("Calling DeleteLongPath256_MDB().", 0, 1); }

            string sql = "";

            try
            {
                using (OleDbConnection connection = new OleDbConnection(sConnString))
                {
                    sql = "Delete from [LongPaths256] Where [LPathID] = " + intLPathID.ToString();
                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("DeleteLongPath256_MDB() --> sConnString : " + MaskConnString(sConnString), 0, 1);
                        WriteLogFile("DeleteLongPath256_MDB() --> query : " + sql, 0, 1);
                    }
                    connection.Open();
                    using (OleDbCommand command = new OleDbCommand(sql, connection))
                    {
                        command.CommandTimeout = intCommandTimeOut;
                        command.ExecuteNonQuery();
                        command.Dispose();
                    }
                    try
                    {
                        connection.Close();
                        connection.Dispose();
                    }
                    catch (Exception ex)
                    {
                        WriteLogFile("Excp(DeleteLongPath256_MDB(con.Close)). Ex -- " + ex.Message.ToString(), 0, 1);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                WriteLogFile("Excp(DeleteLongPath256_MDB()). Ex -- " + ex.Message.ToString(), 0, 1);
                WriteLogFile("DeleteLongPath256_MDB() --> sConnString : " + MaskConnString(sConnString), 0, 1);
                WriteLogFile("DeleteLongPath256_MDB() --> query : " + sql, 0, 1);
                return false;
            }
        }

        /// <summary>
        /// True only when at least one row was deleted, so a missing ID gives false, unlike the MDB
        /// version, which returns true regardless.
        /// </summary>
        private bool DeleteLongPath256_SQL(long intLPathID)
        {
            try
            {
                string strquery = "";
                strquery = "Delete from [LongPaths256] Where [LPathID] = " + intLPathID.ToString();
                if (DeleteRecordstoSQLDB(strquery, "RBBACKUP", SQLServerName, SQLUserName, SQLPassword) > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                WriteLogFile("Excp(DeleteLongPath256_SQL()). Ex -- " + ex.Message.ToString(), 0, 1);
                return false;
            }
        }
        #endregion

        #endregion

        #region SYNC RELATED

        #region Sync Common Functions

        #region Verify filename in Server
        /// <summary>
        /// Existence test by size. A PrepSize of 0 counts as present without asking the server.
        /// Otherwise the remote file must report a size above 0, so an empty file on the server
        /// counts as missing. It reconnects once if the client is disconnected. On false,
        /// sync_Errormsg holds the reason.
        /// </summary>
        public bool sync_VerifyFileinServer(string sSubFolder, string sFileName, Int64 PrepSize)
        {
            sync_Errormsg = "";
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling sync_VerifyFileinServer().", 0, 1);
                WriteLogFile("sync_VerifyFileinServer(). --> sSubFolder : " + sSubFolder, 0, 1);
                WriteLogFile("sync_VerifyFileinServer(). --> sFileName : " + sFileName, 0, 1);
            }
            long LocalFileName;
            try
            {
                LocalFileName = 0;
                if (PrepSize == 0)
                {
                    return true;
                }
                if (ftpClnt.Connected)
                {
                    LocalFileName = ftpClnt.GetSize(AppendFS(sFTPDirectory, sSubFolder) + sFileName);
                }
                else
                {
                    if (ConnectHSFTP())
                    {
                        LocalFileName = ftpClnt.GetSize(AppendFS(sFTPDirectory, sSubFolder) + sFileName);
                       
                    }
                    else
                    {
                        sync_Errormsg = "Unable to connect ftp server.";
                        return false;
                    }
                }
                if (LocalFileName > 0)
                {
                    return true;
                }
                else
                {
                    sync_Errormsg = "File not exist in server.";
                    return false;
                }
            }
            catch (Exception ex)
            {
                string sErr = ex.Message;
                sync_Errormsg = sErr;
                WriteLogFile("Excp(sync_VerifyFileinServer()). -- Ex : " + sErr, 0, 1);
                WriteLogFile("sync_VerifyFileinServer(). --> sSubFolder : " + sSubFolder, 0, 1);
                WriteLogFile("sync_VerifyFileinServer(). --> sFileName : " + sFileName, 0, 1);
                return false;
            }
        }
        #endregion

        #region Delete fileinServer
        /// <summary>
        /// Deletes one remote file under sFTPDirectory/sSubFolder, reconnecting once if needed. Any
        /// server error, including a file that is not found, returns false with the message in
        /// sync_Errormsg.
        /// </summary>
        public bool sync_DeleteFileinServer(string sSubFolder, string sFileName)
        {

            sync_Errormsg = "";
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling sync_DeleteFileinServer().", 0, 1);
                WriteLogFile("sync_DeleteFileinServer(). --> sSubFolder : " + sSubFolder, 0, 1);
                WriteLogFile("sync_DeleteFileinServer(). --> sFileName : " + sFileName, 0, 1);
            }
            string sErr;
            try
            {
                if (ftpClnt.Connected)
                {
                    ftpClnt.Delete(AppendFS(sFTPDirectory, sSubFolder) + sFileName);
                    return true;
                }
                else
                {
                    if (ConnectHSFTP())
                    {
                        ftpClnt.Delete(AppendFS(sFTPDirectory, sSubFolder) + sFileName);
                        return true;
                    }
                    else
                    {
                        sync_Errormsg = "Unable to connect ftp server.";
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                sErr = ex.Message;
                sync_Errormsg = sErr;
                WriteLogFile("Excp(sync_DeleteFileinServer()). -- Ex : " + sErr, 0, 1);
                WriteLogFile("sync_DeleteFileinServer(). --> sSubFolder : " + sSubFolder, 0, 1);
                WriteLogFile("sync_DeleteFileinServer(). --> sFileName : " + sFileName, 0, 1);
                return false;
            }
        }

        /// <summary>
        /// Same behavior as sync_DeleteFileinServer. sFileName is passed as the path unchanged, so
        /// any wildcard handling is up to the server.
        /// </summary>
        public bool sync_DeleteAllFileinServer(string sSubFolder, string sFileName)
        {

            sync_Errormsg = "";
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling sync_DeleteAllFileinServer().", 0, 1);
                WriteLogFile("sync_DeleteAllFileinServer(). --> sSubFolder : " + sSubFolder, 0, 1);
                WriteLogFile("sync_DeleteAllFileinServer(). --> sFileName : " + sFileName, 0, 1);
            }
            string sErr;
            try
            {
                if (ftpClnt.Connected)
                {
                    ftpClnt.Delete(AppendFS(sFTPDirectory, sSubFolder) + sFileName);
                    return true;
                }
                else
                {
                    if (ConnectHSFTP())
                    {
                        ftpClnt.Delete(AppendFS(sFTPDirectory, sSubFolder) + sFileName);
                        return true;
                    }
                    else
                    {
                        sync_Errormsg = "Unable to connect ftp server.";
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                sErr = ex.Message;
                sync_Errormsg = sErr;
                WriteLogFile("Excp(sync_DeleteAllFileinServer()). -- Ex : " + sErr, 0, 1);
                WriteLogFile("sync_DeleteAllFileinServer(). --> sSubFolder : " + sSubFolder, 0, 1);
                WriteLogFile("sync_DeleteAllFileinServer(). --> sFileName : " + sFileName, 0, 1);
                return false;
            }
        }

        /// <summary>
        /// Sends the site-specific RMDF command for the folder. A blank folder is refused so the
        /// command never targets sFTPDirectory itself.
        /// </summary>
        public bool sync_DeleteFolderinServer(string sSubFolder)
        {
            sync_Errormsg = "";
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling sync_DeleteFolderinServer().", 0, 1);
                WriteLogFile("sync_DeleteFolderinServer(). --> sSubFolder : " + sSubFolder, 0, 1);
            }
            string sErr;
            try
            {
                if (string.IsNullOrEmpty(sSubFolder))
                {
                    sync_Errormsg = "Subfolder shouldn't be blank.";
                    return false;
                }
                if (ftpClnt.Connected)
                {
                    try
                    {
                        ftpClnt.SendCommand("RMDF " + AppendFS(sFTPDirectory, sSubFolder));
                        return true;
                    }
                    catch (Exception ex)
                    {
                        sync_Errormsg = ex.Message.ToString();
                        return false;
                    }
                }
                else
                {
                    if (ConnectHSFTP())
                    {
                        try
                        {
                            ftpClnt.SendCommand("RMDF " + AppendFS(sFTPDirectory, sSubFolder));
                            return true;
                        }
                        catch (Exception ex)
                        {
                            sync_Errormsg = ex.Message.ToString();
                            return false;
                        }
                    }
                    else
                    {
                        sync_Errormsg = "Unable to connect ftp server.";
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                sErr = ex.Message;
                sync_Errormsg = sErr;
                WriteLogFile("Excp(sync_DeleteFolderinServer()). -- Ex : " + sErr, 0, 1);
                WriteLogFile("sync_DeleteFolderinServer(). --> sSubFolder : " + sSubFolder, 0, 1);
                return false;
            }
        }

        /// <summary>
        /// Like sync_DeleteFolderinServer, but it refuses to delete, returning false without
        /// setting sync_Errormsg, when IsBaseExist finds a matching backup entry without "mdf". The
        /// log text reuses the other method's name.
        /// </summary>
        public bool sync_DeleteFolderinServerSync(string sSubFolder)
        {
            sync_Errormsg = "";
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling sync_DeleteFolderinServer().", 0, 1);
                WriteLogFile("sync_DeleteFolderinServer(). --> sSubFolder : " + sSubFolder, 0, 1);
            }
            string sErr;
            bool bsBareMetalDRFiles;
            bool bsBareMetalDRFiles1;
            try
            {
                if (string.IsNullOrEmpty(sSubFolder))
                {
                    sync_Errormsg = "Subfolder shouldn't be blank.";
                    return false;
                }
                if (ftpClnt.Connected)
                {
                    try
                    {
                        bsBareMetalDRFiles = IsBaseExist(sSubFolder, false, true);
                        if(!bsBareMetalDRFiles)
                        {
                            ftpClnt.SendCommand("RMDF " + AppendFS(sFTPDirectory, sSubFolder));
                            return true;
                        }
                        return false;
                    }
                    catch (Exception ex)
                    {
                        sync_Errormsg = ex.Message.ToString();
                        return false;
                    }
                }
                else
                {
                    if (ConnectHSFTP())
                    {
                        try
                        {
                            bsBareMetalDRFiles1 = IsBaseExist(sSubFolder, false, true);
                            if (!bsBareMetalDRFiles1)
                            {
                                ftpClnt.SendCommand("RMDF " + AppendFS(sFTPDirectory, sSubFolder));
                                return true;
                            }
                            return false;
                        }
                        catch (Exception ex)
                        {
                            sync_Errormsg = ex.Message.ToString();
                            return false;
                        }
                    }
                    else
                    {
                        sync_Errormsg = "Unable to connect ftp server.";
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                sErr = ex.Message;
                sync_Errormsg = sErr;
                WriteLogFile("Excp(sync_DeleteFolderinServer()). -- Ex : " + sErr, 0, 1);
                WriteLogFile("sync_DeleteFolderinServer(). --> sSubFolder : " + sSubFolder, 0, 1);
                return false;
            }
        }

        /// <summary>
        /// Returns true only when the first listing entry whose name contains both "backup!" and
        /// "}(B)." + sFolderName does not contain "mdf". An entry containing "mdf" gives false, and
        /// so does no match at all. When the listing comes back null it reconnects and calls itself
        /// again, at most while SambaFileRetryCNT is below 5. The counter is never reset here, so
        /// the caller must reset it before a fresh check or the retries are already used up.
        /// </summary>
        public bool IsBaseExist(string sFolderName, bool bwithFileSize, bool bAllFiles)
        {
            bool bsBareMetalDRFiles = false;
            Listing lstEntriesNew = null;
            try
            {
                lstEntriesNew = DoFTPListing(AppendFS(sFTPDirectory, sFolderName) + @"*");

                if (lstEntriesNew == null)
                {
                    lstEntriesNew = sync_DoFTPFileListing(AppendFS(sFTPDirectory, sFolderName) + @"*.*", "*.*");
                }

                if (lstEntriesNew != null)
                {
                    foreach (ListEntry entry in lstEntriesNew)
                    {
                        if (entry.Name.Contains("backup!") && entry.Name.Contains(@"}(B)." + sFolderName))
                        {
                            if (entry.Name.Contains("mdf"))
                            {
                                bsBareMetalDRFiles = false;
                                break;
                            }
                            else
                            {
                                bsBareMetalDRFiles = true;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLogFile("Excp(IsBaseExist()). -- Ex : " + ex.Message.ToString(), 0, 1);
            }

            // Retry path. Each pass waits 1 s, drops the connection, builds a new Ftp object and
            // reconnects, then recurses. The result of the deepest successful call wins, because
            // bsBareMetalDRFiles is overwritten. With the counter starting at 0 this gives up to 5
            // extra attempts, about 5 s of sleeps plus connect time.
            if (SambaFileRetryCNT < 5)
            {
                if (lstEntriesNew == null)
                {
                    System.Threading.Thread.Sleep(1000);
                    try
                    {
                        DisConnectFTP();
                    }
                    catch { }
                    // Replacing ftpClnt drops any event handlers or settings attached to the old
                    // instance unless ConnectHSFTP attaches them again.
                    ftpClnt = new Ftp();
                    if (!ftpClnt.Connected)
                    {
                        ConnectHSFTP();
                    }
                    SambaFileRetryCNT = SambaFileRetryCNT + 1;
                    bsBareMetalDRFiles = IsBaseExist(sFolderName, bwithFileSize, bAllFiles);
                }
            }

            return bsBareMetalDRFiles;
        }
        #endregion

        #region DoFTPListing
        /// <summary>
        /// Single listing attempt with no retry: on any exception it returns null, sets
        /// bsNewSambaDR to true and puts the message in sFTPError. It also blocks the calling
        /// thread for 3 seconds after a failure, so callers looping on it wait 3 s per failed try.
        /// </summary>
        private Listing sync_DoFTPListing(string sListSpec)
        {
            Listing lstEntriesNew = null;
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling sync_DoFTPListing().", 0, 1);
                WriteLogFile("sync_DoFTPListing(). --> sListSpec : " + sListSpec, 0, 1);
            }

            try
            {
                if (strNpLog == "True" || strNpLog == "Trans")
                { WriteLogFile("sync_DoFTPListing(). --> STEP 1", 0, 1); }
                // DoEvents keeps the Windows Forms UI responsive during the blocking listing, but
                // it can re-enter handlers that use the same ftpClnt.
                Application.DoEvents();
                bsNewSambaDR = false;
                lstEntriesNew = this.ftpClnt.List(sListSpec, true);
                if (strNpLog == "True" || strNpLog == "Trans")
                { WriteLogFile("sync_DoFTPListing(). --> STEP 2", 0, 1); }
            }
            catch (Exception excp)
            {
                lstEntriesNew = null;
                Application.DoEvents();
                System.Threading.Thread.Sleep(3000);
                bsNewSambaDR = true;
                this.sFTPError = "Error in listing directory, Error Information: " + excp.Message;
                if (strNpLog == "True" || strNpLog == "Trans")
                {
                    WriteLogFile("sync_DoFTPListing(). --> Ex : " + sFTPError, 0, 1);
                }
            }
            return lstEntriesNew;
        }

        /// <summary>
        /// Listing with recovery for servers that stop responding. The spec "*.*" is a reset
        /// request: it counts one retry, closes and recreates the client, reconnects and lists
        /// without the second List flag. For any other spec it lists with the flag and, when the
        /// result is null or empty, tries once more without it, as long as SambaRetryCNT &lt;=
        /// SambaRetry. The caller must reset SambaRetryCNT, as sync_GetServerFolders does, or the
        /// retry budget carries over from earlier calls.
        /// </summary>
        private Listing sync_DoFTPListing_New(string sListSpec)
        {
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling sync_DoFTPListing_New().", 0, 1);
                WriteLogFile("sync_DoFTPListing_New(). --> sListSpec : " + sListSpec, 0, 1);
            }

            try
            {
                if (strNpLog == "True" || strNpLog == "Trans")
                { WriteLogFile("sync_DoFTPListing_New(). --> STEP 1", 0, 1); }
                // Resets the wait cursor, since the retries below may block for several seconds.
                Cursor.Current = Cursors.Default;

                if (sListSpec == "*.*")
                {
                    SambaRetryCNT = SambaRetryCNT + 1;
                    Application.DoEvents();
                    ftpClnt.Close();
                    ftpClnt = new Ftp();

                    if (!ftpClnt.Connected)
                    {
                        ConnectHSFTP();
                    }
                    Application.DoEvents();

                    lstEntriesNew = ftpClnt.List(sListSpec, false);
                }
                else
                {
                    lstEntriesNew = ftpClnt.List(sListSpec, true);
                    try
                    {
                        if (lstEntriesNew == null)
                        {
                            if (SambaRetryCNT <= SambaRetry)
                            {
                                lstEntriesNew = ftpClnt.List(sListSpec, false);
                            }
                        }
                        else if (lstEntriesNew.Count == 0)
                        {
                            if (SambaRetryCNT <= SambaRetry)
                            {
                                lstEntriesNew = ftpClnt.List(sListSpec, false);
                            }
                        }
                    }
                    catch
                    {
                        lstEntriesNew = null;
                    }
                }
                if (strNpLog == "True" || strNpLog == "Trans")
                { WriteLogFile("sync_DoFTPListing_New(). --> STEP 2", 0, 1); }
                return lstEntriesNew;
            }
            catch (Exception)
            {
                // On an exception this waits 3 s and recurses with "*.*", which reconnects. The
                // recursive call's listing is discarded, so the method returns whatever
                // lstEntriesNew held before the failure. The recursion stops once SambaRetryCNT,
                // which the "*.*" branch raises each time, exceeds SambaRetry.
                if (SambaRetryCNT <= SambaRetry)
                {
                    System.Threading.Thread.Sleep(3000);
                    sync_DoFTPListing_New("*.*");
                }
            }
            return lstEntriesNew;
        }

        /// <summary>
        /// Same recovery scheme as sync_DoFTPListing_New, but the reset branch is chosen by
        /// sSearchCriteria instead of sListSpec. That lets a full path spec be combined with a
        /// forced reconnect, as IsBaseExist does with "*.*".
        /// </summary>
        private Listing sync_DoFTPFileListing(string sListSpec, string sSearchCriteria)
        {
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling sync_DoFTPFileListing().", 0, 1);
                WriteLogFile("sync_DoFTPFileListing(). --> sListSpec : " + sListSpec, 0, 1);
            }

            try
            {
                if (strNpLog == "True" || strNpLog == "Trans")
                { WriteLogFile("sync_DoFTPFileListing(). --> STEP 1", 0, 1); }
                Cursor.Current = Cursors.Default;
                if (sSearchCriteria == "*.*")
                {
                    SambaRetryCNT = SambaRetryCNT + 1;
                    Application.DoEvents();
                    ftpClnt.Close();
                    ftpClnt = new Ftp();

                    if (!ftpClnt.Connected)
                    {
                        ConnectHSFTP();
                    }
                    Application.DoEvents();

                    lstEntriesNew = ftpClnt.List(sListSpec, false);
                }
                else
                {
                    lstEntriesNew = ftpClnt.List(sListSpec, true);
                    try
                    {
                        if (lstEntriesNew == null)
                        {
                            if (SambaRetryCNT <= SambaRetry)
                            {
                                lstEntriesNew = ftpClnt.List(sListSpec, false);
                            }
                        }
                        else if (lstEntriesNew.Count == 0)
                        {
                            if (SambaRetryCNT <= SambaRetry)
                            {
                                lstEntriesNew = ftpClnt.List(sListSpec, false);
                            }
                        }
                    }
                    catch
                    {
                        lstEntriesNew = null;
                    }
                }
                if (strNpLog == "True" || strNpLog == "Trans")
                { WriteLogFile("sync_DoFTPFileListing(). --> STEP 2", 0, 1); }
                return lstEntriesNew;
            }
            catch (Exception)
            {
                // The retry passes "*.*" as the spec, so the reconnect lists the server's current
                // directory rather than the original path. Its result is also discarded.
                if (SambaRetryCNT <= SambaRetry)
                {
                    System.Threading.Thread.Sleep(3000);
                    sync_DoFTPFileListing("*.*", sSearchCriteria);
                }
            }
            return lstEntriesNew;
        }
        #endregion

        #region GetServerFolders
        /// <summary>
        /// Lists the root of the server as folder entries. It tries DoFTPListing first; if that
        /// returns null it resets the retry counter and falls back to the recovering listing. Only
        /// when the fallback returns entries does bsNewSambaDR switch on name-based typing. The
        /// method never returns null: on failure the list is empty or holds whatever was added
        /// before the error.
        /// </summary>
        public List<Folder_List> sync_GetServerFolders()
        {
            List<Folder_List> serverfolderlist = new List<Folder_List>();

            Listing lstEntriesNew = null;
            if (strNpLog == "True" || strNpLog == "Trans")
            { WriteLogFile("sync_GetServerFolders(). --> Searching for folders on Server.", 0, 1); }
            try
            {
                bsNewSambaDR = false;
                lstEntriesNew = DoFTPListing("*");
                if (lstEntriesNew == null)
                {
                    SambaRetryCNT = 0;
                    lstEntriesNew = sync_DoFTPListing_New("*.*");
                    if (lstEntriesNew != null)
                    {
                        if (lstEntriesNew.Count > 0)
                        {
                            bsNewSambaDR = true;
                        }
                    }
                }

                // lstEntriesNew can still be null here when both listings failed. The resulting
                // exception is caught below, and the method returns an empty list.
                if (lstEntriesNew.Count > 0)
                {
                    foreach (ListEntry entry in lstEntriesNew)
                    {
                        if (!bsNewSambaDR)
                        {
                            serverfolderlist.Add(new Folder_List((entry.Name), entry.Type.ToString()));
                        }
                        else
                        {
                            // In fallback mode the entry type from the listing is not used. Names
                            // containing these keywords are reported as "File" and everything else
                            // as "Directory". The checks are substring tests in this order, so
                            // "dr" also catches any name containing those letters, such as
                            // "address".
                            if (entry.Name.ToLower().Contains("recover"))
                            { serverfolderlist.Add(new Folder_List((entry.Name), "File")); }
                            else if (entry.Name.ToLower().Contains("escrow"))
                            { serverfolderlist.Add(new Folder_List((entry.Name), "File")); }
                            else if (entry.Name.ToLower().Contains("rbsupdate"))
                            { serverfolderlist.Add(new Folder_List((entry.Name), "File")); }
                            else if (entry.Name.ToLower().Contains("configure"))
                            { serverfolderlist.Add(new Folder_List((entry.Name), "File")); }
                            else if (entry.Name.ToLower().Contains("dr"))
                            { serverfolderlist.Add(new Folder_List((entry.Name), "File")); }
                            else { serverfolderlist.Add(new Folder_List((entry.Name), "Directory")); }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLogFile("Excp(sync_GetServerFolders()). -- Ex : " + ex.Message.ToString(), 0, 1);
            }
            return serverfolderlist;
        }
        #endregion
        #endregion
        #endregion
        #endregion
        #endregion
    }
}
