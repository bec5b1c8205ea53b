/*
 * Finds the newest backup catalog, either on the remote server through FTP listings or in the
 * local subfolders of a chosen root. Catalog files are matched by name patterns such as
 * "backup!mdf*" and "backup!mdb*", and the newest is chosen by timestamp; each search returns the
 * folder and hands back the file through a ref parameter. The same form part also reads DR.ini and
 * an override ini, finds SQL Server instances and their data folder from the registry or from
 * master, writes the database settings to the registry, pads keys to fixed lengths and resets the
 * form fields. The server scans share the form's bCancelled flag, which ends a search early, and
 * Manager.sCommArg, which decides the status text prefix. processValueNames fills
 * cmbListofInstances, and WriteRegistry later saves that combo's text, so the instances are listed
 * before the settings are written.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;
using Dart.PowerTCP.Ftp;

namespace garleRix
{
    public partial class frmEncryptionKey : System.Windows.Forms.Form
    {
        // function to get the latest server folder in the destination (DATA Folder)


        public string GetServerLatestFolderDR(ref string strLatestMDB)
        {
            // Lists the top-level entries of the current FTP directory and treats each directory
            // as a candidate catalog folder. It lists the catalog files in each one and keeps the
            // newest by parsed timestamp. It returns the winning folder name and sets strLatestMDB
            // to the listing name of the winning file. It returns null when nothing matched or the
            // user cancelled. strLatestMDB keeps the caller's value unless some file matched.
            Listing lstEntries = null;
            Listing lstFiles = null;
            // Both times start at DateTime.MinValue and the comparison below is ">=". So the first
            // catalog file found is taken even when its stamp is empty or unparsable, and a later
            // file with an equal time replaces it.
            DateTime dtLatest = DateTime.MinValue;
            DateTime dtCurrent = DateTime.MinValue;

            string sLatestCatFolder = null;
            string[] sTimeStamp;
            string sConTime = null;
            rbManager.WriteLog("Searching for latest catalog on Server(DR)...", 0);
            try
            {
                // The "DR" command argument only adds the localized "RECOVER: " prefix to the
                // status line; every status message in these methods follows the same two-way
                // pattern.
                if (Manager.sCommArg == "DR")
                {
                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg121", "RECOVER") + ": " + getcultureText(rbManager.langfile, "DR", "sMsg89", "Identifying Catalog to Restore ..."));
                }
                else
                {
                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg89", "Identifying Catalog to Restore ..."));
                }
                //Folder level search
                lstEntries = DoFTPListing("*");
                if (lstEntries == null)
                {
                    SambaRetryCNT = 0;
                    lstEntries = DoFTPListing_New("*.*");
                }
                if (Manager.sCommArg == "DR")
                {
                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg90", "CATALOG: Find Latest Catalog"));
                }
                else
                {
                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg90", "CATALOG: Find Latest Catalog"));
                }
                rbManager.WriteLog("lstEntries: " + lstEntries.Count, 0);
                // An empty listing skips the scan entirely, so the method ends in the "No Catalog
                // found" path with a null result.
                if (lstEntries.Count > 0)
                {
                    foreach (ListEntry lstEntry in lstEntries)
                    {
                        if (Manager.sCommArg == "DR")
                        {
                            setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg121", "RECOVER") + ": " + getcultureText(rbManager.langfile, "DR", "sMsg91", "Checking Folder: /") + lstEntry.Name.ToString() + "/");
                        }
                        else
                        {
                            setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg91", "Checking Folder: /") + lstEntry.Name.ToString() + "/");
                        }
                        // bsNewSambaDR selects the listing path. In this branch the
                        // "backup!mdf*.*" pattern alone decides which files are considered, with
                        // no name filter afterwards. The other branch filters each name with
                        // Contains.
                        if (bsNewSambaDR)
                        {
                            //Check if "lstEntry" is a Directory and search for latest mdb files in it
                            if (lstEntry.Type == EntryType.Directory)
                            {
                                // Only directory entries are searched; plain files at the top
                                // level are never considered as catalogs. The search path is built
                                // with rbManager.AppendFS from sFTPDirectory and the folder name.
                                lstFiles = DoFTPListing_New(rbManager.AppendFS(sFTPDirectory, lstEntry.Name) + "backup!mdf*.*");

                                if (lstFiles != null)
                                {
                                    foreach (ListEntry lstFile in lstFiles)
                                    {
                                        // An empty stamp counts as DateTime.MinValue, so such a
                                        // file is kept only while no file with a real time has
                                        // been seen.
                                        if (lstFile.TimeStamp == "") dtCurrent = DateTime.MinValue;
                                        else
                                        {
                                            try
                                            {
                                                if (lstFile.TimeStamp.IndexOf(":") > 0)
                                                {
                                                    sTimeStamp = lstFile.TimeStamp.Split(' ');
                                                    // Index 2 is read below, so a stamp of fewer than
                                                    // three parts takes the fixed old date instead.
                                                    if (sTimeStamp.Length >= 3)
                                                    {
                                                        // A time-bearing stamp looks like "Mar 05 14:30"
                                                        // with no year, so the current year (the previous one
                                                        // if that would lie ahead) is inserted
                                                        // before the time: "Mar 05 2024 14:30" style. A
                                                        // stamp without ":" is taken to already carry a year
                                                        // and is parsed as is.
                                                        sConTime = sTimeStamp[0] + " " + sTimeStamp[1] + " " + DateTime.Now.Year.ToString() + " " + sTimeStamp[2];
                                                        // Worked example: a listing read early in January of
                                                        // year Y shows "Dec 30 23:15". It is first built as
                                                        // "Dec 30 Y 23:15", which lies almost a year ahead.
                                                        // That is more than one day past now, so the stamp
                                                        // is rebuilt with Y-1. The one-day margin keeps
                                                        // stamps only slightly ahead of the local clock in
                                                        // the current year.
                                                        if (Convert.ToDateTime(sConTime) > DateTime.Now.AddDays(1))
                                                            sConTime = sTimeStamp[0] + " " + sTimeStamp[1] + " " + (DateTime.Now.Year - 1).ToString() + " " + sTimeStamp[2];
                                                    }
                                                    else
                                                        sConTime = "Jan 01 1990 12:00";
                                                }
                                                else
                                                    sConTime = lstFile.TimeStamp;

                                                // Convert.ToDateTime parses with the current
                                                // culture. Any parse failure drops into the catch,
                                                // and the file counts as MinValue instead of
                                                // stopping the scan.
                                                dtCurrent = Convert.ToDateTime(sConTime);
                                            }
                                            catch (Exception) { dtCurrent = DateTime.MinValue; }
                                        }
                                        // Because of ">=", when two files carry equal times the
                                        // one listed later wins, and its folder and name replace
                                        // the earlier pair together.
                                        if (dtCurrent >= dtLatest)
                                        {
                                            dtLatest = dtCurrent;
                                            sLatestCatFolder = lstEntry.Name;
                                            strLatestMDB = lstFile.Name;
                                        }
                                        // Cancellation is checked after every file and again after
                                        // every folder, and returns null at once. strLatestMDB may
                                        // already hold a name chosen before the cancel.
                                        if (bCancelled) return null;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Each top-level entry name is logged in this branch, directories and
                            // plain files alike.
                            rbManager.WriteLog("lstEntry: " + lstEntry.Name, 0);
                            if (lstEntry.Type == EntryType.Directory)
                            {
                                // Example: for a folder "A1" the pattern ends in "backup!mdf*.A1",
                                // so at first only catalog files whose extension equals the folder
                                // name are listed.
                                lstFiles = DoFTPListing(rbManager.AppendFS(sFTPDirectory, lstEntry.Name) + "backup!mdf*." + lstEntry.Name);
                                // If the name-matched search finds nothing, the whole folder is
                                // listed and non-catalog entries are filtered out by the Contains
                                // check below. A null listing also falls back to the folder
                                // listing.
                                if (lstFiles == null || lstFiles.Count == 0) lstFiles = DoFTPListing(lstEntry.Name + "/*");
                                if (lstFiles != null)
                                {
                                    foreach (ListEntry lstFile in lstFiles)
                                    {
                                        // This filter is needed because the fallback listing
                                        // returns everything in the folder; any name without
                                        // "backup!mdf" is skipped before its stamp is parsed.
                                        if (lstFile.Name.Contains("backup!mdf") == false)
                                        {
                                            continue;
                                        }
                                        if (lstFile.TimeStamp == "") dtCurrent = DateTime.MinValue;
                                        else
                                        {
                                            try
                                            {
                                                if (lstFile.TimeStamp.IndexOf(":") > 0)
                                                {
                                                    sTimeStamp = lstFile.TimeStamp.Split(' ');
                                                    if (sTimeStamp.Length >= 3)
                                                    {
                                                        sConTime = sTimeStamp[0] + " " + sTimeStamp[1] + " " + DateTime.Now.Year.ToString() + " " + sTimeStamp[2];
                                                        if (Convert.ToDateTime(sConTime) > DateTime.Now.AddDays(1))
                                                            sConTime = sTimeStamp[0] + " " + sTimeStamp[1] + " " + (DateTime.Now.Year - 1).ToString() + " " + sTimeStamp[2];
                                                    }
                                                    else
                                                        sConTime = "Jan 01 1990 12:00";
                                                }
                                                else
                                                    sConTime = lstFile.TimeStamp;

                                                dtCurrent = Convert.ToDateTime(sConTime);
                                            }
                                            catch (Exception) { dtCurrent = DateTime.MinValue; }
                                        }
                                        if (dtCurrent >= dtLatest)
                                        {
                                            dtLatest = dtCurrent;
                                            sLatestCatFolder = lstEntry.Name;
                                            strLatestMDB = lstFile.Name;
                                        }
                                        if (bCancelled) return null;
                                    }
                                }
                            }
                        }
                        // This folder-level check also catches a cancel raised while non-directory
                        // entries are being passed over.
                        if (bCancelled) return null;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception, including one thrown inside a listing call, ends the scan. A
                // folder found before the failure is still returned below.
                rbManager.WriteLog("Error in searching for latest folder, Error: " + ex.Message, 0);
            }
            // The status line reports the outcome: it is cleared when no folder was found,
            // otherwise it shows the retrieving message.
            if (sLatestCatFolder == null)
            {
                rbManager.WriteLog("No Catalog found on the Server", 0);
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
            return sLatestCatFolder;
        }


        public string GetServerLatestFolderDRNew(ref string strLatestMDB, string strLatestFold)
        {
            // Searches a single known folder, strLatestFold, instead of every top-level directory;
            // with an empty strLatestFold it lists the root. On a match it returns strLatestFold
            // itself, not a listing name, and sets strLatestMDB to the matching entry's name. If
            // strLatestFold is empty or null, a match returns that same value, so the null check
            // below can still report no catalog.
            Listing lstEntries = null;
            Listing lstFiles = null;
            DateTime dtLatest = DateTime.MinValue;
            DateTime dtCurrent = DateTime.MinValue;

            string sLatestCatFolder = null;
            string[] sTimeStamp;
            string sConTime = null;
            rbManager.WriteLog("Searching for latest catalog on Server(DR(N))...", 0);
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
                //Folder level search
                if (!string.IsNullOrEmpty(strLatestFold))
                    lstEntries = DoFTPListing(strLatestFold + "/*");
                else
                    lstEntries = DoFTPListing("*");
                // Fallback for a null first listing: DoFTPListing_New is tried on the same folder,
                // or on the root when no folder was given, with SambaRetryCNT reset first.
                if (lstEntries == null)
                {
                    SambaRetryCNT = 0;
                    if (!string.IsNullOrEmpty(strLatestFold))
                        lstEntries = DoFTPListing_New(strLatestFold + "/*.*");
                    else
                        lstEntries = DoFTPListing_New("*.*");

                }
                // Logs zero for a null listing, so this line cannot fail on the count.
                rbManager.WriteLog("lstEntries: " + (lstEntries == null ? 0 : lstEntries.Count), 0);
                // Second retry after both listings returned null. The thread sleeps one and then
                // two seconds, with Application.DoEvents around each pause so the form keeps
                // handling window messages. This retry lists the root "*" rather than
                // strLatestFold, then falls back to DoFTPListing_New "*.*".
                if (lstEntries == null)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(1000);
                    Application.DoEvents();

                    lstEntries = DoFTPListing("*");

                    Application.DoEvents();
                    System.Threading.Thread.Sleep(2000);
                    Application.DoEvents();
                    if (lstEntries == null)
                    {
                        SambaRetryCNT = 0;
                        lstEntries = DoFTPListing_New("*.*");
                    }
                }
                rbManager.WriteLog("lstEntries: " + lstEntries.Count, 0);
                // With no entries, or a null listing, the file scan is skipped and the method ends
                // with the not-found outcome.
                if (lstEntries != null && lstEntries.Count > 0)
                {
                    // lstFiles is set to the whole listing; catalog entries are picked out by
                    // name below.
                    lstFiles = lstEntries;
                    foreach (ListEntry file in lstEntries)
                    {
                        if (file.Name.Contains("backup!mdf") == false)
                            lstFiles = lstEntries;
                    }
                    // The status line names strLatestFold as the folder being checked, whichever
                    // listing actually produced the entries.
                    if (Manager.sCommArg == "DR")
                    {
                        setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg121", "RECOVER") + ": " + getcultureText(rbManager.langfile, "DR", "sMsg91", "Checking Folder: /") + strLatestFold + "/");
                    }
                    else
                    {
                        setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg91", "Checking Folder: /") + strLatestFold + "/");
                    }
                    if (lstFiles != null)
                    {
                        if (lstFiles.Count == 0)
                        {
                            if (bsNewSambaDR)
                            {
                                lstFiles = DoFTPListing_New(rbManager.AppendFS(sFTPDirectory, strLatestFold) + "backup!mdf*.*");
                                // A null listing also falls back to the plain folder listing.
                                if (lstFiles == null || lstFiles.Count == 0)
                                    lstFiles = DoFTPListing_New(strLatestFold + "/*.*");
                            }
                            else
                            {
                                lstFiles = DoFTPListing(rbManager.AppendFS(sFTPDirectory, strLatestFold) + "backup!mdf*." + strLatestFold);
                                if (lstFiles == null || lstFiles.Count == 0)
                                    lstFiles = DoFTPListing(strLatestFold + "/*.*");
                            }
                        }
                    }
                    if (lstFiles != null)
                    {
                        foreach (ListEntry lstFile in lstFiles)
                        {
                            // Folder names and other files are skipped here. After the root-level
                            // retry, only catalog names sitting at the root can match, yet the
                            // result is still reported under strLatestFold.
                            if (lstFile.Name.Contains("backup!mdf") == false)
                            {
                                continue;
                            }
                            rbManager.WriteLog("lstFile: " + lstFile.Name, 0);
                            // The timestamp rules match the full-server scan: an empty or
                            // unparsable stamp counts as MinValue, and a year-less stamp more than
                            // a day ahead moves back one year.
                            if (lstFile.TimeStamp == "") dtCurrent = DateTime.MinValue;
                            else
                            {
                                try
                                {
                                    if (lstFile.TimeStamp.IndexOf(":") > 0)
                                    {
                                        sTimeStamp = lstFile.TimeStamp.Split(' ');
                                        if (sTimeStamp.Length >= 3)
                                        {
                                            sConTime = sTimeStamp[0] + " " + sTimeStamp[1] + " " + DateTime.Now.Year.ToString() + " " + sTimeStamp[2];
                                            if (Convert.ToDateTime(sConTime) > DateTime.Now.AddDays(1))
                                                sConTime = sTimeStamp[0] + " " + sTimeStamp[1] + " " + (DateTime.Now.Year - 1).ToString() + " " + sTimeStamp[2];
                                        }
                                        else
                                            sConTime = "Jan 01 1990 12:00";
                                    }
                                    else
                                        sConTime = lstFile.TimeStamp;

                                    dtCurrent = Convert.ToDateTime(sConTime);
                                }
                                catch (Exception) { dtCurrent = DateTime.MinValue; }
                            }
                            // The same ">=" rule applies, so a later entry with an equal time
                            // wins. Every match is attributed to strLatestFold.
                            if (dtCurrent >= dtLatest)
                            {
                                dtLatest = dtCurrent;
                                sLatestCatFolder = strLatestFold;
                                strLatestMDB = lstFile.Name;
                            }
                            if (bCancelled) return null;
                        }
                    }
                }
                // A cancel seen after the loop still returns null, even though a catalog may
                // already have been chosen.
                if (bCancelled) return null;

            }
            catch (System.Exception ex)
            {
                rbManager.WriteLog("Error in searching for latest folder, Error: " + ex.Message, 0);
            }
            if (sLatestCatFolder == null)
            {
                rbManager.WriteLog("No Catalog found on the Server", 0);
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
            return sLatestCatFolder;
        }




        // function to get the latest local folder in the destination
        private string GetLatestFolderSQL(string strPath, ref string strLatestMDB)
        {
            // Local counterpart of the server scan. It looks in each immediate subfolder of
            // strPath for files named "backup!mdf*.<subfolder name>" and picks the newest by
            // LastWriteTime. Unlike the server scans, it returns the full folder path and sets
            // strLatestMDB to the full file path. It returns null when the root is missing, has no
            // subfolders, holds no match, or an error occurs; each case writes its own log line.
            DirectoryInfo di;
            DirectoryInfo[] diaLocal;
            FileInfo[] fiData;
            DateTime dtLatest = DateTime.MinValue;
            string sLatestCatFolder = null;
            try
            {
                di = new DirectoryInfo(strPath);
                if (di.Exists)
                {
                    diaLocal = di.GetDirectories();
                    if (diaLocal.Length > 0)
                    {
                        rbManager.WriteLog("Scanning Root Folder...", 0);
                        //Get the MDB file
                        foreach (DirectoryInfo diItem in diaLocal)
                        {
                            // Example: subfolder "C:\Root\A1" is searched with "backup!mdf*.A1".
                            // TopDirectoryOnly means files in deeper folders are never seen.
                            fiData = diItem.GetFiles("backup!mdf*." + diItem.Name, SearchOption.TopDirectoryOnly);
                            foreach (FileInfo file in fiData)
                            {
                                // The strict ">" keeps the first file enumerated among equal
                                // times, unlike the ">=" used in the server scans.
                                if (file.LastWriteTime > dtLatest)
                                {
                                    dtLatest = file.LastWriteTime;
                                    sLatestCatFolder = diItem.FullName;
                                    strLatestMDB = file.FullName;
                                }
                            }
                        }
                        if (sLatestCatFolder == null)
                            rbManager.WriteLog("Selected Folder doesn't have any Catalog File, Please select a different folder", 0);
                    }
                    else
                        rbManager.WriteLog("User Root Folder doesn't have any data in it, Please select a different folder", 0);
                }
                else
                    rbManager.WriteLog("User Root Folder doesn't exist, Please select a different folder", 0);
            }
            catch (System.Exception ex)
            {
                // On an exception, whatever folder had been chosen before the failure is returned.
                rbManager.WriteLog("Error in retrieving latest folder, Error: " + ex.Message.ToString(), 0);
            }
            return sLatestCatFolder;
        }

        private string GetLatestFolderSQLNew(string strPath, ref string strLatestMDB, string strLatestFold)
        {
            // Same rules as GetLatestFolderSQL, but only the folder strPath\strLatestFold is
            // searched. The root must still exist and contain at least one subfolder, otherwise
            // the named folder is never looked at and null is returned.
            DirectoryInfo di;
            DirectoryInfo[] diaLocal;
            FileInfo[] fiData;
            DateTime dtLatest = DateTime.MinValue;
            string sLatestCatFolder = null;
            try
            {
                di = new DirectoryInfo(strPath);
                if (di.Exists)
                {
                    diaLocal = di.GetDirectories();
                    if (diaLocal.Length > 0)
                    {
                        rbManager.WriteLog("Scanning Root Folder...", 0);
                        //Get the MDB file
                        DirectoryInfo diItem = new DirectoryInfo(rbManager.AppendBS(strPath) + strLatestFold);
                        {
                            // The pattern uses diItem.Name, the last segment of the joined path,
                            // so strLatestFold "A1" searches "backup!mdf*.A1".
                            fiData = diItem.GetFiles("backup!mdf*." + diItem.Name, SearchOption.TopDirectoryOnly);
                            foreach (FileInfo file in fiData)
                            {
                                if (file.LastWriteTime > dtLatest)
                                {
                                    dtLatest = file.LastWriteTime;
                                    sLatestCatFolder = diItem.FullName;
                                    strLatestMDB = file.FullName;
                                }
                            }
                        }
                        if (sLatestCatFolder == null)
                            rbManager.WriteLog("Selected Folder doesn't have any Catalog File, Please select a different folder", 0);
                    }
                    else
                        rbManager.WriteLog("User Root Folder doesn't have any data in it, Please select a different folder", 0);
                }
                else
                    rbManager.WriteLog("User Root Folder doesn't exist, Please select a different folder", 0);
            }
            catch (System.Exception ex)
            {
                rbManager.WriteLog("Error in retrieving latest folder, Error: " + ex.Message.ToString(), 0);
            }
            return sLatestCatFolder;
        }

        /*
         * This function will check if "DR.ini" file is present in DATA folder
         * ,If present it will read the latest sub-folder from DR.ini and will return the latest sub-folder name, else will return an empty string
*/
        // function to get the latest server folder in the destination
        public string GetServerLatestFolderfromINI(ref string strLatestMDB, string strLatestFold)
        {
            // The return value has three states. A trimmed, non-empty SubFolder value is returned
            // when DR.ini was read. An empty string means no usable DR.ini was on the server or no
            // local copy arrived. Null means the value was empty, the user cancelled, or an
            // exception occurred before any assignment.
            string sLatestCatFolder = null;
            rbManager.WriteLog("Searching for latest catalog on Server(DR)...", 0);
            try
            {
                if (Manager.sCommArg == "DR")
                {
                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg114", "Reading Latest folder from DR.ini ..."));
                }
                else
                {
                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg115", "Identifying DR.ini ..."));
                }
                rbManager.WriteLog("Downloading DR.ini File...", 0);
                bool fileExists = false;
                long sz;
                try
                {
                    // Any exception from GetSize counts as size zero, so an unreadable or absent
                    // DR.ini on the server leads to the empty-string result.
                    sz = ftpClient.GetSize("DR.ini");
                }
                catch (System.Exception)
                {
                    sz = 0;
                }

                if (sz > 0)
                {
                    // The file is downloaded into the folder named by
                    // frmMyServer.txtTempLocation.Text. The returned flag is only logged; the
                    // File.Exists check below decides whether the file is read.
                    fileExists = DlFile(Path.Combine(frmMyServer.txtTempLocation.Text, "DR.ini"), "DR.ini", "");
                    rbManager.WriteLog("Downloading DR.ini - rtn - " + (fileExists).ToString(), 0);
                    System.Threading.Thread.Sleep(1000);
                    rbManager.WriteLog("Reading Latest Folder from DR.ini File...", 0);
                    if (File.Exists(Path.Combine(frmMyServer.txtTempLocation.Text, "DR.ini")))
                    {
                        IniFile inifile = new IniFile(Path.Combine(frmMyServer.txtTempLocation.Text, "DR.ini"));
                        // Reads key SubFolder in section DR. An empty value leaves the result
                        // null, which sends the method into its "No Catalog found" outcome.
                        string val = inifile.IniReadValue("DR", "SubFolder");
                        if (val != "")
                        {
                            sLatestCatFolder = val.Trim();
                        }
                    }
                    else
                    {
                        // The server reported a size but no local copy exists, so an empty string
                        // is returned rather than null.
                        sLatestCatFolder = "";
                    }
                }
                else
                {
                    sLatestCatFolder = "";
                }
                // A cancel returns before the local copy is deleted, so the downloaded DR.ini
                // stays in the temp folder.
                if (bCancelled) return null;
                // The local copy is removed after reading. Otherwise a later call whose download
                // failed would still find an old file here and read its SubFolder value.
                if (File.Exists(Path.Combine(frmMyServer.txtTempLocation.Text, "DR.ini")))
                {
                    File.Delete(Path.Combine(frmMyServer.txtTempLocation.Text, "DR.ini"));
                }
            }
            catch (System.Exception ex)
            {
                rbManager.WriteLog("Error in searching for latest folder in DR.ini, Error: " + ex.Message, 0);
            }
            // An empty string is not null, so the no-DR.ini case takes the second branch and shows
            // the "Retrieving DR.ini" status.
            if (sLatestCatFolder == null)
            {
                rbManager.WriteLog("No Catalog found on the Server", 0);
                setDisplayText("");
            }
            else
            {
                if (Manager.sCommArg == "DR")
                {
                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg121", "RECOVER") + ": " + getcultureText(rbManager.langfile, "DR", "sMsg116", "Retrieving DR.ini from Server ..."));
                }
                else
                {
                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg116", "Retrieving DR.ini from Server ..."));
                }
            }
            return sLatestCatFolder;
        }


        /*
        * This function reads the override values from the given "OverrideDR.ini" file
        * ,It returns "true" when they were read or "false" on an error
*/

        public bool ReadOverrideDR(string inipath)
        {
            try
            {
                // Reads section Override of the ini file at inipath. ServerURL and ServerPort
                // overwrite the FTP URL and port fields only when they are non-empty. OverrideSet
                // always replaces rbManager.strOverrideRoot, trimmed, even when it is empty. False
                // is returned only after an exception, and by then some fields may already be
                // updated.
                IniFile inifile = new IniFile(inipath);
                string OverrideURL = inifile.IniReadValue("Override", "ServerURL");
                if (OverrideURL != "")
                {
                    txtFTPURL.Text = OverrideURL.Trim();
                }

                string OverridePort = inifile.IniReadValue("Override", "ServerPort");
                if (OverridePort != "")
                {
                    txtFTPPort.Text = OverridePort.Trim();
                }
                // Unlike the URL and port, this assignment has no empty check, so a missing
                // OverrideSet value clears any earlier override root.
                rbManager.strOverrideRoot = inifile.IniReadValue("Override", "OverrideSet").Trim();

                return true;
            }
            catch (Exception ex)
            {
                rbManager.WriteLog("Error in reading OverrideDR.INI(). Err : " + ex.Message.ToString(), 0);
                return false;
            }

        }

        public string GetLatestFolder_Access(string strPath, ref string strLatestMDB)
        {
            // Same scan as GetLatestFolderSQL, but it matches "backup!mdb" catalog files instead
            // of "backup!mdf". It returns the full folder path and sets strLatestMDB to the full
            // file path of the newest match.
            DirectoryInfo di;
            DirectoryInfo[] diaLocal;
            FileInfo[] fiData;
            DateTime dtLatest = DateTime.MinValue;
            string sLatestCatFolder = null;
            try
            {
                di = new DirectoryInfo(strPath);
                if (di.Exists)
                {
                    diaLocal = di.GetDirectories();
                    if (diaLocal.Length > 0)
                    {
                        rbManager.WriteLog("Scanning Root Folder...", 0);
                        //Get the MDB file
                        foreach (DirectoryInfo diItem in diaLocal)
                        {
                            // Example: subfolder "C:\Root\B2" is searched with "backup!mdb*.B2",
                            // top level only.
                            fiData = diItem.GetFiles("backup!mdb*." + diItem.Name, SearchOption.TopDirectoryOnly);
                            foreach (FileInfo file in fiData)
                            {
                                // Strict ">" again: among equal write times the first file
                                // enumerated is kept.
                                if (file.LastWriteTime > dtLatest)
                                {
                                    dtLatest = file.LastWriteTime;
                                    sLatestCatFolder = diItem.FullName;
                                    strLatestMDB = file.FullName;
                                }
                            }
                        }
                        if (sLatestCatFolder == null)
                            rbManager.WriteLog("Selected Folder doesn't have any Catalog File, Please select a different folder", 0);
                    }
                    else
                        rbManager.WriteLog("User Root Folder doesn't have any data in it, Please select a different folder", 0);
                }
                else
                    rbManager.WriteLog("User Root Folder doesn't exist, Please select a different folder", 0);
            }
            catch (System.Exception ex)
            {
                rbManager.WriteLog("Error in retrieving latest folder, Error: " + ex.Message.ToString(), 0);
            }
            return sLatestCatFolder;
        }

        public string GetLatestFolder_AccessNew(string strPath, ref string strLatestMDB, string strLatestFold)
        {
            // Targeted variant of GetLatestFolder_Access that searches only strPath\strLatestFold.
            // It still requires the root to exist and hold at least one subfolder.
            DirectoryInfo di;
            DirectoryInfo[] diaLocal;
            FileInfo[] fiData;
            DateTime dtLatest = DateTime.MinValue;
            string sLatestCatFolder = null;
            try
            {
                di = new DirectoryInfo(strPath);
                if (di.Exists)
                {
                    diaLocal = di.GetDirectories();
                    if (diaLocal.Length > 0)
                    {
                        rbManager.WriteLog("Scanning Root Folder...", 0);
                        //Get the MDB file
                        DirectoryInfo diItem = new DirectoryInfo(rbManager.AppendBS(strPath) + strLatestFold);
                        {
                            // The pattern takes its extension from the last segment of the joined
                            // path. A missing folder throws here and is logged by the catch, with
                            // null returned.
                            fiData = diItem.GetFiles("backup!mdb*." + diItem.Name, SearchOption.TopDirectoryOnly);
                            foreach (FileInfo file in fiData)
                            {
                                if (file.LastWriteTime > dtLatest)
                                {
                                    dtLatest = file.LastWriteTime;
                                    sLatestCatFolder = diItem.FullName;
                                    strLatestMDB = file.FullName;
                                }
                            }
                        }

                        if (sLatestCatFolder == null)
                            rbManager.WriteLog("Selected Folder doesn't have any Catalog File, Please select a different folder", 0);
                    }
                    else
                        rbManager.WriteLog("User Root Folder doesn't have any data in it, Please select a different folder", 0);
                }
                else
                    rbManager.WriteLog("User Root Folder doesn't exist, Please select a different folder", 0);
            }
            catch (System.Exception ex)
            {
                rbManager.WriteLog("Error in retrieving latest folder, Error: " + ex.Message.ToString(), 0);
            }
            return sLatestCatFolder;
        }

        public string DxStringEncrypt(string strInput, string strKey)
        {

            // A new cCryptoSys object is created for each call. The input and key are passed to
            // its DxxDecrypt method, and that method's result is returned.
            RBSysLibNet82.cCryptoSys objCDX;
            objCDX = null;
            objCDX = new RBSysLibNet82.cCryptoSys();
            rbManager.WriteLog("Calling DxStringEncrypt()...", 0);
            string strRet = null;
            try
            {
                // With DR logging on, the input string is written to the log as is, while the key
                // and the result are masked.
                if (Manager.bsDRLog)
                {
                    rbManager.WriteLog("strInput : " + strInput, 0);
                    rbManager.WriteLog("strKey : <hidden>", 0);
                }
                strRet = objCDX.DxxDecrypt(strInput, strKey);
                if (Manager.bsDRLog)
                {
                    rbManager.WriteLog("strRet : <hidden>", 0);
                }
                objCDX = null;
            }
            catch (System.Exception ex)
            {
                // Any exception from the library call yields an empty string, so callers cannot
                // tell a failed call apart from an empty result.
                strRet = "";
                rbManager.WriteLog("Error in DxStringEncrypt() - " + ex.Message.ToString(), 0);
            }
            return strRet;
        }

        public static string CheckandAddKeyLength(string strKey, int intType)
        {
            // Pads strKey with the "Û" character up to the length tied to intType. Keys already at
            // or above that length are returned unchanged and never cut. Types outside the switch
            // also return the key unchanged.
            int intKeyLength = 0;
            string strFinalKey = strKey;
            try
            {
                // Mapping: types 0 and 2 give 8, type 5 gives 16, types 3 and 6 give 24, and type
                // 7 gives 32. Every other value leaves the length at zero, so no padding is done.
                switch (intType)
                {
                    case 0:
                        intKeyLength = 8;
                        break;
                    case 2:
                        intKeyLength = 8;
                        break;
                    case 3:
                        intKeyLength = 24;
                        break;
                    case 5:
                        intKeyLength = 16;
                        break;
                    case 6:
                        intKeyLength = 24;
                        break;
                    case 7:
                        intKeyLength = 32;
                        break;
                }

                if (intKeyLength > 0)
                {
                    // Example: key "abc" with type 5 needs 16 characters, so thirteen pad
                    // characters are appended. A null key with a listed type throws on Length; the
                    // exception is logged and null is returned.
                    while (strFinalKey.Length < intKeyLength)
                    {
                        strFinalKey = strFinalKey + "Û";
                    }
                }
            }
            catch (System.Exception ex)
            {
                rbManager.WriteLog("Error in CheckandAddKeyLength()..." + ex.Message.ToString(), 0);
            }
            return strFinalKey;
        }

        private void WriteRegistry()
        {
            try
            {
                // Writes five string values under the application's Settings key in
                // HKEY_LOCAL_MACHINE. DBType is fixed at "1"; the database name, server, user and
                // password come from the form fields. Each write goes through the overload below,
                // which catches its own errors, so one failed value does not stop the rest.
                rbManager.WriteLog("CALLING WriteRegistry() . . . - ", 0);
                WriteRegistry(Microsoft.Win32.Registry.LocalMachine, "SOFTWARE\\Quantum Tech, Inc.\\Remote Backup\\Settings", "DBType", "1");
                WriteRegistry(Microsoft.Win32.Registry.LocalMachine, "SOFTWARE\\Quantum Tech, Inc.\\Remote Backup\\Settings", "DBName", txtSQLDatabase.Text);
                // The combo's Text is its displayed text, which after processValueNames is the
                // Value column, for example "MACHINE\SQLEXPRESS" for a named instance.
                WriteRegistry(Microsoft.Win32.Registry.LocalMachine, "SOFTWARE\\Quantum Tech, Inc.\\Remote Backup\\Settings", "DBServer", cmbListofInstances.Text);
                WriteRegistry(Microsoft.Win32.Registry.LocalMachine, "SOFTWARE\\Quantum Tech, Inc.\\Remote Backup\\Settings", "DBUser", txtSQLUsername.Text);
                WriteRegistry(Microsoft.Win32.Registry.LocalMachine, "SOFTWARE\\Quantum Tech, Inc.\\Remote Backup\\Settings", "DBPass", txtSQLPassword.Text);
                rbManager.WriteLog("WriteRegistry() end . . . - ", 0);
            }
            catch (System.Exception ex)
            {
                rbManager.WriteLog("Error in WriteRegistry() - " + ex.Message.ToString(), 0);
            }
        }

        public void WriteRegistry(Microsoft.Win32.RegistryKey node, string nodepath, string keyname, string nodevalue)
        {
            try
            {
                // Opens an existing subkey for writing; the key is not created here. If it is
                // missing, OpenSubKey returns null and SetValue throws NullReferenceException.
                // Missing write rights also throw. Either failure is only logged.
                Microsoft.Win32.RegistryKey key = node.OpenSubKey(nodepath, true);
                // A string argument is stored as a registry string value.
                key.SetValue(keyname, nodevalue);
            }
            catch (System.Exception ex)
            {
                rbManager.WriteLog("Error in WriteRegistry() - " + ex.Message.ToString(), 0);
            }
        }

        public string GetDataFilePath(string InstanceName, string sDBServer)
        {
            // Finds the SQL Server data folder for an instance in three stages, each tried only
            // when the earlier ones produced an empty string. First the BackupDirectory setting,
            // with its Backup segment replaced by DATA. Then the Setup SQLPath setting with
            // "\DATA" appended. Last, the folder of master's data file, queried through sDBServer.
            // An empty string is returned when all three fail.
            if (Manager.bsDRLog)
            {
                rbManager.WriteLog("Calling GetDataFilePath()...", 0);
                rbManager.WriteLog("GetDataFilePath(). --> InstanceName : " + InstanceName, 0);
                rbManager.WriteLog("GetDataFilePath(). --> sDBServer : " + sDBServer, 0);
            }

            string sSQLOrgPath = "";
            string sInstanceValue = "";

            try
            {
                try
                {
                    //64bit
                    sInstanceValue = Disaster.ReadRegistry(Registry.LocalMachine, "SOFTWARE\\Microsoft\\Microsoft SQL Server\\Instance Names\\SQL", InstanceName);
                    // An empty result from the native registry path moves to the Wow6432Node copy
                    // of the same key.
                    if (sInstanceValue == "")
                        sInstanceValue = Disaster.ReadRegistry(Registry.LocalMachine, "SOFTWARE\\Wow6432Node\\Microsoft\\Microsoft SQL Server\\Instance Names\\SQL", InstanceName);

                    //32bit
                    if (sInstanceValue == "")
                    {
                        // When both direct reads are empty, the RegistryUtility helpers try again:
                        // GetRegKey32 on the Wow6432Node key first, then GetRegKey64 on the native
                        // key.
                        Microsoft.Win32.RegistryKey localKey2 = Registry.LocalMachine;
                        RegistryKey reg4 = localKey2.OpenSubKey("SOFTWARE\\Microsoft\\Microsoft SQL Server\\Instance Names\\SQL");
                        RegistryKey reg5 = localKey2.OpenSubKey("SOFTWARE\\Wow6432Node\\Microsoft\\Microsoft SQL Server\\Instance Names\\SQL");
                        sInstanceValue = RegistryUtility.GetRegKey32(reg5, InstanceName);
                        if (sInstanceValue == "")
                            sInstanceValue = RegistryUtility.GetRegKey64(reg4, InstanceName);
                    }
                }
                catch (System.Exception)
                {

                }
                // Any exception in the instance lookup is swallowed. sInstanceValue keeps whatever
                // was last assigned, empty if nothing was found, and the search continues.
                if (Manager.bsDRLog)
                {
                    rbManager.WriteLog("GetDataFilePath(). --> sInstanceValue : " + sInstanceValue, 0);
                }
                // Reads BackupDirectory under the instance's MSSQLServer key, using the same
                // four-step fallback order as the instance lookup.
                try
                {
                    //64bit
                    sSQLOrgPath = Disaster.ReadRegistry(Registry.LocalMachine, "SOFTWARE\\Microsoft\\Microsoft SQL Server\\" + sInstanceValue + "\\MSSQLServer", "BackupDirectory");
                    if (sSQLOrgPath == "")
                        sSQLOrgPath = Disaster.ReadRegistry(Registry.LocalMachine, "SOFTWARE\\Wow6432Node\\Microsoft\\Microsoft SQL Server\\" + sInstanceValue + "\\MSSQLServer", "BackupDirectory");

                    //32bit
                    if (sSQLOrgPath == "")
                    {
                        Microsoft.Win32.RegistryKey localKey2 = Registry.LocalMachine;
                        RegistryKey reg4 = localKey2.OpenSubKey("SOFTWARE\\Microsoft\\Microsoft SQL Server\\" + sInstanceValue + "\\MSSQLServer");
                        RegistryKey reg5 = localKey2.OpenSubKey("SOFTWARE\\Wow6432Node\\Microsoft\\Microsoft SQL Server\\" + sInstanceValue + "\\MSSQLServer");
                        sSQLOrgPath = RegistryUtility.GetRegKey32(reg5, "BackupDirectory");
                        if (sSQLOrgPath == "")
                            sSQLOrgPath = RegistryUtility.GetRegKey64(reg4, "BackupDirectory");
                    }
                }
                catch (System.Exception)
                {

                }

                // Only when BackupDirectory stayed empty is Setup SQLPath tried. Its exceptions
                // are swallowed as well, so a failure leaves the last assigned value.
                if (sSQLOrgPath == "")
                {
                    //64bit
                    try
                    {
                        sSQLOrgPath = Disaster.ReadRegistry(Registry.LocalMachine, "SOFTWARE\\Microsoft\\Microsoft SQL Server\\" + sInstanceValue + "\\Setup", "SQLPath");
                        if (sSQLOrgPath == "")
                            sSQLOrgPath = Disaster.ReadRegistry(Registry.LocalMachine, "SOFTWARE\\Wow6432Node\\Microsoft\\Microsoft SQL Server\\" + sInstanceValue + "\\Setup", "SQLPath");

                        //32bit
                        if (sSQLOrgPath == "")
                        {
                            Microsoft.Win32.RegistryKey localKey2 = Registry.LocalMachine;
                            RegistryKey reg4 = localKey2.OpenSubKey("SOFTWARE\\Microsoft\\Microsoft SQL Server\\" + sInstanceValue + "\\Setup");
                            RegistryKey reg5 = localKey2.OpenSubKey("SOFTWARE\\Wow6432Node\\Microsoft\\Microsoft SQL Server\\" + sInstanceValue + "\\Setup");
                            sSQLOrgPath = RegistryUtility.GetRegKey32(reg5, "SQLPath");
                            if (sSQLOrgPath == "")
                                sSQLOrgPath = RegistryUtility.GetRegKey64(reg4, "SQLPath");
                        }
                    }
                    catch (System.Exception)
                    {

                    }
                }
                else
                {
                    // Example: "C:\X\MSSQL\Backup" becomes "C:\X\MSSQL\Backup\", and replacing
                    // "\Backup\" leaves "C:\X\MSSQL". The DATA suffix is added below, giving
                    // "C:\X\MSSQL\DATA".
                    sSQLOrgPath = sSQLOrgPath + "\\";
                    sSQLOrgPath = sSQLOrgPath.Replace("\\Backup\\", "");
                }

                // Example: SQLPath "C:\X\MSSQL" becomes "C:\X\MSSQL\DATA". Both registry stages
                // reach their result through this append.
                if (sSQLOrgPath != "")
                {
                    sSQLOrgPath = sSQLOrgPath + "\\DATA";
                }
                else
                {

                    // Last resort: connect to master with Windows integrated security on
                    // sDBServer.
                    SqlConnection sqlConn;
                    string sConnStr = "Data Source=" + sDBServer + ";Integrated Security=SSPI;";
                    sqlConn = new SqlConnection("Data Source=" + sDBServer + ";Initial Catalog=master;Integrated Security=SSPI;");
                    try
                    {
                        SqlCommand cmd = new SqlCommand();
                        cmd.Connection = sqlConn;
                        // Type 0 rows of sys.database_files are the data files of the current
                        // database, here master.
                        cmd.CommandText = "select physical_name from sys.database_files where type = 0";
                        sqlConn.Open();
                        string sDataFile = (string)cmd.ExecuteScalar();
                        // Example: "C:\X\DATA\master.mdf" becomes "C:\X\DATA". The folder is used
                        // as is, with no DATA appended in this stage.
                        sSQLOrgPath = sDataFile.Replace("\\master.mdf", "");
                        sqlConn.Close();
                    }
                    catch (System.Exception)
                    {
                        // A failed connection or query only closes the connection; the path stays
                        // empty and is returned as such.
                        sqlConn.Close();
                    }
                }
                if (Manager.bsDRLog)
                {
                    rbManager.WriteLog("GetDataFilePath(). --> sSQLOrgPath : " + sSQLOrgPath, 0);
                }
                return sSQLOrgPath;
            }
            catch (System.Exception ex)
            {
                rbManager.WriteLog("Excp(GetDataFilePath()). Ex : " + ex.Message, 0);
                return sSQLOrgPath;
            }
        }

        public void GetInstances()
        {
            // Logs the call when DR logging is on and delegates to processValueNames, logging any
            // exception that escapes it.
            if (Manager.bsDRLog)
            {
                rbManager.WriteLog("Calling GetInstances()...", 0);
            }
            try
            {
                processValueNames();
            }
            catch (System.Exception ex)
            {
                rbManager.WriteLog("Excp(GetInstances()). Ex : " + ex.Message, 0);
            }
        }

        private void processValueNames()
        {
            try
            {
                Microsoft.Win32.RegistryKey localKey2 = Registry.LocalMachine;

                if (Manager.bsDRLog)
                {
                    rbManager.WriteLog("Calling processValueNames()...", 0);
                }
                // The machine name forms the server part of each entry; a default instance is
                // addressed by the machine name alone.
                string mcname = System.Environment.MachineName;
                // Column Data holds the instance name and column Value holds the server string
                // built from it.
                DataTable dt = new DataTable();
                dt.Columns.Add("Data", typeof(String));
                dt.Columns.Add("Value", typeof(String));
                try
                {
                    // Reads the value names under Instance Names\SQL through the 64-bit view; each
                    // value name is one instance name. A null or empty result adds nothing, and
                    // exceptions are swallowed.
                    string[] valuenames = RegistryUtility.GetValueNames64(RegistryConst.HKEY_LOCAL_MACHINE, @"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL");
                    if (valuenames == null || valuenames.Length == 0)
                    {
                    }
                    else
                    {
                        foreach (string valuename in valuenames)
                        {
                            // Example: "MSSQLSERVER" gives the row ("MSSQLSERVER", "MACHINE"),
                            // while "SQLEXPRESS" gives ("SQLEXPRESS", "MACHINE\SQLEXPRESS").
                            if (valuename == "MSSQLSERVER")
                            {
                                dt.Rows.Add(valuename, mcname);
                            }
                            else
                            {
                                dt.Rows.Add(valuename, mcname + "\\" + valuename);
                            }
                            if (Manager.bsDRLog)
                            {
                                rbManager.WriteLog("processValueNames(). --> valuename : " + valuename.ToString(), 0);
                            }
                        }
                    }
                }
                catch (System.Exception)
                {

                }

                try
                {
                    // Repeats the scan on the Wow6432Node path through the 32-bit view. An
                    // instance listed in both views is added twice.
                    string[] valuenames = RegistryUtility.GetValueNames32(RegistryConst.HKEY_LOCAL_MACHINE, @"SOFTWARE\Wow6432Node\Microsoft\Microsoft SQL Server\Instance Names\SQL");
                    if (valuenames == null || valuenames.Length == 0)
                    {
                    }
                    else
                    {
                        foreach (string valuename in valuenames)
                        {
                            if (valuename == "MSSQLSERVER")
                            {
                                dt.Rows.Add(valuename, mcname);
                            }
                            else
                            {
                                dt.Rows.Add(valuename, mcname + "\\" + valuename);
                            }
                            if (Manager.bsDRLog)
                            {
                                rbManager.WriteLog("processValueNames(). --> valuename : " + valuename.ToString(), 0);
                            }
                        }
                    }
                }
                catch (System.Exception)
                {

                }
                // The combo is rebound only when at least one row was found; otherwise it keeps
                // its earlier items. The value and display members are set before DataSource so
                // the binding uses them.
                if (dt != null && dt.Rows.Count > 0)
                {
                    cmbListofInstances.ValueMember = "Data";
                    cmbListofInstances.DisplayMember = "Value";
                    cmbListofInstances.DataSource = dt;
                }
            }
            catch (System.Exception ex)
            {
                rbManager.WriteLog("Excp(processValueNames()). Ex : " + ex.Message, 0);
            }
        }


        private void ClearValues()
        {
            // Empties the FTP connection fields and enables the user and password boxes again.
            txtFTPURL.Text = "";
            txtFTPPort.Text = "";
            txtFTPUser.Text = "";
            txtFTPPassword.Text = "";
            txtFTPAccountGroup.Text = "";

            txtFTPUser.Enabled = true;
            txtFTPPassword.Enabled = true;
            // digital signature
            rbAsciiFormat.Enabled = true;
            // Both key sections return to the ASCII option. txtKey and txtEncryptionKey are shown
            // and enabled, and txtEKey and txtEnKey are hidden.
            rbHexFormat.Enabled = true;
            rbAsciiFormat.Checked = true;
            txtKey.Visible = true;
            txtEKey.Visible = false;
            txtKey.Enabled = true;
            // encryption key
            rbAscii.Enabled = true;
            rbHex.Enabled = true;
            rbAscii.Checked = true;
            txtEncryptionKey.Visible = true;
            txtEnKey.Visible = false;
            txtEncryptionKey.Enabled = true;
            // Key text is cleared only in manual mode; in any other mode the keys keep their text
            // while their controls are reset.
            if (rdManualBtn.Checked)
            {
                txtKey.Text = "";
                txtEncryptionKey.Text = "";
            }
        }
    }
}
