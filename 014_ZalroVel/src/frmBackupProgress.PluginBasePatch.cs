/*
 * Copies single files into a temporary store under DRATEREL_TEMPPATH and records each copy in the
 * catalog, either as a full base (Patch 1) or as a delta patch (Patch 2). The methods share the
 * form-level objBitBkup record. get_BasePatch_Values replaces it and loads the newest PatchCount,
 * CatalogID and BasePatchName for a file. The delta paths read those values to name the patch,
 * then overwrite the record's fields before appending it. Each copy routine applies
 * LimitExceeded_Filters and the per-session size quota, then writes either through
 * Append_Catalog_BB_Plugins_SQLTDB and Update_BTemp_Table or through Append_Catalog_BB_Plugins and
 * set_Patch_Entry. In its finally block each routine moves BackupSet_Info.Next_SubFolder on via
 * IncrementFolder when that subfolder holds exactly intScanSize files.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Security.AccessControl;
using Microsoft.Win32;
using System.Net.NetworkInformation;
using System.Linq;
using System.Management;
using System.ServiceProcess;
using System.Security.Principal;
using System.Threading;
using RBCommon;
using ScanLibrary;
using RBSyncPurge;
using Xceed.FileSystem;

namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        /// <summary>
        /// Loads the newest Patch entry of the current backup set for one file into a new
        /// objBitBkup, taking its PatchCount, CatalogID and BasePatchName. When there is no match
        /// or any error occurs, those fields keep the DrateRel defaults and nothing is thrown.
        /// </summary>
        private void get_BasePatch_Values(String sFilepath)
        {
            try
            {
                log.WriteLog("Caling get_BasePatch_Values()...", LOG3, SESSION_LOG, "S");
                Delimon.Win32.IO.FileInfo f = new Delimon.Win32.IO.FileInfo(sFilepath);
                // objBitBkup is replaced here, so no field from a previous file carries over; only
                // the three columns read further down are filled from the database.
                objBitBkup = new DrateRel();
                String sQuery = "";
                // LPathID picks the query shape. Above zero, the Patch row is matched either
                // through the LongPaths256 folder-plus-file join or by its own FileName, both
                // compared with objBitBkup.FileName. Otherwise only Patch.FileName is compared,
                // with the full path of f.
                if (objBitBkup.LPathID > 0)
                {
                    if (DBConn.DB_Type == (int)DBType.MSSQL) //MSSQL
                    {
                        // MSSQL form: the joins are nested in parentheses and the literals carry
                        // no N prefix. Quotes in the name are doubled so it stays inside the
                        // literal; O'Neil.doc becomes O''Neil.doc. TOP 1 with ORDER BY CatalogID
                        // DESC keeps only the highest CatalogID, so of rows 12, 40 and 37 the row
                        // with 40 is read. Rows with CatalogID zero or below are excluded.
                        sQuery = "SELECT Top 1 P.SetNameID, P.CatalogID, P.[FileName], P.BasePatchName, P.PatchCount, P.PatchStatus " +
                                  " FROM (([Patch] P " +
                                 " LEFT JOIN [Catalog] C ON C.[FileName] = P.[FileName] AND P.CatalogID = C.ID) " +
                                 " LEFT JOIN LongPaths256 L ON L.SetNameID = C.SetNameID AND L.Extension = C.Extension AND C.LPathID = L.LPathID) " +
                                 " WHERE (C.SetNameID = " + BackupSet_Info.SetNameID + 
                                 " AND ((L.SourceFolder + '\\' + L.SourceFile) = '" + objBitBkup.FileName.Replace("'", "''") + "' OR P.[Filename] = '" + objBitBkup.FileName.Replace("'", "''") +
                                 "') AND P.CatalogID > 0) " +
                                 " ORDER BY CatalogID DESC";
                    }
                    else
                    {
                        // Same lookup for the other database type, with unnested LEFT OUTER JOINs
                        // and N-prefixed literals for the name. The quote doubling and the
                        // ordering are the same.
                        sQuery = "SELECT TOP 1 P.SetNameID, P.CatalogID, P.[FileName], P.BasePatchName, P.PatchCount, P.PatchStatus " +
                                 " FROM [Patch] P " +
                                 " LEFT OUTER JOIN [Catalog] C ON C.[FileName] = P.[FileName] AND P.CatalogID = C.ID " +
                                 " LEFT OUTER JOIN LongPaths256 L ON L.SetNameID = C.SetNameID AND L.Extension = C.Extension AND C.LPathID = L.LPathID " +
                                 " WHERE (C.SetNameID = " + BackupSet_Info.SetNameID +
                                 " AND ((L.SourceFolder + '\\' + L.SourceFile) = N'" + objBitBkup.FileName.Replace("'", "''") + "' OR P.[Filename] = N'" + objBitBkup.FileName.Replace("'", "''") +
                                 "') AND P.CatalogID > 0) " +
                                 " ORDER BY CatalogID DESC";
                    }
                }
                else
                {
                    // Without a long path only the Patch table is searched, by SetNameID and the
                    // exact full path of f, again taking the row with the highest CatalogID.
                    if (DBConn.DB_Type == (int)DBType.MSSQL) //MSSQL
                        sQuery = "SELECT TOP 1 * FROM [Patch] WHERE CatalogID > 0 AND SetNameID = " + BackupSet_Info.SetNameID + " AND CatalogID > 0 AND [FileName] = '" + f.FullName.Replace("'", "''") + "' ORDER BY CatalogID DESC";
                    else
                        sQuery = "SELECT TOP 1 * FROM [Patch] WHERE CatalogID > 0 AND SetNameID = " + BackupSet_Info.SetNameID + " AND CatalogID > 0 AND [FileName] = N'" + f.FullName.Replace("'", "''") + "' ORDER BY CatalogID DESC";
                }
                log.WriteLog("QUERY - " + sQuery, LOG3, SESSION_LOG, "S");
                DataTable DT = new DataTable();

                DT = RBScanningDAL.get_Data(sQuery, "Patch");
                if (DT != null) {
                    if (DT.Rows.Count > 0)
                    {
                        // Only the first row is read, which the ORDER BY makes the one with the
                        // highest CatalogID.
                        objBitBkup.PatchCount = Convert.ToInt64((DT.Rows[0]["PatchCount"]) ?? 0);
                        objBitBkup.CatalogID = Convert.ToInt64((DT.Rows[0]["CatalogID"]) ?? 0);
                        objBitBkup.BasePatchName = Convert.ToString((DT.Rows[0]["BasePatchName"]) ?? "");
                    }
                }
                try
                {
                    // If get_Data returned null, this call throws a NullReferenceException. The
                    // catch below absorbs it because its message contains none of the three
                    // phrases.
                    DT.Dispose();
                }
                catch (Exception Exc)
                {
                   // Messages are lower-cased and tested for three phrases. Only a match is stored
                   // in sScan_DBError and written to the session info; any other exception from
                   // Dispose is dropped without a log.
                   if (Exc.Message.ToString().ToLower().Contains("system resource exceeded")
                       || Exc.Message.ToString().ToLower().Contains("unspecified error")
                       || Exc.Message.ToString().ToLower().Contains("could not update; currently locked"))
                    {
                        sScan_DBError = Exc.Message.ToString();
                        WriteBackupErrorinSessioninfo(sScan_DBError);
                    }
                }
            }
            catch (Exception Exc)
            {
                // Same phrase test as the inner catch. Unlike that catch, every exception here is
                // also written to the session log, whether it matched or not.
                if (Exc.Message.ToString().ToLower().Contains("system resource exceeded")
                       || Exc.Message.ToString().ToLower().Contains("unspecified error")
                       || Exc.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                    sScan_DBError = Exc.Message.ToString();
                    WriteBackupErrorinSessioninfo(sScan_DBError);
                }
                log.WriteLog("Excp(get_BasePatch_Values) - " + Exc.Message.ToString(), LOG3, SESSION_LOG, "S");
            }
        }
        /// <summary>
        /// Copies f into the temp store through FileCopyThread, waiting on ThreadStatus. It fills
        /// objBitBkup as a full base when bIsFullBackup is true and as a delta otherwise. It then
        /// catalogs the copy subject to the filters and the session quota. Errors are logged, never
        /// thrown.
        /// </summary>
        private void Do_BasePatch_Conversion(Delimon.Win32.IO.FileInfo f, bool bIsFullBackup, int iType)
        {
            GenerateStoreName objGS = new GenerateStoreName();
            // iPhase is only written to the debug log. The last phase logged shows how far a copy
            // got before it stalled or failed.
            int iPhase = 0;
            try
            {
                log.WriteLog("Calling Do_BasePatch_Conversion()...", LOG3, SESSION_LOG, "S");
                // A full backup gets a new base name. A delta gets a patch name built from the
                // PatchCount already in objBitBkup, before that count is incremented further down.
                // With PatchCount 3, the patch is named with 3 and the record is stored with 4.
                if (bIsFullBackup == true)
                    objBitBkup.BasePatchName = objGS.GenBaseFileName(f.FullName, BackupSet_Info.Next_SubFolder, f.Length, false);
                else
                    objBitBkup.PatchName = objGS.GenTargetFileName(f.FullName, objBitBkup.PatchCount, BackupSet_Info.Next_SubFolder, f.Length);
                

                // The empty catch keeps a failed truncation from stopping the copy. If the temp
                // path alone exceeded 248 chars, Substring would get a negative length and throw,
                // and the name would stay unchanged.
                try
                {
                    if (!string.IsNullOrEmpty(objBitBkup.BasePatchName))
                    {
                        // Keeps the temp path within 248 chars before the extension. With an
                        // 8-char temp root and a 260-char name (268 in total), the name becomes
                        // its first 240 chars plus ".rbb", so the full path is 252 chars. Only
                        // BasePatchName is truncated, never PatchName.
                        if ((AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName).Length > 248)
                        {
                            int iTempPathLength = AppendBS(DRATEREL_TEMPPATH).Length;
                            log.WriteLog("BasePatchName contains more than 248 chars - " + (AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName), LOG0, SESSION_LOG, "S");
                            objBitBkup.BasePatchName = objBitBkup.BasePatchName.Substring(0, 248 - iTempPathLength) + ".rbb";
                            log.WriteLog("BasePatchName(After truncate to 248 chars) - " + objBitBkup.BasePatchName, LOG0, SESSION_LOG, "S");
                        }
                    }
                }
                catch 
                {
                }

                if (!Directory.Exists(DRATEREL_TEMPPATH))
                {
                    Directory.CreateDirectory(DRATEREL_TEMPPATH);
                }
                iPhase = 1;
                log.WriteLog("DBC Phase - " + iPhase, LOG3, DEBUG_LOG, "S");

                String sTempFile = "";
                // Full backups copy into the base name and deltas into the patch name; sTempFile
                // is the single path used for every later size read, wait and filter check.
                if (bIsFullBackup == true)
                    sTempFile = AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName;
                else
                    sTempFile = AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName;
                               
                log.WriteLog("BasePatchName - " + sTempFile, LOG3, SESSION_LOG, "S");
                if (Directory.Exists(DRATEREL_TEMPPATH))
                {
                    // Next_SubFolder is created under the temp root; the finally block counts the
                    // files in this same folder.
                    if (!Directory.Exists(AppendBS(DRATEREL_TEMPPATH) + BackupSet_Info.Next_SubFolder))
                    {
                        Directory.CreateDirectory(AppendBS(DRATEREL_TEMPPATH) + BackupSet_Info.Next_SubFolder);
                    }

                    if (Directory.Exists(AppendBS(DRATEREL_TEMPPATH) + BackupSet_Info.Next_SubFolder))
                    {
                        try
                        {
                            iPhase = 2;
                            log.WriteLog("DBC - Phase - " + iPhase, LOG3, DEBUG_LOG, "S");
                            long fSize = 0;
                            fSize = f.Length;
                            log.WriteLog("fSize - " + fSize.ToString(), LOG3, SESSION_LOG, "S");
                            iPhase = 3;
                            log.WriteLog("DBC - Phase - " + iPhase, LOG3, DEBUG_LOG, "S");
                            // Any exception from the copy or the wait is swallowed here.
                            // Processing then goes on to fill the record from sTempFile.
                            try
                            {
                                String sFname = "";

                                sFname = f.FullName;

                                iPhase = 4;
                                log.WriteLog("DBC - Phase - " + iPhase, LOG3, DEBUG_LOG, "S");
                                // The end of the copy is detected through ThreadStatus in the loop
                                // below, not by this call returning.
                                FileCopyThread(sFname, sTempFile);
                                iPhase = 5;
                                log.WriteLog("DBC - Phase - " + iPhase, LOG3, DEBUG_LOG, "S");
                                // The loop polls once a second and refreshes the display through
                                // ShowStatus. It ends when ThreadStatus reads BBCompleted. Because
                                // it is a do-while, the VSS test runs once before the first sleep.
                                do
                                {
                                    iPhase = 6;
                                    log.WriteLog("DBC - Phase - " + iPhase, LOG3, DEBUG_LOG, "S");
                                    if (ThreadStatus == "VSS file")
                                    {
                                        // On a VSS file the wait ends at once and bIsVSSFile is
                                        // set. The steps below still run with whatever sTempFile
                                        // holds.
                                        bIsVSSFile = true;
                                        break;
                                    }
                                    else
                                    { 
                                        ShowStatus(); 
                                    }
                                    Thread.Sleep(1000);
                                }
                                while (ThreadStatus != "BBCompleted");
                            }
                            catch { }
                        }
                        catch (Exception ex)
                        {
                            // Reached only for failures outside the inner try, such as reading
                            // f.Length.
                            log.WriteLog("Copying file - " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
                        }
                    }
                }
                
                objBitBkup.FileName = f.FullName.ToString();
                objBitBkup.FileExt = f.Extension.ToString();
                // This first size read can come before the copy is complete. The size is read
                // again after the wait loop below, and that later value is the one checked and
                // cataloged.
                objBitBkup.FileSize = (new Delimon.Win32.IO.FileInfo(sTempFile)).Length;
               
                if (bIsFullBackup == true)
                    objBitBkup.Patch = 1;
                else
                    objBitBkup.Patch = 2;
               
        
                if (!bIsFullBackup)
                {
                    if (objBitBkup.FileSize == 0)
                        log.WriteLog("Patch file size is zero - " + AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName, LOG0, BACKUP_LOG, "S");

                    // FullPFolder is "/" plus the text before the first backslash of
                    // BasePatchName, for example "0007\report.rbb" gives "/0007". Without a
                    // backslash the first three characters are used, so "abcdef.rbb" gives "/abc".
                    // A shorter name makes Substring throw into the outer catch.
                    if(objBitBkup.BasePatchName.Contains("\\"))
                        objBitBkup.FullPFolder = "/" + objBitBkup.BasePatchName.Substring(0, objBitBkup.BasePatchName.IndexOf("\\"));
                    else
                        objBitBkup.FullPFolder = "/" + objBitBkup.BasePatchName.Substring(0, 3);
                }

                // A full base has no patch name and is filed under the fixed folder value Full.
                if (bIsFullBackup == true)
                {
                    objBitBkup.PatchName = "";
                    objBitBkup.FullPFolder = "Full";
                }
                objBitBkup.PatchResult = 0;
                objBitBkup.CatalogID = 0;

                // A full backup restarts PatchCount at 0 and each delta adds one, so a base
                // followed by three deltas ends at 3.
                if (!bIsFullBackup)
                    objBitBkup.PatchCount += 1;
                else
                    objBitBkup.PatchCount = 0;

                objBitBkup.PatchStatus = 0;

                // Polls each second until the copy is visible on disk. The method does not
                // continue until it is.
                while (!File.Exists(sTempFile))
                {
                    log.WriteLog("Copying file(wait)..." + sTempFile, LOG3, SESSION_LOG, "S");
                    Thread.Sleep(1000);
                }
                // This size is the one that drives the filters, the quota test and the catalog
                // entry.
                objBitBkup.FileSize = (new Delimon.Win32.IO.FileInfo(sTempFile)).Length;

                if (objBitBkup.FileSize == 0)
                    log.WriteLog("Base file size is zero - " + sTempFile, LOG0, BACKUP_LOG, "S");

                if (File.Exists(sTempFile))
                {
                    // When LimitExceeded_Filters returns true, nothing is cataloged and this
                    // method writes no log for the skip.
                    if (!LimitExceeded_Filters(sTempFile, objBitBkup.FileSize))
                    {
                        // The quota is only enforced once at least one file has been inserted and
                        // a quota is set. The first file of a session is always cataloged: a 150
                        // MB first file passes a 100 MB quota because Files_Inserted is still 0.
                        if (Counter.Files_Inserted > 0 && Sch_Prop.SizeLimitSessionQuota > 0)
                        {
                            // Once Bytes_Inserted has reached the quota no further file is added,
                            // but the 99 percent check below still runs.
                            if (Counter.Bytes_Inserted < (Sch_Prop.SizeLimitSessionQuota * 1024 * 1024))
                            {
                                // The quota is in megabytes. With a quota of 100 the limit is
                                // 104,857,600 bytes. If 104,000,000 bytes are already inserted, a
                                // 900,000-byte file totals 104,900,000, exceeds the limit and is
                                // skipped with a log line.
                                if ((objBitBkup.FileSize + Counter.Bytes_Inserted) <= (Sch_Prop.SizeLimitSessionQuota * 1024 * 1024))
                                {
                                    log.WriteLog("Base size - " + objBitBkup.FileSize.ToString(), LOG3, SESSION_LOG, "S");

                                    // For a delta, iType is overwritten with CatalogTypes.Delta
                                    // whatever the caller passed. Both append methods treat a
                                    // result of zero or less as failure, which is only logged.
                                    if (BackupSetUp_INI_Info.IsSQLTempDatabase == true)
                                    {
                                        if (!bIsFullBackup)
                                            iType = (int)CatalogTypes.Delta;

                                        if (Append_Catalog_BB_Plugins_SQLTDB(objBitBkup, iType) > 0)
                                        {
                                            Update_BTemp_Table();
                                        }
                                        else
                                        {
                                            log.WriteLog("Catalog & Patch table not updated properly.", LOG0, SESSION_LOG, "S");
                                        }
                                    }
                                    else
                                    {
                                        if (Append_Catalog_BB_Plugins(objBitBkup) > 0)
                                        {
                                            // set_Patch_Entry runs only after a successful append.
                                            // A full backup passes the caller's iType and a delta
                                            // passes CatalogTypes.Delta.
                                            if (bIsFullBackup)
                                            {
                                                set_Patch_Entry(objBitBkup, iType);
                                            }
                                            else
                                                set_Patch_Entry(objBitBkup, (int)CatalogTypes.Delta);
                                        }
                                        else
                                        {
                                            log.WriteLog("Catalog & Patch table not updated properly.", LOG0, SESSION_LOG, "S");
                                        }
                                    }

                                }
                                else
                                {
                                    log.WriteLog("SKIPPED(Session Quota Limt Exceeded) : File - " + f.FullName + ", Size - " + SizeSuffix(Convert.ToInt64(objBitBkup.FileSize)), LOG0, BACKUP_LOG, "S");
                                }
                            }
                            // Runs even when this file was skipped, so the flag can be raised by
                            // earlier inserts alone. It is checked only inside the quota branch.
                            if (Counter.Bytes_Inserted >= SessionQuotaLimit_99Percent)
                            {
                                log.WriteLog("Session Quota Limit reached 99 percent.", LOG0, BACKUP_LOG, "S");
                                bSessionQuotaLimitReached = true;
                            }
                        }
                        else
                        {
                            // With no active quota, or for the first file, the copy is cataloged
                            // without any size test, choosing the type inline in the same way.
                            log.WriteLog("Base size - " + objBitBkup.FileSize.ToString(), LOG3, SESSION_LOG, "S");

                            if (BackupSetUp_INI_Info.IsSQLTempDatabase == true)
                            {
                                if (Append_Catalog_BB_Plugins_SQLTDB(objBitBkup, bIsFullBackup ? iType : (int)CatalogTypes.Delta) > 0)
                                {
                                    Update_BTemp_Table();
                                }
                                else
                                {
                                    log.WriteLog("Catalog & Patch table not updated properly.", LOG0, SESSION_LOG, "S");
                                }
                            }
                            else
                            {
                                if (Append_Catalog_BB_Plugins(objBitBkup) > 0)
                                {
                                    set_Patch_Entry(objBitBkup, bIsFullBackup ? iType : (int)CatalogTypes.Delta);
                                }
                                else
                                {
                                    log.WriteLog("Catalog & Patch table not updated properly.", LOG0, SESSION_LOG, "S");
                                }
                            }
                        }
                    
                    }
                }
                else
                {
                    // Reached only if sTempFile vanishes after the wait loop has seen it.
                    log.WriteLog("File not exists - " + sTempFile, LOG0, BACKUP_LOG, "S");
                }
                return;
            }
            catch (Exception Exc)
            {
                // Failures are only logged. The caller gets no exception, and the finally block
                // still runs.
                log.WriteLog("Excp(Do_BasePatch_Conversion) - " + Exc.Message.ToString(), LOG3, SESSION_LOG, "S");
                return;
            }
            finally
            {
                // Counts every file under the current subfolder, recursively. Only an exact match
                // with intScanSize moves to the next subfolder. With intScanSize 500, the switch
                // happens right after the 500th file lands.
                if (Directory.GetFiles(AppendBS(DRATEREL_TEMPPATH) + BackupSet_Info.Next_SubFolder, "*", SearchOption.AllDirectories).Length == intScanSize)
                {
                    IncrementFolder(BackupSet_Info.Next_SubFolder, true);
                    log.WriteLog("Reset SubFolder - " + BackupSet_Info.Next_SubFolder.ToString(), LOG0, SESSION_LOG, "S");
                }
                // Clearing f affects only this method's parameter, not the caller's reference.
                f = null;
            }
        }
        /// <summary>
        /// Stores f as a full base by a direct Delimon File.Copy into the temp store. There is no
        /// ThreadStatus wait and no 248-char truncation. It sets the record's full-base fields,
        /// then catalogs the file with the caller's iType, subject to the same filters and quota.
        /// </summary>
        private void Do_Full_Routine_BB_Plugins(Delimon.Win32.IO.FileInfo f, int iType)
        {
            GenerateStoreName objGS = new GenerateStoreName();
            try
            {
                log.WriteLog("Calling Do_Full_Routine_BB_Plugins()...", LOG3, SESSION_LOG, "S");

                // With LPathID set, both the base name and the copy source come from LPFileName.
                // FileName below still records f.FullName.
                if (objBitBkup.LPathID == 0)
                    objBitBkup.BasePatchName = objGS.GenBaseFileName(f.FullName, BackupSet_Info.Next_SubFolder, f.Length, false);
                else
                    objBitBkup.BasePatchName = objGS.GenBaseFileName(objBitBkup.LPFileName, BackupSet_Info.Next_SubFolder, f.Length, false);

                if (!Directory.Exists(DRATEREL_TEMPPATH))
                {
                    Directory.CreateDirectory(DRATEREL_TEMPPATH);
                }
                if (Directory.Exists(DRATEREL_TEMPPATH))
                {
                    if (!Directory.Exists(AppendBS(DRATEREL_TEMPPATH) + BackupSet_Info.Next_SubFolder))
                    {
                        Directory.CreateDirectory(AppendBS(DRATEREL_TEMPPATH) + BackupSet_Info.Next_SubFolder);
                    }

                    if (Directory.Exists(AppendBS(DRATEREL_TEMPPATH) + BackupSet_Info.Next_SubFolder))
                    {
                        if (objBitBkup.LPathID == 0)
                            Delimon.Win32.IO.File.Copy(f.FullName, AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName, true);
                        else
                            Delimon.Win32.IO.File.Copy(objBitBkup.LPFileName, AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName, true);
                        
                        Thread.Sleep(1000);
                    }
                }
                log.WriteLog("BasePatchName - " + AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName, LOG3, SESSION_LOG, "S");

                objBitBkup.FileName = f.FullName.ToString();
                objBitBkup.FileExt = f.Extension.ToString();
                objBitBkup.FileSize = (new Delimon.Win32.IO.FileInfo(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName)).Length;

                // Full-base fields: Patch 1, no patch name, folder Full and PatchCount 0, so the
                // next delta is stored with 1.
                objBitBkup.Patch = 1;
                objBitBkup.PatchName = "";
                objBitBkup.FullPFolder = "Full";
                objBitBkup.PatchResult = 0;
                objBitBkup.CatalogID = 0;

                objBitBkup.PatchCount = 0;

                objBitBkup.PatchStatus = 0;

                // Polls every second until the base copy is visible, then takes the size used for
                // filtering and cataloging.
                while (!File.Exists(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName))
                {
                    log.WriteLog("Copying base(wait)..." + AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName, LOG3, SESSION_LOG, "S");
                    Thread.Sleep(1000);
                }
                objBitBkup.FileSize = (new Delimon.Win32.IO.FileInfo(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName)).Length;

                if (objBitBkup.FileSize == 0)
                    log.WriteLog("Base file size is zero - " + AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName, LOG0, BACKUP_LOG, "S");

                if (File.Exists(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName))
                {
                    // Same filter, quota and table choice as Do_BasePatch_Conversion, except that
                    // iType is passed unchanged in every branch.
                    if (!LimitExceeded_Filters(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName, objBitBkup.FileSize))
                    {
                        if (Counter.Files_Inserted > 0 && Sch_Prop.SizeLimitSessionQuota > 0)
                        {
                            if (Counter.Bytes_Inserted < (Sch_Prop.SizeLimitSessionQuota * 1024 * 1024))
                            {
                                // A file that would push the total past the quota is skipped with
                                // a log line; a file that lands exactly on the limit is still
                                // added.
                                if ((objBitBkup.FileSize + Counter.Bytes_Inserted) <= (Sch_Prop.SizeLimitSessionQuota * 1024 * 1024))
                            {
                                   log.WriteLog("Base size - " + objBitBkup.FileSize.ToString(), LOG3, SESSION_LOG, "S");
                                    if (BackupSetUp_INI_Info.IsSQLTempDatabase == true)
                                    {
                                        if ((Append_Catalog_BB_Plugins_SQLTDB(objBitBkup, iType) > 0))
                                        {
                                            Update_BTemp_Table();
                                        }
                                        else
                                        {
                                            log.WriteLog("Catalog & Patch table not updated properly.", LOG0, SESSION_LOG, "S");
                                        }
                                    }
                                    else
                                    {
                                        if (Append_Catalog_BB_Plugins(objBitBkup) > 0)
                                        {
                                            set_Patch_Entry(objBitBkup, iType);
                                        }
                                        else
                                        {
                                            log.WriteLog("Catalog & Patch table not updated properly.", LOG0, SESSION_LOG, "S");
                                        }
                                    }
                                }
                                else
                                {
                                    log.WriteLog("SKIPPED(Session Quota Limt Exceeded) : File - " + f.FullName + ", Size - " + SizeSuffix(Convert.ToInt64(objBitBkup.FileSize)), LOG0, BACKUP_LOG, "S");
                                }
                            }
                            // Raises bSessionQuotaLimitReached once Bytes_Inserted reaches
                            // SessionQuotaLimit_99Percent, whether or not this file was added.
                            if (Counter.Bytes_Inserted >= SessionQuotaLimit_99Percent)
                            {
                                log.WriteLog("Session Quota Limit reached 99 percent.", LOG0, BACKUP_LOG, "S");
                                bSessionQuotaLimitReached = true;
                            }
                        }
                        else
                        {
                            // First file of the session, or no quota set: cataloged without a size
                            // test.
                            log.WriteLog("Base size - " + objBitBkup.FileSize.ToString(), LOG3, SESSION_LOG, "S");
                            if (BackupSetUp_INI_Info.IsSQLTempDatabase == true)
                            {
                                if ((Append_Catalog_BB_Plugins_SQLTDB(objBitBkup, iType) > 0))
                                {
                                    Update_BTemp_Table();
                                }
                                else
                                {
                                    log.WriteLog("Catalog & Patch table not updated properly.", LOG0, SESSION_LOG, "S");
                                }
                            }
                            else
                            {
                                if (Append_Catalog_BB_Plugins(objBitBkup) > 0)
                                {
                                    set_Patch_Entry(objBitBkup, iType);
                                }
                                else
                                {
                                    log.WriteLog("Catalog & Patch table not updated properly.", LOG0, SESSION_LOG, "S");
                                }
                            }
                        }
                    }
                }
                else
                    {
                        log.WriteLog("Base file not exists - " + AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName, LOG0, BACKUP_LOG, "S");
                    }
                // Logs whether the base copy is still in the temp store after cataloging. This
                // only writes to the session log and changes nothing.
                if (File.Exists(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName))
                {
                    log.WriteLog("FILE EXISTS - " + AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName, LOG0, SESSION_LOG, "S");
                }
                else
                {
                    log.WriteLog("FILE NOT EXISTS - " + AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName, LOG0, SESSION_LOG, "S");
                }
                return;
            }
            catch (Exception Exc)
            {
                // Exceptions are logged at LOG3 only. The finally block still counts the
                // subfolder.
                log.WriteLog("Excp(Do_Full_Routine_BB_Plugins) - " + Exc.Message.ToString(), LOG3, SESSION_LOG, "S");
                return;
            }
            finally
            {
                f = null; 
                // Same subfolder roll-over rule as the other routines: an exact count of
                // intScanSize files triggers IncrementFolder.
                if (Directory.GetFiles(AppendBS(DRATEREL_TEMPPATH) + BackupSet_Info.Next_SubFolder, "*", SearchOption.AllDirectories).Length == intScanSize)
                {
                    IncrementFolder(BackupSet_Info.Next_SubFolder, true);
                    log.WriteLog("Reset SubFolder - " + BackupSet_Info.Next_SubFolder.ToString(), LOG0, SESSION_LOG, "S");
                }
            }
        }
        /// <summary>
        /// Stores f as a delta patch, always cataloged as CatalogTypes.Delta. It relies on
        /// BasePatchName and PatchCount already in objBitBkup, such as those get_BasePatch_Values
        /// loads. IsPatchDone true skips naming and copying and uses the PatchName already held.
        /// </summary>
        private void Do_Patch_Routine_BB_Plugins(Delimon.Win32.IO.FileInfo f, bool IsPatchDone = false)
        {
            GenerateStoreName objGS = new GenerateStoreName();
            log.WriteLog("Calling Do_Patch_Routine_BB_Plugins()...", LOG3, SESSION_LOG, "S");
            try
            {
                if (!Directory.Exists(DRATEREL_TEMPPATH))
                {
                    Directory.CreateDirectory(DRATEREL_TEMPPATH);
                }
                // When IsPatchDone is true, no name is generated, nothing is copied and the wait
                // loop is skipped. The existing objBitBkup.PatchName must then point at a file
                // already in the temp store.
                if (Directory.Exists(DRATEREL_TEMPPATH) && !IsPatchDone)
                {
                    // The patch is named with PatchCount before the increment below. A loaded
                    // count of 3 names the file with 3 and stores 4.
                    if (objBitBkup.LPathID == 0)
                        objBitBkup.PatchName = objGS.GenTargetFileName(f.FullName, objBitBkup.PatchCount, BackupSet_Info.Next_SubFolder, f.Length);
                    else
                        objBitBkup.PatchName = objGS.GenTargetFileName(objBitBkup.LPFileName, objBitBkup.PatchCount, BackupSet_Info.Next_SubFolder, f.Length);
                    
                    if (!Directory.Exists(AppendBS(DRATEREL_TEMPPATH) + BackupSet_Info.Next_SubFolder))
                    {
                        Directory.CreateDirectory(AppendBS(DRATEREL_TEMPPATH) + BackupSet_Info.Next_SubFolder);
                    }

                    if (Directory.Exists(AppendBS(DRATEREL_TEMPPATH) + BackupSet_Info.Next_SubFolder))
                    {
                        if (objBitBkup.LPathID == 0)
                            Delimon.Win32.IO.File.Copy(f.FullName, AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName, true);
                        else
                            Delimon.Win32.IO.File.Copy(objBitBkup.LPFileName, AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName, true);
                        Thread.Sleep(1000);
                    }
                    // Waits, polling once a second, until the patch copy is visible. This runs
                    // only on the copying path.
                    while (!File.Exists(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName))
                    {
                        log.WriteLog("Copying patch(wait)..." + AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName, LOG3, SESSION_LOG, "S");
                        Thread.Sleep(1000);
                    }
                }
                log.WriteLog("PatchName - " + AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName, LOG3, SESSION_LOG, "S");
                objBitBkup.FileName = f.FullName.ToString();
                objBitBkup.FileExt = f.Extension.ToString();

                objBitBkup.Patch = 2;
                // System.IO.FileInfo.Length throws FileNotFoundException when the file is absent,
                // for example with IsPatchDone and no file. That ends in the catch and nothing is
                // cataloged.
                objBitBkup.FileSize = new FileInfo(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName).Length;

                if (objBitBkup.FileSize == 0)
                    log.WriteLog("Patch file size is zero - " + AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName, LOG0, BACKUP_LOG, "S");

                // The folder comes from the base name held for this file, so BasePatchName must be
                // set before this call. A name under three chars without a backslash makes
                // Substring throw.
                if(objBitBkup.BasePatchName.Contains("\\"))
                    objBitBkup.FullPFolder = "/" + objBitBkup.BasePatchName.Substring(0, objBitBkup.BasePatchName.IndexOf("\\"));
                else
                    objBitBkup.FullPFolder = "/" + objBitBkup.BasePatchName.Substring(0, 3); // Ex : C/DATABASE/2013_jun_17__10_39_58/Desktop/desktop.rbb 

                objBitBkup.CatalogID = 0;
                // PatchCount becomes the number of this delta in the chain, one more than the
                // count the name was built from.
                objBitBkup.PatchCount += 1;
                objBitBkup.PatchStatus = 0;
                objBitBkup.PatchResult = 0;
                if (File.Exists(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName))
                {
                    if (!LimitExceeded_Filters(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName, objBitBkup.FileSize))
                    {
                        // The quota applies only after the first insert and when a quota is set;
                        // otherwise the else branches catalog the delta directly.
                        if (Counter.Files_Inserted > 0 && Sch_Prop.SizeLimitSessionQuota > 0)
                        {
                            if (Counter.Bytes_Inserted < (Sch_Prop.SizeLimitSessionQuota * 1024 * 1024))
                                    {


                                        // Same megabyte quota test: the delta is added only if its
                                        // size plus Bytes_Inserted stays within
                                        // SizeLimitSessionQuota times 1,048,576.
                                        if (objBitBkup.FileSize + Counter.Bytes_Inserted <= (Sch_Prop.SizeLimitSessionQuota * 1024 * 1024))
                                        {
                                            if (BackupSetUp_INI_Info.IsSQLTempDatabase == true)
                                            {
                                                if (Append_Catalog_BB_Plugins_SQLTDB(objBitBkup, (int)CatalogTypes.Delta) > 0)
                                                {
                                                    Update_BTemp_Table();
                                                }
                                                else
                                                {
                                                    log.WriteLog("Catalog & Patch table not updated properly.", LOG0, SESSION_LOG, "S");
                                                }
                                            }
                                            else
                                            {
                                                if (Append_Catalog_BB_Plugins(objBitBkup) > 0)
                                                {
                                                    set_Patch_Entry(objBitBkup, (int)CatalogTypes.Delta);
                                                }
                                                else
                                                {
                                                    log.WriteLog("Catalog & Patch table not updated properly.", LOG0, SESSION_LOG, "S");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            log.WriteLog("SKIPPED(Session Quota Limt Exceeded) : File - " + f.FullName + ", Size - " + SizeSuffix(Convert.ToInt64(objBitBkup.FileSize)), LOG0, BACKUP_LOG, "S");
                                        }
                                    }
                                    // Raises bSessionQuotaLimitReached once inserted bytes reach
                                    // the 99 percent mark, even if this delta was skipped.
                                    if (Counter.Bytes_Inserted >= SessionQuotaLimit_99Percent)
                                    {
                                        log.WriteLog("Session Quota Limit reached 99 percent.", LOG0, BACKUP_LOG, "S");
                                        bSessionQuotaLimitReached = true;
                                    }
                            }
                        else if (BackupSetUp_INI_Info.IsSQLTempDatabase == true)
                        {
                            // SQL temp database path without an active quota: the delta is
                            // appended and the temp table updated.
                            if (Append_Catalog_BB_Plugins_SQLTDB(objBitBkup, (int)CatalogTypes.Delta) > 0)
                            {
                                Update_BTemp_Table();
                            }
                            else
                            {
                                log.WriteLog("Catalog & Patch table not updated properly.", LOG0, SESSION_LOG, "S");
                            }
                        }
                        else
                        {
                            if (Append_Catalog_BB_Plugins(objBitBkup) > 0)
                            {
                                set_Patch_Entry(objBitBkup, (int)CatalogTypes.Delta);
                            }
                            else
                            {
                                log.WriteLog("Catalog & Patch table not updated properly.", LOG0, SESSION_LOG, "S");
                            }
                        }
                    }

                }
                else
                {
                    log.WriteLog("Patch file not exists - " + AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName, LOG0, BACKUP_LOG, "S");
                }
                // Logs whether the patch file is still in the temp store after cataloging, for
                // diagnosis only.
                if (File.Exists(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName))
                {
                    log.WriteLog("FILE EXISTS - " + AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName, LOG0, SESSION_LOG, "S");
                }
                else
                {
                    log.WriteLog("FILE NOT EXISTS - " + AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName, LOG0, SESSION_LOG, "S");
                }
                return;
            }
            catch (Exception Exc)
            {
                // Exceptions, including a missing patch file, are logged only. The caller cannot
                // tell that the delta was not cataloged.
                log.WriteLog("Excp(Do_Patch_Routine_BB_Plugins) - " + Exc.Message.ToString(), LOG3, SESSION_LOG, "S");
                return;
            }
            finally
            {
                // Moves to the next subfolder when the current one holds exactly intScanSize
                // files, counted recursively.
                if (Directory.GetFiles(AppendBS(DRATEREL_TEMPPATH) + BackupSet_Info.Next_SubFolder, "*", SearchOption.AllDirectories).Length == intScanSize)
                {
                    IncrementFolder(BackupSet_Info.Next_SubFolder, true); 
                    log.WriteLog("Reset SubFolder - " + BackupSet_Info.Next_SubFolder.ToString(), LOG0, SESSION_LOG, "S");
                }
                f = null;
            }
        }
    }
}
