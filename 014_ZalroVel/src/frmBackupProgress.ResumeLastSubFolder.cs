/*
 * Two private methods of the backup progress form restore a backup set's position and running
 * counters when the last run is resumed. The SQL path reads the set's BTemp rows and takes the
 * first row's Extension as the next sub-folder. It then sums per-ProcessStage counts and sizes
 * from every temp table listed, adds Catalog group totals and the BackupAudit record id, and
 * pushes the results into Counter, objPrepSet, objTransfer and form fields. Those figures are also
 * written to a session INI file and the log. The file path picks an .mdb from the transfer DB
 * folder, takes the sub-folder from its name, points the Jet temp connection at it, hands off to
 * ResumeLast_ScannedFileSize and then raises the scan and timer flags. Both methods log errors
 * instead of throwing them.
 */
#region "Imports"

using System;
using System.Windows.Forms;
using System.Security;
using System.Data;
using System.Data.SqlClient;

using System.IO;

using System.Runtime.InteropServices;
using Microsoft.VisualBasic.CompilerServices;
using System.Data.Sql;

using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Linq;

using Microsoft.VisualBasic;
using VelreVel;
using ScanLibrary;
using BelraRix;
using velreVelPlugins;
using Microsoft.Win32;

using Delimon.Win32.IO;
using System.ServiceProcess;

#endregion


namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        /// <summary>
        /// Only acts when the set has at least one BTemp row and that first row's Extension is
        /// non-empty; otherwise the opening log line is its only effect. A throw anywhere outside
        /// the inner try blocks skips every later step, including the INI writes.
        /// </summary>
        private void get_Next_SubFolder_For_ResumeLast_SQLTemp()
        {
            log.WriteLog("Calling get_Next_SubFolder_For_ResumeLast_SQLTemp()...", LOG3, SESSION_LOG, "T");
            try
            {
                string strLastFolder = "";
                string strQuery = "Select * from [BTemp] Where SetID = " + BackupSet_Info.SetNameID.ToString();
                DataTable dtBTemp = new DataTable();
                dtBTemp = Get_Data(strQuery);
                if (dtBTemp != null && dtBTemp.Rows.Count > 0)
                {
                    // Only the first BTemp row picks the extension; every row's temp table is then
                    // queried for that same extension.
                    strLastFolder = dtBTemp.Rows[0]["Extension"].ToString();
                    if (!string.IsNullOrEmpty(strLastFolder))
                    {
                        // Both fields get the same value, and every later query filters on
                        // Next_Extension.
                        BackupSet_Info.Next_Extension = strLastFolder;
                        BackupSet_Info.Next_SubFolder = strLastFolder;

                        if (objTransfer == null) { objTransfer = new TransferLibrary(); }
                        // The intConv and *Temp totals are filled from the temp tables in the
                        // loop, and the *CmD totals from the grouped Catalog query after it; all
                        // start at zero on each call.
                        long intConvFiles = 0;
                        long intConvOrigNumber = 0;
                        long lngTransferedFilesTemp = 0;
                        long lngTransferedBytesTemp = 0;
                        long lngWrnCntFilesTemp = 0;
                        long lngWrnCntBytesTemp = 0;
                        long lngScannedFilesCmD = 0;
                        long lngScannedBytesCmD = 0;
                        long lngWrnCntFilesCmD = 0;
                        long lngWrnCntBytesCmD = 0;
                        long lngTransferedFilesCmD = 0;
                        long lngTransferedBytesCmD = 0;
                        long lngPreparedFilesCmD = 0;
                        long lngPreparedBytesCmD = 0;
                        long lngTransferedCmpBytes = 0;
                        long lngPreparedCmpBytesCmD = 0;

                        string strTempDBName = "";
                        string strTempTableName = "";
                        // Holds the DBName of the previous row so the Split sum is read only when
                        // the database changes. For rows DB1, DB1, DB2 it is read for the first
                        // and third rows only.
                        string PrevDBName = "";

                        // One pass per BTemp row; each row names the database and the table
                        // holding that part of the temp data.
                        for (int kk = 0; kk < dtBTemp.Rows.Count; kk++)
                        {
                            strTempDBName = "";
                            strTempTableName = "";

                            strTempDBName = dtBTemp.Rows[kk]["DBName"].ToString();
                            strTempTableName = dtBTemp.Rows[kk]["TableName"].ToString();

                            // This field is incremented once per row and is not reset here, so
                            // repeated calls keep adding to it.
                            iTrans_DB_Count += 1;

                            DataTable dtTmp = new DataTable();
                            // Defaults to integrated security, and is replaced by a SQL login
                            // string only when both DB_User and DB_Pass are non-empty.
                            // Conn_Timeout is appended as is, with no separator added.
                            BackupSetUp_INI_Info.ST_SqlTempDB_ConnectionString = "Server=" + DBConn.DB_Server + ";Integrated security=SSPI;database=" + strTempDBName + DBConn.Conn_Timeout;
                            if (!string.IsNullOrEmpty(DBConn.DB_User) && !string.IsNullOrEmpty(DBConn.DB_Pass))
                            {
                                BackupSetUp_INI_Info.ST_SqlTempDB_ConnectionString = "Server=" + DBConn.DB_Server + ";database=" + strTempDBName + ";uid=" + DBConn.DB_User + ";pwd=" + DBConn.DB_Pass + ";Trusted_Connection=False" + DBConn.Conn_Timeout;
                            }
                            // The logged copy has every occurrence of the password text replaced
                            // by asterisks; the real string is left unchanged.
                            string strLogConnString = BackupSetUp_INI_Info.ST_SqlTempDB_ConnectionString;
                            if (!string.IsNullOrEmpty(DBConn.DB_Pass))
                            {
                                strLogConnString = strLogConnString.Replace(DBConn.DB_Pass, "********");
                            }
                            log.WriteLog("get_Next_SubFolder_For_ResumeLast_SQLTemp-ST_SqlTempDB_ConnectionString : " + strLogConnString, LOG3, SESSION_LOG, "P");

                            if (PrevDBName != strTempDBName)
                            {
                                try
                                {
                                    // The SplitSize values of Split rows with Status 3 are added
                                    // to the warning byte total, which also receives the stage 4
                                    // bytes below. A failed query or conversion leaves the total
                                    // as it was.
                                    string sQuerySplit = "Select [SplitSize] From [Split] Where [Status] = 3";
                                    DataTable dtSplit = Get_Data_SQLTemp(sQuerySplit);
                                    long splitSum = 0;
                                    if (dtSplit != null && dtSplit.Rows.Count > 0)
                                    {
                                        splitSum = System.Convert.ToInt64(dtSplit.Compute("Sum(SplitSize)", ""));

                                        lngWrnCntBytesTemp += splitSum;
                                    }
                                }
                                catch (Exception ex) { }
                            }
                            PrevDBName = strTempDBName;

                            // sQuery is a shared field that is overwritten by each query step.
                            // Single quotes in the extension are doubled so the value stays inside
                            // the SQL literal.
                            sQuery = "Select [OrigSize], [ProcessStage], [PrepSize] from " + strTempTableName + " Where SetNameID = " + BackupSet_Info.SetNameID.ToString() + " and Extension = '" + BackupSet_Info.Next_Extension.Replace("'", "''") + "'";

                            dtTmp = Get_Data_SQLTemp(sQuery);

                            // Each try block below adds the Count and Sum of one ProcessStage
                            // through DataTable.Compute. A Sum over no matching rows gives DBNull,
                            // which Convert.ToInt64 rejects. The catch then skips the rest of that
                            // block, while additions already made in the same block stay in place.
                            if (dtTmp != null && dtTmp.Rows.Count > 0)
                            {
                                //Get Warning - Held In Use/Sharepoint Files
                                try
                                {
                                    // Stages 0 and 1 both feed intConvFiles and intConvOrigNumber,
                                    // the totals that are later folded into the scanned figures.
                                    intConvFiles += System.Convert.ToInt64(dtTmp.Compute("Count(OrigSize)", "ProcessStage='0'"));
                                    intConvOrigNumber += System.Convert.ToInt64(dtTmp.Compute("Sum(OrigSize)", "ProcessStage='0'"));
                                }
                                catch (Exception ex) { }

                                //Get Prepared Files
                                try
                                {
                                    // Stages 2 and 5 both feed the transferred temp totals, and
                                    // their PrepSize sums go into lngTransferedCmpBytes.
                                    lngTransferedFilesTemp += System.Convert.ToInt64(dtTmp.Compute("Count(OrigSize)", "ProcessStage='2'"));
                                    lngTransferedBytesTemp += System.Convert.ToInt64(dtTmp.Compute("Sum(OrigSize)", "ProcessStage='2'"));
                                    lngTransferedCmpBytes += System.Convert.ToInt64(dtTmp.Compute("Sum(PrepSize)", "ProcessStage='2'"));
                                }
                                catch (Exception ex) { }

                                //Get Open Files
                                try
                                {
                                    intConvFiles += System.Convert.ToInt64(dtTmp.Compute("Count(OrigSize)", "ProcessStage='1'"));
                                    intConvOrigNumber += System.Convert.ToInt64(dtTmp.Compute("Sum(OrigSize)", "ProcessStage='1'"));
                                }
                                catch (Exception ex) { }

                                //Get Warning - Compression Skipped (OneDrive/Office365)
                                try
                                {
                                    // Stage 4 files and bytes go into the warning totals. The byte
                                    // total already holds any Split sums.
                                    lngWrnCntFilesTemp += System.Convert.ToInt64(dtTmp.Compute("Count(OrigSize)", "ProcessStage='4'"));
                                    lngWrnCntBytesTemp += System.Convert.ToInt64(dtTmp.Compute("Sum(OrigSize)", "ProcessStage='4'"));
                                }
                                catch (Exception ex) { }

                                //Get Prepared C2D
                                try
                                {
                                    lngTransferedFilesTemp += System.Convert.ToInt64(dtTmp.Compute("Count(OrigSize)", "ProcessStage='5'"));
                                    lngTransferedBytesTemp += System.Convert.ToInt64(dtTmp.Compute("Sum(OrigSize)", "ProcessStage='5'"));
                                    lngTransferedCmpBytes += System.Convert.ToInt64(dtTmp.Compute("Sum(PrepSize)", "ProcessStage='5'"));
                                }
                                catch (Exception ex) { }
                            }

                            try
                            {
                                // When Get_Data_SQLTemp returned null, Dispose throws here and the
                                // empty catch absorbs the throw.
                                dtTmp.Dispose();
                                dtTmp = null;
                            }
                            catch (Exception ex) { }
                        }

                        //V7Update3:  Count from Current Extension Folder
                        try
                        {
                            DataTable dtCatalog = new DataTable();

                            // One row per ProcessStage. ItemArray position 0 is the count, 1 the
                            // stage, 2 the OrigSize sum and 3 the PrepSize sum.
                            sQuery = "Select COUNT(*), ProcessStage, SUM(OrigSize), SUM(PrepSize) from [Catalog] Where SetNameID = " + BackupSet_Info.SetNameID + " And Extension = '" + BackupSet_Info.Next_Extension.Replace("'", "''") + "' Group By ProcessStage";

                            dtCatalog = Get_Data(sQuery);

                            if (dtCatalog != null && dtCatalog.Rows.Count > 0)
                            {
                                for (int i = 0; i < dtCatalog.Rows.Count; i++)
                                {
                                    // Only stages 0, 2 and 4 are read and any other stage is
                                    // ignored. Catalog stage 0 maps to warnings, stage 2 to
                                    // transferred and stage 4 to prepared. That mapping differs
                                    // from the one used for the temp tables.
                                    if (dtCatalog.Rows[i]["ProcessStage"].ToString() == "0")
                                    {
                                        // The values go through ToString, so a NULL SUM becomes an
                                        // empty string that Convert.ToInt64 rejects. The outer
                                        // catch then skips the rest of this block, which leaves
                                        // the scanned *CmD totals at zero.
                                        lngWrnCntFilesCmD = System.Convert.ToInt64(dtCatalog.Rows[i].ItemArray[0].ToString());
                                        lngWrnCntBytesCmD = System.Convert.ToInt64(dtCatalog.Rows[i].ItemArray[2].ToString());
                                    }
                                    else if (dtCatalog.Rows[i]["ProcessStage"].ToString() == "2")
                                    {
                                        lngTransferedFilesCmD = System.Convert.ToInt64(dtCatalog.Rows[i].ItemArray[0].ToString());
                                        lngTransferedBytesCmD = System.Convert.ToInt64(dtCatalog.Rows[i].ItemArray[2].ToString());
                                    }
                                    else if (dtCatalog.Rows[i]["ProcessStage"].ToString() == "4")
                                    {
                                        lngPreparedFilesCmD = System.Convert.ToInt64(dtCatalog.Rows[i].ItemArray[0].ToString());
                                        lngPreparedBytesCmD = System.Convert.ToInt64(dtCatalog.Rows[i].ItemArray[2].ToString());
                                        lngPreparedCmpBytesCmD = System.Convert.ToInt64(dtCatalog.Rows[i].ItemArray[3].ToString());
                                    }
                                }
                            }

                            // The scanned totals are the three stage totals added together. For
                            // example, 10 warning files, 20 transferred files and 5 prepared files
                            // give 35.
                            lngScannedFilesCmD = lngWrnCntFilesCmD + lngTransferedFilesCmD + lngPreparedFilesCmD;
                            lngScannedBytesCmD = lngWrnCntBytesCmD + lngTransferedBytesCmD + lngPreparedBytesCmD;

                            try
                            {
                                dtCatalog.Dispose();
                                dtCatalog = null;
                            }
                            catch (Exception ex) { }
                        }
                        catch (Exception ex) { }

                        // Stays 0 when BackupAudit has no row for this extension, when HostRcdID
                        // is empty or NULL, or when the value is not a valid integer.
                        int intRcdID = 0;
                        try
                        {
                            //Retrieve RcdID if resume-last
                            DataTable dtBA = new DataTable();
                            sQuery = "Select [HostRcdID] from [BackupAudit] Where SetNameID = " + BackupSet_Info.SetNameID + " And Extension = '" + BackupSet_Info.Next_Extension.Replace("'", "''") + "'";
                            dtBA = Get_Data(sQuery);
                            if (dtBA != null && dtBA.Rows.Count > 0)
                            {
                                if (string.IsNullOrEmpty(dtBA.Rows[0].ItemArray[0].ToString()))
                                {
                                    intRcdID = 0;
                                }
                                else
                                {
                                    intRcdID = System.Convert.ToInt32(dtBA.Rows[0].ItemArray[0].ToString());
                                }

                                log.WriteLog("ResumeLast_ScannedFileSize() --> rcdID : " + intRcdID.ToString(), LOG3, SESSION_LOG, "S");
                            }

                            try
                            {
                                dtBA.Dispose();
                            }
                            catch (Exception ex) { }
                        }
                        catch (Exception ex) { }

                        // The same record id is copied into the string field and two integer
                        // fields.
                        sLoginRcdID = intRcdID.ToString();

                        BA_HostRcdID = intRcdID;
                        intRCDID = intRcdID;
                        log.WriteLog("ResumeLast_ScannedFileSize() : RcdID : " + sLoginRcdID, LOG0, SESSION_LOG, "S");

                        //Scanned
                        BA_Warnings = lngWrnCntFilesCmD;
                        BA_SkippedBytes = lngWrnCntBytesCmD;

                        // Temp transferred and warning totals are first added into the pending
                        // totals, and then warnings are added into transferred. For example, 3
                        // pending files, 10 transferred and 2 warnings give intConvFiles 15 and
                        // lngTransferedFilesTemp 12. This line must run before the next pair, or
                        // the warnings would be counted twice.
                        intConvFiles = intConvFiles + lngTransferedFilesTemp + lngWrnCntFilesTemp;
                        intConvOrigNumber = intConvOrigNumber + lngTransferedBytesTemp + lngWrnCntBytesTemp;

                        lngTransferedFilesTemp = lngTransferedFilesTemp + lngWrnCntFilesTemp;
                        lngTransferedBytesTemp = lngTransferedBytesTemp + lngWrnCntBytesTemp;

                        // Convert.ToInt32 throws OverflowException above int.MaxValue. The outer
                        // catch then skips everything after this line.
                        Counter.Files_Inserted = System.Convert.ToInt32(intConvFiles) + System.Convert.ToInt32(lngScannedFilesCmD);
                        Counter.Bytes_Inserted = intConvOrigNumber + lngScannedBytesCmD;

                        if (objPrepSet == null) { objPrepSet = new ScanEngine(); }
                        // The prepared count combines the temp transferred total (which now
                        // includes warnings) with Catalog stages 2 and 4. The byte figure and the
                        // compressed-byte figure are built the same way.
                        objPrepSet.FilesPrepared = lngTransferedFilesTemp + lngTransferedFilesCmD + lngPreparedFilesCmD;
                        objPrepSet.BA_BytesPrepared = lngTransferedBytesTemp + lngTransferedBytesCmD + lngPreparedBytesCmD;
                        objPrepSet.BA_SkippedBytes = lngWrnCntBytesCmD;
                        objPrepSet.FilesNotPrepared = lngWrnCntFilesCmD;

                        // The transferred totals come from temp stage 4 plus Catalog stage 4. The
                        // byte total also includes any Split sums added in the loop.
                        intTotalFilesTransferred = lngWrnCntFilesTemp + lngPreparedFilesCmD;
                        lngTraTotOrigSize = lngWrnCntBytesTemp + lngPreparedBytesCmD;
                        lngTraTotPrepSize = lngPreparedCmpBytesCmD;
                        objTransfer.BytesPrepared = lngPreparedCmpBytesCmD;
                        objPrepSet.BA_CBytesPrepared = lngTransferedCmpBytes + lngPreparedCmpBytesCmD;

                        // For C2D the prepared figures are replaced by the transferred totals
                        // computed just above.
                        if (IsC2D)
                        {
                            objPrepSet.FilesPrepared = intTotalFilesTransferred;
                            objPrepSet.BA_BytesPrepared = lngTraTotOrigSize;
                        }
                        //V7
                        if (IsServerBackup)
                        {
                            // Only server backups copy the transferred totals into objTransfer.
                            // Otherwise BytesTransferred keeps whatever value the object already
                            // held.
                            if (objTransfer == null) { objTransfer = new TransferLibrary(); }
                            objTransfer.FilesTransferred = intTotalFilesTransferred;
                            objTransfer.BytesTransferred = lngTraTotOrigSize;
                        }

                        //Added 0_4_0 
                        if (objTransfer.BytesTransferred > objPrepSet.BA_BytesPrepared)
                        {
                            objPrepSet.BA_BytesPrepared = objTransfer.BytesTransferred;
                        }

                        // These reads come after the C2D and minimum adjustments, so the BA fields
                        // get the final prepared figures.
                        BA_Prepared = System.Convert.ToInt64(objPrepSet.FilesPrepared);
                        BA_PreparedBytes = objPrepSet.BA_BytesPrepared;

                        DataTable dtName = new DataTable();
                        try
                        {
                            // Sets the set name and backup type that are written to the INI below.
                            // When no SetNames row matches, both keep their previous values.
                            string strSQLName = "SELECT * FROM SetNames WHERE ID = " + BackupSet_Info.SetNameID;
                            dtName = Get_Data(strSQLName);

                            if (dtName != null && dtName.Rows.Count > 0)
                            {
                                BackupSet_Info.BackupSetName = System.Convert.ToString(dtName.Rows[0]["Name"]);
                                BackupSet_Info.BackupType = System.Convert.ToInt16(dtName.Rows[0]["BUType"]);
                            }

                            try
                            {
                                dtName.Dispose();
                            }
                            catch (Exception ex) { }
                        }
                        catch (Exception ex) { }

                        //Get Exception Count
                        DataTable dtException = new DataTable();
                        try
                        {
                            // Unlike the earlier queries, slashes are stripped from the extension
                            // here. Each matching row counts as one file not transferred.
                            string strSQLEx = "SELECT * FROM BackupAuditLog WHERE SetNameID = " + BackupSet_Info.SetNameID
                               + " AND [Extension] = '" + BackupSet_Info.Next_Extension.Replace("/", "").Replace("'", "''") + "'";

                            log.WriteLog("ResumeLast_ScannedFileSize() --> Get Exception Count Query : " + strSQLEx.ToString(), LOG3, SESSION_LOG, "");

                            dtException = Get_Data(strSQLEx);
                            // Rows.Count is read before the null check, so a null result throws
                            // here. The catch logs the throw and leaves FilesNotTransferred
                            // unchanged.
                            log.WriteLog("ResumeLast_ScannedFileSize() --> Get Exception Count : " + dtException.Rows.Count.ToString(), LOG3, SESSION_LOG, "");
                            if (dtException != null && dtException.Rows.Count > 0)
                            {
                                objTransfer.FilesNotTransferred = dtException.Rows.Count;
                            }

                            try
                            {
                                dtException.Dispose();
                            }
                            catch (Exception ex) { }
                        }
                        catch (Exception ex)
                        {
                            log.WriteLog("ResumeLast_ScannedFileSize() --> Get Exception Count Error : " + ex.ToString(), LOG0, SESSION_LOG, "");
                        }
                        // Runs even when the query above failed, adding whatever
                        // FilesNotTransferred already held to the scanned file count.
                        Counter.Files_Inserted += (int)objTransfer.FilesNotTransferred;

                        // Writes the resume snapshot into the Session section of the INI file
                        // under the client path. intErrorCount, lngTraErrOrigSize and
                        // intExceptionCount are form fields that this method does not set.
                        INIFile objSessionIni = new INIFile(AppendBS(gsClientPath) + "%session$info.ini");
                        objSessionIni.IniWriteValue("Session", "SetID", BackupSet_Info.SetNameID.ToString());
                        objSessionIni.IniWriteValue("Session", "SetName", BackupSet_Info.BackupSetName.ToString());
                        // The slash-stripped extension is written, matching the form used by the
                        // BackupAuditLog query.
                        objSessionIni.IniWriteValue("Session", "Ext", BackupSet_Info.Next_Extension.Replace("/", ""));
                        objSessionIni.IniWriteValue("Session", "RcdID", intRcdID.ToString());
                        objSessionIni.IniWriteValue("Session", "BackupType", BackupSet_Info.BackupType.ToString());

                        objSessionIni.IniWriteValue("Session", "Window", Sch_Prop.Window.ToString());
                        objSessionIni.IniWriteValue("Session", "BLocation", Sch_Prop.BackupLocation.ToString());
                        objSessionIni.IniWriteValue("Session", "CloudBackupLocation", Sch_Prop.CloudBackupLocation.ToString());

                        objSessionIni.IniWriteValue("Session", "FilesTransferred", intTotalFilesTransferred.ToString());
                        objSessionIni.IniWriteValue("Session", "BytesTransferred", lngTraTotOrigSize.ToString());
                        objSessionIni.IniWriteValue("Session", "FilesNotTransferred", intErrorCount.ToString());
                        objSessionIni.IniWriteValue("Session", "BytesNotTransferred", lngTraErrOrigSize.ToString());

                        objSessionIni.IniWriteValue("Session", "FilesPrepared", objPrepSet.FilesPrepared.ToString());
                        objSessionIni.IniWriteValue("Session", "BytesPrepared", objPrepSet.BA_BytesPrepared.ToString());
                        objSessionIni.IniWriteValue("Session", "BytesNotPrepared", "");

                        // Both compressed-byte keys receive the same value, lngTraTotPrepSize,
                        // which holds the Catalog stage 4 PrepSize sum.
                        objSessionIni.IniWriteValue("Session", "CompBytesTransferred", lngTraTotPrepSize.ToString());
                        objSessionIni.IniWriteValue("Session", "CompBytesPrepared", lngTraTotPrepSize.ToString());

                        objSessionIni.IniWriteValue("Session", "ExcpCount", intExceptionCount.ToString());
                        objSessionIni.IniWriteValue("Session", "WarnCount", "0");


                        // Summary lines for the restored figures, formatted as thousands and as
                        // sized byte values.
                        log.WriteLog("ResumeLast_ScannedFileSize() : Scanned Total Number Of Files: " + ToFormattedThousands(Counter.Files_Inserted.ToString()), LOG0, SESSION_LOG, "S");
                        log.WriteLog("ResumeLast_ScannedFileSize() : Scanned Total File Size: " + SizeSuffix(System.Convert.ToInt64(Counter.Bytes_Inserted.ToString())), LOG0, SESSION_LOG, "S");
                        log.WriteLog("ResumeLast_ScannedFileSize() : Total Number Of Files Prepared: " + ToFormattedThousands(objPrepSet.FilesPrepared.ToString()), LOG0, SESSION_LOG, "S");
                        log.WriteLog("ResumeLast_ScannedFileSize() : Total File Size Prepared: " + SizeSuffix(System.Convert.ToInt64(objPrepSet.BA_BytesPrepared.ToString())), LOG0, SESSION_LOG, "S");
                        log.WriteLog("ResumeLast_ScannedFileSize() : Total Number Of Files Transferred: " + ToFormattedThousands(intTotalFilesTransferred.ToString()), LOG0, SESSION_LOG, "S");
                        log.WriteLog("ResumeLast_ScannedFileSize() : Total Number Of Bytes Transferred: " + SizeSuffix(System.Convert.ToInt64(lngTraTotOrigSize.ToString())), LOG0, SESSION_LOG, "S");

                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message text is logged, and the method returns without rethrowing.
                log.WriteLog("Error in get_Next_SubFolder_For_ResumeLast_SQLTemp(). Err --- " + ex.Message.ToString(), LOG0, SESSION_LOG, "");
            }
        }


        /// <summary>
        /// The counterpart for .mdb temp storage: it finds a database file for the set, restores
        /// the folder and temp connection from its name, and then lets ResumeLast_ScannedFileSize
        /// rebuild the counters.
        /// </summary>
        private void get_Next_SubFolder_For_ResumeLast()
        {
            try
            {
                log.WriteLog("Calling get_Next_SubFolder_For_ResumeLast()...", LOG3, SESSION_LOG, "T");

                string strLastDBFile = "";
                string strLastFolder = "";
                try
                {
                    System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(AppendBS(DBConn.DB_Path) + sTrans_DB_Folder);
                    // The files are sorted by ascending creation time, so First returns the
                    // earliest-created match. With no match, First throws
                    // InvalidOperationException, and the inner catch skips the restore.
                    System.IO.FileInfo lastDBFile = di.GetFiles(BackupSet_Info.SetNameID + "_*.mdb").OrderBy(f => f.CreationTime).First();

                    if (lastDBFile != null)
                    {
                        strLastDBFile = lastDBFile.Name.ToString();
                    }

                    if (!string.IsNullOrEmpty(strLastDBFile))
                    {
                        int intCount = 0;

                        // The name has the form "<SetID>_<folder>...", so the second
                        // underscore-separated piece is the folder. For a file named "12_0005.mdb"
                        // this gives "0005", with the extension removed.
                        foreach (string s in System.Text.RegularExpressions.Regex.Split(strLastDBFile, "_"))
                        {
                            // The loop continues through every piece, but only the second piece is
                            // kept.
                            intCount += 1;
                            if (intCount == 2)
                            {
                                // Only the final extension is removed. For example,
                                // "12_0005_a.mdb" splits into "12", "0005" and "a.mdb", and the
                                // folder is "0005".
                                strLastFolder = System.IO.Path.GetFileNameWithoutExtension(s);
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(strLastFolder))
                    {
                        BackupSet_Info.Next_Extension = strLastFolder;
                        BackupSet_Info.Next_SubFolder = strLastFolder;
                        // The temp database file name is built from the set id and the restored
                        // extension, inside DBTempPath.
                        sTempDBName = "DBTemp_" + BackupSet_Info.SetNameID + "_" + BackupSet_Info.Next_Extension + ".mdb";
                        DBConn.ConnString_DBTemp = "Provider=Microsoft.Jet.Oledb.4.0; Data Source=" + AppendBS(DBConn.DBTempPath) + sTempDBName + "; Mode=16";

                        // Runs only after Next_Extension and ConnString_DBTemp hold the resumed
                        // folder's values.
                        ResumeLast_ScannedFileSize();
                    }
                }
                catch (Exception ex) { }

                // Runs even when no file was found, because the inner catch swallows lookup
                // failures; the scan is marked complete and both timer flags are raised either
                // way.
                IsScanCompleted = true;
                log.WriteLog("tmrPrep_Tick-Check bPrepTmr =True - 1", LOG3, SESSION_LOG, "P");
                bPrepTmr = true;
                bTransTmr = true;
            }
            catch (Exception ex)
            {
                // Logs only the exception message and does not rethrow.
                log.WriteLog("Error(get_Next_SubFolder_For_ResumeLast) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "");
            }
        }
    }
}
