/*
 * Stages one file at a time into a temporary working folder and records it in the backup catalog,
 * either as a full base copy or as a delta against that base. The full routine copies the source
 * into DRATEREL_TEMPPATH under the current subfolder and waits on the copy through the shared
 * ThreadStatus field. It then fills the form-level objBitBkup record and appends it to the
 * catalog. The patch routine builds a delta from the base named by objBitBkup.BasePatchName, which
 * the full routine sets, and catalogs that delta the same way. Both routines read and change the
 * shared objBitBkup, Counter and session-quota fields, and both move to a new subfolder once it
 * holds intScanSize files. A helper looks up a stored destination name for the current file in the
 * LongPaths256 table.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        /// <summary>
        /// Copies file f, or the VSS, long-path or OD source that replaces it, into the temp
        /// subfolder as a base file, then catalogs it with Patch = 1 and FullPFolder "Full". iType
        /// is passed to the SQL temp database catalog calls and to set_Patch_Entry. When lngBBCatID
        /// is above zero, it ties the record to a split-collection entry. Errors are logged with
        /// the phase reached and then swallowed, so the caller gets no failure signal beyond the
        /// logs and Counter.Files_Skipped.
        /// </summary>
        private void Do_Full_Routine_BB_Delimon(Delimon.Win32.IO.FileInfo f, int iType, long lngBBCatID = 0)
        {
            // Phase counter: it rises as the routine advances and is written into the exception
            // log, so a failure can be placed between two phase log lines.
            int i = 0;
            GenerateStoreName gs = new GenerateStoreName();
            try
            {
                log.WriteLog("Calling Do_Full_Routine_BB_Delimon() - " + f.FullName, LOG3, SESSION_LOG, "S");
                log.WriteLog("lngBBCatID - " + lngBBCatID, LOG3, SESSION_LOG, "S");
                log.WriteLog("IsSQLTempDatabase(Do_Full_Routine_BB_Delimon) - " + BackupSetUp_INI_Info.IsSQLTempDatabase.ToString(), LOG3, SESSION_LOG, "S");
                // Cleared for each file because the field is shared. Only the copy wait loop sets
                // it, when ThreadStatus reports a VSS file. It later decides whether a missing
                // base is logged as a skipped VSS file.
                bIsVSSFile = false;
                // An LPathID of zero means an ordinary path, so the base name is generated from f
                // itself; otherwise it is generated from LPFileName. Either way the name is built
                // with Next_SubFolder and f.Length, and it is the relative name of the base under
                // DRATEREL_TEMPPATH from here on.
                if (objBitBkup.LPathID == 0)
                {
                    //This patch name is the file name in the temp folder.
                    //This is used for the base file that's we send to the Patch Checkpoint and that we add in the catalog
                    objBitBkup.BasePatchName = gs.GenBaseFileName(f.FullName, BackupSet_Info.Next_SubFolder, f.Length, false);
                }
                else
                {
                    objBitBkup.BasePatchName = gs.GenBaseFileName(objBitBkup.LPFileName, BackupSet_Info.Next_SubFolder, f.Length, false);
                }

                // The temp root and then its Next_SubFolder are created on demand. Each is checked
                // again before use, and the copy stage runs only inside both checks.
                if (!Directory.Exists(DRATEREL_TEMPPATH))
                {
                    Directory.CreateDirectory(DRATEREL_TEMPPATH);
                }

                i = 1;
                log.WriteLog("Full Routine - Phase - " + i, LOG3, DEBUG_LOG, "S");

                if (Directory.Exists(DRATEREL_TEMPPATH))
                {
                    if (!(Directory.Exists(AppendBS(DRATEREL_TEMPPATH) + BackupSet_Info.Next_SubFolder)))
                    {
                        Directory.CreateDirectory(AppendBS(DRATEREL_TEMPPATH) + BackupSet_Info.Next_SubFolder);
                    }
                    if (Directory.Exists(AppendBS(DRATEREL_TEMPPATH) + BackupSet_Info.Next_SubFolder))
                    {
                        try
                        {
                            i = 2;
                            log.WriteLog("Full Routine - Phase - " + i, LOG3, DEBUG_LOG, "S");
                            // This size is used only for the status text: f.Length for ordinary
                            // paths, otherwise the size of the long-path source LPFileName.
                            long fSize = 0;
                            if (objBitBkup.LPathID == 0)
                            {
                                fSize = f.Length;
                            }
                            else
                            {
                                fSize = new Delimon.Win32.IO.FileInfo(objBitBkup.LPFileName).Length;
                            }
                            log.WriteLog("fSize - " + fSize.ToString(), LOG3, SESSION_LOG, "S");

                            // Status text is built twice. NewStatusMessage is in English and goes
                            // to the log. NewStatusMessagetemp goes to the status strip and takes
                            // translated words from ini_Culture, with the English defaults as
                            // fallback, whenever the culture is not "English US". Any failure here
                            // is ignored so the copy still starts.
                            try
                            {
                                NewStatusMessage = "Copying (" + SizeSuffix(Convert.ToInt64(fSize)) + "), Please wait";

                                if (RKey.strCulture != "English US")
                                {
                                    NewStatusMessagetemp = ini_Culture.IniReadValue("frmZalroVel", "NewStatusMessagetemp1", "Copying") + " (" + SizeSuffix(Convert.ToInt64(fSize)) + "), " + ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup11", "Please wait");
                                }
                                else
                                {
                                    NewStatusMessagetemp = "Copying (" + SizeSuffix(Convert.ToInt64(fSize)) + "), Please wait";
                                }
                                
                                log.WriteLog("NewStatusMessage - " + NewStatusMessage, LOG3, SESSION_LOG, "S");
                            }
                            catch
                            {                                
                            }
                            // Shows the copy size to the user before the copy and wait below. If
                            // the try above failed, this shows whatever NewStatusMessagetemp
                            // already held.
                            UpdateToolStripStatus(NewStatusMessagetemp);                            

                            i = 3;
                            log.WriteLog("Full Routine - Phase - " + i, LOG3, DEBUG_LOG, "S");
                            try
                            {
                                // Source precedence: f.FullName by default. It is replaced by
                                // VSSFileName for an ordinary path flagged as VSS, or by
                                // LPFileName for a long path. A non-empty ODFileID then overrides
                                // all of these with ODDestpath.
                                string strSourceFile = "";
                                if (objBitBkup.LPathID == 0)
                                {
                                    strSourceFile = f.FullName;

                                    if (objBitBkup.VSSFile == true)
                                    {
                                        strSourceFile = objBitBkup.VSSFileName;
                                    }
                                }
                                else
                                {
                                    strSourceFile = objBitBkup.LPFileName;
                                }

                                if (!(String.IsNullOrEmpty(objBitBkup.ODFileID)))
                                {
                                    strSourceFile = objBitBkup.ODDestpath;
                                    log.WriteLog("=>OD=> SourceFile - " + strSourceFile, LOG0, DEBUG_LOG, "S");
                                }

                                i = 4;
                                log.WriteLog("Full Routine - Phase - " + i, LOG3, DEBUG_LOG, "S");
                                // Both branches copy to DRATEREL_TEMPPATH plus BasePatchName. The
                                // loop below judges completion from ThreadStatus, not from this
                                // call returning.
                                if (objBitBkup.LPathID == 0)
                                {
                                    FileCopyThread(strSourceFile, AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName);
                                }
                                else
                                {
                                    FileCopyThread(strSourceFile, AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName);
                                }

                                i = 5;
                                log.WriteLog("Full Routine - Phase - " + i, LOG3, DEBUG_LOG, "S");

                                // Polls once a second and refreshes the progress display each
                                // time, until ThreadStatus reads "BBCompleted". A status of "VSS
                                // file" ends the wait early and sets bIsVSSFile, which later turns
                                // a missing base into a logged VSS skip.
                                do
                                {
                                    i = 6;
                                    log.WriteLog("Full Routine - Phase - " + i, LOG3, DEBUG_LOG, "S");

                                    if (ThreadStatus == "VSS file")
                                    {
                                        bIsVSSFile = true;
                                        break;
                                    }

                                    ShowStatus();

                                    Thread.Sleep(1000);
                                }
                                while (ThreadStatus != "BBCompleted");
                            }
                            catch
                            {                                
                            }
                        }
                        catch (Exception ex)
                        {
                            log.WriteLog("Copying base file - " + ex.Message, LOG0, BACKUP_LOG, "S");
                        }

                        // Cleared once the copy stage ends, whether the copy succeeded or its
                        // exception was logged.
                        NewStatusMessage = "";                        
                    }
                }

                i = 7;
                log.WriteLog("Full Routine - Phase - " + i, LOG3, DEBUG_LOG, "S");

                // From here the shared record is rebuilt as a full entry. FileName and FileExt
                // come from f even when the data was read from a VSS, long-path or OD source.
                // Patch becomes 1, PatchName is empty, and the patch counters and IDs reset to
                // zero.
                objBitBkup.FileName = f.FullName.ToString();
                objBitBkup.FileExt = f.Extension.ToString();
                // Provisional size. It is read again after the wait loop below, because the copy
                // may not have produced the file yet.
                objBitBkup.FileSize = File.Exists(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName) ? (new Delimon.Win32.IO.FileInfo(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName)).Length : 0;
                objBitBkup.Patch = 1;

                objBitBkup.PatchName = "";

                objBitBkup.FullPFolder = "Full";

                objBitBkup.PatchResult = 0;
                objBitBkup.CatalogID = 0;
                objBitBkup.PatchCount = 0;
                objBitBkup.PatchStatus = 0;
                objBitBkup.BBCatID = 0;
                // BBCatID stays 0 unless a positive lngBBCatID is passed.
                if (lngBBCatID > 0)
                {
                    objBitBkup.BBCatID = lngBBCatID;
                }
                
                if (lngBBCatID > 0)
                {
                    
                    // Looks up the split-collection entry by comparing BBCatID with intBBCatID.
                    // When an entry is found, its PluginName goes into RSPluginName, with null
                    // becoming "". A non-empty ODFileID on the entry replaces the one on the
                    // record; an empty one leaves the earlier value in place. No match, or no
                    // positive lngBBCatID, gives an empty RSPluginName.
                    RSplit_Collection rc = lstRSplit_Coll.FirstOrDefault(obj => obj.BBCatID == intBBCatID);                    
                    if (rc != null)
                    {
                        if (rc.PluginName != null)
                        {
                            objBitBkup.RSPluginName = rc.PluginName;
                        }
                        else
                        {
                            objBitBkup.RSPluginName = "";
                        }
                        if (!(String.IsNullOrEmpty(rc.ODFileID)))
                        {                            
                            objBitBkup.ODFileID = rc.ODFileID;
                            log.WriteLog("=>OD=> FileID - " + objBitBkup.ODFileID, LOG0, DEBUG_LOG, "S");
                        }
                    }
                    else
                    {
                        objBitBkup.RSPluginName = "";
                    }
                }
                else
                {
                    objBitBkup.RSPluginName = "";
                }

                i = 8;
                log.WriteLog("Full Routine - Phase - " + i, LOG3, DEBUG_LOG, "S");

                // Waits, logging once a second, until the base file appears in the temp folder. A
                // VSS file ends the wait at once, since no base is expected then.
                while (!(File.Exists(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName)))
                {
                    if (bIsVSSFile == true)
                    {
                        break;
                    }

                    log.WriteLog("Copying base(wait)..." + AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName, LOG3, SESSION_LOG, "S");
                    Thread.Sleep(1000);
                }

                // Final size of the stored base. A zero-length base is logged but still goes on to
                // be cataloged below.
                objBitBkup.FileSize = File.Exists(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName) ? (new Delimon.Win32.IO.FileInfo(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName)).Length : 0;
                if (objBitBkup.FileSize == 0)
                {
                    log.WriteLog("Base file size is zero - " + AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName, LOG0, BACKUP_LOG, "S");
                }

                i = 9;
                log.WriteLog("Full Routine - Phase - " + i, LOG3, DEBUG_LOG, "S");

                // Cataloging runs only when the base exists and LimitExceeded_Filters returns
                // false for its path and size. A missing base instead counts as a skipped file.
                if (System.IO.File.Exists(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName))
                {
                    if (!(LimitExceeded_Filters(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName, objBitBkup.FileSize)))
                    {
                        // Do session quota limit check - Logic to stop the process only if more than 99% of session quota full
                        // This change made to avoid creation of partial catalog files
                        if ((Counter.Files_Inserted > 0) && (Sch_Prop.SizeLimitSessionQuota > 0))
                        {
                            // The quota is in megabytes and is scaled to bytes here. The check
                            // applies only once at least one file has been inserted and a quota is
                            // set, so the first file is cataloged whatever its size. Example: a
                            // quota of 100 gives 104,857,600 bytes. With 100,000,000 bytes already
                            // inserted, a 4,000,000-byte base fits (104,000,000), but a
                            // 5,000,000-byte base (105,000,000) is logged as skipped.
                            if ((Counter.Bytes_Inserted < Sch_Prop.SizeLimitSessionQuota * 1024 * 1024))
                            {
                                if ((objBitBkup.FileSize + Counter.Bytes_Inserted) <= (Sch_Prop.SizeLimitSessionQuota * 1024 * 1024))
                                {
                                    log.WriteLog("Base size - " + objBitBkup.FileSize.ToString(), LOG3, SESSION_LOG, "S");

                                    // SQL temp database mode. Files with the extensions .mysql and
                                    // .pgsql, compared in lower case, go through the
                                    // other-SQL-plugins append followed by Update_BTemp_Table. All
                                    // other files use the plain SQLTDB append. Both calls receive
                                    // iType and only log when they return a positive value.
                                    if (BackupSetUp_INI_Info.IsSQLTempDatabase == true)
                                    {
                                        if (objBitBkup.FileExt.ToLower() == ".mysql" || objBitBkup.FileExt.ToLower() == ".pgsql")
                                        {
                                            if (Append_Catalog_BitBkup_Other_SQL_Plugins_SQLTDB(objBitBkup, iType) > 0)
                                            {
                                                log.WriteLog("Catalog Updated " + iType, LOG3, SESSION_LOG, "S");
                                                Update_BTemp_Table();
                                            }
                                        }
                                        else
                                        {
                                            if (Append_Catalog_BitBkup_SQLTDB(objBitBkup, iType) > 0)
                                            {
                                                log.WriteLog("Catalog Updated " + iType, LOG3, SESSION_LOG, "S");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Without the temp database, the append functions take
                                        // only the record. iType reaches set_Patch_Entry, which
                                        // runs only when the append returns a positive value.
                                        if (objBitBkup.FileExt.ToLower() == ".mysql" || objBitBkup.FileExt.ToLower() == ".pgsql")
                                        {
                                            if (Append_Catalog_BitBkup_Other_SQL_Plugins(objBitBkup) > 0)
                                            {
                                                set_Patch_Entry(objBitBkup, iType);
                                            }
                                        }
                                        else
                                        {
                                            if (Append_Catalog_BitBkup(objBitBkup) > 0)
                                            {
                                                set_Patch_Entry(objBitBkup, iType);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    log.WriteLog("SKIPPED(Session Quota Limt Exceeded) : File - " + f.FullName + ", Size - " + SizeSuffix(Convert.ToInt64(objBitBkup.FileSize)), LOG0, BACKUP_LOG, "S");
                                }
                            }
                            // Checked after the catalog step, and also when the quota was already
                            // full and nothing was attempted. Reaching SessionQuotaLimit_99Percent
                            // sets the shared bSessionQuotaLimitReached flag.
                            if (Counter.Bytes_Inserted >= SessionQuotaLimit_99Percent)
                            {
                                log.WriteLog("Session Quota Limit reached 99 percent.", LOG0, BACKUP_LOG, "S");
                                bSessionQuotaLimitReached = true;
                            }
                        }
                        else
                        {
                            // No quota in force, meaning no file has been inserted yet or
                            // SizeLimitSessionQuota is zero or less. The same catalog dispatch
                            // then runs without any size check.
                            log.WriteLog("Base size - " + objBitBkup.FileSize.ToString(), LOG3, SESSION_LOG, "S");

                            if (BackupSetUp_INI_Info.IsSQLTempDatabase == true)
                            {
                                if (objBitBkup.FileExt.ToLower() == ".mysql" || objBitBkup.FileExt.ToLower() == ".pgsql")
                                {
                                    if (Append_Catalog_BitBkup_Other_SQL_Plugins_SQLTDB(objBitBkup, iType) > 0)
                                    {
                                        log.WriteLog("Catalog Updated " + iType, LOG3, SESSION_LOG, "S");
                                        Update_BTemp_Table();
                                    }
                                }
                                else
                                {
                                    if (Append_Catalog_BitBkup_SQLTDB(objBitBkup, iType) > 0)
                                    {
                                        log.WriteLog("Catalog Updated " + iType, LOG3, SESSION_LOG, "S");
                                    }
                                }
                            }
                            else
                            {
                                if (objBitBkup.FileExt.ToLower() == ".mysql" || objBitBkup.FileExt.ToLower() == ".pgsql")
                                {
                                    if (Append_Catalog_BitBkup_Other_SQL_Plugins(objBitBkup) > 0)
                                    {
                                        set_Patch_Entry(objBitBkup, iType);
                                    }
                                }
                                else
                                {
                                    if (Append_Catalog_BitBkup(objBitBkup) > 0)
                                    {
                                        set_Patch_Entry(objBitBkup, iType);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    i = 10;
                    log.WriteLog("Full Routine - Phase - " + i, LOG3, DEBUG_LOG, "S");

                    // A missing base is reported either as a skipped VSS file, split by whether it
                    // came from a long path, or as a plain missing base. Both cases increment
                    // Files_Skipped.
                    if (bIsVSSFile == true)
                    {
                        if (objBitBkup.LPathID > 0)
                        {
                            log.WriteLog("(SKIPPED)VSS longpath file - " + objBitBkup.FileName, LOG0, BACKUP_LOG, "S");
                        }
                        else
                        {
                            log.WriteLog("(SKIPPED)VSS file - " + objBitBkup.FileName, LOG0, BACKUP_LOG, "S");
                        }
                    }
                    else
                    {
                        log.WriteLog("Base file not exists - " + AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName, LOG0, BACKUP_LOG, "S");
                    }
                    Counter.Files_Skipped++;
                }

                i = 11;
                log.WriteLog("Full Routine - Phase - " + i, LOG3, DEBUG_LOG, "S");

                return;
            }
            catch (Exception ex)
            {
                // Any exception lands here with the last phase number. The method returns
                // normally, so no exception reaches the caller.
                log.WriteLog("Excp(Do_Full_Routine_BB_Delimon) - Phase - " + i + " :: " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");                
                return;
            }
            finally
            {
                // Runs on every exit, including the early returns above.
                log.WriteLog("Completed Do_Full_Routine_BB_Delimon() - " + f.FullName, LOG3, SESSION_LOG, "S");
                //This sub-routine will increase subfolder folder number and reset the filename counter as required
                f = null;
                // Counts every file under the current subfolder, recursively. When the count
                // equals intScanSize exactly, IncrementFolder moves Next_SubFolder on, so later
                // base and delta names land in a fresh folder. Example: with intScanSize 500, the
                // call that leaves the 500th file in the folder triggers the switch.
                if (System.IO.Directory.GetFiles(AppendBS(DRATEREL_TEMPPATH) + BackupSet_Info.Next_SubFolder, "*", System.IO.SearchOption.AllDirectories).Length == intScanSize)
                {
                    IncrementFolder(BackupSet_Info.Next_SubFolder, true);
                    log.WriteLog("Reset SubFolder - " + BackupSet_Info.Next_SubFolder.ToString(), LOG0, SESSION_LOG, "S");
                }
            }
        }

        /// <summary>
        /// Creates a delta of the current source against the base named by objBitBkup.BasePatchName
        /// and catalogs it with Patch = 2. With IsPatchDone = true, creation is skipped and only
        /// the PatchName already on the record is cataloged. As in the full routine, errors are
        /// logged with the phase reached and not rethrown.
        /// </summary>
        private void Do_Patch_Routine_BB_Delimon(Delimon.Win32.IO.FileInfo f, int iType, bool IsPatchDone = false, long lngBBCatID = 0)
        {
            // Phase counter for the logs. A failure inside delta creation is logged by the inner
            // catch, and execution still continues to phase 5 and the catalog step.
            int i = 0;
            GenerateStoreName gs = new GenerateStoreName();

            log.WriteLog("Calling Do_Patch_Routine_BB_Delimon() - " + f.FullName, LOG3, SESSION_LOG, "S");
            log.WriteLog("lngBBCatID - " + lngBBCatID, LOG3, SESSION_LOG, "S");
            log.WriteLog("IsSQLTempDatabase(Do_Patch_Routine_BB_Delimon) - " + BackupSetUp_INI_Info.IsSQLTempDatabase.ToString(), LOG3, SESSION_LOG, "S");
            

            try
            {             
                if (!Directory.Exists(DRATEREL_TEMPPATH))
                {
                    Directory.CreateDirectory(DRATEREL_TEMPPATH);
                }                

                i = 1;
                log.WriteLog("Patch Routine - Phase - " + i, LOG3, DEBUG_LOG, "S");

                log.WriteLog("Patch Routine - IsPatchDone - " + IsPatchDone.ToString(), LOG3, DEBUG_LOG, "S");
                // Delta creation runs only when the temp root exists and the caller has not
                // already produced the patch.
                if ((Directory.Exists(DRATEREL_TEMPPATH)) && (IsPatchDone == false))
                {
                    //This patch name is the file name in the temp folder.
                    //This is used for the delta file that's we send to the Patch Checkpoint and that we add in the catalog
                    if (objBitBkup.LPathID == 0)
                    {
                        // The delta name is generated from the current PatchCount, before the
                        // increment further down, together with Next_SubFolder and f.Length.
                        // Ordinary paths use f.FullName and long paths use LPFileName. Example:
                        // with PatchCount 2 the name is built from 2, and the catalog record then
                        // carries PatchCount 3.
                        objBitBkup.PatchName = gs.GenTargetFileName(f.FullName, objBitBkup.PatchCount, BackupSet_Info.Next_SubFolder, f.Length);
                    }
                    else
                    {
                        objBitBkup.PatchName = gs.GenTargetFileName(objBitBkup.LPFileName, objBitBkup.PatchCount, BackupSet_Info.Next_SubFolder, f.Length);
                    }

                    i = 2;
                    log.WriteLog("Patch Routine - Phase - objBitBkup.PatchName: " + objBitBkup.PatchName, LOG3, DEBUG_LOG, "S");
                    log.WriteLog("Patch Routine - Phase - " + i, LOG3, DEBUG_LOG, "S");

                    if (!(Directory.Exists(AppendBS(DRATEREL_TEMPPATH) + BackupSet_Info.Next_SubFolder)))
                    {
                        Directory.CreateDirectory(AppendBS(DRATEREL_TEMPPATH) + BackupSet_Info.Next_SubFolder);
                    }

                    if (Directory.Exists(AppendBS(DRATEREL_TEMPPATH) + BackupSet_Info.Next_SubFolder))
                    {
                        setPatchParameters(0);
                        try
                        {                         
                            int flag_done = 0;                            
                            log.WriteLog("Patch creation - START", LOG3, SESSION_LOG, "S");

                            // Same source precedence as the full routine: the VSS copy or
                            // long-path name replaces f.FullName, and a non-empty ODFileID
                            // overrides both with ODDestpath. The delta is computed from this
                            // source against the stored base.
                            string strSourceFile = "";
                            if (objBitBkup.LPathID == 0)
                            {
                                strSourceFile = f.FullName;

                                if (objBitBkup.VSSFile == true)
                                {
                                    strSourceFile = objBitBkup.VSSFileName;
                                }
                            }
                            else
                            {
                                strSourceFile = objBitBkup.LPFileName;
                            }

                            if (!(String.IsNullOrEmpty(objBitBkup.ODFileID)))
                            {
                                strSourceFile = objBitBkup.ODDestpath;
                                log.WriteLog("=>OD=> SourceFile - " + strSourceFile, LOG0, DEBUG_LOG, "S");
                            }

                            i = 3;
                            log.WriteLog("Patch Routine - Phase - " + i, LOG3, DEBUG_LOG, "S");
                            log.WriteLog("Do_Patch_Routine_BB_Delimon() - BackupSetUp_INI_Info.OverrideDrateRel: " + BackupSetUp_INI_Info.OverrideDrateRel.ToString(), LOG3, SESSION_LOG, "S");
                            // OverrideDrateRel selects PatchCreateNew, whose result is stored at
                            // once with no polling. Otherwise PwgGeneratePatch is started and its
                            // running status is polled below.
                            if (BackupSetUp_INI_Info.OverrideDrateRel == true)
                            {
                                objBitBkup.PatchResult = PatchCreateNew(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName, strSourceFile, AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName);                                    
                            }
                            else
                            {                                
                                if (objBitBkup.LPathID == 0)
                                {
                                    objBitBkup.PatchResult = PwgGeneratePatch(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName, strSourceFile, AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName);
                                }
                                else
                                {
                                    objBitBkup.PatchResult = PwgGeneratePatch(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName, strSourceFile, AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName);
                                }

                                i = 4;
                                log.WriteLog("Patch Routine - Phase - " + i, LOG3, DEBUG_LOG, "S");

                                // After a 2-second pause, the status is polled every 2 seconds
                                // until it reaches 65535 or more. After that the loop keeps
                                // checking until FileInUse reports the patch file free, so the
                                // delta is only read once its writer has released it.
                                Thread.Sleep(2000);
                                
                                mStat = PwgGetRunningStatus();
                                
                                while (flag_done == 0)
                                {                                    
                                    log.WriteLog("Creating patch(wait)..." + AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName, LOG3, SESSION_LOG, "S");

                                    if (mStat >= 65535)
                                    {
                                        if (!(FileInUse(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName)))
                                        {
                                            flag_done = 1;
                                        }
                                    }
                                    else
                                    { 
                                        Thread.Sleep(2000);
                                        mStat = PwgGetRunningStatus();
                                    }
                                }
                            }                            

                            // An extra 1-second pause after either engine, before the delta's size
                            // is read.
                            Thread.Sleep(1000);

                            log.WriteLog("Patch creation - END", LOG3, SESSION_LOG, "S");
                        }
                        catch (Exception ex)
                        {
                            log.WriteLog("Excp(Do_Patch_Routine_BB) - Phase - " + i + " :: " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
                        }
                    }
                }

                i = 5;
                log.WriteLog("Patch Routine - Phase - " + i, LOG3, DEBUG_LOG, "S");

                // The record is rebuilt as a delta entry. This step is also reached when
                // IsPatchDone skipped creation.
                objBitBkup.FileName = f.FullName.ToString();
                objBitBkup.FileExt = f.Extension.ToString();
                objBitBkup.Patch = 2;
                // Size of the delta as written in the temp folder, read through
                // System.IO.FileInfo.
                objBitBkup.FileSize = new FileInfo(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName).Length;
                // A zero-length delta is logged. If the file name part of f contains a Unicode
                // character, the record is flagged IsUnicodeFile and the routine returns before
                // cataloging. Other zero-length deltas continue to the catalog step.
                if (objBitBkup.FileSize == 0)
                {
                    log.WriteLog("Patch file size is zero - " + AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName, LOG3, SESSION_LOG, "S");
                    if (gs.ContainsUnicodeCharacter(FileNameOnly(f.FullName)))
                    {
                        objBitBkup.IsUnicodeFile = true;
                        return;                        
                    }
                }

                // FullPFolder is "/" plus the base's folder part. If the name has a backslash,
                // that is the text before the first one: "0007\name.bin" gives "/0007". Without a
                // backslash the first three characters are used: "abcdef" gives "/abc". A name
                // shorter than three characters makes Substring throw, which the outer catch logs.
                if (objBitBkup.BasePatchName.Contains("\\"))
                {
                    objBitBkup.FullPFolder = @"/" + objBitBkup.BasePatchName.Substring(0, objBitBkup.BasePatchName.IndexOf(@"\"));
                }
                else
                {
                    objBitBkup.FullPFolder = @"/" + objBitBkup.BasePatchName.Substring(0, 3);
                }
                
                objBitBkup.CatalogID = 0;
                // PatchCount advances by one per delta. The full routine resets it to 0, so the
                // first delta after a base is named from 0 and cataloged with 1.
                objBitBkup.PatchCount = objBitBkup.PatchCount + 1;
                objBitBkup.PatchStatus = 0;
                objBitBkup.PatchResult = 0;
                objBitBkup.BBCatID = 0;
                if (lngBBCatID > 0)
                {
                    objBitBkup.BBCatID = lngBBCatID;
                }

                // Same split-collection lookup as the full routine: RSPluginName comes from a
                // matching entry or is empty, and a non-empty ODFileID is copied onto the record.
                if (lngBBCatID > 0)
                {                    
                    RSplit_Collection rc = lstRSplit_Coll.FirstOrDefault(obj => obj.BBCatID == intBBCatID);
                    if (rc != null)
                    {
                        if (rc.PluginName != null)
                        {
                            objBitBkup.RSPluginName = rc.PluginName;
                        }
                        else
                        {
                            objBitBkup.RSPluginName = "";
                        }
                        if (!(String.IsNullOrEmpty(rc.ODFileID)))
                        {
                            objBitBkup.ODFileID = rc.ODFileID;
                            log.WriteLog("=>OD=> FileID - " + objBitBkup.ODFileID, LOG0, DEBUG_LOG, "S");
                        }
                    }
                    else
                    {
                        objBitBkup.RSPluginName = "";
                    }               
                }
                else
                {
                    objBitBkup.RSPluginName = "";
                }

                i = 6;
                log.WriteLog("Patch Routine - Phase - " + i, LOG3, DEBUG_LOG, "S");

                // Catalog gating mirrors the full routine. The delta must exist and pass
                // LimitExceeded_Filters, and the session quota check then applies once files have
                // been inserted and a quota is set.
                if (System.IO.File.Exists(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName))
                {
                    if (!(LimitExceeded_Filters(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName, objBitBkup.FileSize)))
                    {
                        // Do session quota limit check - Logic to stop the process only if more than 99% of session quota full
                        // This change made to avoid creation of partial catalog files
                        if ((Counter.Files_Inserted > 0) && (Sch_Prop.SizeLimitSessionQuota > 0))
                        {
                            if ((Counter.Bytes_Inserted < Sch_Prop.SizeLimitSessionQuota * 1024 * 1024))
                            {
                                // Same megabyte-to-byte arithmetic as for the base. With a quota
                                // of 50 (52,428,800 bytes) and 52,000,000 bytes inserted, a
                                // 400,000-byte delta fits (52,400,000) and a 500,000-byte delta
                                // does not.
                                if ((objBitBkup.FileSize + Counter.Bytes_Inserted) <= (Sch_Prop.SizeLimitSessionQuota * 1024 * 1024))
                                {
                                    i = 7;
                                    log.WriteLog("Patch Routine - Phase - " + i, LOG3, DEBUG_LOG, "S");

                                    if (BackupSetUp_INI_Info.IsSQLTempDatabase == true)
                                    {
                                        if ((objBitBkup.FileExt.ToLower() == ".mysql") || (objBitBkup.FileExt.ToLower() == ".pgsql"))
                                        {
                                            if (Append_Catalog_BitBkup_Other_SQL_Plugins_SQLTDB(objBitBkup, iType) > 0)
                                            {
                                                log.WriteLog("Catalog Updated " + iType, LOG3, SESSION_LOG, "S");

                                                Update_BTemp_Table();
                                            }
                                        }
                                        else
                                        {
                                            // For deltas that are not .mysql or .pgsql, the
                                            // catalog calls receive 1 rather than iType, both here
                                            // and in set_Patch_Entry below. The .mysql and .pgsql
                                            // paths pass iType.
                                            if (Append_Catalog_BitBkup_SQLTDB(objBitBkup, 1) > 0)
                                            {
                                                log.WriteLog("Catalog Updated " + iType, LOG3, SESSION_LOG, "S");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if ((objBitBkup.FileExt.ToLower() == ".mysql") || (objBitBkup.FileExt.ToLower() == ".pgsql"))
                                        {
                                            if (Append_Catalog_BitBkup_Other_SQL_Plugins(objBitBkup) > 0)
                                            {
                                                set_Patch_Entry(objBitBkup, iType);
                                            }
                                        }
                                        else
                                        {
                                            if (Append_Catalog_BitBkup(objBitBkup) > 0)
                                            {
                                                set_Patch_Entry(objBitBkup, 1);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    log.WriteLog("SKIPPED(Session Quota Limt Exceeded) : File - " + f.FullName + ", Size - " + SizeSuffix(Convert.ToInt64(objBitBkup.FileSize)), LOG0, BACKUP_LOG, "S");
                                }
                            }
                            // Evaluated after the catalog step whether or not this delta was
                            // added. Reaching SessionQuotaLimit_99Percent sets
                            // bSessionQuotaLimitReached.
                            if (Counter.Bytes_Inserted >= SessionQuotaLimit_99Percent)
                            {
                                log.WriteLog("Session Quota Limit reached 99 percent.", LOG0, BACKUP_LOG, "S");
                                bSessionQuotaLimitReached = true;
                            }
                        }
                        else
                        {
                            // Quota not in force: the delta is cataloged with no size check.
                            i = 8;
                            log.WriteLog("Patch Routine - Phase - " + i, LOG3, DEBUG_LOG, "S");

                            if (BackupSetUp_INI_Info.IsSQLTempDatabase == true)
                            {
                                if ((objBitBkup.FileExt.ToLower() == ".mysql") || (objBitBkup.FileExt.ToLower() == ".pgsql"))
                                {
                                    if (Append_Catalog_BitBkup_Other_SQL_Plugins_SQLTDB(objBitBkup, iType) > 0)
                                    {
                                        log.WriteLog("Catalog Updated " + iType, LOG3, SESSION_LOG, "S");

                                        Update_BTemp_Table();
                                    }
                                }
                                else
                                {
                                    if (Append_Catalog_BitBkup_SQLTDB(objBitBkup, 1) > 0)
                                    {
                                        log.WriteLog("Catalog Updated " + iType, LOG3, SESSION_LOG, "S");
                                    }
                                }
                            }
                            else
                            {
                                if ((objBitBkup.FileExt.ToLower() == ".mysql") || (objBitBkup.FileExt.ToLower() == ".pgsql"))
                                {
                                    if (Append_Catalog_BitBkup_Other_SQL_Plugins(objBitBkup) > 0)
                                    {
                                        set_Patch_Entry(objBitBkup, iType);
                                    }
                                }
                                else
                                {
                                    if (Append_Catalog_BitBkup(objBitBkup) > 0)
                                    {
                                        set_Patch_Entry(objBitBkup, 1);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A missing delta is logged to the backup log but, unlike a missing base, does
                    // not increment Files_Skipped.
                    log.WriteLog("Patch file not exists - " + AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName, LOG0, BACKUP_LOG, "S");
                }

                i = 9;
                log.WriteLog("Patch Routine - Phase - " + i, LOG3, DEBUG_LOG, "S");

                return;
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(Do_Patch_Routine_BB) - Phase - " + i + " :: " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");                
                return;
            }
            finally
            {
                log.WriteLog("Completed Do_Patch_Routine_BB_Delimon() - " + f.FullName, LOG3, SESSION_LOG, "S");
                //This sub-routine will increase subfolder folder number and reset the filename counter as required
                f = null;
                // Same subfolder rollover as after a base: when the file count under
                // Next_SubFolder is exactly intScanSize, the subfolder advances.
                if (System.IO.Directory.GetFiles(AppendBS(DRATEREL_TEMPPATH) + BackupSet_Info.Next_SubFolder, "*", System.IO.SearchOption.AllDirectories).Length == intScanSize)
                {
                    IncrementFolder(BackupSet_Info.Next_SubFolder, true);
                    log.WriteLog("Reset SubFolder - " + BackupSet_Info.Next_SubFolder.ToString(), LOG0, SESSION_LOG, "S");
                }
            }
        }

        /// <summary>
        /// Returns the DestFile stored in LongPaths256 for the current backup set and
        /// objBitBkup.FileName. It returns an empty string when no row matches or when any step
        /// throws.
        /// </summary>
        private string get_UniqueFilename_From_Longpath256()
        {
            string qryString = "";            
            string strDestFile = "";

            System.Data.DataTable mTable = new System.Data.DataTable();

            try
            {
                log.WriteLog("Calling get_UniqueFilename_From_Longpath256()...", LOG3, SESSION_LOG, "S");

                if (objBitBkup.LPathID == 0)
                {
                    // Matches on the stored folder and file joined with a backslash, so FileName
                    // must be the full path in that form. Doubling single quotes keeps a name such
                    // as it's.txt from ending the SQL literal. TOP 1 takes a single row if several
                    // match.
                    qryString = "SELECT TOP 1 DestFile AS DestFile FROM LongPaths256 " +
                        " WHERE SetNameID = " + BackupSet_Info.SetNameID + " AND (SourceFolder + '\\' + SourceFile) = '" + objBitBkup.FileName.Replace("'", "''") + "'";
                }

                log.WriteLog("QUERY - " + qryString, LOG3, SESSION_LOG, "S");
                mTable = RBScanningDAL.get_Data(qryString, "LongPaths256");

                // Only the first row is read. A null table or no rows leaves the empty default,
                // and a DBNull DestFile also becomes an empty string through Convert.ToString.
                if ((mTable != null) && (mTable.Rows.Count > 0))
                {
                    strDestFile = Convert.ToString(mTable.Rows[0]["DestFile"] ?? "");
                }
                // Disposal errors are ignored so they cannot discard a result that has already
                // been read.
                try
                {
                    mTable.Dispose();
                }
                catch (Exception)
                {
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(get_UniqueFilename_From_Longpath256) - " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
            }
            mTable = null;
            return strDestFile; 
        }        
    }
}
