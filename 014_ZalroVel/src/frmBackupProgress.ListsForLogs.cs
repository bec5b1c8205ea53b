/*
 * Writes a backup set's include and exclude selections, file-type filters and wildcard settings to
 * the backup log, and keeps a text list of failed files and the LongPaths256 table records. It is
 * part of frmBackupProgress and shares that form's state: the logger, BackupSet_Info, the
 * intScanWarningCount counter, lstFinalList, lstExcludedFiles and the RBScanFailed path. The
 * include and exclude loggers read BackupSet rows through RBScanningDAL.get_Data, split them into
 * a folder list and a file list, then log each entry after checking that it exists on disk.
 * add_To_FailedCollection appends paths to the RBScanFailed file and get_Failed_Files_Collection
 * reads them back into lstFinalList, so appends must happen before the read to be picked up. The
 * remaining helpers pull pieces out of paths, resolve named system folders, detect shell
 * shortcuts, and look up or delete long-path rows, with retries when the database is an Access
 * file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using DriveType = Delimon.Win32.IO.DriveType;
using Task = System.Threading.Tasks.Task;
using sStrings = Microsoft.VisualBasic.Strings;

namespace ZalroVel
{
    public partial class frmBackupProgress
    {
        #region "Logs(InclList,ExclList,Wildcards,Failed Files etc..etc)"
        /// <summary>
        /// Logs the included folders and files of the current backup set under "SCAN: Include"
        /// headings in the backup log. Paths that cannot be found are logged as WARN lines and
        /// counted in intScanWarningCount. Errors go to the session log, and each stage has its own
        /// try block, so a failed query still lets the two listing stages run on empty lists.
        /// </summary>
        private void get_InclList_ForLogs()
        {
            DataTable dt;

            // lstSelection is logged as folders and checked with Directory.Exists;
            // lstSelection_Files is logged as files and checked with File.Exists. The branch below
            // decides which list a row goes to.
            List<string> lstSelection = new List<string>();
            List<string> lstSelection_Files = new List<string>();

            try
            {
                log.WriteLog("Calling get_InclList_ForLogs()...", LOG3, SESSION_LOG, "S");

                int I;
                try
                {
                    // Only rows with Status = 2 for this set are read here, and the pseudo-paths
                    // USER_TYPE, HKEY_CLASSES_ROOT and WILDCARDS are left out. The exclude logger
                    // runs the same query with Status = 1.
                    dt = RBScanningDAL.get_Data("SELECT ID, FilePath, FileName, FileExt, Type FROM BackupSet WHERE Status = 2 AND SetNameID = " + BackupSet_Info.SetNameID + " AND FilePath <> 'USER_TYPE' AND FilePath <> 'HKEY_CLASSES_ROOT' AND FilePath <> 'WILDCARDS'  ORDER BY FilePath, FileName, Type", "InclList");
                    if (dt != null)
                        if (dt.Rows.Count > 0)
                        {
                            for (I = 0; I < dt.Rows.Count; I++)
                            {
                                try
                                {
                                    // Rows whose Type equals IsFileSelection go to the folder list
                                    // as FilePath\FileName, unless their extension is .rbsql.
                                    // Every other Type goes to the file list.
                                    if (Convert.ToInt16(dt.Rows[I]["Type"]) == Convert.ToInt16(clsGlobal.BackupSelection.IsFileSelection))
                                    {
                                        // The extension is lowercased before the compare, so
                                        // ".RBSQL" and ".rbsql" take the same path. For these rows
                                        // only FileName is kept, passed through AppendBS, and
                                        // FilePath is dropped.
                                        if (Convert.ToString(dt.Rows[I]["FileExt"]).ToLower() == ".rbsql")
                                        {
                                            lstSelection_Files.Add(AppendBS(Convert.ToString(dt.Rows[I]["FileName"])));
                                        }
                                        else
                                        {
                                            lstSelection.Add(Convert.ToString(dt.Rows[I]["FilePath"]) + @"\" + Convert.ToString(dt.Rows[I]["FileName"]));
                                        }
                                    }
                                    else
                                    {
                                        // FilePath is passed through AppendBS before FileName is
                                        // appended. The row type decides which list the entry goes
                                        // to; the file-list loop below never checks it.
                                        lstSelection_Files.Add(AppendBS(Convert.ToString(dt.Rows[I]["FilePath"])) + Convert.ToString(dt.Rows[I]["FileName"]));
                                    }
                                }
                                catch (Exception Except)
                                {
                                    // A row with a null or non-numeric Type makes Convert.ToInt16
                                    // throw. The catch logs that row and the loop carries on with
                                    // the next one, so one bad row does not drop the rest.
                                    log.WriteLog("Excp(getList) - " + Except.Message.ToString(), LOG0, SESSION_LOG, "S");
                                }
                            }
                        }
                }
                catch (Exception except)
                {
                    log.WriteLog("Excp(getList) - " + except.Message.ToString(), LOG0, SESSION_LOG, "S");
                }

                try
                {
                    // The header and the closing dashed line are written only when the list has
                    // entries, so an empty list adds nothing to the backup log.
                    if (lstSelection.Count > 0)
                    {
                        log.WriteLog("SCAN: Include Folder(s): " + lstSelection.Count.ToString(), LOG0, BACKUP_LOG, "S");
                        string sFilePath = "";
                        foreach (string sFolder in lstSelection)
                        {
                            try
                            {
                                sFilePath = sFolder;
                                // The folder's drive-selection prefix is removed before the
                                // existence check. For example, "DISKDRIVE\D:\Data" becomes
                                // "D:\Data". Replace removes every occurrence of "DISKDRIVE\", not
                                // only the leading one.
                                if (sFilePath.StartsWith(("DISKDRIVE")))
                                {
                                    sFilePath = sFilePath.Replace("DISKDRIVE\\", "");
                                }

                                // Entries with the ADDED_PLUGINS prefix are logged with the prefix
                                // removed and are not checked on disk, so they never raise a
                                // warning or add to intScanWarningCount.
                                if (sFilePath.StartsWith("ADDED_PLUGINS")) {
                                    sFilePath = sFilePath.Replace("ADDED_PLUGINS\\", "");
                                    log.WriteLog(sFilePath, LOG0, BACKUP_LOG, "S");
                                }
                                else if (Directory.Exists(sFilePath))
                                {
                                    log.WriteLog(sFilePath, LOG0, BACKUP_LOG, "S");
                                }
                                else
                                {
                                    // A missing or unreachable folder adds one to the form-wide
                                    // intScanWarningCount. The exclude logger raises the same
                                    // counter, so the total covers both lists.
                                    log.WriteLog("WARN: Either this File/Folder cannot be accessed, or has been deleted. " + sFilePath.ToString(), LOG0, BACKUP_LOG, "S");
                                    intScanWarningCount = intScanWarningCount + 1;
                                }
                            }
                            catch (Exception Except)
                            {
                                log.WriteLog("Excp(IncFolders) - " + Except.Message.ToString(), LOG0, SESSION_LOG, "S");
                            }
                        }
                        log.WriteLog("------------------------------------------------------------------------------------------", LOG0, BACKUP_LOG, "S");
                    }
                }
                catch (Exception except)
                {
                    log.WriteLog("Excp(IncFolders) - " + except.Message.ToString(), LOG0, SESSION_LOG, "S");
                }

                try
                {
                    if (lstSelection_Files.Count > 0)
                    {
                        // The count in this header adds lstIncSQLPFiles.Count to the number of
                        // entries in lstSelection_Files. The loop below lists only
                        // lstSelection_Files.
                        log.WriteLog("SCAN: Include File(s): " + (lstSelection_Files.Count + lstIncSQLPFiles.Count).ToString(), LOG0, BACKUP_LOG, "S");
                        foreach (string sFile in lstSelection_Files)
                        {
                            try
                            {
                                // .rbsql entries are logged without an existence check. One
                                // trailing backslash after the extension is dropped, so
                                // "db.rbsql\" is logged as "db.rbsql". No warning is counted for
                                // these entries.
                                if (sFile.EndsWith(".rbsql\\") || sFile.EndsWith(".rbsql"))
                                {
                                    var sFileName = sFile;
                                    if (sFileName.EndsWith(".rbsql\\"))
                                    {
                                        sFileName = sFileName.Replace(".rbsql\\", ".rbsql");
                                    }
                                    log.WriteLog(sFileName, LOG0, BACKUP_LOG, "S");
                                }
                                else if (File.Exists(sFile))
                                {
                                    log.WriteLog(sFile, LOG0, BACKUP_LOG, "S");
                                }
                                else
                                {
                                    log.WriteLog("WARN: Either this File/Folder cannot be accessed, or has been deleted. " + sFile.ToString(), LOG0, BACKUP_LOG, "S");
                                    intScanWarningCount = intScanWarningCount + 1;
                                }
                            }
                            catch (Exception Except)
                            {
                                log.WriteLog("Excp(IncFiles) - " + Except.Message.ToString(), LOG0, SESSION_LOG, "S");
                            }
                        }
                        log.WriteLog("------------------------------------------------------------------------------------------", LOG0, BACKUP_LOG, "S");
                    }
                }
                catch (Exception except)
                {
                    log.WriteLog("Excp(IncFiles) - " + except.Message.ToString(), LOG0, SESSION_LOG, "S");
                }

            }
            catch (Exception Except)
            {
                log.WriteLog("Excp(get_InclList_ForLogs) - " + Except.Message.ToString(), LOG0, SESSION_LOG, "S");
            }

            return;
        }
        /// <summary>
        /// Logs the exclusion folders and files under "SCAN: Exclude" headings. It starts with
        /// fixed exclusions (the Windows folder, the database path and the temp paths), then adds
        /// the set's Status = 1 rows, and checks each entry the same way get_InclList_ForLogs does.
        /// </summary>
        private void get_ExclList_ForLogs()
        {
            DataTable dt;

            List<string> lstSelection = new List<string>();
            List<string> lstSelection_Files = new List<string>();

            try
            {
                log.WriteLog("Calling get_ExclList_ForLogs()...", LOG3, SESSION_LOG, "S");

                #region "Hardcoded Exclusion Folders Files & Type incl CommonExcludedFiles(Folders,Files,Types)"
                try
                {
                    #region "My.Settings CommonExclusion"
                    // The Windows folder and DB_Path are added only when DB_Path is set. If
                    // DB_Path is empty, neither goes into the list, even when a virtual wildcard
                    // names Windows.
                    if (!string.IsNullOrEmpty(DBConn.DB_Path))
                    {
                        #region "Windows"
                        // The list is searched only for the first entry that contains "Windows".
                        // After one match, break stops the loop, so the Windows folder is added at
                        // most once however many entries match.
                        for (int i = 0; i < lstWILDCARD_VIRTUAL.Count; i++)
                        {
                            try
                            {
                                if (lstWILDCARD_VIRTUAL[i].Contains("Windows"))
                                {
                                    // Only the drive letter of WINDIR's root is kept, and
                                    // "\Windows" is always appended. For example, WINDIR
                                    // "C:\WINNT" gives root "C:\", which becomes "C:\Windows". An
                                    // exception here is swallowed, and the loop moves to the next
                                    // entry.
                                    string sft = Path.GetPathRoot(Environment.GetEnvironmentVariable("WINDIR"));
                                    lstSelection.Add(sft.Substring(0, 1) + @":\Windows");
                                    break;
                                }
                            }
                            catch
                            {
                            }
                        }
                        #endregion
                        lstSelection.Add(DBConn.DB_Path);

                    }
                    if (!string.IsNullOrEmpty(Preferences.TempPath))
                    {
                        // One or more trailing backslashes are trimmed, so "D:\Temp\" is logged as
                        // "D:\Temp". Directory.Exists gives the same answer for either form.
                        if (Preferences.TempPath.EndsWith("\\"))
                        {
                            lstSelection.Add(Preferences.TempPath.TrimEnd('\\'));
                        }
                        else
                        {
                            lstSelection.Add(Preferences.TempPath);
                        }

                    }
                    // DRATEREL_TEMPPATH is added as it is, with no trailing-backslash trim, unlike
                    // Preferences.TempPath above.
                    if (!string.IsNullOrEmpty(DRATEREL_TEMPPATH))
                    {
                        lstSelection.Add(DRATEREL_TEMPPATH);
                    }
                    #endregion
                }
                catch (Exception except)
                {
                    log.WriteLog("Excp(getCommonExclFolders) - " + except.Message.ToString(), LOG0, SESSION_LOG, "S");
                }
                #endregion

                #region "ExclFolders/Files from DB"
                try
                {
                    // The fixed exclusions are already in lstSelection. These database rows are
                    // appended after them, and the header count below includes both.
                    dt = RBScanningDAL.get_Data("SELECT ID, FilePath, FileName, FileExt, Type FROM BackupSet WHERE Status = 1 AND SetNameID = " + BackupSet_Info.SetNameID + " AND FilePath <> 'USER_TYPE' AND FilePath <> 'HKEY_CLASSES_ROOT' AND FilePath <> 'WILDCARDS'  ORDER BY FilePath, FileName, Type", "ExclList");
                    if (dt != null)
                        if (dt.Rows.Count > 0)
                        {
                            // Rows are sorted into the two lists in the same way as in
                            // get_InclList_ForLogs: non-.rbsql rows of the IsFileSelection type go
                            // to the folder list, .rbsql rows keep only their FileName, and every
                            // other row type becomes a file entry.
                            for (int I = 0; I < dt.Rows.Count; I++)
                            {
                                try
                                {
                                    if (Convert.ToInt16(dt.Rows[I]["Type"]) == Convert.ToInt16(clsGlobal.BackupSelection.IsFileSelection))
                                    {
                                        if (Convert.ToString(dt.Rows[I]["FileExt"]).ToLower() == ".rbsql")
                                        {
                                            lstSelection_Files.Add(AppendBS(Convert.ToString(dt.Rows[I]["FileName"])));
                                        }
                                        else
                                        {
                                            lstSelection.Add(Convert.ToString(dt.Rows[I]["FilePath"]) + @"\" + Convert.ToString(dt.Rows[I]["FileName"]));
                                        }
                                    }
                                    else
                                    {
                                        lstSelection_Files.Add(AppendBS(Convert.ToString(dt.Rows[I]["FilePath"])) + Convert.ToString(dt.Rows[I]["FileName"]));
                                    }
                                }
                                catch (Exception Except)
                                {
                                    log.WriteLog("Excp(getExclList) - " + Except.Message.ToString(), LOG0, SESSION_LOG, "S");
                                }
                            }
                        }
                }
                catch (Exception except)
                {
                    log.WriteLog("Excp(getExclList) - " + except.Message.ToString(), LOG0, SESSION_LOG, "S");
                }
                try
                {
                    // Each folder goes through the same DISKDRIVE and ADDED_PLUGINS prefix
                    // handling as the include list. The WARN lines here add to the same
                    // intScanWarningCount.
                    if (lstSelection.Count > 0)
                    {
                        log.WriteLog("SCAN: Exclude Folder(s): " + lstSelection.Count.ToString(), LOG0, BACKUP_LOG, "S");
                        string sFilePath = "";
                        foreach (string sFolder in lstSelection)
                        {
                            try
                            {
                                sFilePath = sFolder;
                                if (sFilePath.StartsWith(("DISKDRIVE")))
                                {
                                    sFilePath = sFilePath.Replace("DISKDRIVE\\", "");
                                }

                                if (sFilePath.StartsWith("ADDED_PLUGINS")) {
                                    sFilePath = sFilePath.Replace("ADDED_PLUGINS\\", "");
                                    log.WriteLog(sFilePath, LOG0, BACKUP_LOG, "S");
                                }
                                else if (Directory.Exists(sFilePath))
                                {
                                    log.WriteLog(sFilePath, LOG0, BACKUP_LOG, "S");
                                }
                                else
                                {
                                    log.WriteLog("WARN: Either this File/Folder cannot be accessed, or has been deleted. " + sFilePath.ToString(), LOG0, BACKUP_LOG, "S");
                                    intScanWarningCount = intScanWarningCount + 1;
                                }
                            }
                            catch (Exception Except)
                            {
                                log.WriteLog("Excp(ExclFolders) - " + Except.Message.ToString(), LOG0, SESSION_LOG, "S");
                            }
                        }
                        log.WriteLog("------------------------------------------------------------------------------------------", LOG0, BACKUP_LOG, "S");
                    }
                }
                catch (Exception except)
                {
                    log.WriteLog("Excp(ExclFolders) - " + except.Message.ToString(), LOG0, SESSION_LOG, "S");
                }

                try
                {
                    if (lstSelection_Files.Count > 0)
                    {
                        // Unlike the include header, this count is only the number of entries in
                        // lstSelection_Files.
                        log.WriteLog("SCAN: Exclude  File(s): " + lstSelection_Files.Count.ToString(), LOG0, BACKUP_LOG, "S");
                        foreach (string sFile in lstSelection_Files)
                        {
                            try
                            {
                                if (sFile.EndsWith(".rbsql\\") || sFile.EndsWith(".rbsql"))
                                {
                                    var sFileName = sFile;
                                    if (sFileName.EndsWith(".rbsql\\"))
                                    {
                                        sFileName = sFileName.Replace(".rbsql\\", ".rbsql");
                                    }
                                    log.WriteLog(sFileName, LOG0, BACKUP_LOG, "S");
                                }
                                else if (File.Exists(sFile))
                                {
                                    log.WriteLog(sFile, LOG0, BACKUP_LOG, "S");
                                }
                                else
                                {
                                    log.WriteLog("WARN: Either this File/Folder cannot be accessed, or has been deleted. " + sFile.ToString(), LOG0, BACKUP_LOG, "S");
                                    intScanWarningCount = intScanWarningCount + 1;
                                }
                            }
                            catch (Exception Except)
                            {
                                log.WriteLog("Excp(ExclFiles) - " + Except.Message.ToString(), LOG0, SESSION_LOG, "S");
                            }
                        }
                        log.WriteLog("------------------------------------------------------------------------------------------", LOG0, BACKUP_LOG, "S");
                    }
                }
                catch (Exception except)
                {
                    log.WriteLog("Excp(ExclFiles) - " + except.Message.ToString(), LOG0, SESSION_LOG, "S");
                }
                #endregion

            }
            catch (Exception Except)
            {
                log.WriteLog("Excp(get_ExclList_ForLogs) - " + Except.Message.ToString(), LOG0, SESSION_LOG, "S");
            }
        }
        /// <summary>
        /// Logs the include and exclude file-type strings and the three wildcard strings to the
        /// backup log. Each one is logged only when it is non-empty, and each is followed by a
        /// dashed separator line.
        /// </summary>
        private void get_otherList_ForLogs()
        {
            try
            {
                log.WriteLog("Calling get_otherList_ForLogs()...", LOG3, SESSION_LOG, "S");

                #region "IncSpecific File Types"
                try
                {
                    if (!string.IsNullOrEmpty(sFileInclusions))
                    {
                        log.WriteLog("SCAN: Included File-Types: " + sFileInclusions.ToString(), LOG0, BACKUP_LOG, "S");
                        log.WriteLog("------------------------------------------------------------------------------------------", LOG0, BACKUP_LOG, "S");
                    }
                    // When auto-select is on but lstFileInclusions is empty, this note goes to the
                    // session log, not the backup log. It is written even if sFileInclusions was
                    // logged above, because it tests the list and not the string.
                    if (BackupSet_Info.AutoSelect && lstFileInclusions.Count == 0)
                    {
                        log.WriteLog("SCAN: Included File-Types: No Auto-select inclusions specified.", LOG0, SESSION_LOG, "S");
                    }
                }
                catch (Exception Except)
                {
                    log.WriteLog("Excp(InclFileTypes) - " + Except.Message.ToString(), LOG0, SESSION_LOG, "S");
                }
                #endregion

                #region "ExclSpecific File Types"
                try
                {
                    if (!string.IsNullOrEmpty(sFileExclusions))
                    {
                        log.WriteLog("SCAN: Excludes File-Types: " + sFileExclusions.ToString(), LOG0, BACKUP_LOG, "S");
                        log.WriteLog("------------------------------------------------------------------------------------------", LOG0, BACKUP_LOG, "S");
                    }
                }
                catch (Exception Except)
                {
                    log.WriteLog("Excp(ExclFileTypes) - " + Except.Message.ToString(), LOG0, SESSION_LOG, "S");
                }
                #endregion

                #region "Wildcards(Files,Folders,Virtual)"
                try
                {
                    if (!string.IsNullOrEmpty(sWILDCARD_FOLDER))
                    {
                        // Colons in the wildcard string are replaced with spaces for display, so a
                        // value such as "tmp:cache" is logged as "tmp cache". The field itself is
                        // not changed.
                        log.WriteLog("SCAN: WildCard Folder(s) Excluded: " + sWILDCARD_FOLDER.Replace(":", " ").ToString(), LOG0, BACKUP_LOG, "S");
                        log.WriteLog("------------------------------------------------------------------------------------------", LOG0, BACKUP_LOG, "S");
                    }
                    if (!string.IsNullOrEmpty(sWILDCARD_FILE))
                    {
                        log.WriteLog("SCAN: WildCard File(s) Excluded: " + sWILDCARD_FILE.Replace(":", " ").ToString(), LOG0, BACKUP_LOG, "S");
                        log.WriteLog("------------------------------------------------------------------------------------------", LOG0, BACKUP_LOG, "S");
                    }
                    if (!string.IsNullOrEmpty(sWILDCARD_VIRTUAL))
                    {
                        // The virtual wildcard string uses "*" where the folder and file strings
                        // use ":", so asterisks become spaces here.
                        log.WriteLog("SCAN: WildCard Virtual Excluded: " + sWILDCARD_VIRTUAL.Replace("*", " ").ToString(), LOG0, BACKUP_LOG, "S");
                        log.WriteLog("------------------------------------------------------------------------------------------", LOG0, BACKUP_LOG, "S");
                    }
                }
                catch (Exception Except)
                {
                    log.WriteLog("Excp(Wildcards) - " + Except.Message.ToString(), LOG0, SESSION_LOG, "S");
                }
                #endregion
            }
            catch (Exception Except)
            {
                log.WriteLog("Excp(get_otherList_ForLogs) - " + Except.Message.ToString(), LOG0, SESSION_LOG, "S");
            }
        }
        /// <summary>
        /// Appends one path as a new line to the RBScanFailed text file and creates the file first
        /// if it is missing. get_Failed_Files_Collection later reads this file one line per path.
        /// An I/O error is logged, and the path is then not recorded.
        /// </summary>
        private void add_To_FailedCollection(string sFilepath)
        {
            try
            {
                log.WriteLog("Calling(add_To_FailedCollection)", LOG0, SESSION_LOG, "S");
                if (!File.Exists(RBScanFailed))
                {
                    // Dispose closes the handle that File.Create returns. Without it, the file
                    // would stay open and the StreamWriter below could fail to open the same file.
                    File.Create(RBScanFailed).Dispose();
                }
                if (File.Exists(RBScanFailed))
                {
                    // The append flag keeps earlier entries, so repeated calls build up the list.
                    // Adding the same path twice gives two lines.
                    using (StreamWriter writer = new StreamWriter(RBScanFailed, true))
                    {
                        writer.WriteLine(sFilepath);
                        log.WriteLog("File added - " + sFilepath, LOG0, SESSION_LOG, "S");
                        writer.Flush();
                    }
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(add_To_FailedCollection) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "S");
            }
        }
        /// <summary>
        /// Reads the RBScanFailed file back and adds each path's current file details to
        /// lstFinalList as a new Included_Files entry. Nothing here clears the file or checks for
        /// duplicates, so running this more than once adds the same paths again.
        /// </summary>
        private void get_Failed_Files_Collection()
        {
            try
            {
                log.WriteLog("Calling(get_Failed_Files_Collection)", LOG0, SESSION_LOG, "S");

                if (File.Exists(RBScanFailed))
                {
                    Delimon.Win32.IO.FileInfo fInfo;
                    // File.ReadAllLines loads the whole file at once. A line that does not name a
                    // readable file makes the Delimon FileInfo calls throw, and the catch skips
                    // only that line.
                    foreach (string sFileA in File.ReadAllLines(RBScanFailed))
                    {
                        try
                        {
                            fInfo = new Delimon.Win32.IO.FileInfo(sFileA);
                            // The time already comes from LastWriteTimeUtc, and ToUniversalTime is
                            // applied to it once more before it is stored.
                            DateTime dt = fInfo.LastWriteTimeUtc;
                            dt = dt.ToUniversalTime();
                            bool fLenMaxGT260 = false;
                            // The flag is set when the full path is longer than 255 characters; a
                            // path of exactly 255 characters leaves it false.
                            if (fInfo.FullName.Length > 255)
                            {
                                fLenMaxGT260 = true;
                            }
                            // Only the path, extension, UTC write time, length and long-path flag
                            // come from the file. The other three arguments are fixed at false, ""
                            // and "".
                            lstFinalList.Add(new Included_Files(fInfo.FullName, fInfo.Extension, dt, fInfo.Length, fLenMaxGT260, false, "", ""));
                        }
                        catch (Exception Except)
                        {
                            log.WriteLog("Excp(get_Failed_Files_Collection) - " + Except.Message.ToString(), LOG0, SESSION_LOG, "S");
                        }
                    }
                }
            }
            catch (Exception Except)
            {
                log.WriteLog("Excp(get_Failed_Files_Collection) - " + Except.Message.ToString(), LOG0, SESSION_LOG, "S");
            }
        }
        #endregion
        #region "Local Functions(FileExtOnly,FileNameOnly,SpecialFolderPath,Shortcut_Link etc..etc)"
        /// <summary>
        /// Returns the extension including the dot, e.g. "report.doc" gives ".doc". It returns ""
        /// when there is no extension or when FileInfo rejects the path.
        /// </summary>
        private string FileExtOnly(string fname)
        {
            try
            {
                //* get the file extension with '.' e.g ".doc"
                FileInfo fi = new FileInfo(fname);
                return fi.Extension;
            }
            catch (Exception)
            {
                return "";
            }
        }
        private string FileExtensionOnly(string fname)
        {
            try
            {
                //* get the file extension without '.' e.g "doc"
                FileInfo fi = new FileInfo(fname);
                // Microsoft.VisualBasic Mid counts from 1, so starting at 2 drops the leading dot:
                // ".doc" becomes "doc". With no extension, Mid of "" returns "".
                return sStrings.Mid(fi.Extension, 2);
            }
            catch (Exception)
            {
                return "";
            }
        }
        private string FileNameOnly(string fname)
        {
            try
            {
                //* get the file name
                FileInfo fi = new FileInfo(fname);
                // Name is the last path segment, e.g. "C:\a\b.txt" gives "b.txt". Invalid paths
                // fall to the catch and return "".
                return fi.Name;
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// Maps a display name to a folder path on this machine. The switch compares
        /// case-sensitively, so "windows" is not matched. Unknown names and exceptions both return
        /// "".
        /// </summary>
        private string GetSpecialFolderPath(string sfilter)
        {
            try
            {
                string filterResult;

                switch (sfilter)
                {
                    // "Windows" and "Winnt" both resolve to the windir environment variable. A
                    // missing variable gives null, not "".
                    case "Windows":
                        filterResult = Environment.GetEnvironmentVariable("windir");
                        break;
                    case "Winnt":
                        filterResult = Environment.GetEnvironmentVariable("windir");
                        break;
                    case "System":
                        filterResult = Environment.GetFolderPath(Environment.SpecialFolder.System);
                        break;
                    case "Temporary":
                        // The temp folder comes from the Visual Basic SpecialDirectories helper,
                        // not Environment.GetFolderPath like the other cases.
                        filterResult = Microsoft.VisualBasic.FileIO.SpecialDirectories.Temp;
                        break;
                    case "Temporary Internet Files":
                        filterResult = Environment.GetFolderPath(Environment.SpecialFolder.InternetCache);
                        break;
                    case "Cookies":
                        filterResult = Environment.GetFolderPath(Environment.SpecialFolder.Cookies);
                        break;
                    case "History":
                        filterResult = Environment.GetFolderPath(Environment.SpecialFolder.History);
                        break;
                    case "Application Data":
                        filterResult = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                        break;
                    default:
                        filterResult = "";
                        break;
                }

                return filterResult;
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// Returns true only when the Windows Shell reports the item as a link, and logs it as a
        /// skipped shortcut. A missing path, an unknown item and any exception all return false, so
        /// callers treat them as "not a shortcut", and each of these cases except the unknown item
        /// writes its own SKIPPED line.
        /// </summary>
        private bool IsShortcut_Link(string shortcutFilename)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(shortcutFilename);
                // fileInfo.Directory is the parent folder. If it is null, as for a root path, the
                // property access throws and the catch returns false.
                bool folderExists = fileInfo.Directory.Exists;   // first check if the parent folder exists!

                // The Shell lookup runs when either the file or its parent folder exists. A
                // missing file in an existing folder makes ParseName return null, which gives
                // false below.
                if (fileInfo.Exists || folderExists)
                {
                    string pathOnly = Path.GetDirectoryName(shortcutFilename);
                    string filenameOnly = Path.GetFileName(shortcutFilename);

                    // Shell32 is COM automation. NameSpace opens the parent folder, and ParseName
                    // finds the child item by file name only.
                    Shell32.Shell shell = new Shell32.Shell();

                    Shell32.Folder folder = shell.NameSpace(pathOnly);
                    Shell32.FolderItem folderItem = folder.ParseName(filenameOnly);
                    if (folderItem != null)
                    {
                        if (folderItem.IsLink)
                        {
                            log.WriteLog("SKIPPED(Shortcut) - " + shortcutFilename, LOG0, BACKUP_LOG, "S");
                            // this is a shortcut
                            return true;
                        }
                        else
                        {
                            // not a shortcut...
                            return false;
                        }
                    }
                    else
                        return false;
                }
                else
                {
                    // Reached only when both the file and its parent folder are missing. The path
                    // is logged as skipped and the result is false.
                    log.WriteLog("SKIPPED(Not exist) - " + shortcutFilename, LOG0, BACKUP_LOG, "S");
                    return false;
                }
            }
            catch (Exception)
            {
                //* Error found so skip this file for Fast&File Scan
                log.WriteLog("SKIPPED(IsShortcut_Link) - " + shortcutFilename, LOG0, BACKUP_LOG, "S");
                // Any Shell or path failure is logged as skipped under this method's name and
                // reported as not a shortcut.
                return false;
            }
        }
        /// <summary>
        /// Returns the highest LPathID in LongPaths256 that matches this set, its Next_Extension
        /// and the given destination file. It returns 0 when no row matches or the query fails, so
        /// 0 means "no entry" to the caller.
        /// </summary>
        private int get_LongPath_ID(string sDFile)
        {
            int ret = 0;
            DataTable dt = new DataTable();

            try
            {
                log.WriteLog("Calling get_LongPath_ID()...", LOG3, SESSION_LOG, "S");

                // Next_Extension has "" prepended so a null value becomes "". Single quotes in
                // both string values are doubled for the SQL literal, e.g. "O'Neil.txt" becomes
                // 'O''Neil.txt'. TOP 1 with ORDER BY LPathID DESC picks the newest matching row.
                dt = RBScanningDAL.get_Data("SELECT Top 1 LPathID FROM LongPaths256 WHERE SetNameID = " + BackupSet_Info.SetNameID + " AND Extension = '" + ("" + BackupSet_Info.Next_Extension).Replace("'", "''") + "' AND DestFile = '" + sDFile.Replace("'", "''") + "' ORDER BY LPathID DESC;", "LongPaths");
                if (dt != null)
                    if (dt.Rows.Count > 0)
                    {
                        // Only the first row of the result is read. Convert.ToInt32 turns the
                        // stored value into the returned ID.
                        ret = Convert.ToInt32(dt.Rows[0]["LPathID"] ?? "0");
                    }
            }
            catch (Exception Except)
            {
                log.WriteLog("Error(get_LongPath_ID) - " + Except.Message.ToString(), LOG3, SESSION_LOG, "S");
            }

            try
            {
                dt.Dispose();
            }
            catch (Exception)
            {
            }

            dt = null;

            // The DataTable is disposed before returning, whether or not the query worked.
            return ret;
        }
        #endregion

        #region "Delete_LongPath_Entry,get_ExcludedFiles,"
        /// <summary>
        /// Deletes one LongPaths256 row by ID and lowers Counter.LongPath_Files_Count after the
        /// delete command runs. For an Access (MDB) database it retries on lock errors. For any
        /// other type it runs once through SqlClient. Unless exactly one row was deleted, the query
        /// is logged as not deleted.
        /// </summary>
        private void Delete_LongPath_Entry(int iLPathID)
        {
            int iRet = 0;
            string sQry = "";

            try
            {
                log.WriteLog("Calling Delete_LongPath_Entry()...", LOG3, SESSION_LOG, "S");

                sQry = "DELETE FROM LongPaths256 WHERE LPathID = " + iLPathID;
                // The MDB branch ends with goto _End, so the SqlClient block below runs only for
                // non-MDB database types.
                if (DBConn.DB_Type == (int)clsGlobal.CloudDatabaseSelection.MDBFile)
                {
                    // Two separate counters, one for the "placed in a state" error and one for the
                    // "currently locked" error. Each allows up to MDB_RETRY_COUNT retries, so an
                    // alternating mix of the two errors can retry up to twice that many times in
                    // total.
                    int mdbCounter = 0, mdbDeleteRecordCount = 0;
                // Each retry jumps back here, leaving the using block, which disposes the current
                // connection. The delete is then tried again on a new connection.
                _Attempt:
                    using (System.Data.OleDb.OleDbConnection sqlConnection = new System.Data.OleDb.OleDbConnection(DBConn.ConnectionString))
                    {
                        // Open is outside the retrying try, so a failure to open the connection is
                        // not retried. It is caught by the outer catch and logged at LOG3.
                        sqlConnection.Open();
                        try
                        {

                            using (System.Data.OleDb.OleDbCommand sqlCommand = new System.Data.OleDb.OleDbCommand(sQry, sqlConnection))
                            {
                                try
                                {
                                    iRet = sqlCommand.ExecuteNonQuery();
                                    // The counter is lowered whenever ExecuteNonQuery returns,
                                    // even if no row matched. It is not lowered when the command
                                    // throws.
                                    Counter.LongPath_Files_Count--;
                                }
                                catch (Exception exRB)
                                {
                                    // The exception text is lowercased and matched against known
                                    // Access/OleDb messages. When retries remain, the method
                                    // sleeps MDB_DELAY milliseconds and jumps back, so the lines
                                    // below it are skipped for that attempt.
                                    if (exRB.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                    {
                                        if (mdbCounter < MDB_RETRY_COUNT)
                                        {
                                            System.Threading.Thread.Sleep(MDB_DELAY);
                                            mdbCounter++;
                                            goto _Attempt;
                                        }
                                        else
                                            log.WriteLog("Excp(Delete_LongPath_Entry(DB)) - " + exRB.ToString(), LOG0, BACKUP_LOG, "S");

                                    }
                                    // A locked record gets its own retry budget. Once it is used
                                    // up, the error is logged in full and the method falls through
                                    // to the session-info step below.
                                    if (exRB.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                    {
                                        if (mdbDeleteRecordCount < MDB_RETRY_COUNT)
                                        {
                                            //You may be trying to update a locked record. this could be because you have a connection open to the database that allows the locking of records. 
                                            System.Threading.Thread.Sleep(MDB_DELAY);
                                            mdbDeleteRecordCount++;
                                            goto _Attempt;
                                        }
                                        else
                                            log.WriteLog("Excp(Delete_LongPath_Entry(DB)) - " + exRB.ToString(), LOG0, BACKUP_LOG, "S");
                                    }
                                    // These errors are stored in sScan_DBError and written to the
                                    // session info, but only when no retry jump was taken. A
                                    // locked-record error reaches this point only after its
                                    // retries are used up.
                                    if (exRB.Message.ToString().ToLower().Contains("system resource exceeded") || exRB.Message.ToString().ToLower().Contains("unspecified error") || exRB.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                    {
                                        sScan_DBError = exRB.Message.ToString();
                                        WriteBackupErrorinSessioninfo(sScan_DBError);
                                    }
                                    log.WriteLog("Excp(Delete_LongPath_Entry) - " + exRB.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                }
                                sqlCommand.Dispose();

                            }
                        }
                        catch (Exception exRB)
                        {
                            // This catch covers errors from the command setup around the inner
                            // try, and it applies the same retry and reporting rules as the inner
                            // catch.
                            if (exRB.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                            {
                                if (mdbCounter < MDB_RETRY_COUNT)
                                {
                                    System.Threading.Thread.Sleep(MDB_DELAY);
                                    mdbCounter++;
                                    goto _Attempt;
                                }
                                else
                                    log.WriteLog("Excp(Delete_LongPath_Entry(DB)) - " + exRB.ToString(), LOG0, BACKUP_LOG, "S");
                            }
                            if (exRB.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                if (mdbDeleteRecordCount < MDB_RETRY_COUNT)
                                {
                                    //You may be trying to update a locked record. this could be because you have a connection open to the database that allows the locking of records. 
                                    System.Threading.Thread.Sleep(MDB_DELAY);
                                    mdbDeleteRecordCount++;
                                    goto _Attempt;
                                }
                                else
                                    log.WriteLog("Excp(Delete_LongPath_Entry(DB)) - " + exRB.ToString(), LOG0, BACKUP_LOG, "S");
                            }
                            if (exRB.Message.ToString().ToLower().Contains("system resource exceeded") || exRB.Message.ToString().ToLower().Contains("unspecified error") || exRB.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                sScan_DBError = exRB.Message.ToString();
                                WriteBackupErrorinSessioninfo(sScan_DBError);
                            }
                            log.WriteLog("Excp(Delete_LongPath_Entry) - " + exRB.Message.ToString(), LOG0, BACKUP_LOG, "S");
                        }
                        finally
                        {
                            // The connection is closed in finally on every exit, including the
                            // goto retries, before the using block disposes it again.
                            sqlConnection.Close();
                            sqlConnection.Dispose();
                        }
                    }
                    goto _End;
                }
                //#below code is used to update into Sql instance
                using (System.Data.SqlClient.SqlConnection sqlConnection = new System.Data.SqlClient.SqlConnection(DBConn.ConnectionString))
                {
                    // The SqlClient branch has no retries, and its errors go only to the session
                    // log at LOG3. A failure outside ExecuteNonQuery is swallowed by the empty
                    // catch.
                    sqlConnection.Open();
                    try
                    {
                        using (System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand(sQry, sqlConnection))
                        {
                            try
                            {
                                iRet = sqlCommand.ExecuteNonQuery();
                                Counter.LongPath_Files_Count--;
                            }
                            catch (Exception exRB)
                            {
                                log.WriteLog("Excp(Delete_LongPath_Entry) - " + exRB.Message.ToString(), LOG3, SESSION_LOG, "S");
                            }
                            sqlCommand.Dispose();
                        }
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        sqlConnection.Close();
                        sqlConnection.Dispose();
                    }
                }
            _End:;
            }
            catch (Exception Except)
            {
                log.WriteLog("Excp(Delete_LongPath_Entry) - " + Except.Message.ToString(), LOG3, SESSION_LOG, "S");
            }

            // iRet stays 0 if the delete threw or matched no row, so both cases log the query as
            // not deleted.
            if (iRet != 1)
            {
                log.WriteLog("Unable to delete(Delete_LongPath_Entry) - " + sQry, LOG3, SESSION_LOG, "S");
            }
        }
        /// <summary>
        /// Reads the set's Status = 1 rows, the same selection get_ExclList_ForLogs logs, and
        /// replaces lstExcludedFiles with what Process_Excluded_Files builds from them. When the
        /// query returns no rows, lstExcludedFiles keeps its earlier value.
        /// </summary>
        private void get_ExcludedFiles()
        {
            try
            {
                log.WriteLog("Process Excluded files...", LOG3, SESSION_LOG, "S");

                DataTable dt = new DataTable();

                // The query is logged in full at LOG3 before it runs, so the exact SetNameID used
                // can be checked in the session log.
                var sQry = "SELECT ID, FilePath, FileName, FileExt, Type FROM BackupSet WHERE Status = 1 AND SetNameID = " + BackupSet_Info.SetNameID + " AND FilePath <> 'USER_TYPE' AND FilePath <> 'HKEY_CLASSES_ROOT' AND FilePath <> 'WILDCARDS'  ORDER BY FilePath, FileName, Type";

                log.WriteLog("sQry - " + sQry, LOG3, SESSION_LOG, "S");

                dt = RBScanningDAL.get_Data(sQry, "Exclude");
                if (dt != null)
                    if (dt.Rows.Count > 0)
                    {
                        // Process_Excluded_Files gets the whole DataTable, and its result replaces
                        // the list instead of being merged into it.
                        lstExcludedFiles = Process_Excluded_Files(dt);
                        log.WriteLog("Excluded Count - " + lstExcludedFiles.Count, LOG3, SESSION_LOG, "S");
                    }

                try
                {
                    // If get_Data returned null, Dispose throws a NullReferenceException here, and
                    // the empty catch ignores it.
                    dt.Dispose();
                }
                catch (Exception)
                {
                }

                dt = null;

            }
            catch (Exception Except)
            {
                log.WriteLog("Excp(get_ExcludedFiles) - " + Except.Message.ToString(), LOG3, SESSION_LOG, "S");
            }
        }
        #endregion
    }
}
