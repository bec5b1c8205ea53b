/*
 * Reads the current backup set's USER_TYPE, HKEY_CLASSES_ROOT and WILDCARDS rows from the
 * BackupSet table and turns them into joined strings, split lists and the arrWildCards list. It
 * then tests file paths against arrWildCards and writes one BackupAudit row for the set.
 * get_Other_Exclusions fills the form fields that CheckGlobalFilters and CheckGlobalFilters_Old
 * read, so it has to run first. Both checkers walk arrWildCards in order and return true on the
 * first entry whose shape matches the file name, extension, folder names or full path.
 * set_Backup_Audit chooses OleDb with lock retries or SqlClient by DBConn.DB_Type, and sets
 * bSetAudit only when its insert completes.
 */
using Delimon.Win32.IO;
using Microsoft.VisualBasic;
using System;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading;
using System.Windows.Forms;

namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        /// <summary>
        /// Set only after an INSERT into BackupAudit succeeds.
        /// </summary>
        bool bSetAudit = false;

        /// <summary>
        /// Loads the set's USER_TYPE, HKEY_CLASSES_ROOT and WILDCARDS rows into the include,
        /// exclude and wildcard fields. It must run before CheckGlobalFilters, which reads only
        /// arrWildCards. arrWildCards is emptied first, but the five strings are only appended to,
        /// so a second call adds to what the first one left.
        /// </summary>
        private void get_Other_Exclusions()
        {

            try
            {
                log.WriteLog("Process Other types...", LOG3, SESSION_LOG, "S");
                DataTable dtOthers = new DataTable();
                // Cleared before the query runs, so if get_Data throws, the outer catch logs it
                // and arrWildCards stays empty. CheckGlobalFilters then returns false for every
                // file. Rows are added back in query order, which is the order the checkers try
                // them in. In CheckGlobalFilters that order only changes which entry matches
                // first. In CheckGlobalFilters_Old a throwing entry can end the scan before a
                // later entry is reached.
                arrWildCards.Clear();
                // The ORDER BY fixes the order of entries in the joined strings and in
                // arrWildCards.
                dtOthers = RBScanningDAL.get_Data("SELECT ID, FilePath, FileName, FileExt, Type, Status FROM BackupSet WHERE SetNameID = " + BackupSet_Info.SetNameID + " AND (FilePath = 'USER_TYPE' Or FilePath = 'HKEY_CLASSES_ROOT' Or FilePath = 'WILDCARDS')  ORDER BY FilePath, FileName, FileExt, Type", "Others");

                // AutoSelect and RKey.OverrideAS are only logged here. AutoSelect also decides
                // below whether type rows are used, while OverrideAS has no further effect in this
                // method.
                if (BackupSet_Info.AutoSelect)
                {
                    log.WriteLog("AutoSelect : Enabled.", LOG0, SESSION_LOG, "S");
                    if (RKey.OverrideAS)
                        log.WriteLog("Override AutoSelect : Enabled.", LOG0, SESSION_LOG, "S");
                }

                // A null or empty table skips the loop. The lists after it then keep whatever
                // values they had before this call.
                if (dtOthers != null && dtOthers.Rows.Count > 0)
                {
                    for (int i = 0; i < dtOthers.Rows.Count; i++)
                    {
                        try
                        {
                            // Type rows count only when AutoSelect is on; with it off they are
                            // read and ignored. Status "2" means include. Any other value,
                            // including null (which Convert.ToString turns into empty), means
                            // exclude.
                            if (Convert.ToString(dtOthers.Rows[i]["FilePath"]) == "USER_TYPE" || Convert.ToString(dtOthers.Rows[i]["FilePath"]) == "HKEY_CLASSES_ROOT")
                            {
                                //sFileInclusions
                                if (BackupSet_Info.AutoSelect)
                                {
                                    if (Convert.ToString(dtOthers.Rows[i]["Status"]) == "2")
                                    {
                                        // Extensions are joined with single spaces, so "doc" then
                                        // "xls" gives "doc xls", which is split back into a list
                                        // below. An extension holding a space would become two
                                        // entries.
                                        if (!string.IsNullOrEmpty(sFileInclusions))
                                            sFileInclusions += " ";
                                        // A null or empty FileExt still gets its separator when
                                        // the string is already non-empty. So "doc" followed by an
                                        // empty value gives "doc ", and the split below yields
                                        // "doc" and an empty item. An empty value that comes first
                                        // adds nothing, and the next extension gets no leading
                                        // space.
                                        sFileInclusions += Convert.ToString(dtOthers.Rows[i]["FileExt"]);
                                    }
                                    else
                                    {
                                        if (!string.IsNullOrEmpty(sFileExclusions))
                                            sFileExclusions += " ";
                                        sFileExclusions += Convert.ToString(dtOthers.Rows[i]["FileExt"]);
                                    }
                                }
                            }
                            else if (Convert.ToString(dtOthers.Rows[i]["FilePath"]) == "WILDCARDS")//WILDCARDS
                            {
                                // For WILDCARDS rows the whole pattern is in FileName. Status and
                                // FileExt are not read for them, so a WILDCARDS row is used
                                // whatever its Status and whether or not AutoSelect is on.
                                string sWildCard = Convert.ToString(dtOthers.Rows[i]["FileName"]);
                                // Each non-empty FileName goes into arrWildCards trimmed, with its
                                // markers kept. The checks below test the untrimmed value, so a
                                // leading or trailing space keeps an entry out of the virtual and
                                // folder groups.
                                if (!string.IsNullOrEmpty(sWildCard))
                                {
                                    // arrWildCards receives every kind of entry, virtual, folder
                                    // and file alike, and it is what both checkers read. The three
                                    // joined strings are built alongside it from the same rows.
                                    arrWildCards.Add(sWildCard.Trim());
                                    // A lone "%" passes both checks, and Trim('%') then adds an
                                    // empty string. After "abc" this gives "abc*", which later
                                    // splits into "abc" and an empty item.
                                    if (sWildCard.StartsWith("%") && sWildCard.EndsWith("%"))
                                    {//WILDCARD_VIRTUAL
                                        if (!string.IsNullOrEmpty(sWILDCARD_VIRTUAL))
                                            sWILDCARD_VIRTUAL += "*";
                                        // Trim('%') strips every leading and trailing '%', so
                                        // "%abc%" adds "abc". Virtual entries are joined with '*'.
                                        sWILDCARD_VIRTUAL += sWildCard.Trim(new char[] { '%' });
                                    }
                                    else if (sWildCard.StartsWith("?") && sWildCard.EndsWith("?"))
                                    {//WILDCARD_FOLDER
                                        // As with '%', a lone "?" satisfies both StartsWith and
                                        // EndsWith and is filed here as a folder entry. In
                                        // CheckGlobalFilters such an entry never matches anything.
                                        if (!string.IsNullOrEmpty(sWILDCARD_FOLDER))
                                            sWILDCARD_FOLDER += ":";
                                        // Folder and file entries keep their marker characters and
                                        // are joined with ':'. A ':' inside an entry would split
                                        // it into two list items.
                                        sWILDCARD_FOLDER += sWildCard;
                                    }
                                    else
                                    {//WILDCARD_FILE
                                        // Everything not wrapped in a '%' or '?' pair lands here.
                                        // That includes the '*' shapes and the plain text that
                                        // CheckGlobalFilters searches for as a literal.
                                        if (!string.IsNullOrEmpty(sWILDCARD_FILE))
                                            sWILDCARD_FILE += ":";
                                        sWILDCARD_FILE += sWildCard;
                                    }
                                }
                            }

                        }
                        catch (Exception Ex)
                        {
                            // A failing row is logged and skipped, and the remaining rows are
                            // still processed.
                            log.WriteLog("Error - " + Ex.Message.ToString(), LOG3, SESSION_LOG, "S");
                        }
                    }
                }
                // Each list is assigned only when its string is non-empty, so with no matching
                // rows a list stays null or keeps an earlier value.
                if (!string.IsNullOrEmpty(sFileInclusions))
                    lstFileInclusions = sFileInclusions.Split(' ').ToList<string>();
                if (!string.IsNullOrEmpty(sFileExclusions))
                    lstFileExclusions = sFileExclusions.Split(' ').ToList<string>();
                // File and folder strings are split on ':', so "?a?:?b?" becomes the items "?a?"
                // and "?b?".
                if (!string.IsNullOrEmpty(sWILDCARD_FILE))
                    lstWILDCARD_FILE = sWILDCARD_FILE.Split(':').ToList<string>();
                if (!string.IsNullOrEmpty(sWILDCARD_FOLDER))
                    lstWILDCARD_FOLDER = sWILDCARD_FOLDER.Split(':').ToList<string>();
                // Virtual names are split on '*', so "abc*def" gives "abc" and "def". A virtual
                // name that itself contains '*' comes back as separate items.
                if (!string.IsNullOrEmpty(sWILDCARD_VIRTUAL))
                    lstWILDCARD_VIRTUAL = sWILDCARD_VIRTUAL.Split('*').ToList<string>();

                // The joined strings, not the lists, are what get logged, and each is logged only
                // when non-empty.
                if (!string.IsNullOrEmpty(sFileInclusions))
                    log.WriteLog("sFileInclusions   :" + sFileInclusions, LOG3, SESSION_LOG, "S");
                if (!string.IsNullOrEmpty(sFileExclusions))
                    log.WriteLog("sFileExclusions   :" + sFileExclusions, LOG3, SESSION_LOG, "S");
                if (!string.IsNullOrEmpty(sWILDCARD_FILE))
                    log.WriteLog("sWILDCARD_FILE    :" + sWILDCARD_FILE, LOG3, SESSION_LOG, "S");
                if (!string.IsNullOrEmpty(sWILDCARD_FOLDER))
                    log.WriteLog("sWILDCARD_FOLDER  :" + sWILDCARD_FOLDER, LOG3, SESSION_LOG, "S");
                if (!string.IsNullOrEmpty(sWILDCARD_VIRTUAL))
                    log.WriteLog("sWILDCARD_VIRTUAL :" + sWILDCARD_VIRTUAL, LOG3, SESSION_LOG, "S");

                log.WriteLog("Prepared Other types list.", LOG3, SESSION_LOG, "S");
                // dtOthers is null if get_Data returned null. The empty catch absorbs the
                // exception that Dispose then raises.
                try
                {
                    dtOthers.Dispose();
                }
                catch (Exception) { }
                dtOthers = null;
            }
            catch (Exception Ex)
            {
                // Reached only for failures outside the per-row try, such as in the query or in
                // the split and log steps. Whatever had already been appended or assigned before
                // the failure is kept.
                log.WriteLog("Error - " + Ex.Message.ToString(), LOG3, SESSION_LOG, "S");
            }
        }

        /// <summary>
        /// Returns true as soon as any entry in arrWildCards matches filename, and false when none
        /// does or the list is empty. Each entry is tried against every shape below in turn, each
        /// in its own try, so an exception in one shape only skips that shape (Strings.Mid throws
        /// on a negative length). Matching is case-insensitive throughout. Mid and InStr are
        /// 1-based, and InStr &gt; 0 means found.
        /// </summary>
        private bool CheckGlobalFilters(string filename)
        {
            // Ret is set to true only just before a return. Leaving the loop therefore always
            // returns false.
            bool Ret = false;
            try
            {
                // If arrWildCards is null, foreach throws, the outer catch logs it, and the method
                // returns false. An empty list returns false without logging.
                foreach (string wildcard in arrWildCards)
                {
                    try
                    {
                        //*xyz*
                        if (Strings.Left(wildcard, 1) == "*" && Strings.Right(wildcard, 1) == "*" && Strings.Mid(wildcard, 2, 1) != ".")
                        {
                            // For "*tmp*" (length 5), Mid(wildcard, 2, 3) gives "tmp". It matches
                            // when FileNameOnly's result contains "tmp" anywhere.
                            string wild = Strings.Mid(wildcard, 2, wildcard.Length - 2);
                            if (Strings.InStr(Strings.LCase(FileNameOnly(filename)), Strings.LCase(wild), Constants.vbTextCompare) > 0)
                            {
                                Ret = true;
                                return Ret;
                            }
                        }
                    }
                    catch (Exception) { }
                    // Every try below runs for each entry whatever happened in earlier shapes, so
                    // one entry can be tested several ways. For "*tmp*", the *abc shape later
                    // compares "tmp*" literally against the end of the name, and the abc* shape
                    // compares "*tmp" against its start.
                    try
                    {
                        //*.ext*
                        if (Strings.Left(wildcard, 1) == "*" && Strings.Right(wildcard, 1) == "*" && Strings.Mid(wildcard, 2, 1) == ".")
                        {
                            // For "*.do*" (length 5), Mid(wildcard, 3, 2) gives "do", which only
                            // has to appear somewhere in FileExtOnly's result. Extension text
                            // "doc" or "docx" would both contain it.
                            string wild = Strings.Mid(wildcard, 3, wildcard.Length - 3);
                            if (Strings.InStr(Strings.LCase(FileExtOnly(filename)), Strings.LCase(wild), Constants.vbTextCompare) > 0)
                            {
                                Ret = true;
                                return Ret;
                            }
                        }
                    }
                    catch (Exception) { }
                    try
                    {
                        //*.ext
                        if (Strings.Left(wildcard, 2) == "*.")
                        {
                            // Mid(wildcard, 3, Length - 2) takes every character after "*.", so
                            // "*.tmp" gives "tmp". It must equal FileExtensionOnly's result in
                            // full, apart from case, so "tmp" matches but "tmp2" does not.
                            string wild = Strings.Mid(wildcard, 3, wildcard.Length - 2);
                            if (Strings.LCase((FileExtensionOnly(filename))) == Strings.LCase(wild))
                            {
                                Ret = true;
                                return Ret;
                            }
                        }
                    }
                    catch (Exception) { }
                    try
                    {
                        //*abc
                        if (Strings.Left(wildcard, 1) == "*")
                        {
                            // For "*bak" (length 4), wild is "bak" and is compared with the last
                            // three characters of FileNameOnly's result. A lone "*" gives an empty
                            // wild, and Right(name, 0) is also empty. That entry therefore matches
                            // every file here, after the first shape has thrown on it.
                            string wild = Strings.Mid(wildcard, 2, wildcard.Length - 1);
                            if (Strings.LCase(Strings.Right(FileNameOnly(filename), wild.Length)) == Strings.LCase(wild))
                            {
                                Ret = true;
                                return Ret;
                            }
                        }
                    }
                    catch (Exception) { }
                    try
                    {
                        //abc*
                        if (Strings.Right(wildcard, 1) == "*")
                        {
                            // For "temp*" (length 5), wild is "temp" and must equal the first four
                            // characters of the name, so a name such as "Temporary.txt" matches. A
                            // name shorter than wild is returned whole by Left and fails the test.
                            string wild = Strings.Left(wildcard, wildcard.Length - 1);
                            if (Strings.LCase(Strings.Left(FileNameOnly(filename), wild.Length)) == Strings.LCase(wild))
                            {
                                Ret = true;
                                return Ret;
                            }
                        }
                    }
                    catch (Exception) { }
                    try
                    {
                        //%folder%
                        if (Strings.Left(wildcard, 1) == "%")
                        {
                            // Left checks only the first character. "%APPDATA%" gives "APPDATA"
                            // here, while "%abc", with no closing '%', loses its last character
                            // and gives "ab".
                            string wild = Strings.Mid(wildcard, 2, wildcard.Length - 2);

                            // An empty result skips the test below. Since a '%' entry is not
                            // '?'-wrapped, it still reaches the literal search further down, where
                            // the text between and including the '%' marks is looked for in the
                            // path.
                            string strWillRetPath = GetSpecialFolderPath(wild);
                            if (strWillRetPath != "")
                            {
                                // The folder path is searched anywhere in the full path, not only
                                // at its start. A result of C:\Users\a would therefore also match
                                // C:\Users\ab\f.txt.
                                if (Strings.InStr(Strings.LCase(filename), Strings.LCase(strWillRetPath), Constants.vbTextCompare) > 0)
                                {
                                    Ret = true;
                                    return Ret;
                                }
                            }
                        }
                    }
                    catch (Exception) { }
                    try
                    {
                        // PATHS
                        if (Strings.Left(wildcard, 1) == "?" && Strings.Right(wildcard, 1) == "?")
                        {
                            // wild1 stays empty if the Mid below throws, which happens for a lone
                            // "?" (length 1, count -1). Every shape after this then sees an empty
                            // wild1, and none of them matches.
                            string wild1 = "";

                            try
                            {
                                // wild1 is the text between the two '?' marks, so "?cache*?" gives
                                // "cache*".
                                wild1 = Strings.Mid(wildcard, 2, wildcard.Length - 2);

                                // Without '*', text containing '\' is searched in the full path,
                                // so "?\temp\?" matches any path containing "\temp\". Text without
                                // '\' must equal one whole folder name, so "?cache?" matches
                                // ...\cache\f.txt but not ...\cache2\f.txt. The path is read in '\' form (Mono gives '/').
                                if (Strings.InStr(wild1, "*", Constants.vbTextCompare) == 0)
                                {
                                    try
                                    {
                                        if (Strings.InStr(wild1, @"\", Constants.vbTextCompare) > 0)
                                        {
                                            string wildc = Strings.Mid(wildcard, 2, wildcard.Length - 2);
                                            // Only filename has its '/' turned into '\'. A pattern
                                            // written with '/' is not converted and cannot match a
                                            // path that uses '\'.
                                            if (Strings.InStr(Strings.LCase(filename.Replace('/', '\\')), Strings.LCase(wildc), Constants.vbTextCompare) > 0)
                                            {
                                                Ret = true;
                                                return Ret;
                                            }
                                        }
                                        else
                                        {
                                            try
                                            {
                                                string wildc = Strings.Mid(wildcard, 2, wildcard.Length - 2);
                                                // Only DirectoryName is split, so the file name
                                                // itself is never compared as a folder.
                                                foreach (string Item in Strings.Split(new Delimon.Win32.IO.FileInfo(filename).DirectoryName.Replace('/', '\\'), @"\", -1, Constants.vbTextCompare))
                                                {
                                                    // Each item must equal wildc in full, apart from
                                                    // case. The drive part, such as "C:", is one of the
                                                    // compared items.
                                                    if (Strings.LCase(Item) == Strings.LCase(wildc))
                                                    {
                                                        Ret = true;
                                                        return Ret;
                                                    }
                                                }
                                            }
                                            catch (Exception) { }
                                        }
                                    }
                                    catch (Exception) { }
                                }
                            }
                            catch (Exception) { }

                            // Entries with '*' only in the middle, such as "?a*b?", fit none of
                            // the three shapes below and never match. Because they are
                            // '?'-wrapped, they also skip the literal search.
                            try
                            {
                                //?abc*?
                                if (Strings.Left(wild1, 1) != "*" && Strings.Right(wild1, 1) == "*")
                                {
                                    // For "?cache*?" (length 8), Mid(wildcard, 2, 5) gives
                                    // "cache". Any folder whose name starts with it matches, such
                                    // as cache, cache2 or Cachefiles.
                                    string wild = Strings.Mid(wildcard, 2, wildcard.Length - 3);
                                    // The FileInfo is built again for each shape. If building it
                                    // or reading DirectoryName throws, only this shape is skipped.
                                    foreach (string Item in Strings.Split(new Delimon.Win32.IO.FileInfo(filename).DirectoryName.Replace('/', '\\'), @"\", -1, Constants.vbTextCompare))
                                    {
                                        if (Strings.LCase(Strings.Left(Item, wild.Length)) == Strings.LCase(wild))
                                        {
                                            Ret = true;
                                            return Ret;
                                        }
                                    }
                                }
                            }
                            catch (Exception) { }
                            try
                            {
                                //?*abc*?
                                if (Strings.Left(wild1, 1) == "*" && Strings.Right(wild1, 1) == "*")
                                {
                                    // For "?*tmp*?" (length 7), Mid(wildcard, 3, 3) gives "tmp",
                                    // which may appear anywhere in a folder name, as in
                                    // "mytmpdir".
                                    string wild = Strings.Mid(wildcard, 3, wildcard.Length - 4);
                                    foreach (string Item in Strings.Split(new Delimon.Win32.IO.FileInfo(filename).DirectoryName.Replace('/', '\\'), @"\", -1, Constants.vbTextCompare))
                                    {
                                        if (Strings.InStr(Strings.LCase(Item), Strings.LCase(wild), Constants.vbTextCompare) > 0)
                                        {
                                            Ret = true;
                                            return Ret;
                                        }
                                    }
                                }
                            }
                            catch (Exception) { }
                            try
                            {
                                //?*abc?
                                if (Strings.Left(wild1, 1) == "*" && Strings.Right(wild1, 1) != "*")
                                {
                                    // For "?*old?" (length 6), Mid(wildcard, 3, 3) gives "old",
                                    // which must end a folder name, as in "backup_old".
                                    string wild = Strings.Mid(wildcard, 3, wildcard.Length - 3);
                                    foreach (string Item in Strings.Split(new Delimon.Win32.IO.FileInfo(filename).DirectoryName.Replace('/', '\\'), @"\", -1, Constants.vbTextCompare))
                                    {
                                        if (Strings.LCase(Strings.Right(Item, wild.Length)) == Strings.LCase(wild))
                                        {
                                            Ret = true;
                                            return Ret;
                                        }
                                    }
                                }
                            }
                            catch (Exception) { }
                        }
                        else
                        {
                            // Every other entry, including '*' and '%' shapes that did not match
                            // above, is searched as literal text anywhere in the full path,
                            // folders included. A plain "abc" matches C:\abcd\x.txt.
                            try
                            {
                                // Here filename is searched as given, without turning '/' into
                                // '\'.
                                if (Strings.InStr(Strings.LCase(filename), Strings.LCase(wildcard), Constants.vbTextCompare) > 0)
                                {
                                    Ret = true;
                                    return Ret;
                                }
                            }
                            catch (Exception) { }
                        }
                    }
                    catch (Exception) { }
                }
                return Ret;
            }
            catch (Exception Ex)
            {
                // Only failures outside the per-entry tries get here. The log label is the same
                // one CheckGlobalFilters_Old uses.
                log.WriteLog("Excp(CheckGlobalFilters) - " + Ex.Message, LOG3, SESSION_LOG, "S");
                return false;
            }
        }

        /// <summary>
        /// Same shapes and order as CheckGlobalFilters, but with one try around the whole loop. The
        /// first exception, such as Mid's negative length for a lone "*", stops the scan and
        /// returns false even if a later entry would match. The directory is split with
        /// System.IO.FileInfo here, not Delimon.Win32.IO.FileInfo.
        /// </summary>
        private bool CheckGlobalFilters_Old(string filename)
        {
            bool Ret = false;
            try
            {
                // As in CheckGlobalFilters, a null arrWildCards sends control to the catch, and
                // the result is false.
                foreach (string wildcard in arrWildCards)
                {
                    //*xyz*
                    if (Strings.Left(wildcard, 1) == "*" && Strings.Right(wildcard, 1) == "*" && Strings.Mid(wildcard, 2, 1) != ".")
                    {
                        string wild = Strings.Mid(wildcard, 2, wildcard.Length - 2);
                        if (Strings.InStr(Strings.LCase(FileNameOnly(filename)), Strings.LCase(wild), Constants.vbTextCompare) > 0)
                        {
                            Ret = true;
                            return Ret;
                        }
                    }
                    //*.ext*
                    if (Strings.Left(wildcard, 1) == "*" && Strings.Right(wildcard, 1) == "*" && Strings.Mid(wildcard, 2, 1) == ".")
                    {
                        string wild = Strings.Mid(wildcard, 3, wildcard.Length - 3);
                        if (Strings.InStr(Strings.LCase(FileExtOnly(filename)), Strings.LCase(wild), Constants.vbTextCompare) > 0)
                        {
                            Ret = true;
                            return Ret;
                        }
                    }
                    //*.ext
                    if (Strings.Left(wildcard, 2) == "*.")
                    {
                        string wild = Strings.Mid(wildcard, 3, wildcard.Length - 2);
                        if (Strings.LCase((FileExtensionOnly(filename))) == Strings.LCase(wild))
                        {
                            Ret = true;
                            return Ret;
                        }
                    }
                    //*abc
                    if (Strings.Left(wildcard, 1) == "*")
                    {
                        string wild = Strings.Mid(wildcard, 2, wildcard.Length - 1);
                        if (Strings.LCase(Strings.Right(FileNameOnly(filename), wild.Length)) == Strings.LCase(wild))
                        {
                            Ret = true;
                            return Ret;
                        }
                    }
                    //abc*
                    if (Strings.Right(wildcard, 1) == "*")
                    {
                        string wild = Strings.Left(wildcard, wildcard.Length - 1);
                        if (Strings.LCase(Strings.Left(FileNameOnly(filename), wild.Length)) == Strings.LCase(wild))
                        {
                            Ret = true;
                            return Ret;
                        }
                    }
                    //%folder%
                    if (Strings.Left(wildcard, 1) == "%")
                    {
                        string wild = Strings.Mid(wildcard, 2, wildcard.Length - 2);

                        string strWillRetPath = GetSpecialFolderPath(wild);
                        if (strWillRetPath != "")
                        {
                            if (Strings.InStr(Strings.LCase(filename), Strings.LCase(strWillRetPath), Constants.vbTextCompare) > 0)
                            {
                                Ret = true;
                                return Ret;
                            }
                        }
                    }
                    // PATHS
                    if (Strings.Left(wildcard, 1) == "?" && Strings.Right(wildcard, 1) == "?")
                    {
                        // A lone "?" throws here in Mid and ends the scan. CheckGlobalFilters only
                        // skips such an entry.
                        string wild1 = Strings.Mid(wildcard, 2, wildcard.Length - 2);

                        if (Strings.InStr(wild1, @"*", Constants.vbTextCompare) == 0)
                        {
                            if (Strings.InStr(wild1, @"\", Constants.vbTextCompare) > 0)
                            {
                                string wild = Strings.Mid(wildcard, 2, wildcard.Length - 2);
                                // Unlike CheckGlobalFilters, filename is searched without turning
                                // '/' into '\'.
                                if (Strings.InStr(Strings.LCase(filename), Strings.LCase(wild), Constants.vbTextCompare) > 0)
                                {
                                    Ret = true;
                                    return Ret;
                                }
                            }
                            else
                            {
                                string wild = Strings.Mid(wildcard, 2, wildcard.Length - 2);
                                // If the System.IO.FileInfo constructor rejects the path, the
                                // exception ends the whole scan with false, not just this shape.
                                System.IO.FileInfo FileToCheck = new System.IO.FileInfo(filename);
                                // DirectoryName is split on '\' exactly as returned, with no '/'
                                // conversion. The same holds for the three folder shapes below.
                                foreach (string Item in Strings.Split(FileToCheck.DirectoryName, @"\", -1, Constants.vbTextCompare))
                                {
                                    if (Strings.LCase(Item) == Strings.LCase(wild))
                                    {
                                        Ret = true;
                                        return Ret;
                                    }
                                }
                            }
                        }
                        //?abc*?
                        if (Strings.Left(wild1, 1) != "*" && Strings.Right(wild1, 1) == "*")
                        {
                            string wild = Strings.Mid(wildcard, 2, wildcard.Length - 3);
                            System.IO.FileInfo FileToCheck = new System.IO.FileInfo(filename);
                            foreach (string Item in Strings.Split(FileToCheck.DirectoryName, @"\", -1, Constants.vbTextCompare))
                            {
                                if (Strings.LCase(Strings.Left(Item, wild.Length)) == Strings.LCase(wild))
                                {
                                    Ret = true;
                                    return Ret;
                                }
                            }
                        }
                        //?*abc*?
                        if (Strings.Left(wild1, 1) == "*" && Strings.Right(wild1, 1) == "*")
                        {
                            string wild = Strings.Mid(wildcard, 3, wildcard.Length - 4);
                            System.IO.FileInfo FileToCheck = new System.IO.FileInfo(filename);
                            foreach (string Item in Strings.Split(FileToCheck.DirectoryName, @"\", -1, Constants.vbTextCompare))
                            {
                                if (Strings.InStr(Strings.LCase(Item), Strings.LCase(wild), Constants.vbTextCompare) > 0)
                                {
                                    Ret = true;
                                    return Ret;
                                }
                            }
                        }
                        //?*abc?
                        if (Strings.Left(wild1, 1) == "*" && Strings.Right(wild1, 1) != "*")
                        {
                            string wild = Strings.Mid(wildcard, 3, wildcard.Length - 3);
                            System.IO.FileInfo FileToCheck = new System.IO.FileInfo(filename);
                            foreach (string Item in Strings.Split(FileToCheck.DirectoryName, @"\", -1, Constants.vbTextCompare))
                            {
                                if (Strings.LCase(Strings.Right(Item, wild.Length)) == Strings.LCase(wild))
                                {
                                    Ret = true;
                                    return Ret;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Any entry that is not '?'-wrapped is searched as literal text in the
                        // full path, the same as in CheckGlobalFilters.
                        if (Strings.InStr(Strings.LCase(filename), Strings.LCase(wildcard), Constants.vbTextCompare) > 0)
                        {
                            Ret = true;
                            return Ret;
                        }
                    }
                }
                return Ret;
            }
            catch (Exception Ex)
            {
                log.WriteLog("Excp(CheckGlobalFilters) - " + Ex.Message, LOG3, SESSION_LOG, "S");
                return false;
            }
        }

        /// <summary>
        /// Always returns false; filename is not examined.
        /// </summary>
        public bool checkPluginExt(string filename)
        {
            return false;
        }

        /// <summary>
        /// Inserts one BackupAudit row for the current set and sets bSetAudit only when
        /// ExecuteNonQuery returns without an exception. No failure is passed to the caller; each
        /// one ends in a log line or an empty catch.
        /// </summary>
        private void set_Backup_Audit()
        {
            try
            {
                // One parameterised text serves both providers. Status is always 1, and SubFolder
                // is Next_Extension with a leading '/'.
                string sQuery = "INSERT INTO [BackupAudit](SetNameID, [Extension], [Status], Attributes, SubFolder, StartTimeStamp, [DateStamp]) " +
                                        " VALUES (@SetNameID, @Extension, @Status, @Attributes, @SubFolder, @StartTimeStamp, @DateStamp)";
                log.WriteLog("Calling set_Backup_Audit()...", LOG3, SESSION_LOG, "S");
                #region "DBSTORE"
                // DB_Type 0 selects the Access store through OleDb, with lock retries. Any other
                // value uses SqlClient.
                if (DBConn.DB_Type == 0)
                {
                    // Each counter gives its own message up to MDB_RETRY_COUNT extra attempts.
                    // With MDB_RETRY_COUNT = 0, no lock error is retried.
                    int MDBStateRetryCount = 0;
                    int MDBBusyRetryCount = 0;
                    // Each pass opens a new connection. A continue leaves the using block, which
                    // runs the finally and disposes the connection before the next attempt. The
                    // two retry counters are separate, so with MDB_RETRY_COUNT = 3 there can be 1
                    // + 3 + 3 = 7 attempts in all.
                    while (true)
                    {
                        using (OleDbConnection conn = new OleDbConnection(DBConn.ConnectionString))
                        {
                            // Open sits outside the retrying try, so a failure to open is not
                            // retried. It reaches the method's outer catch and is only logged.
                            conn.Open();
                            try
                            {
                                using (OleDbCommand objcmd = new OleDbCommand(sQuery, conn))
                                {
                                    // OleDb binds these parameters by position, not by name. Keep
                                    // the AddWithValue calls in the same order as the VALUES list.
                                    try
                                    {
                                        objcmd.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                                        objcmd.Parameters.AddWithValue("@Extension", BackupSet_Info.Next_Extension);
                                        objcmd.Parameters.AddWithValue("@Status", 1);
                                        // Attributes receives the text form of
                                        // Preferences.EncryptPW, not the value itself.
                                        objcmd.Parameters.AddWithValue("@Attributes", Preferences.EncryptPW.ToString());
                                        objcmd.Parameters.AddWithValue("@SubFolder", "/" + BackupSet_Info.Next_Extension);
                                        // Access gets the timestamps in the current culture's
                                        // default date-time text.
                                        objcmd.Parameters.AddWithValue("@StartTimeStamp", System.DateTime.Now.ToString());
                                        objcmd.Parameters.AddWithValue("@DateStamp", System.DateTime.Now.ToString());
                                        // The affected-row count is not checked; returning without
                                        // an exception counts as success.
                                        objcmd.ExecuteNonQuery();

                                        // Only the Access path sets BackupSet_Info.BackupAudit;
                                        // both paths set bSetAudit.
                                        BackupSet_Info.BackupAudit = true;
                                        bSetAudit = true;
                                    }
                                    catch (Exception Ex)
                                    {
                                        // Retries depend on the lowercased English message text.
                                        // Any other wording, such as a localized message, is
                                        // treated as a final failure.
                                        if (Ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                        {
                                            // With MDB_RETRY_COUNT = 3, retries happen while the
                                            // counter is 0, 1 or 2. On the fourth such failure the
                                            // full exception is logged, and the checks below still
                                            // run.
                                            if (MDBStateRetryCount < MDB_RETRY_COUNT)
                                            {
                                                // Thread.Sleep blocks the calling thread for
                                                // MDB_DELAY before the next attempt.
                                                Thread.Sleep(MDB_DELAY);
                                                MDBStateRetryCount += 1;
                                                continue;
                                            }
                                            else
                                                log.WriteLog("Excp(set_Backup_Audit(DB)) - " + Ex.ToString(), LOG0, BACKUP_LOG, "S");
                                        }
                                        if (Ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                        {
                                            if (MDBBusyRetryCount < MDB_RETRY_COUNT)
                                            {
                                                Thread.Sleep(MDB_DELAY);
                                                MDBBusyRetryCount += 1;
                                                continue;
                                            }
                                            else
                                                log.WriteLog("Excp(set_Backup_Audit(DB)) - " + Ex.ToString(), LOG0, BACKUP_LOG, "S");
                                        }
                                        // This check comes after the retry checks, so a lock that
                                        // still has retries left continues before it gets here and
                                        // is never reported. A lock that has used up its retries
                                        // is logged above and also recorded here through
                                        // WriteBackupErrorinSessioninfo.
                                        if (Ex.Message.ToString().ToLower().Contains("system resource exceeded") || Ex.Message.ToString().ToLower().Contains("unspecified error") || Ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                        {
                                            // sScan_DBError is overwritten with the latest such
                                            // message, which is then passed to
                                            // WriteBackupErrorinSessioninfo.
                                            sScan_DBError = Ex.Message.ToString();
                                            WriteBackupErrorinSessioninfo(sScan_DBError);
                                        }
                                        // Every failure that is not retried ends in this log line,
                                        // whatever its text.
                                        log.WriteLog("Error(set_Backup_Audit) - " + Ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                    }
                                    // Skipped when a retry continues from the catch above; the
                                    // using block still disposes the command in that case.
                                    objcmd.Dispose();
                                }
                            }
                            catch (Exception Ex)
                            {
                                // Same retry rules as the inner catch, sharing the same counters,
                                // for exceptions raised outside the insert itself.
                                if (Ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                {
                                    if (MDBStateRetryCount < MDB_RETRY_COUNT)
                                    {
                                        Thread.Sleep(MDB_DELAY);
                                        MDBStateRetryCount += 1;
                                        continue;
                                    }
                                    else
                                        log.WriteLog("Excp(set_Backup_Audit(DB)) - " + Ex.ToString(), LOG0, BACKUP_LOG, "S");
                                }
                                if (Ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    if (MDBBusyRetryCount < MDB_RETRY_COUNT)
                                    {
                                        Thread.Sleep(MDB_DELAY);
                                        MDBBusyRetryCount += 1;
                                        continue;
                                    }
                                    else
                                        log.WriteLog("Excp(set_Backup_Audit(DB)) - " + Ex.ToString(), LOG0, BACKUP_LOG, "S");
                                }
                                if (Ex.Message.ToString().ToLower().Contains("system resource exceeded") || Ex.Message.ToString().ToLower().Contains("unspecified error") || Ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    sScan_DBError = Ex.Message.ToString();
                                    WriteBackupErrorinSessioninfo(sScan_DBError);
                                }
                                log.WriteLog("Error(set_Backup_Audit) - " + Ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
                            }
                            finally
                            {
                                conn.Close();
                                conn.Dispose();
                            }
                        }
                        // Reached after a successful insert or a failure that was not retried.
                        // Either way the loop ends after this attempt.
                        break;
                    }
                }
                #endregion "DBSTORE"
                else
                {
                    // SQL Server gets a single attempt with no retry. Insert errors go to
                    // SESSION_LOG, not BACKUP_LOG, and sScan_DBError is not set.
                    using (SqlConnection conn = new SqlConnection(DBConn.ConnectionString))
                    {
                        // A failure to open skips the insert and is logged by the method's outer
                        // catch at SESSION_LOG.
                        conn.Open();
                        try
                        {
                            using (SqlCommand objcmd = new SqlCommand(sQuery, conn))
                            {
                                try
                                {
                                    // SqlClient binds these parameters by name, so each name must
                                    // match an @ name in sQuery.
                                    objcmd.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                                    objcmd.Parameters.AddWithValue("@Extension", BackupSet_Info.Next_Extension);
                                    objcmd.Parameters.AddWithValue("@Status", 1);
                                    objcmd.Parameters.AddWithValue("@Attributes", Preferences.EncryptPW.ToString());
                                    objcmd.Parameters.AddWithValue("@SubFolder", "/" + BackupSet_Info.Next_Extension);
                                    // The text is month-first and 12-hour, with '/' and AM/PM
                                    // under every culture.
                                    objcmd.Parameters.AddWithValue("@StartTimeStamp", System.DateTime.Now.ToString("MM/dd/yyyy h:mm:ss tt", CultureInfo.InvariantCulture));
                                    objcmd.Parameters.AddWithValue("@DateStamp", System.DateTime.Now.ToString("MM/dd/yyyy h:mm:ss tt", CultureInfo.InvariantCulture));
                                    objcmd.ExecuteNonQuery();

                                    bSetAudit = true;
                                }
                                catch (Exception Ex)
                                {
                                    log.WriteLog("Error - " + Ex.Message.ToString(), LOG3, SESSION_LOG, "S");
                                }
                                objcmd.Dispose();
                            }
                        }
                        catch (Exception) { }
                        finally
                        {
                            conn.Close();
                            conn.Dispose();
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                // Catches a failed Open on either path and anything else not handled inside.
                // bSetAudit is then left as it was before the call.
                log.WriteLog("Error - " + Ex.Message.ToString(), LOG3, SESSION_LOG, "S");
            }
        }
    }
}
