/*
 * Decides, for one scanned file, whether it joins the backup and in which list, and copies
 * long-path files to short names. Filter_Data_Delimon first checks cancel and quota, then
 * exclusions, global filters and shortcuts. It then runs the backup-type and file-selection tests
 * and appends one entry to lstIncludedFiles, or to lstOneDrive_Coll for OneDrive placeholder
 * files. It reads and writes shared form state: Counter, lstModifiedDate and the OneDrive path
 * fields, and ONEDRIVE_ROOTPATH set for one file is still there for the next.
 * process_LongPath_Delimon copies a file into the Long_Path folder under a short name, records it
 * and returns its ID. Both methods log exceptions rather than pass them on.
 */
using System;
using System.Linq;
using Delimon.Win32.IO;

namespace ZalroVel
{
    public partial class frmBackupProgress : System.Windows.Forms.Form
    {
        /// <summary>
        /// Takes either a file object alone, with sFilePath empty so the other values are read from
        /// fi, or a path with its extension, dates and size already known. fi is still read for the
        /// Archive attribute in the archive-bit branches. The result is a side effect: at most one
        /// entry is appended, to lstOneDrive_Coll when IsOneDriveOfflineFile is true and to
        /// lstIncludedFiles otherwise. Each early return leaves both lists untouched.
        /// </summary>
        private void Filter_Data_Delimon(Delimon.Win32.IO.FileInfo fi, string sFilePath, string sExt, System.DateTime dateCreated, System.DateTime lastModified, long lFileSize, bool IsOneDriveOfflineFile = false)
        {
            // Phase marker, raised as the method moves through its stages and written to the debug
            // log, so the log shows how far the last file got; it is also put into the OneDrive
            // error message.
            int iFlag = 0;
            try
            {
                // Runs before anything else, so a cancelled session or a reached quota drops every
                // remaining file without logging or counting it. The status is upper-cased before
                // comparing, so 'Cancel' and 'cancel' both stop.
                if (sBackupProgressStatus.ToUpper() == "CANCEL" || bSessionQuotaLimitReached == true)
                    return;

                iFlag = 1;
                log.WriteLog("FDD(Phase) - " + iFlag, LOG3, DEBUG_LOG, "S");

                bool bIsLongPath = false;

                if (string.IsNullOrEmpty(sFilePath))
                {
                    // The values are read from fi only when no path was passed in; when a path is
                    // given, the passed extension, dates and size are used as they are.
                    sFilePath = fi.FullName;
                    sExt = fi.Extension;
                    dateCreated = fi.CreationTimeUtc;
                    dateCreated = dateCreated.ToUniversalTime();
                    lastModified = fi.LastWriteTimeUtc;

                    // Clamps very old modification times to a fixed floor, so later date
                    // comparisons and the stored entry never see an earlier value.
                    if (lastModified < Convert.ToDateTime("01/01/1900 11:59:00 AM"))
                        lastModified = Convert.ToDateTime("01/01/1900 11:59:00 AM");

                    // A value already marked UTC is left unchanged, but the parsed floor value has
                    // unspecified kind, which ToUniversalTime treats as local time and shifts by
                    // the local offset.
                    lastModified = lastModified.ToUniversalTime();
                    lFileSize = fi.Length;
                }

                iFlag = 2;
                log.WriteLog("FDD(Phase) - " + iFlag + " - " + sFilePath, LOG3, DEBUG_LOG, "S");

                // The length is measured after ReplaceSingleQuote and only marks the file: a path
                // of 300 characters sets bIsLongPath, but the file is still filtered and added
                // like any other, with the flag passed into Included_Files.
                if (ReplaceSingleQuote(sFilePath).Length > 255) //File with more than 255 characters are considered as long path
                {
                    log.WriteLog("FDD(LPFile) - True => " + sFilePath, LOG3, DEBUG_LOG, "S");
                    bIsLongPath = true;
                }

                // Matches the whole path, trimmed and case-insensitive, so 'C:\Data\A.TXT '
                // matches an entry 'c:\data\a.txt'. Unlike the global filter and shortcut skips
                // below, neither this check nor the extension check adds to Counter.Files_Skipped.
                if (lstExcludedFiles.Any(x => x.Filepath.ToLower().Trim().ToString() == sFilePath.ToLower().Trim().ToString()))
                {
                    log.WriteLog("SKIPPED(File excluded) - " + sFilePath, LOG0, BACKUP_LOG, "S");
                    return;
                }

                // The extension comparison is case-insensitive but otherwise exact, so '.TMP'
                // matches '.tmp'. An entry must be written in the same form as sExt, with or
                // without the leading dot.
                if (lstFileExclusions.Any(x => x.ToLower() == sExt.ToLower()))
                {
                    log.WriteLog("SKIPPED(File Exclusion) - " + sFilePath.ToString(), LOG0, SESSION_LOG, "S");
                    return;
                }

                if (CheckGlobalFilters(sFilePath))
                {
                    log.WriteLog("SKIPPED(GlobalFilters) - " + sFilePath, LOG2, BACKUP_LOG, "S");
                    Counter.Files_Skipped++;
                    return;
                }

                // Shortcuts are skipped by extension alone, after the configurable filters, and
                // are counted as skipped.
                if (sExt.ToLower() == ".lnk")
                {
                    log.WriteLog("SKIPPED(Shortcut(lnk) - " + sFilePath, LOG2, BACKUP_LOG, "S");
                    Counter.Files_Skipped++;
                    return;
                }

                // For a differential set SpecialFilters runs here once, before the OneDrive work,
                // and the differential branch below then adds without calling it again. Other
                // backup types call SpecialFilters inside each branch that decides to add, so for
                // them it runs only on files that pass the date or attribute test.
                if (BackupSet_Info.BackupType == 3) //Differential
                {
                    if (SpecialFilters(sFilePath, lFileSize))
                        return;
                }

                // Guards everything that follows; with an empty path nothing is added.
                if (!string.IsNullOrEmpty(sFilePath))
                {
                    log.WriteLog("Filter_Data_Delimon() - " + sFilePath, LOG3, SESSION_LOG, "S");
                    string sODFileName = "";
                    string sODFolderPath = "";
                    string sODTempPath = "";

                    // OneDrive placeholder files are split into a file name, a folder path
                    // relative to the OneDrive root and a temp folder, and these three values go
                    // into the OneDrive_Files entry. ONEDRIVE_ROOTPATH is a shared field rewritten
                    // here from the current path.
                    if (IsOneDriveOfflineFile == true)
                    {
                        try
                        {
                            // getOneDriveTemppath is called only while ONEDRIVE_TEMPPATH is empty,
                            // so once the field holds a value, later files reuse it.
                            if (string.IsNullOrEmpty(ONEDRIVE_TEMPPATH)) //if NULL, read from Temp
                            {
                                getOneDriveTemppath(sFilePath);
                            }

                            ///// OD related

                            sODFileName = Path.GetFileName(sFilePath);

                            // The verbatim pattern is two backslashes and the replacement is one,
                            // so 'C:\\Temp\\OD' becomes 'C:\Temp\OD'. Replace makes a single pass,
                            // so a run of four backslashes becomes two.
                            sODTempPath = ONEDRIVE_TEMPPATH.Replace(@"\\", "\\");

                            // The root is found from three sources, tried in order: a literal
                            // \onedrive\ segment, the business root path, then the configured root
                            // folder name. The first that applies sets sODFolderPath; when none
                            // matches, it stays empty.
                            try
                            {
                                if (sFilePath.ToLower().Contains(@"\onedrive\"))
                                {
                                    // The +10 is the length of '\onedrive\', so the root ends just
                                    // after its closing backslash. 'C:\Home\OneDrive\Docs\a.txt'
                                    // gives root 'C:\Home\OneDrive\'; removing the root and then
                                    // '\a.txt' leaves 'Docs'.
                                    ONEDRIVE_ROOTPATH = sFilePath.Substring(0, sFilePath.ToLower().IndexOf(@"\onedrive\") + 10);
                                    sODFolderPath = sFilePath.Replace(ONEDRIVE_ROOTPATH, "").Replace("\\" + sODFileName, "");
                                }
                                else if (!string.IsNullOrEmpty(ONEDRIVE_ROOTPATH_BUSINESS) && sFilePath.ToLower().Contains(ONEDRIVE_ROOTPATH_BUSINESS.ToLower()))
                                {
                                    // The business root is removed as given, and a leading
                                    // backslash decides whether the file name is removed with or
                                    // without one. Root 'D:\Biz' and path 'D:\Biz\Plans\q.xlsx'
                                    // leave '\Plans\q.xlsx', then '\Plans'.
                                    sODFolderPath = sFilePath.Replace(ONEDRIVE_ROOTPATH_BUSINESS, "");

                                    if (sODFolderPath.StartsWith("\\"))
                                        sODFolderPath = sODFolderPath.Replace("\\" + sODFileName, "");
                                    else
                                        sODFolderPath = sODFolderPath.Replace(sODFileName, "");
                                }
                                else if (!string.IsNullOrEmpty(ONEDRIVE_ROOTFOLDER_NAME))
                                {
                                    string sFolderName = ONEDRIVE_ROOTFOLDER_NAME;
                                    log.WriteLog("sFolderName - " + sFolderName, LOG0, DEBUG_LOG, "S");

                                    if (BackupSetUp_INI_Info.IsOneDriveCorporateAccount)
                                    {
                                        log.WriteLog("Step 1", LOG0, DEBUG_LOG, "S");

                                        if (sFilePath.ToLower().Contains(sFolderName.ToLower()))
                                        {
                                            log.WriteLog("Step 2", LOG0, DEBUG_LOG, "S");

                                            // The cut point is the end of the folder name plus one
                                            // character, which takes the separator after it. Name
                                            // 'Cloud' in 'D:\Cloud\Sub\f.doc' starts at index 3,
                                            // so the root is the first 9 characters, 'D:\Cloud\',
                                            // and the folder path is 'Sub'. The same steps run for
                                            // corporate accounts and for names without '*'.
                                            ONEDRIVE_ROOTPATH = sFilePath.Substring(0, sFilePath.ToLower().IndexOf(sFolderName.ToLower()) + (sFolderName.Length + 1));
                                            log.WriteLog("Step 3 - " + ONEDRIVE_ROOTPATH, LOG0, DEBUG_LOG, "S");

                                            sODFolderPath = sFilePath.Replace(ONEDRIVE_ROOTPATH, "").Replace("\\" + sODFileName, "");
                                            log.WriteLog("Step 4 - " + sODFolderPath, LOG0, DEBUG_LOG, "S");
                                        }
                                    }
                                    else if (!(sFolderName.Contains("*"))) //ONEDRIVE_ROOTFOLDER_NAME - No asterisk in the folder name
                                    {
                                        log.WriteLog("Step 1", LOG0, DEBUG_LOG, "S");

                                        if (sFilePath.ToLower().Contains(sFolderName.ToLower()))
                                        {
                                            log.WriteLog("Step 2", LOG0, DEBUG_LOG, "S");

                                            ONEDRIVE_ROOTPATH = sFilePath.Substring(0, sFilePath.ToLower().IndexOf(sFolderName.ToLower()) + (sFolderName.Length + 1));
                                            log.WriteLog("Step 3 - " + ONEDRIVE_ROOTPATH, LOG0, DEBUG_LOG, "S");

                                            sODFolderPath = sFilePath.Replace(ONEDRIVE_ROOTPATH, "").Replace("\\" + sODFileName, "");
                                            log.WriteLog("Step 4 - " + sODFolderPath, LOG0, DEBUG_LOG, "S");
                                        }
                                    }
                                    else //Asterisk in the folder
                                    {
                                        // A name containing '*' is a list of alternatives, so
                                        // 'Cloud*Sync' tries 'Cloud' and then 'Sync'. The first
                                        // piece found in the path sets the root the same way as
                                        // above; if no piece is found, the folder path stays
                                        // empty.
                                        foreach (string sItem in ONEDRIVE_ROOTFOLDER_NAME.Split('*'))
                                        {
                                            sFolderName = sItem;
                                            if (sFilePath.ToLower().Contains(sFolderName.ToLower()))
                                            {
                                                ONEDRIVE_ROOTPATH = sFilePath.Substring(0, sFilePath.ToLower().IndexOf(sFolderName.ToLower()) + (sFolderName.Length + 1));
                                                sODFolderPath = sFilePath.Replace(ONEDRIVE_ROOTPATH, "").Replace("\\" + sODFileName, "");
                                                break;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    log.WriteLog("Unable to get OD RootFolder.", LOG0, DEBUG_LOG, "S");
                                }


                            }
                            catch (Exception exOD)
                            {
                                // A failure here only loses the folder path; execution continues
                                // past this catch, so the file is still added with whatever values
                                // were set.
                                log.WriteLog("Excp(OD_FOLDERPATH) => " + exOD.Message.ToString(), LOG0, DEBUG_LOG, "S");
                            }
                            // the file name goes also where this system's scan gives '/' before it
                            sODFolderPath = sODFolderPath.Replace("/" + sODFileName, "");

                            log.WriteLog("OD_FILE_PATH      => " + sFilePath, LOG0, DEBUG_LOG, "S");
                            log.WriteLog("OD_FILE_NAME      => " + sODFileName, LOG0, DEBUG_LOG, "S");
                            log.WriteLog("OD_FOLDER_PATH    => " + sODFolderPath, LOG0, DEBUG_LOG, "S");
                            log.WriteLog("ONEDRIVE_ROOTPATH => " + ONEDRIVE_ROOTPATH, LOG0, DEBUG_LOG, "S");
                            log.WriteLog("ONEDRIVE_ROOTFOLDER_NAME   => " + ONEDRIVE_ROOTFOLDER_NAME, LOG0, DEBUG_LOG, "S");
                            log.WriteLog("ONEDRIVE_ROOTPATH_BUSINESS => " + ONEDRIVE_ROOTPATH_BUSINESS, LOG0, DEBUG_LOG, "S");

                        }
                        catch (Exception exODScan)
                        {
                            // Logged with the current phase. The method then goes on to the add
                            // step with whatever OneDrive values were set before the failure.
                            log.WriteLog("FDD(Phase) - " + iFlag + " => " + exODScan.Message.ToString(), LOG0, DEBUG_LOG, "S");
                        }
                    }

                    // Differential adds every file that reached this point; the date and attribute
                    // tests below apply only to other backup types.
                    if (BackupSet_Info.BackupType == 3) //Differential
                    {
                        // Ordinary files carry the extension, UTC modified time, long-path flag
                        // and the shared ONEDRIVE_FILE_ID. OneDrive placeholders go to their own
                        // list with the split name, folder and temp path, and an empty last value.
                        if (IsOneDriveOfflineFile == false)
                            lstIncludedFiles.Add(new Included_Files(sFilePath, sExt, lastModified, lFileSize, bIsLongPath, IsOneDriveOfflineFile, sODTempPath, ONEDRIVE_FILE_ID));
                        else
                            lstOneDrive_Coll.Add(new OneDrive_Files(sFilePath, lFileSize, sODFileName, sODFolderPath, sODTempPath, ""));
                    }
                    else //Any data type and not differential
                    {
                        iFlag = 3;
                        log.WriteLog("FDD(Phase) - " + iFlag, LOG3, DEBUG_LOG, "S");
                        // First run of an incremental set. With DisableFirstFull off, every file
                        // that passes SpecialFilters is taken; with it on, only files selected by
                        // the archive bit or by the cutoff date are taken.
                        if (BackupSet_Info.Incremental_FirstTime == true)
                        {
                            iFlag = 4;
                            log.WriteLog("FDD(Phase) - " + iFlag, LOG3, DEBUG_LOG, "S");
                            if (RKey.DisableFirstFull == false)
                            {
                                iFlag = 5;
                                log.WriteLog("FDD(Phase) - " + iFlag, LOG3, DEBUG_LOG, "S");
                                if (SpecialFilters(sFilePath, lFileSize))
                                {
                                    return;
                                }

                                if (IsOneDriveOfflineFile == false)
                                    lstIncludedFiles.Add(new Included_Files(sFilePath, sExt, lastModified, lFileSize, bIsLongPath, IsOneDriveOfflineFile, sODTempPath, ONEDRIVE_FILE_ID));
                                else
                                    lstOneDrive_Coll.Add(new OneDrive_Files(sFilePath, lFileSize, sODFileName, sODFolderPath, sODTempPath, ""));
                            }
                            else if (RKey.DisableFirstFull == true)
                            {
                                iFlag = 6;
                                log.WriteLog("FDD(Phase) - " + iFlag, LOG3, DEBUG_LOG, "S");
                                if (Sch_Prop.FileSelection == 0)
                                {
                                    // fi is read here even when the caller supplied the path, so
                                    // fi must be non-null for this branch. A null throws, the
                                    // outer catch logs it, and the file is left out.
                                    if (fi.Attributes.HasFlag(Delimon.Win32.IO.FileAttributes.Archive))
                                    {
                                        if (SpecialFilters(sFilePath, lFileSize))
                                        {
                                            return;
                                        }
                                        if (IsOneDriveOfflineFile == false)
                                            lstIncludedFiles.Add(new Included_Files(sFilePath, sExt, lastModified, lFileSize, bIsLongPath, IsOneDriveOfflineFile, sODTempPath, ONEDRIVE_FILE_ID));
                                        else
                                            lstOneDrive_Coll.Add(new OneDrive_Files(sFilePath, lFileSize, sODFileName, sODFolderPath, sODTempPath, ""));
                                    }
                                    else
                                    {
                                        // Logged only; a file without the archive bit is not
                                        // counted in Counter.Files_Skipped.
                                        log.WriteLog("SKIPPED - ArchiveBit not reset - " + sFilePath, LOG3, BACKUP_LOG, "S");
                                    }
                                }
                                else
                                {
                                    iFlag = 7;
                                    log.WriteLog("FDD(Phase) - " + iFlag, LOG3, DEBUG_LOG, "S");
                                    // The comparisons are strict, so a file whose creation and
                                    // modification times both equal or precede the cutoff is
                                    // skipped. Either date alone is enough: a copied-in file with
                                    // a new creation time and an old modified time is still taken.
                                    if ((dateCreated > BackupSetUp_INI_Info.DisableFirstFull_ModifiedDate) || (lastModified > BackupSetUp_INI_Info.DisableFirstFull_ModifiedDate))
                                    {
                                        if (SpecialFilters(sFilePath, lFileSize))
                                        {
                                            return;
                                        }
                                        if (IsOneDriveOfflineFile == false)
                                            lstIncludedFiles.Add(new Included_Files(sFilePath, sExt, lastModified, lFileSize, bIsLongPath, IsOneDriveOfflineFile, sODTempPath, ONEDRIVE_FILE_ID));
                                        else
                                            lstOneDrive_Coll.Add(new OneDrive_Files(sFilePath, lFileSize, sODFileName, sODFolderPath, sODTempPath, ""));
                                    }
                                    else
                                    {
                                        log.WriteLog("SKIPPED - File not modified - " + sFilePath, LOG3, BACKUP_LOG, "S");
                                    }
                                }
                            }
                        }
                        else if (BackupSet_Info.Incremental_FirstTime == false)
                        {
                            iFlag = 8;
                            log.WriteLog("FDD(Phase) - " + iFlag, LOG3, DEBUG_LOG, "S");
                            // FastPick takes a file when either its creation time or its
                            // modification time is later than FastPickDate.
                            if (Sch_Prop.FileSelection == 2) //FastPick
                            {
                                if ((dateCreated > BackupSet_Info.FastPickDate) || (lastModified > BackupSet_Info.FastPickDate))
                                {
                                    if (SpecialFilters(sFilePath, lFileSize))
                                    {
                                        return;
                                    }
                                    if (IsOneDriveOfflineFile == false)
                                        lstIncludedFiles.Add(new Included_Files(sFilePath, sExt, lastModified, lFileSize, bIsLongPath, IsOneDriveOfflineFile, sODTempPath, ONEDRIVE_FILE_ID));
                                    else
                                        lstOneDrive_Coll.Add(new OneDrive_Files(sFilePath, lFileSize, sODFileName, sODFolderPath, sODTempPath, ""));
                                }
                                else
                                {
                                    log.WriteLog("SKIPPED - File not modified - " + sFilePath, LOG3, BACKUP_LOG, "S");
                                }
                            }
                            else
                            {
                                iFlag = 9;
                                log.WriteLog("FDD(Phase) - " + iFlag, LOG3, DEBUG_LOG, "S");
                                // Archive-bit mode. Any FileSelection other than 0, 1 or 2 on this
                                // path adds nothing and logs no skip.
                                if (Sch_Prop.FileSelection == 0) //Archive Bit reset
                                {
                                    if (fi.Attributes.HasFlag(Delimon.Win32.IO.FileAttributes.Archive))
                                    {
                                        iFlag = 10;
                                        log.WriteLog("FDD(Phase) - " + iFlag, LOG3, DEBUG_LOG, "S");
                                        if (SpecialFilters(sFilePath, lFileSize))
                                        {
                                            return;
                                        }
                                        if (IsOneDriveOfflineFile == false)
                                            lstIncludedFiles.Add(new Included_Files(sFilePath, sExt, lastModified, lFileSize, bIsLongPath, IsOneDriveOfflineFile, sODTempPath, ONEDRIVE_FILE_ID));
                                        else
                                            lstOneDrive_Coll.Add(new OneDrive_Files(sFilePath, lFileSize, sODFileName, sODFolderPath, sODTempPath, ""));
                                    }
                                    else
                                    {
                                        iFlag = 11;
                                        log.WriteLog("FDD(Phase) - " + iFlag, LOG3, DEBUG_LOG, "S");
                                        // Without FastScan, a file lacking the archive bit is
                                        // skipped; with FastScan, the FastPick date test below is
                                        // used as a fallback.
                                        if (BackupSetUp_INI_Info.FastScan == false)
                                        {
                                            log.WriteLog("SKIPPED - ArchiveBit not reset - " + sFilePath, LOG3, BACKUP_LOG, "S");
                                        }
                                        else
                                        {
                                            iFlag = 12;
                                            log.WriteLog("FDD(Phase) - " + iFlag + ", FPD - " + BackupSet_Info.FastPickDate, LOG3, DEBUG_LOG, "S");
                                            // The string is how DateTime's default value prints
                                            // under an en-US culture. When FastPickDate prints
                                            // that way, no date test runs and the file is neither
                                            // added nor logged as skipped.
                                            if (BackupSet_Info.FastPickDate.ToString() != "1/1/0001 12:00:00 AM")
                                            {
                                                if ((dateCreated > BackupSet_Info.FastPickDate) || (lastModified > BackupSet_Info.FastPickDate))
                                                {
                                                    if (SpecialFilters(sFilePath, lFileSize))
                                                    {
                                                        return;
                                                    }
                                                    if (IsOneDriveOfflineFile == false)
                                                        lstIncludedFiles.Add(new Included_Files(sFilePath, sExt, lastModified, lFileSize, bIsLongPath, IsOneDriveOfflineFile, sODTempPath, ONEDRIVE_FILE_ID));
                                                    else
                                                        lstOneDrive_Coll.Add(new OneDrive_Files(sFilePath, lFileSize, sODFileName, sODFolderPath, sODTempPath, ""));
                                                }
                                                else
                                                {
                                                    log.WriteLog("SKIPPED - File not modified(FS) - " + sFilePath, LOG3, BACKUP_LOG, "S");
                                                }
                                            }

                                        }
                                    }
                                }
                                else if (Sch_Prop.FileSelection == 1) //FileByFile
                                {
                                    iFlag = 13;
                                    log.WriteLog("FDD(Phase) - " + iFlag, LOG3, DEBUG_LOG, "S");
                                    get_Files_ModifiedDate_FileByFile(sFilePath, lFileSize);
                                    // The path match here is exact and case-sensitive, unlike the
                                    // exclusion check. A path with no entry falls to the new-file
                                    // branch and is added if SpecialFilters passes it.
                                    if (lstModifiedDate.Count > 0 && lstModifiedDate.Exists(x => x.Filepath == sFilePath))
                                    {
                                        iFlag = 14;
                                        log.WriteLog("lastModified - " + lastModified.ToString("MM/dd/yyyy hh:mm:ss"), LOG3, DEBUG_LOG, "S");
                                        DateTime val = lstModifiedDate.First(item => item.Filepath == sFilePath).ModifiedDate;
                                        log.WriteLog("value - " + val.ToString("MM/dd/yyyy hh:mm:ss"), LOG3, DEBUG_LOG, "S");

                                        // Dates are compared as 'MM/dd/yyyy hh:mm:ss' text, so
                                        // fractions of a second are ignored: a stored 10:15:30.2
                                        // and a current 10:15:30.9 count as equal, and the file is
                                        // skipped. Only differing text adds the file.
                                        if (!(lstModifiedDate.Exists(x => x.Filepath == sFilePath && x.ModifiedDate.ToString("MM/dd/yyyy hh:mm:ss") == lastModified.ToString("MM/dd/yyyy hh:mm:ss"))))
                                        {
                                            //items not equal
                                            if (SpecialFilters(sFilePath, lFileSize))
                                            {
                                                return;
                                            }
                                            if (IsOneDriveOfflineFile == false)
                                                lstIncludedFiles.Add(new Included_Files(sFilePath, sExt, lastModified, lFileSize, bIsLongPath, IsOneDriveOfflineFile, sODTempPath, ONEDRIVE_FILE_ID));
                                            else
                                                lstOneDrive_Coll.Add(new OneDrive_Files(sFilePath, lFileSize, sODFileName, sODFolderPath, sODTempPath, ""));
                                        }
                                        else
                                        {
                                            //items equal
                                            log.WriteLog("SKIPPED - File not modified - " + sFilePath, LOG3, BACKUP_LOG, "S");
                                        }
                                    }
                                    else
                                    {
                                        iFlag = 15;
                                        log.WriteLog("FDD(Phase) - " + iFlag + " => LP : " + bIsLongPath.ToString(), LOG3, DEBUG_LOG, "S");
                                        log.WriteLog("NEW FILE(May be newly added) - " + sFilePath, LOG3, BACKUP_LOG, "S");
                                        if (SpecialFilters(sFilePath, lFileSize))
                                            return;

                                        if (IsOneDriveOfflineFile == false)
                                            lstIncludedFiles.Add(new Included_Files(sFilePath, sExt, lastModified, lFileSize, bIsLongPath, IsOneDriveOfflineFile, sODTempPath, ONEDRIVE_FILE_ID));
                                        else
                                            lstOneDrive_Coll.Add(new OneDrive_Files(sFilePath, lFileSize, sODFileName, sODFolderPath, sODTempPath, ""));
                                    }
                                }
                            }
                        }
                    }
                }
                return;
            }
            catch (Exception exFD)
            {
                // Any exception drops this file. It is logged to the session log, nothing is
                // added, and the caller carries on with no error.
                log.WriteLog("Excp(Filter_Data) - " + exFD.Message.ToString(), LOG3, SESSION_LOG, "S");
            }
            finally
            {
                int i = lstOneDrive_Coll.Count;
                fi = null;
                sFilePath = null;
                sExt = null;
            }
        }
        
        /// <summary>
        /// Copies a file with a long path into the Long_Path folder under a short name and records
        /// the pair. On success iLPathID holds the stored ID and sLPName the short name. iLPathID
        /// stays 0 when a step throws or Append_LongPath returns 0 or less, while sLPName may
        /// already be set by then.
        /// </summary>
        private void process_LongPath_Delimon(string sSPath, string sExt, out int iLPathID, out string sLPName, string sLUName = "")
        {
            iLPathID = 0;
            sLPName = "";

            try
            {
                log.WriteLog("Calling process_LongPath_Delimon()...", LOG3, SESSION_LOG, "S");

                if (string.IsNullOrEmpty(sLUName))
                {
                    // A new name is a GUID plus the original extension: with '.docx', a
                    // 36-character GUID followed by '.docx'. The name stays short however long the
                    // source path is.
                    sLPName = Guid.NewGuid().ToString() + sExt; //Generate unique name (Update)
                }
                else
                {
                    // Passing sLUName reuses an earlier short name, so the copy replaces the
                    // earlier one instead of making a second.
                    sLPName = sLUName; //We should use existing name while processing again(Update)
                }


                string sRName = sSPath.Substring(sSPath.LastIndexOf("\\") + 1);

                // The target is the Long_Path folder, passed through AppendBS, followed by the
                // short name.
                string sDFile = AppendBS(BackupSet_Info.Long_Path) + sLPName;

                //Backing original long path file to moved folder while upload
                log.WriteLog("sSPath - " + sSPath, LOG3, SESSION_LOG, "S");
                log.WriteLog("sDFile - " + sDFile, LOG3, SESSION_LOG, "S");

                try
                {
                    // Folder creation errors are ignored. If the folder is still missing, the copy
                    // below throws and the outer catch logs it, leaving iLPathID at 0.
                    if (!System.IO.Directory.Exists(BackupSet_Info.Long_Path))
                    {
                        System.IO.Directory.CreateDirectory(BackupSet_Info.Long_Path);
                    }
                }
                catch (Exception)
                {
                }

                // An existing copy with the same name is deleted first, so a reused sLUName gets a
                // fresh copy of the current source.
                if (Delimon.Win32.IO.File.Exists(sDFile))
                    Delimon.Win32.IO.File.Delete(sDFile);

                // Checked again after the delete; if the target still exists, nothing is copied or
                // recorded.
                if (!Delimon.Win32.IO.File.Exists(sDFile))
                {
                    Delimon.Win32.IO.File.Copy(sSPath, sDFile, true);
                    // The ID is looked up by short name only after Append_LongPath returns a
                    // positive value. Otherwise the copy stays in the folder but iLPathID remains
                    // 0.
                    if (Append_LongPath(sSPath, sLPName) > 0) //for checking and append LP file's full path in RBLongPath table.
                    {
                        iLPathID = get_LongPath_ID(sLPName);
                    }
                }
            }
            catch (Exception exLP)
            {
                log.WriteLog("Error(process_LongPath_Delimon) - " + exLP.Message.ToString(), LOG3, SESSION_LOG, "S");
            }
        }
    }
}
