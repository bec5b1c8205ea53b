/*
 * Finds the newest backup catalog on the remote server and then unpacks a downloaded catalog
 * archive on the local machine. Both search methods list the server with DoFTPListing and fall
 * back to DoFTPListing_New after a short retry sequence. They then keep the entry whose name
 * contains "backup!mdb" and whose parsed listing timestamp is latest, return its folder, hand the
 * file name back through the ref parameter, and set NO_CATALOG_FOUND when no folder is chosen.
 * DecompressFileDR first tries rbManager.DecompressFile, then an external rbDecrypt.exe helper
 * that is driven through an INI file, then a longer key, and finally the zip library directly. It
 * reports its result through strDecompFile and sUnZipFile, while setDisplayText shows progress and
 * bCancelled cuts a search short.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Security.Cryptography;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Drawing.Imaging;
using Dart.PowerTCP.Ftp;
using DESBytes;
using Xceed.Zip;
using Xceed.FileSystem;

using Microsoft.Win32;



namespace garleRix
{
    public partial class frmEncryptionKey : System.Windows.Forms.Form
    {
        #region Get server latest folder


        /// <summary>
        /// Returns the name of the server folder that holds the newest "backup!mdb" file, or null
        /// if there is none, and writes that file's name into strLatestMDB. strLatestMDB is only
        /// assigned when a candidate is found, so otherwise the caller's value survives. The
        /// top-level listing is walked in one of two modes chosen by the shared bsNewSambaDR flag.
        /// Candidates are compared by their parsed listing timestamps.
        /// </summary>
        public string GetServerLatestFolderForAccess(ref string strLatestMDB)
        {
            ListEntry lstEntry = null;
            ListEntry lstFile = null;
            Listing loLstEntries = null;
            Listing loLstFolders = null;
            // dtCurrent starts at DateTime.MinValue and every DateTime is at least that, so the
            // first candidate examined is always taken, even one whose timestamp could not be
            // parsed.
            DateTime dtCurrent = DateTime.MinValue;
            DateTime dtFileTime = DateTime.MinValue;

            String strLatestFold = null;
            string[] arrtime;
            string strtime = null;

            // The flag is cleared at the start so that a "not found" result from an earlier call
            // cannot carry over into this one.
            NO_CATALOG_FOUND = false;
            rbManager.WriteLog("GetServerLatestFolderForAccess(For access)..." + strLatestMDB, 0);
            try
            {
                if (Manager.sCommArg == "DR")
                {
                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg121", "RECOVER") + ": " + getcultureText(rbManager.langfile, "DR", "sMsg89", "Identifying Catalog to Restore ..."));
                }
                else
                {
                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg89", "Identifying Catalog to Restore ..."));
                }

                strLatestFold = "";
                // A null listing and an empty listing are handled differently. Null leads to up to
                // three DoFTPListing_New attempts with 3-second pauses. Empty switches to
                // bsNewSambaDR mode at once before retrying.
                loLstEntries = DoFTPListing("*");
                if (loLstEntries == null)
                {
                    // SambaRetryCNT is reset to zero before every DoFTPListing_New call in this
                    // method. The first fallback attempt here leaves bsNewSambaDR unchanged, so if
                    // it succeeds, the loop below uses whatever mode was already set.
                    SambaRetryCNT = 0;
                    loLstEntries = DoFTPListing_New("*.*");

                    if (loLstEntries == null)
                    {
                        System.Threading.Thread.Sleep(3000);
                        // Only the retries after a pause switch bsNewSambaDR on. This decides
                        // which branch of the entry loop runs later.
                        bsNewSambaDR = true;
                        SambaRetryCNT = 0;
                        loLstEntries = DoFTPListing_New("*.*");
                    }
                    if (loLstEntries == null)
                    {
                        System.Threading.Thread.Sleep(3000);
                        bsNewSambaDR = true;
                        SambaRetryCNT = 0;
                        loLstEntries = DoFTPListing_New("*.*");
                    }

                }
                else if (loLstEntries.Count == 0)
                {
                    // An empty listing from the first method is treated as a sign that the other
                    // listing method is needed, so the mode flag is set before the first fallback
                    // call.
                    bsNewSambaDR = true;
                    SambaRetryCNT = 0;
                    loLstEntries = DoFTPListing_New("*.*");

                    if (loLstEntries == null)
                    {
                        System.Threading.Thread.Sleep(3000);
                        bsNewSambaDR = true;
                        SambaRetryCNT = 0;
                        loLstEntries = DoFTPListing_New("*.*");
                    }
                    if (loLstEntries == null)
                    {
                        System.Threading.Thread.Sleep(3000);
                        bsNewSambaDR = true;
                        SambaRetryCNT = 0;
                        loLstEntries = DoFTPListing_New("*.*");
                    }
                }

                // If every attempt still returned null, the search is skipped and the no-catalog
                // handling below runs.
                if (loLstEntries != null)
                {
                    rbManager.WriteLog("lstEntries - " + loLstEntries.Count.ToString(), 0);
                    if (loLstEntries.Count > 0)
                    {


                        // DoEvents lets the form repaint and handle input between the blocking
                        // listing calls.
                        System.Windows.Forms.Application.DoEvents();

                        if (Manager.sCommArg == "DR")
                        {
                            setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg90", "CATALOG: Find Latest Catalog"));
                        }
                        else
                        {
                            setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg90", "CATALOG: Find Latest Catalog"));
                        }

                        // Each top-level entry is reported on screen and then examined in the mode
                        // chosen by bsNewSambaDR.
                        foreach (ListEntry lstEntry_loopVariable in loLstEntries)
                        {
                            lstEntry = lstEntry_loopVariable;
                            if (Manager.sCommArg == "DR")
                            {
                                setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg121", "RECOVER") + ": " + getcultureText(rbManager.langfile, "DR", "sMsg91", "Checking Folder: /") + lstEntry.Name.ToString() + "/");
                            }
                            else
                            {
                                setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg91", "Checking Folder: /") + lstEntry.Name.ToString() + "/");
                            }
                            // In this mode, entries of type File are used as names to list under
                            // sFTPDirectory with the pattern "backup!mdb*.*". Directory entries
                            // are ignored in this mode.
                            if (bsNewSambaDR)
                            {
                                rbManager.WriteLog("bsNewSambaDR - " + bsNewSambaDR.ToString(), 0);
                                if (lstEntry.Type == EntryType.File)
                                {


                                    System.Windows.Forms.Application.DoEvents();

                                    rbManager.WriteLog("lstEntry - " + lstEntry.Name.ToString(), 0);

                                    // AppendFS joins sFTPDirectory and the entry name, and the
                                    // backup pattern is added to the end to form the path that is
                                    // listed.
                                    loLstFolders = DoFTPListing_New(rbManager.AppendFS(sFTPDirectory, lstEntry.Name) + "backup!mdb*.*");


                                    if (loLstFolders != null)
                                    {
                                        rbManager.WriteLog("lstFolders - " + loLstFolders.Count.ToString(), 0);
                                        // An entry counts only when its listing returns exactly
                                        // one match. Zero matches or several matches skip the
                                        // entry.
                                        if (loLstFolders.Count == 1)
                                        {

                                            foreach (ListEntry lstFile_loopVariable in loLstFolders)
                                            {
                                                lstFile = lstFile_loopVariable;
                                                rbManager.WriteLog("lstFile.TimeStamp - " + lstFile.TimeStamp.ToString(), 0);
                                                // An empty timestamp gives MinValue. Such a file can
                                                // still win while nothing dated has been seen,
                                                // because the comparison below uses >=.
                                                if (lstFile.TimeStamp == "")
                                                    dtFileTime = DateTime.MinValue;
                                                else
                                                {
                                                    try
                                                    {
                                                        // for a file with current day,modified time is returned as 14:53 instead of the date
                                                        // so convert this time with current date
                                                        if ((lstFile.TimeStamp.IndexOf(":") > 0))
                                                        {
                                                            arrtime = lstFile.TimeStamp.Split(' ');
                                                            if (arrtime.Length >= 3)
                                                            {
                                                                strtime = arrtime[0] + " " + arrtime[1] + " " + DateTime.Now.Year.ToString() + " " + arrtime[2];
                                                                if (Convert.ToDateTime(strtime) > DateTime.Now.AddDays(1))
                                                                    strtime = arrtime[0] + " " + arrtime[1] + " " + (DateTime.Now.Year - 1).ToString() + " " + arrtime[2];
                                                            }
                                                            else
                                                                strtime = "Jan 01 1990 12:00";
                                                        }
                                                        else
                                                            strtime = lstFile.TimeStamp;

                                                        // Convert.ToDateTime parses with the current
                                                        // culture. A failure here is caught just below and
                                                        // gives MinValue, so one unreadable stamp does not
                                                        // stop the scan.
                                                        dtFileTime = Convert.ToDateTime(strtime);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        dtFileTime = DateTime.MinValue;
                                                    }
                                                }
                                                // Because the test is >=, a later entry with the
                                                // same timestamp replaces an earlier one. The folder
                                                // and the file name are always updated together.
                                                if (dtFileTime >= dtCurrent)
                                                {
                                                    dtCurrent = dtFileTime;
                                                    strLatestFold = lstEntry.Name;
                                                    strLatestMDB = lstFile.Name;
                                                }

                                                // Cancelling returns null at once. NO_CATALOG_FOUND
                                                // stays false, and strLatestMDB may already hold a
                                                // partial result.
                                                if (bCancelled)
                                                {
                                                    return null;
                                                }


                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                rbManager.WriteLog("lstEntry - " + lstEntry.Name.ToString(), 0);
                                rbManager.WriteLog("Type - " + lstEntry.Type.ToString(), 0);
                                if (lstEntry.Type == EntryType.Directory)
                                {
                                    loLstFolders = DoFTPListing(lstEntry.Name + "/*");
                                    if (loLstFolders != null)
                                    {
                                        rbManager.WriteLog("lstFolders - " + loLstFolders.Count.ToString(), 0);

                                        foreach (ListEntry lstFile_loopVariable in loLstFolders)
                                        {
                                            lstFile = lstFile_loopVariable;

                                            // The listing returns every file in the folder, so
                                            // anything whose name lacks "backup!mdb" is skipped
                                            // before its timestamp is parsed.
                                            if (!lstFile.Name.Contains("backup!mdb"))
                                            {

                                                continue;

                                            }

                                            rbManager.WriteLog(lstEntry.Name + " - " + lstFile.TimeStamp.ToString(), 0);
                                            if (lstFile.TimeStamp == "")
                                                dtFileTime = DateTime.MinValue;
                                            else
                                            {
                                                try
                                                {
                                                    // for a file with current day,modified time is returned as 14:53 instead of the date
                                                    // so convert this time with current date
                                                    if ((lstFile.TimeStamp.IndexOf(":") > 0))
                                                    {
                                                        // This is the same timestamp rules as in the
                                                        // file-entry branch: a clock time with no year gets
                                                        // the current year, or the previous year if the
                                                        // result would be more than a day ahead.
                                                        arrtime = lstFile.TimeStamp.Split(' ');
                                                        if (arrtime.Length >= 3)
                                                        {
                                                            strtime = arrtime[0] + " " + arrtime[1] + " " + DateTime.Now.Year.ToString() + " " + arrtime[2];
                                                            if (Convert.ToDateTime(strtime) > DateTime.Now.AddDays(1))
                                                                strtime = arrtime[0] + " " + arrtime[1] + " " + (DateTime.Now.Year - 1).ToString() + " " + arrtime[2];
                                                        }
                                                        else
                                                            strtime = "Jan 01 1990 12:00";
                                                    }
                                                    else
                                                        strtime = lstFile.TimeStamp;

                                                    dtFileTime = Convert.ToDateTime(strtime);
                                                }
                                                catch (Exception ex)
                                                {
                                                    dtFileTime = DateTime.MinValue;
                                                }
                                            }
                                            // Ties are resolved in favour of the entry seen last,
                                            // so a folder examined later wins on equal timestamps.
                                            if (dtFileTime >= dtCurrent)
                                            {
                                                dtCurrent = dtFileTime;
                                                strLatestFold = lstEntry.Name;
                                                strLatestMDB = lstFile.Name;
                                            }

                                            if (bCancelled)
                                            {
                                                return null;
                                            }
                                        }
                                    }
                                }
                            }
                            // Cancellation is also checked after each top-level entry, so folders
                            // with no backup files still respond to a cancel.
                            if (bCancelled)
                            {
                                return null;
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception during listing or scanning is only logged. The method goes on with
                // whatever best candidate had been found before the failure.
                rbManager.WriteLog("Error in searching for latest folder, Error: " + ex.Message, 0);
            }

            // No folder chosen means the flag is set and the status text is cleared. Otherwise the
            // display moves on to the retrieval message.
            if (string.IsNullOrEmpty(strLatestFold))
            {
                rbManager.WriteLog("No Catalog found on the Server", 0);
                NO_CATALOG_FOUND = true;
                setDisplayText("");
            }
            else
            {
                if (Manager.sCommArg == "DR")
                {
                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg121", "RECOVER") + ": " + getcultureText(rbManager.langfile, "DR", "sMsg113", "Retrieving Catalog from Server ..."));
                }
                else
                {
                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg113", "Retrieving Catalog from Server ..."));
                }
            }

            // An empty result is turned into null so callers have a single value to test for
            // "nothing found".
            if (string.IsNullOrEmpty(strLatestFold))
            {
                strLatestFold = null;
            }

            return strLatestFold;
        } //GetServerLatestFolderForAccess

        /// <summary>
        /// Looks inside a folder the caller already knows (strLatestFold), or in the root when it
        /// is null or empty, and returns strLatestFold itself if a "backup!mdb" file is found
        /// there, with the newest file's name written into strLatestMDB. Otherwise it returns null
        /// and sets NO_CATALOG_FOUND.
        /// </summary>
        public string GetServerLatestFolderForAccessNew(ref string strLatestMDB, string strLatestFold)
        {
            ListEntry lstFile = null;
            Listing loLstEntries = null;
            Listing loLstFolders = null;
            DateTime dtCurrent = DateTime.MinValue;
            DateTime dtFileTime = DateTime.MinValue;
            String strLatFolder = null;
            string[] arrtime;
            string strtime = null;

            NO_CATALOG_FOUND = false;

            rbManager.WriteLog("GetServerLatestFolderForAccessNew(For access)...(" + strLatestMDB + "; " + strLatestFold + ")", 0);
            try
            {
                if (Manager.sCommArg == "DR")
                {
                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg121", "RECOVER") + ": " + getcultureText(rbManager.langfile, "DR", "sMsg89", "Identifying Catalog to Restore ..."));
                }
                else
                {
                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg89", "Identifying Catalog to Restore ..."));
                }

                // The folder-qualified pattern is used when a folder name was given, so only that
                // folder's contents are scanned.
                if (!string.IsNullOrEmpty(strLatestFold))
                    loLstEntries = DoFTPListing(strLatestFold + "/*");
                else
                    loLstEntries = DoFTPListing("*");
                if (loLstEntries == null)
                {
                    // The counter shared with DoFTPListing_New is reset before the fallback
                    // listing call, as in the first search method.
                    SambaRetryCNT = 0;
                    if (!string.IsNullOrEmpty(strLatestFold))
                        loLstEntries = DoFTPListing_New(strLatestFold + "/*.*");
                    else
                        loLstEntries = DoFTPListing_New("*.*");

                }

                // The last retry lists the root with "*" whatever folder was given. Its results
                // are filtered by name like any other listing. DoEvents around the sleeps keeps
                // the form responsive during the 3-second wait.
                if (loLstEntries == null)
                {
                    Application.DoEvents();
                    Thread.Sleep(1000);
                    Application.DoEvents();
                    loLstEntries = DoFTPListing("*");
                    Application.DoEvents();
                    Thread.Sleep(2000);
                    Application.DoEvents();
                    if (loLstEntries == null)
                    {
                        SambaRetryCNT = 0;
                        loLstEntries = DoFTPListing_New("*.*");
                    }

                }

                if (loLstEntries != null)
                {
                    rbManager.WriteLog("lstEntries - " + loLstEntries.Count.ToString(), 0);
                    if (loLstEntries.Count > 0)
                    {
                        // If any entry in the listing already has "backup!mdb" in its name, the
                        // whole listing is reused as the file list, and non-matching names are
                        // filtered out again in the loop below.
                        foreach (ListEntry lstEntry_loopVariable in loLstEntries)
                        {

                            if (lstEntry_loopVariable.Name.Contains("backup!mdb"))
                                loLstFolders = loLstEntries;

                        }


                        if (Manager.sCommArg == "DR")
                        {
                            setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg90", "CATALOG: Find Latest Catalog"));
                        }
                        else
                        {
                            setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg90", "CATALOG: Find Latest Catalog"));
                        }


                        // When no backup name turned up, a targeted listing is made. The new mode
                        // uses the pattern "backup!mdb*.*". The old mode ends the pattern with the
                        // folder name, so a folder named X gives "backup!mdb*.X".
                        if (loLstFolders == null)
                        {
                            if (bsNewSambaDR)
                            {
                                loLstFolders = DoFTPListing_New(rbManager.AppendFS(sFTPDirectory, strLatestFold) + "backup!mdb*.*");
                            }
                            else
                            {
                                loLstFolders = DoFTPListing(rbManager.AppendFS(sFTPDirectory, strLatestFold) + "backup!mdb*." + strLatestFold);
                                rbManager.WriteLog("lstFolders: " + loLstFolders.Count + "; " + strLatestFold + ")", 0);
                            }
                        }
                        if (Manager.sCommArg == "DR")
                        {
                            setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg121", "RECOVER") + ": " + getcultureText(rbManager.langfile, "DR", "sMsg91", "Checking Folder: /") + strLatestFold + "/");
                        }
                        else
                        {
                            setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg91", "Checking Folder: /") + strLatestFold + "/");
                        }

                        if (loLstFolders != null)
                        {

                            // Every matching file in the chosen list is parsed and compared. Only
                            // strLatestMDB changes per file, because the folder is fixed to
                            // strLatestFold.
                            foreach (ListEntry lstFile_loopVariable in loLstFolders)
                            {
                                lstFile = lstFile_loopVariable;

                                if (!lstFile.Name.Contains("backup!mdb"))
                                {

                                    continue;

                                }

                                rbManager.WriteLog("=> - " + lstFile.Name.ToString(), 0);

                                if (lstFile.TimeStamp == "")
                                    dtFileTime = DateTime.MinValue;
                                else
                                {
                                    try
                                    {
                                        // for a file with current day,modified time is returned as 14:53 instead of the date
                                        // so convert this time with current date
                                        if ((lstFile.TimeStamp.IndexOf(":") > 0))
                                        {
                                            // Example: "14:53" style stamps get the current year
                                            // added, or last year if the date would be more than a
                                            // day ahead. A stamp with a colon but fewer than three
                                            // tokens falls back to the fixed early value.
                                            arrtime = lstFile.TimeStamp.Split(' ');
                                            if (arrtime.Length >= 3)
                                            {
                                                strtime = arrtime[0] + " " + arrtime[1] + " " + DateTime.Now.Year.ToString() + " " + arrtime[2];
                                                if (Convert.ToDateTime(strtime) > DateTime.Now.AddDays(1))
                                                    strtime = arrtime[0] + " " + arrtime[1] + " " + (DateTime.Now.Year - 1).ToString() + " " + arrtime[2];
                                            }
                                            else
                                                strtime = "Jan 01 1990 12:00";
                                        }
                                        else
                                            strtime = lstFile.TimeStamp;

                                        dtFileTime = Convert.ToDateTime(strtime);
                                    }
                                    catch (Exception ex)
                                    {
                                        dtFileTime = DateTime.MinValue;
                                    }
                                }
                                // As in the first method, the first candidate always passes
                                // because dtCurrent starts at MinValue, and ties go to the later
                                // file.
                                if (dtFileTime >= dtCurrent)
                                {
                                    dtCurrent = dtFileTime;
                                    strLatFolder = strLatestFold;
                                    strLatestMDB = lstFile.Name;
                                }

                                // Cancelling returns null without setting NO_CATALOG_FOUND, the
                                // same as in the first search method.
                                if (bCancelled)
                                {
                                    return null;
                                }
                            }
                            if (bCancelled)
                            {
                                return null;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed. strLatFolder keeps whatever had been set
                // before the failure.
                rbManager.WriteLog("Error in searching for latest folder, Error: " + ex.Message, 0);
            }

            // Only null is tested here, not empty. strLatFolder is null whenever no candidate was
            // accepted.
            if (strLatFolder == null)
            {
                rbManager.WriteLog("No Catalog found on the Server", 0);
                NO_CATALOG_FOUND = true;
                setDisplayText("");
            }
            else
            {
                if (Manager.sCommArg == "DR")
                {
                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg121", "RECOVER") + ": " + getcultureText(rbManager.langfile, "DR", "sMsg113", "Retrieving Catalog from Server ..."));
                }
                else
                {
                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg113", "Retrieving Catalog from Server ..."));
                }
            }

            return strLatFolder;
        } //GetServerLatestFolderForAccessNew

        /// <summary>
        /// Copies a file so that the copy's ACL is a single full-control Allow entry for the
        /// current Windows user. SetAccessRuleProtection(true, false) turns off inheritance and
        /// keeps none of the inherited entries. An existing target is deleted first so that
        /// File.Create makes a new file carrying this ACL. The whole source is read into memory
        /// before writing. Any I/O or access exception goes to the caller.
        /// </summary>
        private static void CopyConfigForCurrentUser(string strSourceFile, string strTargetFile)
        {
            FileSecurity oSecurity = new FileSecurity();
            oSecurity.SetAccessRuleProtection(true, false);
            oSecurity.AddAccessRule(new FileSystemAccessRule(WindowsIdentity.GetCurrent().User, FileSystemRights.FullControl, AccessControlType.Allow));

            if (File.Exists(strTargetFile))
                File.Delete(strTargetFile);

            byte[] abData = File.ReadAllBytes(strSourceFile);
            using (FileStream fsTarget = File.Create(strTargetFile, 4096, FileOptions.None, oSecurity))
            {
                fsTarget.Write(abData, 0, abData.Length);
            }
        }

        #endregion

        /// <summary>
        /// Extracts the archive strSource into the directory of strDest and returns true only when
        /// the expected output file exists afterwards, deleting the archive in that case. strKey is
        /// prepared according to bTextFormat, and bBase is passed on as the object argument of the
        /// zip library's CopyTo. On the way it sets the form fields strDecompFile and sUnZipFile,
        /// which callers read for the output path and the archive comment.
        /// </summary>
        private bool DecompressFileDR(string strSource, string strDest, string strKey, bool bTextFormat, bool bBase)
        {
            bool bResult = false;
            ZipArchive loZipArchive = null;
            DiskFolder oDiskFolder = null;
            FileSystemEvents oEvents = new FileSystemEvents();

            string sTempUnzipFile = null;
            string strSpecialChar = null;
            string sZipFilename = null;
            string sZipComments = null;
            string sDecompressError = null;


            // The key as passed in is kept, because strKey is rewritten below while the helper INI
            // and the logging still need the original.
            string sTextEncryptKey = strKey;
            char sSpecialChar = 'Û';

            object bBasenew;
            bool rtn = false;
            int iAlgorithm = 0;
            string strOldKey = null;

            // Extraction only needs the target directory. The file name in strDest matters only
            // for the final existence check, and several paths below replace it.
            string strDestPath = Path.GetDirectoryName(strDest);

            rbManager.WriteLog("Calling DecompressFileDR()...", 0);

            if (Manager.bsDRLog)
            {
                rbManager.WriteLog("DecompressFileDR() => strSource : " + strSource.ToString(), 0);
                rbManager.WriteLog("DecompressFileDR() => strDest : " + strDest.ToString(), 0);
                // Keys are logged as asterisks of the same length, so the log records only how
                // long a key was.
                rbManager.WriteLog("DecompressFileDR() => strKey : " + new string('*', strKey.Length), 0);
                rbManager.WriteLog("DecompressFileDR() => bTextFormat : " + bTextFormat.ToString(), 0);
            }


            try
            {

                // Non-text keys are converted with ConvertKeytoText and leave iAlgorithm at 0. For
                // text keys, the combo index is used unless iOverrideEncMethod is positive. Index
                // 1 maps to algorithm 0, and any other value is used as it is (for example 2 stays
                // 2). CheckandAddKeyLength then fits the key to that algorithm.
                if (!bTextFormat)
                {
                    strKey = rbManager.ConvertKeytoText(sTextEncryptKey);
                }
                else
                {
                    int iEncryptionMethod = frmMyServer.cmbMethod.SelectedIndex;
                    if (rbManager.iOverrideEncMethod > 0)
                        iEncryptionMethod = rbManager.iOverrideEncMethod;
                    if (iEncryptionMethod == 1)
                        iAlgorithm = 0;
                    else
                        iAlgorithm = iEncryptionMethod;


                    strOldKey = rbManager.CheckandAddKeyLength(strKey, iAlgorithm);

                    strKey = strOldKey;
                }

                strSpecialChar = sSpecialChar.ToString();

                if (Manager.bsDRLog)
                {
                    rbManager.WriteLog("strSpecialChar - " + strSpecialChar, 0);
                }



                if ((strKey.EndsWith(strSpecialChar) || rbManager.HasUnicodeChar(strKey)) || !rbManager.HasUnicodeChar(strKey))
                {
                    try
                    {
                        rbManager.WriteLog("Key with unicode chars, Decompress with old method", 0);
                        rtn = false;
                        // DecompressFile reports its result and fills the output name, the archive
                        // comment and an error text through the ref arguments. These decide the
                        // paths that are built later.
                        rtn = rbManager.DecompressFile(strSource, strDestPath, strKey, ref sZipFilename, ref sZipComments, ref sDecompressError);

                        string strOrigKey = null;
                        strOrigKey = sTextEncryptKey;
                        // Every occurrence of that character is removed from the original key. The
                        // stripped key is passed to the helper as EncryptionTextOrigKey.
                        strOrigKey = strOrigKey.Replace(Convert.ToChar(219).ToString(), "");

                        if (Manager.bsDRLog)
                        {
                            rbManager.WriteLog("DecompressFileDR() => sKey : " + new string('*', sTextEncryptKey.Length), 0);
                            rbManager.WriteLog("DecompressFileDR() => strSource : " + strSource, 0);
                            rbManager.WriteLog("DecompressFileDR() => strDest : " + Path.GetDirectoryName(strDest), 0);
                            rbManager.WriteLog("DecompressFileDR() => OrigKey : " + new string('*', strOrigKey.Length), 0);
                            rbManager.WriteLog("DecompressFileDR() => Key Length : " + sTextEncryptKey.Length, 0);
                        }
                        // If the library call failed, the external helper gets a try. The request
                        // is written to rbDecrypt.ini in the application base directory, and the
                        // helper's progress is read back from the same file.
                        if (!rtn)
                        {

                            string strConfigFile = null;
                            strConfigFile = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "rbDecrypt.ini");
                            IniFile aIniFile = new IniFile(strConfigFile);
                            // Any existing INI is removed before the request is written, so a
                            // Status value left from an earlier run cannot end the wait loop below
                            // too early.
                            if (File.Exists(strConfigFile))
                            {
                                System.IO.File.Delete(strConfigFile);
                                aIniFile.IniWriteValue("Restore", "rType", "DeCompress");
                            }

                            if (Manager.bsDRLog)
                            {
                                rbManager.WriteLog("DecompressFileDR() --> strConfigFile - " + strConfigFile.ToString(), 0);
                            }

                            // Both branches write the same Restore keys and values and differ only
                            // in their logging. KeyLength is the length of the adjusted key, not
                            // of the stripped original.
                            if (File.Exists(strConfigFile))
                            {
                                string strEncUnsecureText = "";
                                strEncUnsecureText = sTextEncryptKey;
                                // The helper gets the original key adjusted by
                                // CheckandAddKeyLength for the same iAlgorithm that was used to
                                // prepare strKey.
                                strEncUnsecureText = rbManager.CheckandAddKeyLength(strEncUnsecureText, iAlgorithm);

                                if (Manager.bsDRLog)
                                {
                                    rbManager.WriteLog("DecompressFileDR() --> Decrypt.ini is exists. " + strConfigFile, 0);
                                }
                                aIniFile.IniWriteValue("Restore", "CompressedFileName", strSource.ToString());
                                aIniFile.IniWriteValue("Restore", "OriginalLocation", Path.GetDirectoryName(strDest).ToString());
                                aIniFile.IniWriteValue("Restore", "EncryptionTextUnSec", strEncUnsecureText.ToString());
                                aIniFile.IniWriteValue("Restore", "EncryptionTextOrigKey", strOrigKey.ToString());
                                aIniFile.IniWriteValue("Restore", "KeyLength", strEncUnsecureText.Length.ToString());
                                aIniFile.IniWriteValue("Restore", "rType", "DeCompress");
                            }
                            else
                            {
                                string strEncUnsecureText = "";
                                strEncUnsecureText = sTextEncryptKey;
                                strEncUnsecureText = rbManager.CheckandAddKeyLength(strEncUnsecureText, iAlgorithm);

                                aIniFile.IniWriteValue("Restore", "CompressedFileName", strSource.ToString());
                                aIniFile.IniWriteValue("Restore", "OriginalLocation", Path.GetDirectoryName(strDest).ToString());
                                aIniFile.IniWriteValue("Restore", "EncryptionTextUnSec", strEncUnsecureText.ToString());
                                aIniFile.IniWriteValue("Restore", "EncryptionTextOrigKey", strOrigKey.ToString());
                                aIniFile.IniWriteValue("Restore", "KeyLength", strEncUnsecureText.Length.ToString());
                                aIniFile.IniWriteValue("Restore", "rType", "DeCompress");

                                if (Manager.bsDRLog)
                                {
                                    if (File.Exists(strConfigFile))
                                    {
                                        rbManager.WriteLog("DecompressFileDR(). --> Decrypt.ini is exists. " + strConfigFile, 0);
                                    }
                                    else
                                    {
                                        rbManager.WriteLog("DecompressFileDR(). --> Decrypt.ini is not exists.", 0);
                                    }
                                }
                            }

                            rbManager.WriteLog("DecompressFileDR() --> Process.Start()...", 0);

                            // The helper reads a copy of the INI whose ACL
                            // CopyConfigForCurrentUser limits to the current user. The helper is
                            // started with the argument "REGIS".
                            string strHelperConfigFile = "C:\\\\" + "rbDecrypt.ini";
                            Process oHelper = null;
                            try
                            {
                                // If the copy or the start fails with any error other than
                                // file-not-found, oHelper stays null. The wait loop then treats
                                // the helper as ended.
                                CopyConfigForCurrentUser(strConfigFile, strHelperConfigFile);
                                oHelper = Process.Start("rbDecrypt.exe", "REGIS");
                            }
                            catch (Exception ex)
                            {
                                // Win32 error 2 is file-not-found. In that case the helper is
                                // started again by its full path in the directory of the running
                                // executable instead of through the search path.
                                if (ex is System.ComponentModel.Win32Exception wex && wex.NativeErrorCode == 2)
                                {
                                    string strExeDir = Path.GetDirectoryName(Application.ExecutablePath);
                                    strExeDir = rbManager.AppendBS(strExeDir) + "rbDecrypt.exe";
                                    oHelper = Process.Start(strExeDir, "REGIS");
                                }
                                else
                                    rbManager.WriteLog("DecompressFileDR() --> " + ex.Message, 0);
                            }

                            rbManager.WriteLog("DecompressFileDR() --> Process.End()...", 0);

                            // The loop polls every 500 ms, running DoEvents so the form stays
                            // live. It has no time limit: it ends only when Status holds a
                            // non-empty value other than "running" (case-insensitive), or when the
                            // helper has exited or was never started.
                            System.Threading.Thread.Sleep(1000);
                            bool bfirst = true;
                            while (bfirst)
                            {
                                Application.DoEvents();
                                System.Threading.Thread.Sleep(500);
                                Application.DoEvents();
                                bool bHelperEnded = oHelper == null || oHelper.HasExited;
                                string strstatus = "";
                                if (File.Exists(strConfigFile))
                                {
                                    strstatus = aIniFile.IniReadValue("Restore", "Status");
                                }

                                // Example: Status "Running" keeps the loop waiting. Status
                                // "Success" ends it with rtn true. If the helper exits without
                                // writing Status, the empty value maps to "False" and rtn becomes
                                // false.
                                if ((strstatus.ToLower() != "running" && strstatus != "") || bHelperEnded)
                                    bfirst = false;
                                else
                                    bfirst = true;

                                // Only "completed" or "success" count as success. "error",
                                // "failed" and any other value, including an empty one, count as
                                // failure.
                                if (strstatus.ToLower() == "completed" || strstatus.ToLower() == "success")
                                    strstatus = "True";
                                else if (strstatus.ToLower() == "error" || strstatus.ToLower() == "failed")
                                    strstatus = "False";
                                else
                                    strstatus = "False";

                                rbManager.WriteLog("DecompressFileDR() --> bResul : " + bfirst.ToString(), 0);
                                rbManager.WriteLog("DecompressFileDR() --> sStatus : " + strstatus.ToString(), 0);

                                if (!bfirst)
                                {
                                    if (strstatus == "True")
                                        rtn = true;
                                    else
                                        rtn = false;
                                    break;
                                }

                            }


                            // If the INI is still there after the helper ran, the output name is
                            // set to "backup.mdb" and the error text is cleared. The result path
                            // is then built from that name even if rtn is false.
                            if (File.Exists(strConfigFile))
                            {
                                sZipFilename = "backup.mdb";
                                File.Delete(strConfigFile);
                                sDecompressError = null;
                            }

                            // A failure to remove the helper's copy of the INI is only logged. It
                            // does not change the result.
                            try
                            {
                                if (File.Exists(strHelperConfigFile))
                                    File.Delete(strHelperConfigFile);
                            }
                            catch (Exception ex)
                            {
                                rbManager.WriteLog("DecompressFileDR() --> " + ex.Message, 0);
                            }
                        }

                        if (Manager.bsDRLog)
                        {
                            rbManager.WriteLog("DecompressFileDR() => rtn. : " + rtn.ToString(), 0);
                        }

                        try
                        {
                            // Another library attempt runs only when algorithm 2 is in use with an
                            // 8-character text key. The key is refitted with CheckandAddKeyLength
                            // for algorithm 3 and DecompressFile is called again. Exceptions from
                            // this attempt are ignored, so the method goes on to the last
                            // fallback.
                            if (!rtn)
                            {
                                if (iAlgorithm == 2)
                                {
                                    if (bTextFormat)
                                    {
                                        if (strKey.Length == 8)
                                        {
                                            string keyval;
                                            string strNewKeyVal;
                                            strNewKeyVal = rbManager.CheckandAddKeyLength(strKey, iAlgorithm + 1);
                                            keyval = strNewKeyVal;
                                            rtn = rbManager.DecompressFile(strSource, strDestPath, keyval, ref sZipFilename, ref sZipComments, ref sDecompressError);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {

                        }

                        if (Manager.bsDRLog)
                        {
                            rbManager.WriteLog("DecompressFileDR()(1). rtn : " + rtn.ToString(), 0);
                            rbManager.WriteLog("DecompressFileDR()(2). strSource : " + strSource.ToString(), 0);
                            rbManager.WriteLog("DecompressFileDR()(3). sDestPath : " + strDestPath.ToString(), 0);
                            if (sZipFilename != null)
                            {
                                rbManager.WriteLog("DecompressFileDR()(4). sTempUnzipFile : " + sZipFilename.ToString(), 0);
                            }
                        }

                        // The last fallback opens the archive directly with strKey as the default
                        // decryption password. It copies every file into strDestPath, replacing
                        // existing files, with the progress and exception handlers attached.
                        if (!rtn)
                        {
                            oEvents.ByteProgression += new ByteProgressionEventHandler(zEvents_ByteProgression);
                            oEvents.ItemProgression += new ItemProgressionEventHandler(zEvents_ItemProgression);
                            oEvents.ItemException += new ItemExceptionEventHandler(zEvents_ItemException);
                            bBasenew = bBase;

                            try
                            {
                                loZipArchive = new ZipArchive(new DiskFile(strSource));
                                loZipArchive.DefaultDecryptionPassword = strKey;

                                oDiskFolder = new DiskFolder(strDestPath);

                                sZipComments = loZipArchive.Comment;
                                foreach (ZippedFile currentFile in loZipArchive.GetFiles(true))
                                {
                                    currentFile.CopyTo(oEvents, bBasenew, oDiskFolder, true);
                                    sUnZipFile = currentFile.Comment;
                                    // strDest is overwritten on each pass, so after the loop it
                                    // names the last file extracted. Only that file is checked
                                    // below.
                                    strDest = Manager.AppendBS(strDestPath) + currentFile.Name;
                                }
                            }
                            catch (Exception ex)
                            {
                                if (Manager.bsDRLog)
                                {
                                    rbManager.WriteLog("DecompressFileDR()(5) => Error in decompressing file, File: " + strSource + "Error: " + ex.Message, 0);
                                }
                                return false;
                            }

                            // On success the source archive is deleted, and sUnZipFile is set to
                            // the archive comment, replacing the per-file comment set inside the
                            // loop.
                            if (File.Exists(strDest))
                            {
                                if (File.Exists(strSource))
                                    File.Delete(strSource);

                                strDecompFile = strDest;
                                sUnZipFile = sZipComments;

                                if (Manager.bsDRLog)
                                {
                                    rbManager.WriteLog("DecompressFileDR()(6). File Successfully Decompressed, " + strDest, 0);
                                    rbManager.WriteLog("DecompressFileDR()(7). strDecompFile : " + strDecompFile.ToString(), 0);
                                }
                                return true;
                            }
                            else
                            {
                                // On failure strDecompFile is still set, to the directory plus the
                                // name DecompressFile reported. If that name is null, the path is
                                // only the directory. The method then returns false.
                                sTempUnzipFile = strDest;
                                sTempUnzipFile = sZipFilename;



                                strDest = rbManager.AppendBS(strDestPath) + sZipFilename;
                                strDecompFile = strDest;
                                sUnZipFile = sZipComments;

                                if (Manager.bsDRLog)
                                {
                                    rbManager.WriteLog("DecompressFileDR()(8) => Error in Decompressing file, " + strDest, 0);
                                }

                                return false;
                            }
                        }
                        else
                        {

                            // When the library or the helper succeeded, the output path is built
                            // from the reported name. No return happens here: control reaches the
                            // existence check at the end, which tests this rebuilt strDest.
                            rbManager.WriteLog("DecompressFileDR()(8.1). sDestPath : " + strDestPath, 0);
                            rbManager.WriteLog("DecompressFileDR()(8.2). sTempUnzipFile : " + sZipFilename, 0);

                            strDest = rbManager.AppendBS(strDestPath) + sZipFilename;
                            strDecompFile = strDest;
                            sUnZipFile = sZipComments;

                            rbManager.WriteLog("DecompressFileDR()(8.3). strDest : " + strDest, 0);
                            rbManager.WriteLog("DecompressFileDR()(8.4). strDecompFile : " + strDecompFile, 0);
                            rbManager.WriteLog("DecompressFileDR()(8.5). sUnZipFile : " + sUnZipFile, 0);

                            if (Manager.bsDRLog)
                            {
                                rbManager.WriteLog("DecompressFileDR()(9). File Successfully Decompressed, strDest : " + strDest, 0);
                                rbManager.WriteLog("DecompressFileDR()(10). strDecompFile : " + strDecompFile.ToString(), 0);
                                if (sUnZipFile != null)
                                {
                                    rbManager.WriteLog("DecompressFileDR()(11. sUnZipFile : " + sUnZipFile.ToString(), 0);
                                }
                                if (sZipFilename != null)
                                {
                                    rbManager.WriteLog("DecompressFileDR()(12). sTempUnzipFile : " + sZipFilename.ToString(), 0);
                                }
                                if (sDecompressError != null)
                                {
                                    rbManager.WriteLog("DecompressFileDR()(13). sDecompressError : " + sDecompressError.ToString(), 0);
                                }
                            }

                        }

                    }
                    catch (Exception ex)
                    {
                        // Any exception in this branch returns false. The log line adds the error
                        // text from DecompressFile, if any, to the exception message.
                        if (Manager.bsDRLog)
                        {
                            rbManager.WriteLog("DecompressFileDR()(14) => Error in decompressing file, File: " + strSource + "Error: " + sDecompressError + ": " + ex.Message, 0);
                        }
                        return false;
                    }

                }
                else
                {
                    // Extraction with the zip library alone. strDest is not changed here, so the
                    // final check tests the path the caller passed in.
                    oEvents.ByteProgression += new ByteProgressionEventHandler(zEvents_ByteProgression);
                    oEvents.ItemProgression += new ItemProgressionEventHandler(zEvents_ItemProgression);
                    oEvents.ItemException += new ItemExceptionEventHandler(zEvents_ItemException);
                    bBasenew = bBase;

                    try
                    {
                        loZipArchive = new ZipArchive(new DiskFile(strSource));
                        loZipArchive.DefaultDecryptionPassword = strKey;

                        oDiskFolder = new DiskFolder(strDestPath);

                        sZipComments = loZipArchive.Comment;
                        foreach (ZippedFile currentFile in loZipArchive.GetFiles(true))
                        {
                            currentFile.CopyTo(oEvents, bBasenew, oDiskFolder, true);
                            // The loop leaves in sUnZipFile the comment of the last file
                            // extracted. strDecompFile is not set on this path.
                            sUnZipFile = currentFile.Comment;
                        }
                    }
                    catch (Exception ex)
                    {
                        if (Manager.bsDRLog)
                        {
                            rbManager.WriteLog("DecompressFileDR()(15) => Error in decompressing file, File: " + strSource + "Error: " + ex.Message, 0);
                        }
                        return false;
                    }

                }


                // The final result depends only on whether strDest exists. Example: after a helper
                // run, strDest is strDestPath joined by AppendBS with "backup.mdb", and that file
                // must be present for true. The source archive is then deleted.
                if (File.Exists(strDest))
                {
                    if (File.Exists(strSource))
                        File.Delete(strSource);

                    if (Manager.bsDRLog)
                    {
                        rbManager.WriteLog("DecompressFileDR()(16) => File Successfully Decompressed, " + strDest, 0);
                    }

                    return true;
                }
                else
                {
                    if (Manager.bsDRLog)
                    {
                        rbManager.WriteLog("DecompressFileDR()(17) => Error in Decompressing file , " + strDest, 0);
                    }

                    return false;
                }

            }
            catch (Exception ex)
            {
                // Exceptions not caught above, such as a failure while preparing the key, are
                // logged, and the method returns false.
                rbManager.WriteLog("DecompressFileDR()(18) => Error in DecompressFileDR() - " + ex.Message.ToString(), 0);
            }
            return false;

        }
    }
}
