/*
 * Rebuilds the progress counters of a resumed backup session from its Access transaction databases
 * and the scanning database, then writes them to a session INI file and the log. It also compacts
 * an Access database file, shrinks the log files of a SQL Server database, and creates a per-set
 * temp database that records database names. ResumeLast_ScannedFileSize reads every matching
 * transaction .mdb file and merges per-stage counts and byte sums into the form's shared counters,
 * objPrepSet and objTransfer. It creates either object first if it is null. gen_DBTemp has to run
 * before Append_DBTemp, because it sets DBConn.ConnString_DBTemp, which Append_DBTemp opens. Most
 * steps catch and log their own exceptions, so a failing query leaves the affected totals at their
 * earlier values instead of stopping the whole flow.
 */
using GetDirectorySize;
using Microsoft.Win32;
using rbCompress;
using RBSysLibNet82;
using VelreVel;
using ScanLibrary;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Threading;
using System.Windows.Forms;

namespace ZalroVel
{
    /// <summary>
    /// Class for RBFileGroup backups
    /// Executes backups and saves information to tables
    /// in database files
    /// </summary>
    public partial class frmBackupProgress : Form
    {
        #region Resume Session

        /// <summary>
        /// since this is a session resume, we do
        /// not have data like how many files prepared
        /// how many files transferred, etc. So compute
        /// these data from the DB.
        /// </summary>
        private void ResumeLast_ScannedFileSize()
        {
            log.WriteLog("Calling ResumeLast_ScannedFileSize()...", LOG3, SESSION_LOG, "T");
            try
            {
                // objTransfer may not exist yet on a resume; it is needed because the method later
                // writes BytesPrepared and FilesNotTransferred to it and compares its
                // BytesTransferred.
                if (objTransfer == null)
                {
                    objTransfer = new TransferLibrary();
                }

                DirectoryInfo dirInfoDB = new DirectoryInfo(AppendBS(DBConn.DB_Path) + sTrans_DB_Folder);

                // Only files named for this set and its next extension are taken: SetNameID 7 with
                // extension X gives 7_X_backup_*.mdb. On Windows a three-letter extension in a
                // search pattern also matches longer extensions such as .mdbx, and the EndsWith
                // filter drops those.
                var emp = dirInfoDB
                .GetFiles(BackupSet_Info.SetNameID.ToString() + "_" + BackupSet_Info.Next_Extension + "_backup_*.mdb")
                .Where(file =>
                {
                    return file.Name.EndsWith(".mdb");
                })
                .Select(file => file.Name);

                List<string> selectedFiles = emp.ToList<string>();

                // Single quotes are doubled so the extension can sit inside the quoted SQL
                // literals below, and a null extension becomes an empty string; unlike the
                // BackupAuditLog query further down, slashes are kept here.
                string sSafeExtension = Convert.ToString(BackupSet_Info.Next_Extension ?? "").Replace("'", "''");

                // Accumulators summed over every transaction file: not prepared (stages 0 and 1),
                // prepared in the transaction file (stages 2 and 5, with PrepSize in
                // iPre_Comrpess), and transferred without preparation (stage 4, whose bytes share
                // intP_Full_DirecotyPath_Size with finished Split parts). The audit totals are
                // read from the main Catalog afterwards.
                long iNotPrepared = 0, iNotPreparedBytes = 0,
                     iPrepared = 0, iPreparedBytes = 0,
                     iTrns_Pre = 0, iTrns_PreBytes = 0,
                     iTrns_NotPre = 0,
                     intP_Full_DirecotyPath_Size = 0,
                     iPre_Comrpess = 0,
                     iAuditNotModified = 0, iAuditNotModifiedBytes = 0,
                     iAuditCompressed = 0, iAuditCompressedBytes = 0,
                     iAuditNotCompressed = 0, iAuditNotCompressedBytes = 0,
                     iAuditNotCompressedPrep = 0;
                foreach (string filename in selectedFiles)
                {
                    // iTrans_DB_Count is a form field that is not reset here; Active_TransDB_Name
                    // is left pointing at the last file read.
                    iTrans_DB_Count++;
                    DBConn.Active_TransDB_Name = filename;
                    DataTable oDT = new DataTable();
                    string strQuery2 = "";
                    // Connection string for the current transaction file, reused by every query on
                    // that file.
                    strQuery2 = "Provider=Microsoft.Jet.Oledb.4.0; Data Source=" + AppendBS(AppendBS(DBConn.DB_Path) + sTrans_DB_Folder) + filename + "; Mode=16";

                    //Avoid duplicate files in transfer diagnostics when migrating through corrupted files
                    try
                    {
                        string DELQuery = "DELETE FROM [Catalog] WHERE ID IN (SELECT ID FROM [Catalog_Temp])"; //Truncate only records that are in MIGRATION.
                        // Rows present in both Catalog and Catalog_Temp are removed from Catalog
                        // first, so the same file is not counted once as stage 0 from Catalog and
                        // again from Catalog_Temp; a failure here is ignored and counting goes on.
                        DeleteDublicateRecords(strQuery2, DELQuery);
                    }
                    catch (Exception) { }

                    //Get for Catalog (Total Bytes to be Transfered) - To BePrepared
                    string sTableName = "[Catalog]";
                    // From this table only stage 0 rows are used, and they count as files still to
                    // be prepared.
                    string sQuery = "Select [OrigSize], [ProcessStage] from [Catalog] Where SetNameID = " + BackupSet_Info.SetNameID.ToString() + " and Extension = '" + sSafeExtension + "'";
                    oDT = getDataforBatch_OLDB(sQuery, sTableName, strQuery2);
                    if (oDT != null && oDT.Rows.Count > 0)
                    {
                        try
                        {
                            // Count over a filter with no matching rows gives 0, but Sum gives
                            // DBNull, which Convert.ToInt64 rejects; the try then leaves the byte
                            // total unchanged, which equals adding zero for an empty stage.
                            iNotPrepared += Convert.ToInt64(oDT.Compute("Count(OrigSize)", "ProcessStage='0'"));
                            iNotPreparedBytes += Convert.ToInt64(oDT.Compute("Sum(OrigSize)", "ProcessStage='0'"));
                        }
                        catch (Exception) { }
                    }

                    try
                    {
                        //Load Split file where status = 3
                        string sQuerySplit = "Select [SplitSize] From [Split] Where [Status] = 3";
                        sTableName = "Split";
                        // Split rows with status 3 add their SplitSize to the
                        // transferred-without-preparation byte total but add nothing to any file
                        // count.
                        DataTable oDT_Split = getDataforBatch_OLDB(sQuerySplit, sTableName, strQuery2);
                        long intSplitSize = 0;
                        if (oDT_Split != null && oDT_Split.Rows.Count > 0)
                        {
                            // An empty filter sums every returned row.
                            intSplitSize = Convert.ToInt64(oDT_Split.Compute("Sum(SplitSize)", ""));
                            intP_Full_DirecotyPath_Size += intSplitSize;
                        }//oDT_Split
                    }
                    catch (Exception) { }

                    // Catalog_Temp also carries PrepSize, which feeds the compressed-bytes
                    // counter.
                    sQuery = "Select [OrigSize], [ProcessStage], [PrepSize] from [Catalog_Temp] Where SetNameID = " + BackupSet_Info.SetNameID.ToString() + " and Extension = '" + sSafeExtension + "'";
                    sTableName = "[Catalog_Temp]";
                    oDT = getDataforBatch_OLDB(sQuery, sTableName, strQuery2);
                    if (oDT != null && oDT.Rows.Count > 0)
                    {
                        try
                        {
                            iNotPrepared += Convert.ToInt64(oDT.Compute("Count(OrigSize)", "ProcessStage='0'"));
                            iNotPreparedBytes += Convert.ToInt64(oDT.Compute("Sum(OrigSize)", "ProcessStage='0'"));
                        }
                        catch (Exception) { }

                        try
                        {
                            // Stages 2 and 5 both count as prepared and still waiting in the
                            // transaction file; OrigSize feeds the prepared bytes and PrepSize the
                            // compressed bytes.
                            iTrns_Pre += Convert.ToInt64(oDT.Compute("Count(OrigSize)", "ProcessStage='2'"));
                            iTrns_PreBytes += Convert.ToInt64(oDT.Compute("Sum(OrigSize)", "ProcessStage='2'"));
                            iPre_Comrpess += Convert.ToInt64(oDT.Compute("Sum(PrepSize)", "ProcessStage='2'"));
                        }
                        catch (Exception) { }

                        try
                        {
                            // Stage 1 is treated like stage 0, as not yet prepared.
                            iNotPrepared += Convert.ToInt64(oDT.Compute("Count(OrigSize)", "ProcessStage='1'"));
                            iNotPreparedBytes += Convert.ToInt64(oDT.Compute("Sum(OrigSize)", "ProcessStage='1'"));
                        }
                        catch (Exception) { }

                        try
                        {
                            // Stage 4 files count as transferred without preparation; their
                            // original size joins the Split bytes.
                            iTrns_NotPre += Convert.ToInt64(oDT.Compute("Count(OrigSize)", "ProcessStage='4'"));
                            intP_Full_DirecotyPath_Size += Convert.ToInt64(oDT.Compute("Sum(OrigSize)", "ProcessStage='4'"));
                        }
                        catch (Exception) { }

                        try
                        {
                            iTrns_Pre += Convert.ToInt64(oDT.Compute("Count(OrigSize)", "ProcessStage='5'"));
                            iTrns_PreBytes += Convert.ToInt64(oDT.Compute("Sum(OrigSize)", "ProcessStage='5'"));
                            iPre_Comrpess += Convert.ToInt64(oDT.Compute("Sum(PrepSize)", "ProcessStage='5'"));
                        }
                        catch (Exception) { }
                    }

                    try
                    {
                        // When the query returned null, Dispose throws and the empty catch lets
                        // the loop move on to the next file.
                        oDT.Dispose();
                        oDT = null;
                    }
                    catch (Exception) { }
                }

                #region Just Give Values To Audit_Files

                try
                {
                    DataTable dtAuditFiles = new DataTable();
                    // The main scan database is grouped by ProcessStage, so each stage appears at
                    // most once and the values below are assigned rather than added. Columns are
                    // read by position: 0 is the count, 2 the summed OrigSize and 3 the summed
                    // PrepSize.
                    sQuery = "Select COUNT(*), ProcessStage, SUM(OrigSize), SUM(PrepSize) from [Catalog] Where SetNameID = " + BackupSet_Info.SetNameID + " And Extension = '" + sSafeExtension + "' Group By ProcessStage";
                    dtAuditFiles = RBScanningDAL.get_Data(sQuery, "Catalog");
                    if (dtAuditFiles != null && dtAuditFiles.Rows.Count > 0)
                    {
                        for (int IA = 0; IA < dtAuditFiles.Rows.Count; IA++)
                        {
                            //File Not Modified
                            if (dtAuditFiles.Rows[IA]["ProcessStage"].ToString() == "0")
                            {
                                // These values later feed BA_Warnings, BA_SkippedBytes and
                                // FilesNotPrepared.
                                iAuditNotModified = Convert.ToInt64(dtAuditFiles.Rows[IA].ItemArray[0].ToString());
                                iAuditNotModifiedBytes = Convert.ToInt64(dtAuditFiles.Rows[IA].ItemArray[2].ToString());
                            }
                            //Compress Use Files
                            else if (dtAuditFiles.Rows[IA]["ProcessStage"].ToString() == "2")
                            {
                                iAuditCompressed = Convert.ToInt64(dtAuditFiles.Rows[IA].ItemArray[0].ToString());
                                iAuditCompressedBytes = Convert.ToInt64(dtAuditFiles.Rows[IA].ItemArray[2].ToString());
                            }
                            //Not Compress Use Files
                            else if (dtAuditFiles.Rows[IA]["ProcessStage"].ToString() == "4")
                            {
                                iAuditNotCompressed = Convert.ToInt64(dtAuditFiles.Rows[IA].ItemArray[0].ToString());
                                iAuditNotCompressedBytes = Convert.ToInt64(dtAuditFiles.Rows[IA].ItemArray[2].ToString());
                                // Only stage 4 keeps its PrepSize sum, which becomes the
                                // compressed transferred byte count.
                                iAuditNotCompressedPrep = Convert.ToInt64(dtAuditFiles.Rows[IA].ItemArray[3].ToString());
                            }
                        }
                    }

                    // Prepared audit files are the three stages together: 5 unchanged, 4
                    // compressed and 6 uncompressed give iPrepared 15. Stages other than 0, 2 and
                    // 4 are not counted.
                    iPrepared = iAuditNotModified + iAuditCompressed + iAuditNotCompressed;
                    iPreparedBytes = iAuditNotModifiedBytes + iAuditCompressedBytes + iAuditNotCompressedBytes;

                    try
                    {
                        dtAuditFiles.Dispose();
                        dtAuditFiles = null;
                    }
                    catch (Exception)
                    { }
                }
                catch (Exception) { }
                #endregion Just Give Values To Audit_Files

                #region Get HostID from BackupAudit Table

                int iHostID = 0;
                try
                {
                    DataTable dtHost = new DataTable();
                    // Only the first BackupAudit row is used. A blank HostRcdID yields 0, and so
                    // does a missing row or a failed query.
                    sQuery = "Select [HostRcdID] from [BackupAudit] Where SetNameID = " + BackupSet_Info.SetNameID + " And Extension = '" + sSafeExtension + "'";
                    dtHost = RBScanningDAL.get_Data(sQuery, "Catalog");

                    if (dtHost != null && dtHost.Rows.Count > 0)
                    {
                        if (string.IsNullOrEmpty(dtHost.Rows[0].ItemArray[0].ToString()))
                            iHostID = 0;
                        else
                            iHostID = Convert.ToInt32(dtHost.Rows[0].ItemArray[0].ToString());

                        log.WriteLog("ResumeLast_ScannedFileSize() --> rcdID : " + iHostID.ToString(), LOG3, SESSION_LOG, "S");
                    }

                    try
                    {
                        dtHost.Dispose();
                    }
                    catch (Exception)
                    { }
                }
                catch (Exception)
                { }

                #endregion Get HostID from BackupAudit Table

                // The host record ID is copied into three form fields and into the session INI
                // below, so all of them agree for the resumed session.
                sLoginRcdID = iHostID.ToString();
                BA_HostRcdID = iHostID;
                intRCDID = iHostID;
                log.WriteLog("ResumeLast_ScannedFileSize() : RcdID : " + sLoginRcdID, LOG0, SESSION_LOG, "S");

                BA_Warnings = iAuditNotModified;
                BA_SkippedBytes = iAuditNotModifiedBytes;

                // Every transaction-file entry counts as scanned but unfinished: not prepared,
                // plus stages 2 and 5, plus stage 4. This must run before iTrns_Pre is merged on
                // the next lines, or stage 4 files would be added twice. Example: 3 files in
                // stages 0/1, 2 in stages 2/5 and 1 in stage 4 give 6.
                iNotPrepared = iNotPrepared + iTrns_Pre + iTrns_NotPre;
                iNotPreparedBytes = iNotPreparedBytes + iTrns_PreBytes + intP_Full_DirecotyPath_Size;

                // From here on, iTrns_Pre and its bytes include stage 4 files and Split bytes;
                // with the example above it becomes 3.
                iTrns_Pre = iTrns_Pre + iTrns_NotPre;
                iTrns_PreBytes = iTrns_PreBytes + intP_Full_DirecotyPath_Size;

                // The scanned total is transaction files plus audit files, e.g. 6 + 15 = 21. A
                // value above Int32.MaxValue makes Convert.ToInt32 throw, and the outer catch then
                // ends the method before the INI is written.
                Counter.Files_Inserted = Convert.ToInt32(iNotPrepared) + Convert.ToInt32(iPrepared);
                Counter.Bytes_Inserted = iNotPreparedBytes + iPreparedBytes;

                // objPrepSet is created on demand for the same reason as objTransfer.
                if (objPrepSet == null)
                {
                    objPrepSet = new ScanEngine();
                }

                //set all prepared counters
                objPrepSet.FilesPrepared = iTrns_Pre + iAuditCompressed + iAuditNotCompressed;
                // Prepared files are the merged transaction count plus compressed and uncompressed
                // audit files, e.g. 3 + 4 + 6 = 13; bytes follow the same sum. Unchanged files are
                // not prepared and go to FilesNotPrepared instead.
                objPrepSet.BA_BytesPrepared = iTrns_PreBytes + iAuditCompressedBytes + iAuditNotCompressedBytes;
                objPrepSet.BA_SkippedBytes = iAuditNotModifiedBytes;
                objPrepSet.FilesNotPrepared = iAuditNotModified;

                //set all transferred counters
                intTotalFilesTransferred = iTrns_NotPre + iAuditNotCompressed;
                // The transferred count is stage 4 transaction files plus audit stage 4 files,
                // e.g. 1 + 6 = 7. The bytes are the stage 4 and Split sums plus the audit stage 4
                // bytes.
                lngTraTotOrigSize = intP_Full_DirecotyPath_Size + iAuditNotCompressedBytes;

                // Compressed transferred bytes come from the audit table alone; the same value
                // seeds objTransfer.BytesPrepared.
                lngTraTotPrepSize = iAuditNotCompressedPrep;
                objTransfer.BytesPrepared = iAuditNotCompressedPrep;

                // Compressed prepared bytes join the stage 2/5 PrepSize from the transaction files
                // with the audit stage 4 PrepSize.
                objPrepSet.BA_CBytesPrepared = iPre_Comrpess + iAuditNotCompressedPrep;

                // When IsC2D is set, the prepared counters are replaced by the transferred ones
                // computed above.
                if (IsC2D)
                {
                    objPrepSet.FilesPrepared = intTotalFilesTransferred;
                    objPrepSet.BA_BytesPrepared = lngTraTotOrigSize;
                }

                // Only server backups push the transferred totals into objTransfer; otherwise it
                // keeps whatever values it already held.
                if (IsServerBackup)
                {
                    if (objTransfer == null)
                    {
                        objTransfer = new TransferLibrary();
                    }
                    objTransfer.FilesTransferred = intTotalFilesTransferred;
                    objTransfer.BytesTransferred = lngTraTotOrigSize;
                }

                // This keeps the reported prepared bytes from falling below the transferred bytes:
                // 900 transferred against 800 prepared raises prepared to 900.
                if (objTransfer.BytesTransferred > objPrepSet.BA_BytesPrepared)
                {
                    objPrepSet.BA_BytesPrepared = objTransfer.BytesTransferred;
                }
                // BA_Prepared and BA_PreparedBytes take the final values, after the C2D override
                // and the raise above.
                BA_Prepared = Convert.ToInt64(objPrepSet.FilesPrepared);
                BA_PreparedBytes = objPrepSet.BA_BytesPrepared;

                #region get BackupSet details

                DataTable oDT_SetNameIDs = new DataTable();
                try
                {
                    // Name and BUType are needed for the INI file below; if this lookup fails,
                    // BackupSetName and BackupType keep their earlier values.
                    oDT_SetNameIDs = RBScanningDAL.get_Data("SELECT * FROM SetNames WHERE ID = " + BackupSet_Info.SetNameID, "BackupSet");
                    if (oDT_SetNameIDs != null && oDT_SetNameIDs.Rows.Count > 0)
                    {
                        BackupSet_Info.BackupSetName = Convert.ToString(oDT_SetNameIDs.Rows[0]["Name"]);
                        BackupSet_Info.BackupType = Convert.ToInt16(oDT_SetNameIDs.Rows[0]["BUType"]);
                    }

                    try
                    {
                        oDT_SetNameIDs.Dispose();
                    }
                    catch (Exception)
                    { }
                }
                catch (Exception)
                { }

                #endregion get BackupSet details

                #region Get Transfer Audit Counts

                DataTable oDT_Audit = new DataTable();
                try
                {
                    // Here the extension has its slashes stripped as well as its quotes doubled,
                    // matching the form of the Ext value written to the INI.
                    string sQuery_ExceptionCount = "SELECT * FROM BackupAuditLog WHERE SetNameID = " + BackupSet_Info.SetNameID + " AND [Extension] = '" + BackupSet_Info.Next_Extension.Replace("/", "").Replace("'", "''") + "'";

                    log.WriteLog("ResumeLast_ScannedFileSize() --> Get Exception Count Query : " + sQuery_ExceptionCount.ToString(), LOG3, SESSION_LOG, "");
                    oDT_Audit = RBScanningDAL.get_Data(sQuery_ExceptionCount, "BackupAuditLog");
                    log.WriteLog("ResumeLast_ScannedFileSize() --> Get Exception Count : " + oDT_Audit.Rows.Count.ToString(), LOG3, SESSION_LOG, "");

                    if (oDT_Audit != null && oDT_Audit.Rows.Count > 0)
                    {
                        // Each BackupAuditLog row counts as one file not transferred; with no
                        // rows, FilesNotTransferred keeps its prior value.
                        objTransfer.FilesNotTransferred = oDT_Audit.Rows.Count;
                    }

                    try
                    {
                        oDT_Audit.Dispose();
                    }
                    catch (Exception)
                    { }
                }
                catch (Exception ex_1)
                {
                    log.WriteLog("ResumeLast_ScannedFileSize() --> Get Exception Count Error : " + ex_1.ToString(), LOG0, SESSION_LOG, "");
                }

                #endregion Get Transfer Audit Counts

                // Files logged as not transferred are added, so they are part of the scanned count
                // too.
                Counter.Files_Inserted += Convert.ToInt32(objTransfer.FilesNotTransferred);

                #region create session_info file path

                // The session INI sits in the client path under a fixed name and is rewritten key
                // by key with the rebuilt totals. FilesNotTransferred and BytesNotTransferred come
                // from intErrorCount and lngTraErrOrigSize, which this method does not set.
                INIFile objClient = new INIFile(AppendBS(gsClientPath) + "%session$info.ini");
                objClient.IniWriteValue("Session", "SetID", BackupSet_Info.SetNameID.ToString());
                objClient.IniWriteValue("Session", "SetName", BackupSet_Info.BackupSetName.ToString());
                objClient.IniWriteValue("Session", "Ext", BackupSet_Info.Next_Extension.Replace("/", ""));
                objClient.IniWriteValue("Session", "RcdID", iHostID.ToString());
                objClient.IniWriteValue("Session", "BackupType", BackupSet_Info.BackupType.ToString());

                objClient.IniWriteValue("Session", "Window", Sch_Prop.Window.ToString());
                objClient.IniWriteValue("Session", "BLocation", Sch_Prop.BackupLocation.ToString());
                objClient.IniWriteValue("Session", "CloudBackupLocation", Sch_Prop.CloudBackupLocation.ToString());

                objClient.IniWriteValue("Session", "FilesTransferred", intTotalFilesTransferred.ToString());
                objClient.IniWriteValue("Session", "BytesTransferred", lngTraTotOrigSize.ToString());
                objClient.IniWriteValue("Session", "FilesNotTransferred", intErrorCount.ToString());
                objClient.IniWriteValue("Session", "BytesNotTransferred", lngTraErrOrigSize.ToString());

                objClient.IniWriteValue("Session", "FilesPrepared", objPrepSet.FilesPrepared.ToString());
                objClient.IniWriteValue("Session", "BytesPrepared", objPrepSet.BA_BytesPrepared.ToString());
                // BytesNotPrepared is written empty and WarnCount as 0, while both compressed byte
                // keys receive lngTraTotPrepSize.
                objClient.IniWriteValue("Session", "BytesNotPrepared", "");

                objClient.IniWriteValue("Session", "CompBytesTransferred", lngTraTotPrepSize.ToString());
                objClient.IniWriteValue("Session", "CompBytesPrepared", lngTraTotPrepSize.ToString());
                objClient.IniWriteValue("Session", "ExcpCount", intExceptionCount.ToString());
                objClient.IniWriteValue("Session", "WarnCount", "0");

                #endregion create session_info file path

                log.WriteLog("ResumeLast_ScannedFileSize() : Scanned Total Number Of Files: " + ToFormattedThousands(Counter.Files_Inserted.ToString()), LOG0, SESSION_LOG, "S");
                log.WriteLog("ResumeLast_ScannedFileSize() : Scanned Total File Size: " + SizeSuffix(Convert.ToInt64(Counter.Bytes_Inserted.ToString())), LOG0, SESSION_LOG, "S");

                log.WriteLog("ResumeLast_ScannedFileSize() : Total Number Of Files Prepared: " + ToFormattedThousands(objPrepSet.FilesPrepared.ToString()), LOG0, SESSION_LOG, "S");
                log.WriteLog("ResumeLast_ScannedFileSize() : Total File Size Prepared: " + SizeSuffix(Convert.ToInt64(objPrepSet.BA_BytesPrepared.ToString())), LOG0, SESSION_LOG, "S");

                log.WriteLog("ResumeLast_ScannedFileSize() : Total Number Of Files Transferred: " + ToFormattedThousands(intTotalFilesTransferred.ToString()), LOG0, SESSION_LOG, "S");
                log.WriteLog("ResumeLast_ScannedFileSize() : Total Number Of Bytes Transferred: " + SizeSuffix(Convert.ToInt64(lngTraTotOrigSize.ToString())), LOG0, SESSION_LOG, "S");
            }
            catch (Exception ex)
            {
                // An exception not handled by an inner block ends the rebuild here, so counters
                // set before the failure keep their new values and later ones keep their old
                // values.
                log.WriteLog("Error(ResumeLast_ScannedFileSize.) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "");
            }
        }

        #endregion Resume Session

        /// <summary>
        /// Compacts the Access file Path plus Database in place. The file is copied to
        /// CompactDB\backup_temp.mdb under Path, DAO compacts that copy into a file of the same
        /// name in the user's temp folder, and the result is copied back over the original. The
        /// original is overwritten only when the compacted file exists, so a failed compaction
        /// leaves it as it was.
        /// </summary>
        private void fCompactTheDatabase_MDB(string Path, string Database)
        {
            // Outside the English US culture the label text is read from the culture INI, with the
            // English text as the default when the key is missing.
            if (RKey.strCulture != "English US")
            {
                StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt11", "Compacting database") + "...";
                lblProgress.Text = ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt11", "Compacting database") + "...";
            }
            else
            {
                StatuslblBackup.Text = "Compacting database...";
                lblProgress.Text = "Compacting database...";
            }

            // Path is normalized before it is joined with the file and folder names below.
            Path = AppendBS(Path);
            string ToDBstring = Path + Database;
            string CompactPath = Path + AppendBS("CompactDB");
            if (!Directory.Exists(CompactPath))
            {
                Directory.CreateDirectory(CompactPath);
            }

            CompactPath = AppendBS(CompactPath) + "backup_temp.mdb";

            string FromDBstring = System.IO.Path.GetTempPath();
            FromDBstring = AppendBS(FromDBstring) + Database;

            //Delete Files if Exists....
            if (File.Exists(CompactPath))
            {
                // DAO's CompactDatabase will not write over an existing destination, and a stale
                // temp file would otherwise be copied over the database at the check below, so
                // both leftovers are removed first. These deletes and the folder creation run
                // outside the try, so their exceptions reach the caller.
                File.Delete(CompactPath);
            }

            if (File.Exists(FromDBstring))
            {
                File.Delete(FromDBstring);
            }

            try
            {
                if (File.Exists(Path + Database))
                {
                    DAO.DBEngine jro = new DAO.DBEngine();
                    // Compaction reads the copy, not the live file, so the original is not touched
                    // until the final copy-back.
                    File.Copy(ToDBstring, CompactPath, true);
                    jro.CompactDatabase(CompactPath, FromDBstring);
                }

                // Only a compaction that produced output leads to the copy-back; the copy in
                // CompactDB stays in place until the next call deletes it.
                if (File.Exists(FromDBstring))
                {
                    File.Copy(FromDBstring, ToDBstring, true);
                }

                if (File.Exists(FromDBstring))
                {
                    File.Delete(FromDBstring);
                }
            }
            catch (Exception ex)
            {
                // Errors during copy or compaction are logged and not rethrown.
                log.WriteLog("Error in CompactTheDatabase_MDB(). Err --- " + ex.Message.ToString(), LOG0, SESSION_LOG, "");
            }
        }

        /// <summary>
        /// routine for shrinking the Log File
        /// This works for SQL2000, SQL2005 and
        /// above
        /// </summary>
        /// <param name="InputServer">Servername</param>
        /// <param name="InputDatabase">Database</param>
        /// <param name="InputUserID">User-name</param>
        /// <param name="InputPassword">Password</param>
        ///
        public void ShrinkLog(String InputServer, String InputDatabase, String InputUserID, String InputPassword)
        {
            // The arguments are held in locals. errFlag blocks the shrink when the server or
            // database name is empty, and isWINLogin switches to Windows authentication when the
            // user name is empty.
            string svrName = null;
            string dbName = null;
            string uname = null;
            string pwd = null;
            SqlConnection myConnection = null;
            SqlCommand myCommand = null;
            string connString = null;
            string logConnString = null;
            bool errFlag = false;
            bool isWINLogin = false;

            log.WriteLog("Calling ShrinkLog()...", LOG3, SESSION_LOG, "T");

            isWINLogin = false;
            errFlag = false;
            string ShrinkLog_Query = "";

            svrName = InputServer;
            dbName = InputDatabase;
            uname = InputUserID;
            pwd = InputPassword;

            log.WriteLog("ShrinkLog(). --> STEP 1.", LOG3, SESSION_LOG, "T");
            // check if the server name is supplied
            if (svrName.ToString() == "")
            {
                log.WriteLog("Must Provide Servername", LOG0, SESSION_LOG, "");
                errFlag = true;
            }

            log.WriteLog("ShrinkLog(). --> STEP 2.", LOG3, SESSION_LOG, "T");
            //check if the database is supplied
            if (dbName.ToString() == "")
            {
                log.WriteLog("Must Provide Database", LOG0, SESSION_LOG, "");
                errFlag = true;
            }

            log.WriteLog("ShrinkLog(). --> STEP 3.", LOG3, SESSION_LOG, "T");
            //check if Username is supplied
            if (uname == "")
            {
                log.WriteLog("ShrinkLog(). --> STEP 3.1.", LOG3, SESSION_LOG, "T");
                isWINLogin = true;
                log.WriteLog("ShrinkLog(). --> STEP 3.2.", LOG3, SESSION_LOG, "T");
            }

            //if error encountered do not proceed
            log.WriteLog("ShrinkLog(). --> STEP 4.", LOG3, SESSION_LOG, "T");
            // When either check failed, the method only logs and returns without connecting.
            if (errFlag == false)
            {
                log.WriteLog("ShrinkLog(). --> STEP 5.", LOG3, SESSION_LOG, "T");

                // Connection string
                if (isWINLogin == false)
                {
                    // For a SQL Server login the real password goes into connString, while
                    // logConnString masks it for the log line below.
                    connString = "Data Source=" + svrName.ToString() + ";Database=" + dbName.ToString() + ";UID=" + uname.ToString() + ";Pwd=" + pwd.ToString();
                    logConnString = "Data Source=" + svrName.ToString() + ";Database=" + dbName.ToString() + ";UID=" + uname.ToString() + ";Pwd=*****";
                }
                else
                {
                    // With no user name, Integrated Security=SSPI makes the connection use the
                    // Windows account of the running process.
                    connString = "Data Source=" + svrName.ToString() + ";Database=" + dbName.ToString() + ";Integrated Security=SSPI";
                    logConnString = connString;
                }
                log.WriteLog("ShrinkLog(). --> ConnectionString : " + logConnString, LOG3, SESSION_LOG, "T");

                // Initiate connection
                myConnection = new SqlConnection(connString);

                // Open the connection
                try
                {
                    myConnection.Open();
                    log.WriteLog("ShrinkLog(). --> Connection Opened.", LOG3, SESSION_LOG, "T");
                }
                catch (Exception ex)
                {
                    // A failed Open is logged and the exception is not rethrown, so the caller
                    // carries on.
                    log.WriteLog("Excp(ShrinkLog()). --> Ex : " + ex.Message.ToString(), LOG3, SESSION_LOG, "T");
                    return; //after shrink database transfer progress screen was closing.So Changed From Exit Sub To Return.
                }

                // The batch issues a CHECKPOINT and captures DBCC SQLPERF(LOGSPACE) for every
                // database into @tblLogUsage. It then keeps only the LOG-type files of the
                // database named by @dbName, computing used space as LogSize times
                // PercentLogSpaceUsed / 100.
                ShrinkLog_Query = " SET NOCOUNT ON;  checkpoint  DECLARE @tblLogUsage TABLE(          DatabaseName NVARCHAR(255),          LogSize FLOAT,          PercentLogSpaceUsed FLOAT,          [Status] BIT ) DECLARE @filesToShrink TABLE(          LogId INT IDENTITY(1, 1),          DatabaseName NVARCHAR(255),          LogSize FLOAT,          SpaceUsed FLOAT,          LogFileName NVARCHAR(255)) ";
                ShrinkLog_Query = ShrinkLog_Query + " DECLARE @sql NVARCHAR(MAX) , @databaseName NVARCHAR(255) , @logFileName NVARCHAR(255)  ";
                ShrinkLog_Query = ShrinkLog_Query + " DECLARE @spaceUsed FLOAT, @currentLogId INT, @totalLogs INT, @error INT ";
                ShrinkLog_Query = ShrinkLog_Query + " SET @sql = '' SET @currentLogId = 0 ";
                ShrinkLog_Query = ShrinkLog_Query + " INSERT INTO @tblLogUsage ";
                ShrinkLog_Query = ShrinkLog_Query + " EXEC ('DBCC SQLPERF(LOGSPACE) WITH NO_INFOMSGS') ";
                ShrinkLog_Query = ShrinkLog_Query + " INSERT INTO @filesToShrink( ";
                ShrinkLog_Query = ShrinkLog_Query + " databaseName, ";
                ShrinkLog_Query = ShrinkLog_Query + " LogFilename, ";
                ShrinkLog_Query = ShrinkLog_Query + " LogSize, ";
                ShrinkLog_Query = ShrinkLog_Query + " SpaceUsed) ";
                ShrinkLog_Query = ShrinkLog_Query + " SELECT ";
                ShrinkLog_Query = ShrinkLog_Query + " d.name, ";
                ShrinkLog_Query = ShrinkLog_Query + " f.name, ";
                ShrinkLog_Query = ShrinkLog_Query + " LogSize, ";
                ShrinkLog_Query = ShrinkLog_Query + " (LogSize * (PercentLogSpaceUsed / 100)) AS SpaceUsed ";
                ShrinkLog_Query = ShrinkLog_Query + " FROM sys.master_files f ";
                ShrinkLog_Query = ShrinkLog_Query + " JOIN sys.databases d ON f.database_id = d.database_id ";
                ShrinkLog_Query = ShrinkLog_Query + " JOIN @tblLogUsage u ON u.DatabaseName = d.[name] ";
                ShrinkLog_Query = ShrinkLog_Query + " WHERE f.type_desc = N'LOG' ";
                ShrinkLog_Query = ShrinkLog_Query + " AND d.[name] IN (@dbName)";
                // The loop walks @filesToShrink by LogId. The identity column starts at 1 and
                // steps by 1, so after n passes @currentLogId equals @totalLogs and the loop
                // stops; zero matching files means no passes.
                ShrinkLog_Query = ShrinkLog_Query + " SELECT @totalLogs = COUNT(LogId) FROM @filesToShrink ";
                ShrinkLog_Query = ShrinkLog_Query + " WHILE @currentLogId < @totalLogs ";
                ShrinkLog_Query = ShrinkLog_Query + " BEGIN  ";
                ShrinkLog_Query = ShrinkLog_Query + "     SELECT TOP 1  ";
                ShrinkLog_Query = ShrinkLog_Query + "     @currentLogId = LogId, ";
                ShrinkLog_Query = ShrinkLog_Query + "     @logFileName = LogFileName, ";
                ShrinkLog_Query = ShrinkLog_Query + "     @spaceUsed = SpaceUsed, ";
                ShrinkLog_Query = ShrinkLog_Query + "     @databaseName = DatabaseName  ";
                ShrinkLog_Query = ShrinkLog_Query + "     FROM @filesToShrink ";
                ShrinkLog_Query = ShrinkLog_Query + "     WHERE Logid > @currentLogId ";
                // Each pass appends a USE of that database followed by DBCC SHRINKFILE on the log
                // file, because SHRINKFILE acts on files of the current database. The target is
                // the used space rounded up: a 500 MB log at 12.3% used gives 61.5, so it is
                // shrunk to 62.
                ShrinkLog_Query = ShrinkLog_Query + "     SET @sql = @sql + N'USE ' + @databaseName + '";
                ShrinkLog_Query = ShrinkLog_Query + "          DBCC SHRINKFILE (''' + @logFileName + ''', ' + ";
                ShrinkLog_Query = ShrinkLog_Query + "     CAST(CEILING(@spaceUsed) AS VARCHAR(10)) + ') WITH NO_INFOMSGS;' ";
                ShrinkLog_Query = ShrinkLog_Query + " End ";
                // All collected statements run together in one sp_executesql call; with no
                // matching log files @sql stays empty and nothing is shrunk.
                ShrinkLog_Query = ShrinkLog_Query + " EXEC sp_executesql @sql ";

                myCommand = new SqlCommand(ShrinkLog_Query, myConnection);
                // The database name is passed as a parameter rather than concatenated into the
                // batch, and it fills the IN (@dbName) filter.
                myCommand.Parameters.AddWithValue("@dbName", dbName.ToString());

                try
                {
                    // A failure is logged and returns in the same way as an Open failure.
                    myCommand.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    log.WriteLog("Excp(ShrinkLog()). --> Ex. : " + ex.Message.ToString(), LOG3, SESSION_LOG, "T");
                    return; //after shrink database transfer progress screen was closing.So Changed From Exit Sub To Return.
                }

                myConnection.Close();

                log.WriteLog("ShrinkLog(). --> End of shrink database  : " + dbName.ToString(), LOG3, SESSION_LOG, "T");
            }
        }

        /// <summary>
        /// creates the database for temporarily storing
        /// database names which are shifted during the
        /// FREQUENT BACKUP or NORMAL (Sync) Backup.
        /// </summary>
        private void gen_DBTemp()
        {
            string sDBName = "";
            try
            {
                log.WriteLog("Calling gen_DBTemp()..", LOG2, SESSION_LOG, "S");

                // Each set and extension gets its own copy in DBConn.DBTempPath: SetNameID 7 with
                // extension X gives DBTemp_7_X.mdb.
                sDBName = "DBTemp_" + BackupSet_Info.SetNameID + "_" + BackupSet_Info.Next_Extension + ".mdb";

                try
                {
                    log.WriteLog("DBConn.DBTempPath - " + DBConn.DBTempPath, LOG3, SESSION_LOG, "S");
                    log.WriteLog("sDBName - " + sDBName, LOG3, SESSION_LOG, "");

                    // A leftover copy from an earlier run is deleted so the copy below starts from
                    // the template. The delete and the copy each have their own try, so one
                    // failing does not skip the other.
                    if (File.Exists(AppendBS(DBConn.DBTempPath) + sDBName))
                    {
                        log.WriteLog("DELE(gDBT) - " + sDBName, LOG3, SESSION_LOG, "");
                        File.Delete(AppendBS(DBConn.DBTempPath) + sDBName);
                    }
                }
                catch (Exception ex_1)
                {
                    log.WriteLog("Excp 1.1 - " + ex_1.ToString(), LOG3, SESSION_LOG, "S");
                }

                try
                {
                    log.WriteLog("DBConn.DBTempName - " + DBConn.DBTempName, LOG3, SESSION_LOG, "S");

                    // File.Copy without overwrite throws if the target still exists, for instance
                    // after a failed delete; the old file is then kept and still passes the
                    // existence check below.
                    File.Copy(AppendBS(DBConn.DBTempPath) + DBConn.DBTempName,
                        AppendBS(DBConn.DBTempPath) + sDBName);
                }
                catch (Exception ex_1)
                {
                    log.WriteLog("Excp 1.2 - " + ex_1.ToString(), LOG3, SESSION_LOG, "S");
                }

                // ConnString_DBTemp is what Append_DBTemp opens, and an empty value marks the temp
                // database as unavailable.
                if (File.Exists(AppendBS(DBConn.DBTempPath) + sDBName))
                {
                    DBConn.ConnString_DBTemp = "Provider=Microsoft.Jet.Oledb.4.0; Data Source=" +
                                    AppendBS(DBConn.DBTempPath) + sDBName + "; Mode=16";
                }
                else
                {
                    log.WriteLog("DBTemp file not exists - " + AppendBS(DBConn.DBTempPath) + sDBName, LOG0, SESSION_LOG, "S");
                    DBConn.ConnString_DBTemp = "";
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(gen_DBTemp) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "S");
                // Any other failure also clears the connection string.
                DBConn.ConnString_DBTemp = "";
            }
        }

        /// <summary>
        /// Records the given database name in the DBNames table
        /// of the DBTemp database.
        /// </summary>
        /// <param name="sDBName"></param>
        private void Append_DBTemp(string sDBName)
        {
            // cnt_1 counts retries for the placed-in-a-state message and cnt_2 those for the
            // locked message, each capped at MDB_RETRY_COUNT; with a cap of 3, one call makes at
            // most 7 attempts. Both counters are declared before the label so they survive each
            // goto.
            int cnt_1 = 0;
            int cnt_2 = 0;

            // Jumping back here starts the whole attempt again with a new connection; leaving the
            // using blocks by goto runs their Dispose and the finally below first.
            retry_1:

            try
            {
                log.WriteLog("Calling Append_DBTemp()..", LOG2, SESSION_LOG, "S");

                // An empty ConnString_DBTemp, as left by gen_DBTemp on failure, makes Open throw,
                // and the error lands in the outermost catch.
                using (OleDbConnection DBTempDSN = new OleDbConnection(DBConn.ConnString_DBTemp))
                {
                    DBTempDSN.Open();

                    // OLE DB binds parameters by position, not by name, so the AddWithValue calls
                    // must stay in the same order as the column list.
                    string sqlInsertQry = "INSERT INTO [DBNames](DBName, DateStamp, SetNameID, Extension, RecordsCount, [Status])" +
                        "  VALUES (@DBName, @DateStamp, @SetNameID, @Extension, @RecordsCount, @Status)";

                    try
                    {
                        using (OleDbCommand sqlInsertCmd = new OleDbCommand(sqlInsertQry, DBTempDSN))
                        {
                            try
                            {
                                // The trimmed name is both stored and kept as
                                // DBConn.DBTemp_CurrentDBName. DateStamp is the local time in
                                // string form, and each record starts with a count of 0 and status
                                // 0.
                                sqlInsertCmd.Parameters.AddWithValue("@DBName", sDBName.Trim());
                                sqlInsertCmd.Parameters.AddWithValue("@DateStamp", DateTime.Now.ToString());
                                sqlInsertCmd.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                                sqlInsertCmd.Parameters.AddWithValue("@Extension", BackupSet_Info.Next_Extension);
                                sqlInsertCmd.Parameters.AddWithValue("@RecordsCount", 0);
                                sqlInsertCmd.Parameters.AddWithValue("@Status", "0");

                                sqlInsertCmd.ExecuteNonQuery();

                                // The current DBTemp name changes only after the insert succeeds.
                                DBConn.DBTemp_CurrentDBName = sDBName.Trim();
                                log.WriteLog("DBName Added - " + sDBName, LOG2, SESSION_LOG, "S");
                            }
                            catch (Exception ex_1)
                            {
                                // Errors are matched by their lowercased message text. Both
                                // retryable messages sleep MDB_DELAY and restart; once their cap
                                // is reached they are only logged.
                                if (ex_1.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                {
                                    if (cnt_1 < MDB_RETRY_COUNT)
                                    {
                                        Thread.Sleep(MDB_DELAY);
                                        cnt_1++;
                                        goto retry_1;
                                    }
                                    else
                                        log.WriteLog("Excp(Append_DBTemp(DB)) - " + ex_1.ToString(), LOG0, BACKUP_LOG, "S");
                                }

                                if (ex_1.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    if (cnt_2 < MDB_RETRY_COUNT)
                                    {
                                        Thread.Sleep(MDB_DELAY);
                                        cnt_2++;
                                        goto retry_1;
                                    }
                                    else
                                        log.WriteLog("Excp(Append_DBTemp(DB)) - " + ex_1.ToString(), LOG0, BACKUP_LOG, "S");
                                }

                                // Resource, unspecified and locked errors are copied into
                                // sScan_DBError and written to the session info. A locked error
                                // reaches this point only after its retries are used up, because
                                // the retry jumps away earlier.
                                if (ex_1.Message.ToString().ToLower().Contains("system resource exceeded") || ex_1.Message.ToString().ToLower().Contains("unspecified error")
                                    || ex_1.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    sScan_DBError = ex_1.Message.ToString();
                                    WriteBackupErrorinSessioninfo(sScan_DBError);
                                }

                                // After logging, the method ends without rethrowing, and no row is
                                // added.
                                log.WriteLog("Excp(Append_DBTemp) => " + ex_1.Message.ToString(), LOG0, BACKUP_LOG, "S");
                            }

                            sqlInsertCmd.Dispose();
                        }
                    }
                    catch (Exception ex_2)
                    {
                        // This catch sees errors from creating or disposing the command, since the
                        // inner catch already handles those from the parameters and
                        // ExecuteNonQuery; it applies the same retry and reporting rules.
                        if (ex_2.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                        {
                            if (cnt_1 < MDB_RETRY_COUNT)
                            {
                                Thread.Sleep(MDB_DELAY);
                                cnt_1++;
                                goto retry_1;
                            }
                            else
                                log.WriteLog("Excp(Append_DBTemp(DB)) - " + ex_2.ToString(), LOG0, BACKUP_LOG, "S");
                        }

                        if (ex_2.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            if (cnt_2 < MDB_RETRY_COUNT)
                            {
                                Thread.Sleep(MDB_DELAY);
                                cnt_2++;
                                goto retry_1;
                            }
                            else
                                log.WriteLog("Excp(Append_DBTemp(DB)) - " + ex_2.ToString(), LOG0, BACKUP_LOG, "S");
                        }

                        if (ex_2.Message.ToString().ToLower().Contains("system resource exceeded") || ex_2.Message.ToString().ToLower().Contains("unspecified error")
                            || ex_2.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            sScan_DBError = ex_2.Message.ToString();
                            WriteBackupErrorinSessioninfo(sScan_DBError);
                        }

                        log.WriteLog("Excp(Append_DBTemp(command)) => " + ex_2.Message.ToString(), LOG0, BACKUP_LOG, "S");
                    }
                    finally
                    {
                        // This runs before any retry jump from the catch above as well as on a
                        // normal exit.
                        DBTempDSN.Close();
                        DBTempDSN.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                // Open failures arrive here. Only the placed-in-a-state message is retried at this
                // level, so a locked message from Open is reported and logged without a retry.
                if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                {
                    if (cnt_1 < MDB_RETRY_COUNT)
                    {
                        Thread.Sleep(MDB_DELAY);
                        cnt_1++;
                        goto retry_1;
                    }
                    else
                        log.WriteLog("Excp(Append_DBTemp(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                }

                if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error")
                    || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                    sScan_DBError = ex.Message.ToString();
                    WriteBackupErrorinSessioninfo(sScan_DBError);
                }

                log.WriteLog("Excp(Append_DBTemp) => " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
            }
        }
    }
}
