/*
 * Decides, for one file path or for the files directly inside one folder, whether each file enters
 * the backup, using Delimon.Win32.IO calls to read attributes and list files. enum_Files_Delimon
 * works in one of two modes. With IsIncl true it applies folder, path and extension exclusions,
 * the attribute skips and the auto-select inclusion rule, then hands each accepted file to
 * Filter_Data_Delimon and, unless the file is marked offline, to Process_Data or Process_Data_BB.
 * With IsIncl false it only records files in lstExcludedFiles, so an exclusion pass has to run
 * before the inclusion pass for those paths to be dropped. Errors are logged and swallowed at
 * several levels, and in a folder a failure on one file moves the loop on to the next.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.IO;


using Delimon.Win32.IO;

namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        /// <summary>
        /// Chooses how auto-select uses lstFileInclusions. When false, only files whose extension
        /// is in the list are taken; when true the test is inverted and only files whose extension
        /// is not in the list are taken. This method only reads it.
        /// </summary>
        private bool SkipASInclusions = false;




        /// <summary>
        /// Path fragment compared against the lowercased file or folder path. For a file, a match
        /// turns on the offline attribute test below. For a folder, a match together with
        /// IsOneDriveFolderOverride lets a reparse-point folder be listed instead of skipped.
        /// </summary>
        static string OD_SKIP_DIRECTORY_JUNCTION = @"\AppData\Local\Microsoft\OneDrive";

        /// <summary>
        /// Static, so every frmBackupProgress instance shares it. Once true, the per-folder file
        /// loop stops before its next file. This method reads it but never sets it.
        /// </summary>
        static bool bSessionQuotaLimitReached = false;
        /// <summary>
        /// SESSION_LOG, BACKUP_LOG and DEBUG_LOG are passed to log.WriteLog as its third argument.
        /// SESSION_LOG and DEBUG_LOG both hold 0, so those two pass the same value.
        /// </summary>
        private static int SESSION_LOG = 0;
        private static int BACKUP_LOG = 1;
        private static int DEBUG_LOG = 0;

        /// <summary>
        /// LOG0, LOG2 and LOG3 are passed to log.WriteLog as its second argument. Attribute skips,
        /// path exclusions and access errors use LOG2. Offline files and the outermost catch use
        /// LOG3.
        /// </summary>
        private static int LOG0 = 0;
        private static int LOG2 = 2;
        private static int LOG3 = 3;


        /// <summary>
        /// Treats sDir as one file when IsFile is true; otherwise it is a folder, and each path
        /// Directory.GetFiles returns for it is checked. The method makes no call for subfolders.
        /// With IsIncl false nothing is filtered or processed: each file that passes the attribute
        /// skips is added to lstExcludedFiles, so a later inclusion pass drops it by full path.
        /// Nothing is returned. Results leave only through Filter_Data_Delimon, the processing
        /// calls, Counter and the shared lists.
        /// </summary>
        private void enum_Files_Delimon(string sDir, bool IsFile = false, bool IsIncl = true)
        {
            // Becomes true only when the attribute test below marks a file as offline. Such a file
            // reaches Filter_Data_Delimon and Counter.Files_Scanned, but never Process_Data or
            // Process_Data_BB.
            bool bIsOnline = false;
            try
            {
                // Check If Directory Is Excluded
                //===============================
                if (IsIncl && lstExcludedFolders.Any(x => sDir.ToLower().Contains(x.ToLower())))
                {
                    // A single file or a folder path that matches is rejected here; a folder does
                    // not go on to the directory branch below.
                    log.WriteLog("SKIPPED(Folder excluded) - " + sDir, LOG0, BACKUP_LOG, "S"); return;
                }

                // File
                //======
                if (IsFile)
                {
                    // Any exception from here to the end of the file branch is logged as access
                    // denied, and the file is dropped without filtering or counting.
                    try
                    {
                        // diFile supplies the FullName and Extension used by every later
                        // exclusion, inclusion and processing step.
                        Delimon.Win32.IO.FileInfo diFile = new Delimon.Win32.IO.FileInfo(sDir);

                        // Check Attribute Directive
                        //==========================
                        try
                        {

                            // Skip Hidden Files
                            //==================
                            if (RKey.SkipHidden && Delimon.Win32.IO.File.GetAttributes(sDir).HasFlag(Delimon.Win32.IO.FileAttributes.Hidden))
                            {
                                // Each enabled RKey flag reads the attributes again and returns on
                                // the first match, so a file that is both hidden and read-only is
                                // logged once, as hidden. If reading the attributes throws, the
                                // empty catch below lets the file carry on as if no flag matched.
                                log.WriteLog("SKIPPED(Hidden File) - " + sDir, LOG2, BACKUP_LOG, "S"); return;
                            }


                            // Skip ReadOnly Files
                            //====================
                            if (RKey.SkipReadOnly && Delimon.Win32.IO.File.GetAttributes(sDir).HasFlag(Delimon.Win32.IO.FileAttributes.ReadOnly))
                            {
                                log.WriteLog("SKIPPED(ReadOnly File) - " + sDir, LOG2, BACKUP_LOG, "S"); return;
                            }


                            // Skip System Files
                            //==================
                            if (RKey.SkipSystem && Delimon.Win32.IO.File.GetAttributes(sDir).HasFlag(Delimon.Win32.IO.FileAttributes.System))
                            {
                                log.WriteLog("SKIPPED(System File) - " + sDir, LOG2, BACKUP_LOG, "S"); return;
                            }


                            // Skip Temporary Files
                            //=====================
                            if (RKey.SkipTemporary && Delimon.Win32.IO.File.GetAttributes(sDir).HasFlag(Delimon.Win32.IO.FileAttributes.Temporary))
                            {
                                log.WriteLog("SKIPPED(Temporary File) - " + sDir, LOG2, BACKUP_LOG, "S"); return;
                            }
                        }
                        catch (Exception)
                        {
                        }

                        // Skip OneDrive Offline File Check
                        //================================

                        try
                        {
                            // Only paths that contain OD_SKIP_DIRECTORY_JUNCTION get the offline
                            // test. Every other file keeps bIsOnline false and takes the normal
                            // processing path.
                            bIsOnline = false;
                            if (sDir.ToLower().Contains(OD_SKIP_DIRECTORY_JUNCTION) || sDir.ToLower().EndsWith(OD_SKIP_DIRECTORY_JUNCTION))
                            {
                                try
                                {
                                    Delimon.Win32.IO.FileAttributes oAttrFile = Delimon.Win32.IO.File.GetAttributes(sDir);

                                    // Writes the raw attribute set to DEBUG_LOG before testing it,
                                    // so the value that led to the decision can be checked
                                    // afterwards.
                                    log.WriteLog("=> Attribute => " + oAttrFile.ToString(), LOG0, DEBUG_LOG, "S");

                                    bIsOnline = false;
                                    // Tests a single raw attribute bit by masking the value cast
                                    // to int, since the enum has no named member for it. A set bit,
                                    // or an attribute value of the ODAttributes list, marks the file
                                    // as held offline.
                                    if (((int)oAttrFile & 0x400000) != 0 || BackupSetUp_INI_Info.ODAttributes.Contains(((int)oAttrFile).ToString()))
                                    {
                                        // Offline File
                                        bIsOnline = true;
                                        log.WriteLog(@"OneDrive offline file - " + sDir, LOG3, BACKUP_LOG, "S");
                                    }

                                }
                                catch (Exception be)
                                {
                                    // A failed attribute read leaves bIsOnline false, so the file
                                    // is treated as present and goes on to full processing.
                                    log.WriteLog("Excp(Attribute) => " + be.Message.ToString(), LOG0, DEBUG_LOG, "S");

                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // Reached only if the path test itself throws. As with the inner
                            // catch, the file then goes on with bIsOnline false.
                            log.WriteLog("Excp(OneDrive offline check) - " + e.Message.ToString(), LOG0, BACKUP_LOG, "S");
                        }

                        // IsIncl picks between the inclusion pass, which may back the file up, and
                        // the exclusion pass, which only records it.
                        if (IsIncl)
                        {
                            // Current File To Be Scanned
                            Counter.Scan_Current_Filename = diFile.FullName.ToString();

                            // The checks run in this order and the first match wins: an exact
                            // full-path match in lstExcludedFiles ignoring case, then an extension
                            // in lstFileExclusions, then the auto-select rule. Example: a file
                            // a.TMP matches an exclusion entry .tmp, because both sides are
                            // lowercased before comparing.
                            if (lstExcludedFiles.Any(x => x.Filepath.ToLower() == diFile.FullName.ToLower()))
                            {
                                log.WriteLog("SKIPPED(File excluded) - " + diFile.FullName.ToString(), LOG2, BACKUP_LOG, "S");
                            }
                            else if (lstFileExclusions.Any(x => x.ToLower() == diFile.Extension.ToLower()))
                            {
                                // Extension exclusions are written to SESSION_LOG at LOG0, while
                                // full-path exclusions above go to BACKUP_LOG at LOG2.
                                log.WriteLog("SKIPPED(File Exclusion) - " + diFile.FullName.ToString(), LOG0, SESSION_LOG, "S");
                            }
                            else if (BackupSet_Info.AutoSelect)
                            {
                                // Example: lstFileInclusions holds .docx. With SkipASInclusions
                                // false, report.docx is taken and notes.txt is left out; with it
                                // true, notes.txt is taken and report.docx is left out. Either
                                // way, a file that is left out gets no log line.
                                if (!SkipASInclusions)
                                {
                                    if (lstFileInclusions.Any(x => x.ToLower() == diFile.Extension.ToLower()))
                                    {
                                        // An offline file is checked again against
                                        // lstExcludedFiles, this time with an exact,
                                        // case-sensitive compare. If it is kept, it is only
                                        // filtered and counted, with no processing call.
                                        if (bIsOnline)
                                        {
                                            if (lstExcludedFiles.Any(x => x.Filepath.ToString() == diFile.FullName.ToString()))
                                            {
                                                log.WriteLog("SKIPPED(Excluded File) - " + diFile.FullName.ToString(), LOG0, SESSION_LOG, "S");
                                            }
                                            else
                                            {
                                                // Besides the file and its offline mark,
                                                // Filter_Data_Delimon gets two empty strings, the
                                                // current time twice and 0. Counter.Files_Scanned
                                                // rises only if that call returns without throwing.
                                                Filter_Data_Delimon(diFile, "", "", DateTime.Now, DateTime.Now, 0, bIsOnline);
                                                Counter.Files_Scanned++;
                                            }
                                        }
                                        else
                                        {
                                            Filter_Data_Delimon(diFile, "", "", DateTime.Now, DateTime.Now, 0, bIsOnline);
                                            Counter.Files_Scanned++;
                                            // A file that is not offline is processed straight
                                            // after filtering, one file at a time. BackupType 4
                                            // goes to Process_Data_BB and every other value goes
                                            // to Process_Data.
                                            if (BackupSet_Info.BackupType == 4)
                                            {
                                                Process_Data_BB();
                                            }
                                            else
                                            {
                                                Process_Data();
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Same handling as the branch above, with the inclusion test
                                    // inverted: only extensions missing from lstFileInclusions go
                                    // on.
                                    if (!lstFileInclusions.Any(x => x.ToLower() == diFile.Extension.ToLower()))
                                    {
                                        if (bIsOnline)
                                        {
                                            if (lstExcludedFiles.Any(x => x.Filepath.ToString() == diFile.FullName.ToString()))
                                            {
                                                log.WriteLog("SKIPPED(Excluded File) - " + diFile.FullName.ToString(), LOG0, SESSION_LOG, "S");
                                            }
                                            else
                                            {
                                                Filter_Data_Delimon(diFile, "", "", DateTime.Now, DateTime.Now, 0, bIsOnline);
                                                Counter.Files_Scanned++;
                                            }
                                        }
                                        else
                                        {
                                            Filter_Data_Delimon(diFile, "", "", DateTime.Now, DateTime.Now, 0, bIsOnline);
                                            Counter.Files_Scanned++;
                                            if (BackupSet_Info.BackupType == 4)
                                            {
                                                Process_Data_BB();
                                            }
                                            else
                                            {
                                                Process_Data();
                                            }
                                        }
                                    }
                                }
                            }


                            else
                            {
                                // Without auto-select, every file that got past both exclusion
                                // lists is taken, with the same split between offline and present
                                // files.
                                if (bIsOnline)
                                {
                                    if (lstExcludedFiles.Any(x => x.Filepath.ToString() == diFile.FullName.ToString()))
                                    {
                                        log.WriteLog("SKIPPED(Excluded File) - " + diFile.FullName.ToString(), LOG0, SESSION_LOG, "S");
                                    }
                                    else
                                    {
                                        Filter_Data_Delimon(diFile, "", "", DateTime.Now, DateTime.Now, 0, bIsOnline);
                                        Counter.Files_Scanned++;
                                    }
                                }
                                else
                                {
                                    Filter_Data_Delimon(diFile, "", "", DateTime.Now, DateTime.Now, 0, bIsOnline);
                                    Counter.Files_Scanned++;
                                    if (BackupSet_Info.BackupType == 4)
                                    {
                                        Process_Data_BB();
                                    }
                                    else
                                    {
                                        Process_Data();
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Exclusion pass: the full path and extension are stored so the
                            // inclusion pass rejects this file through its case-insensitive
                            // full-path check.
                            log.WriteLog("Adding Excluded file - " + diFile.FullName, LOG0, DEBUG_LOG, "S");
                            lstExcludedFiles.Add(new Excluded_Files(diFile.FullName, diFile.Extension, false));
                        }
                    }
                    catch (Exception e)
                    {
                        // The message holds only the exception text, not the path;
                        // Counter.Scan_Current_Filename may still show the file when the failure
                        // came after it was set.
                        log.WriteLog("SKIPPED(Access Denied) - " + e.Message.ToString(), LOG2, BACKUP_LOG, "S");

                    }
                }

                // Directory
                //==========
                else
                {


                    // Check Attribute Directive
                    //==========================
                    try
                    {
                        // Starts as Normal, so if reading the attributes fails the ReparsePoint
                        // test below finds no flag and the folder is still listed.
                        Delimon.Win32.IO.FileAttributes oAttrDir = Delimon.Win32.IO.FileAttributes.Normal;
                        try
                        {
                            oAttrDir = Delimon.Win32.IO.File.GetAttributes(sDir);
                        }
                        catch { }

                        // Skip Directory Junction
                        //========================
                        try
                        {

                            // A reparse-point folder is skipped unless IsOneDriveFolderOverride is
                            // set and the path contains OD_SKIP_DIRECTORY_JUNCTION. Example: with
                            // the override off, every reparse-point folder returns here, whatever
                            // its path.
                            if (!BackupSetUp_INI_Info.IsOneDriveFolderOverride || !(sDir.ToLower().Contains(OD_SKIP_DIRECTORY_JUNCTION) || sDir.ToLower().EndsWith(OD_SKIP_DIRECTORY_JUNCTION)))
                            {
                                if (oAttrDir.HasFlag(Delimon.Win32.IO.FileAttributes.ReparsePoint))
                                {
                                    if (IsIncl)
                                    {
                                        log.WriteLog("SKIPPED(Directory Junction) - " + sDir, LOG2, BACKUP_LOG, "S");
                                    }
                                    // Returns in both passes, but only the inclusion pass logs it,
                                    // so the exclusion pass records nothing for such a folder.
                                    return;
                                }
                            }

                        }
                        catch (Exception e)
                        {
                            // A failure here is logged and the folder is still listed, because
                            // execution falls through to GetFiles.
                            log.WriteLog("Excp(enum_Files_Delimon(OD)) - " + e.Message.ToString(), LOG2, BACKUP_LOG, "S");
                        }



                        // GetFiles runs once and its result is walked in order. An exception from
                        // the listing skips the loop and lands in the catch at the end of the
                        // directory branch.
                        foreach (string sFile in Delimon.Win32.IO.Directory.GetFiles(sDir))
                        {
                            // Checked before each file, so a cancel or the quota flag takes effect
                            // between files; the status compare ignores case. break ends only this
                            // folder's loop, and the method then returns normally.
                            if (sBackupProgressStatus.ToUpper() == "CANCEL" || bSessionQuotaLimitReached == true) { break; }


                            // Per-file guard: an exception for this file is logged and the foreach
                            // goes on with the next path.
                            try
                            {

                                // Built from the listed path, so FullName and Extension here come
                                // from the path GetFiles returned.
                                Delimon.Win32.IO.FileInfo diFile = new Delimon.Win32.IO.FileInfo(sFile);


                                // Check Attribute Directive
                                //==========================
                                try
                                {

                                    // Skip Hidden Files
                                    //==================
                                    if (RKey.SkipHidden && Delimon.Win32.IO.File.GetAttributes(diFile.FullName.ToString()).HasFlag(Delimon.Win32.IO.FileAttributes.Hidden))
                                    {
                                        // continue takes the place of the return used in the
                                        // single-file branch, so the rest of the folder's files
                                        // are still checked after a skip.
                                        log.WriteLog("SKIPPED(Hidden File) - " + diFile.FullName.ToString(), LOG2, BACKUP_LOG, "S"); continue;
                                    }


                                    // Skip ReadOnly Files
                                    //====================
                                    if (RKey.SkipReadOnly && Delimon.Win32.IO.File.GetAttributes(diFile.FullName.ToString()).HasFlag(Delimon.Win32.IO.FileAttributes.ReadOnly))
                                    {
                                        log.WriteLog("SKIPPED(ReadOnly File) - " + diFile.FullName.ToString(), LOG2, BACKUP_LOG, "S"); continue;
                                    }


                                    // Skip System Files
                                    //==================
                                    if (RKey.SkipSystem && Delimon.Win32.IO.File.GetAttributes(diFile.FullName.ToString()).HasFlag(Delimon.Win32.IO.FileAttributes.System))
                                    {
                                        log.WriteLog("SKIPPED(System File) - " + diFile.FullName.ToString(), LOG2, BACKUP_LOG, "S"); continue;
                                    }


                                    // Skip Temporary Files
                                    //=====================
                                    if (RKey.SkipTemporary && Delimon.Win32.IO.File.GetAttributes(diFile.FullName.ToString()).HasFlag(Delimon.Win32.IO.FileAttributes.Temporary))
                                    {
                                        log.WriteLog("SKIPPED(Temporary File) - " + diFile.FullName.ToString(), LOG2, BACKUP_LOG, "S"); continue;
                                    }
                                }
                                catch (Exception) { }

                                // Skip OneDrive Offline File Check
                                //================================

                                try
                                {
                                    // Reset for every file so that one file's offline mark never
                                    // carries into the next pass of the loop.
                                    bIsOnline = false;
                                    if (sFile.ToLower().Contains(OD_SKIP_DIRECTORY_JUNCTION) || sFile.ToLower().EndsWith(OD_SKIP_DIRECTORY_JUNCTION))
                                    {
                                        try
                                        {
                                            Delimon.Win32.IO.FileAttributes oAttrFile = Delimon.Win32.IO.File.GetAttributes(sFile);

                                            log.WriteLog("=> Attribute => " + oAttrFile.ToString(), LOG0, DEBUG_LOG, "S");

                                            bIsOnline = false;
                                            // Uses the same mask and ODAttributes lookup as the
                                            // single-file branch. Example: if the attribute value
                                            // cast to int is 1, the text "1" is looked up in
                                            // ODAttributes.
                                            if (((int)oAttrFile & 0x400000) != 0 || BackupSetUp_INI_Info.ODAttributes.Contains(((int)oAttrFile).ToString()))
                                            {
                                                // Offline File
                                                bIsOnline = true;
                                                log.WriteLog(@"OneDrive offline file - " + sFile, LOG3, BACKUP_LOG, "S");
                                            }

                                        }
                                        catch (Exception be)
                                        {
                                            log.WriteLog("Excp(Attribute) => " + be.Message.ToString(), LOG0, DEBUG_LOG, "S");

                                        }
                                    }

                                }
                                catch (Exception e)
                                {
                                    log.WriteLog("Excp(OneDrive offline check) - " + e.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                }


                                // From here on, the folder branch repeats the single-file
                                // decisions for each listed file, in the same order and with the
                                // same outcomes.
                                if (IsIncl)
                                {
                                    // Currel File To Be Scanned
                                    Counter.Scan_Current_Filename = diFile.FullName.ToString();

                                    // Matching is on the full path ignoring case, so an entry
                                    // recorded by an exclusion pass drops the same file here
                                    // whatever the casing of either path.
                                    if (lstExcludedFiles.Any(x => x.Filepath.ToLower() == diFile.FullName.ToLower()))
                                    {
                                        log.WriteLog("SKIPPED(File excluded) - " + diFile.FullName.ToString(), LOG2, BACKUP_LOG, "S");
                                    }
                                    else if (lstFileExclusions.Any(x => x.ToLower() == diFile.Extension.ToLower()))
                                    {
                                        log.WriteLog("SKIPPED(File Exclusion) - " + diFile.FullName.ToString(), LOG0, SESSION_LOG, "S");
                                    }
                                    else if (BackupSet_Info.AutoSelect)
                                    {
                                        // Same auto-select rule as for a single file:
                                        // SkipASInclusions picks between keeping files whose
                                        // extension is in lstFileInclusions and keeping those
                                        // whose extension is not.
                                        if (!SkipASInclusions)
                                        {
                                            if (lstFileInclusions.Any(x => x.ToLower() == diFile.Extension.ToLower()))
                                            {
                                                if (bIsOnline)
                                                {
                                                    if (lstExcludedFiles.Any(x => x.Filepath.ToString() == diFile.FullName.ToString()))
                                                    {
                                                        log.WriteLog("SKIPPED(Excluded File) - " + diFile.FullName.ToString(), LOG0, SESSION_LOG, "S");
                                                    }
                                                    else
                                                    {
                                                        Filter_Data_Delimon(diFile, "", "", DateTime.Now, DateTime.Now, 0, bIsOnline);
                                                        Counter.Files_Scanned++;
                                                    }
                                                }
                                                else
                                                {
                                                    Filter_Data_Delimon(diFile, "", "", DateTime.Now, DateTime.Now, 0, bIsOnline);
                                                    Counter.Files_Scanned++;
                                                    if (BackupSet_Info.BackupType == 4)
                                                    {
                                                        Process_Data_BB();
                                                    }
                                                    else
                                                    {
                                                        Process_Data();
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Inverted inclusion test: an extension missing from
                                            // lstFileInclusions lets the file go on, and a listed
                                            // one drops it without a log line.
                                            if (!lstFileInclusions.Any(x => x.ToLower() == diFile.Extension.ToLower()))
                                            {
                                                if (bIsOnline)
                                                {
                                                    if (lstExcludedFiles.Any(x => x.Filepath.ToString() == diFile.FullName.ToString()))
                                                    {
                                                        log.WriteLog("SKIPPED(Excluded File) - " + diFile.FullName.ToString(), LOG0, SESSION_LOG, "S");
                                                    }
                                                    else
                                                    {
                                                        Filter_Data_Delimon(diFile, "", "", DateTime.Now, DateTime.Now, 0, bIsOnline);
                                                        Counter.Files_Scanned++;
                                                    }
                                                }
                                                else
                                                {
                                                    Filter_Data_Delimon(diFile, "", "", DateTime.Now, DateTime.Now, 0, bIsOnline);
                                                    Counter.Files_Scanned++;
                                                    if (BackupSet_Info.BackupType == 4)
                                                    {
                                                        Process_Data_BB();
                                                    }
                                                    else
                                                    {
                                                        Process_Data();
                                                    }
                                                }
                                            }
                                        }
                                    }


                                    else
                                    {
                                        // Without auto-select, every remaining file is taken.
                                        // Offline files are filtered and counted, and present
                                        // files are also processed.
                                        if (bIsOnline)
                                        {
                                            if (lstExcludedFiles.Any(x => x.Filepath.ToString() == diFile.FullName.ToString()))
                                            {
                                                log.WriteLog("SKIPPED(Excluded File) - " + diFile.FullName.ToString(), LOG0, SESSION_LOG, "S");
                                            }
                                            else
                                            {
                                                Filter_Data_Delimon(diFile, "", "", DateTime.Now, DateTime.Now, 0, bIsOnline);
                                                Counter.Files_Scanned++;
                                            }
                                        }
                                        else
                                        {
                                            Filter_Data_Delimon(diFile, "", "", DateTime.Now, DateTime.Now, 0, bIsOnline);
                                            Counter.Files_Scanned++;
                                            if (BackupSet_Info.BackupType == 4)
                                            {
                                                Process_Data_BB();
                                            }
                                            else
                                            {
                                                Process_Data();
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Exclusion pass for a listed file. Unlike the single-file
                                    // branch, nothing is written to the debug log before it is
                                    // added.
                                    lstExcludedFiles.Add(new Excluded_Files(diFile.FullName, diFile.Extension, false));
                                }
                            }
                            catch (Exception e)
                            {
                                // Logs the trimmed exception text without the path, and the
                                // foreach carries on with the next file.
                                log.WriteLog("SKIPPED(Access Denied) - " + e.Message.Trim(), LOG2, BACKUP_LOG, "S");

                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Mainly catches a failed Directory.GetFiles. The folder then yields no
                        // files, and this line is all that is logged for it.
                        log.WriteLog("SKIPPED(Access Denied) - " + e.Message.ToString(), LOG2, BACKUP_LOG, "S");
                    }



                }
            }
            catch (Exception e)
            {
                // Last-resort handler, covering the folder-exclusion check at the top and anything
                // the inner handlers did not catch. It logs at LOG3 to SESSION_LOG, and the method
                // returns with whatever work was already done kept.
                log.WriteLog("Excp(enum_Files_Delimon)" + e.Message.ToString(), LOG3, SESSION_LOG, "S");

            }
        }

    }
}
