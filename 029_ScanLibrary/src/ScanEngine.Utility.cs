/*
 * Provides the partial ScanEngine's helpers for a backup scan: it decides which files the Xceed
 * filter set or the engine's global wildcard filters skip, recognises plugin output files by
 * extension under TempPath, and slices paths into names and extensions. GetNumThreads reads the
 * thread-per-core count and the VSS and Exchange flags from the registry, then calls LoadDrives,
 * which fills the LocalDrives list that isFileLocal reads. AddFilestoProcessedMDB builds one cFile
 * record per prepared item and adds it to lstcFile_List, preparationQueue and arrCompItems.
 * getBackupLocation turns a four-character bit string into transfer flags, and ZipProgressEvent
 * adds compressed bytes to the mlngBytesPrepared baseline. Most methods catch every exception and
 * return false, "" or a default instead of throwing.
 */
using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using Xceed.FileSystem;
using Xceed.Compression;
using Xceed.Zip;
using Microsoft.VisualBasic;
using System.ServiceProcess;
using Microsoft.Win32;
using DBModule;
using System.Data.SqlTypes;
using System.Collections.Concurrent;

namespace ScanLibrary
{
    public partial class ScanEngine
    {
        #region Scanning Methods
        /// <summary>
        /// Returns the opposite of the Xceed match result: when IsItemMatchingOne reports Included
        /// for the file against the given filters, the method logs the name and returns false; any
        /// other result returns true. Any exception, such as an invalid path passed to DiskFile,
        /// also returns false.
        /// </summary>
        bool isFileApplicable(string filename, Filter[] filters)
        {
            clsLog.WriteLog("[Debug Prep] - isFileApplicable: Begin", 3, (int)LOG_EXTRA.DEBUG_PREP);
            bool retVal = false;
            try
            {
                DiskFile file = new DiskFile(filename);
                FilterResult bIncluded = FilterResult.Excluded;

                bIncluded = Filter.IsItemMatchingOne(file, FilterScope.Files, filters);
                if (bIncluded == FilterResult.Included)
                {
                    clsLog.WriteLog("File Excluded due to filters. Filename: " + filename, (int)LOG_TYPE.LOG_STANDARD, (int)LOG_OPERATION_TYPE.BACKUP);
                    retVal = false;
                }
                else
                {
                    retVal = true;
                }
                return retVal;

            }
            catch (Exception ex)
            {
                clsLog.WriteLog("Exception in isFileApplicable(), Err: " + ex.Message, (int)LOG_TYPE.LOG_PARTIAL, (int)LOG_OPERATION_TYPE.BACKUP);
                return false;
            }
        }
#endregion


        #region Utility Methods
        /// <summary>
        /// Returns the total worker thread count, which is ThreadsPerCore times
        /// Environment.ProcessorCount. As a side effect it sets ThreadsPerCore, bEnableVSS and
        /// is64Bit, and it rebuilds LocalDrives. For example, with 4 processors and TPC = 3 it
        /// returns 12; with TPC = 8 the value is capped at 5 and it returns 20; with no Settings
        /// key it returns 4.
        /// </summary>
        private int GetNumThreads()
        {
            
            clsLog.WriteLog("[Debug Prep] - GetNumThreads: Begin", 3, (int)LOG_EXTRA.DEBUG_GENERIC);
            int iRetVal = 0;
            try
            {
                int intNumProcessors = Environment.ProcessorCount;
                int intTotalProcessors;
                RegistryKey regKey=null;
                // The Settings key is opened with write access. The native path is tried first and
                // the Wow6432Node path second, so the code finds the key whether it was written by
                // a 64-bit or a 32-bit installer.
                regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Quantum Tech, Inc.\Remote Backup\Settings", true);
                if (regKey == null)
                {
                    regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Quantum Tech, Inc.\Remote Backup\Settings", true);
                }
                if(regKey!=null)
                {
                    // TPC defaults to 1 when the value is absent. If the key itself is missing,
                    // iRetVal stays 0 and the else branch below falls back to one thread per core.
                    iRetVal = Convert.ToInt32(regKey.GetValue("TPC", 1));
                }

                if (iRetVal != 0)
                {
                    // Caps the per-core thread count at 5.
                    if (iRetVal > 5)
                    {
                        iRetVal = 5;
                    }
                    ThreadsPerCore = iRetVal;
                    intTotalProcessors = ThreadsPerCore * intNumProcessors;
                }
                else
                {
                    ThreadsPerCore = 1;
                    intTotalProcessors = ThreadsPerCore * intNumProcessors;
                }

                // Check for VSS flag
                bEnableVSS = regKey != null ? Convert.ToBoolean(regKey.GetValue("EnableVSS", true)) : true;

                //Check for the exchange related changes

                regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Quantum Tech, Inc.\Remote Backup\Plugins\Exchange Server", true);

                if (regKey == null)
                {
                    regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Quantum Tech, Inc.\Remote Backup\Plugins\Exchange Server", true);
                }

                if (regKey != null)
                {
                    // is64Bit becomes true if the Exchange plugin key has 64Bit set, or if the
                    // Exchange Backup Agent service is running. When the Exchange key does not
                    // exist, is64Bit keeps its earlier value.
                    if (Convert.ToBoolean(regKey.GetValue("64Bit", "false")) || isServiceRunning("Exchange Backup Agent"))
                    {
                        is64Bit = true;
                    }
                    else
                    {
                        is64Bit = false;
                    }
                }
                // LoadDrives runs here so that LocalDrives is ready before isFileLocal is used.
                LoadDrives();

                return intTotalProcessors;
            }
            catch (Exception ex)
            {
                // If any step above throws, for example when a registry key cannot be opened for
                // writing, the method returns a fixed 3. ThreadsPerCore may then be left unset,
                // and LoadDrives is skipped.
                return 3;
            }
        }

        /// <summary>
        /// Returns true only when the named service's status is Running. A service that is missing,
        /// stopped, pending or unreadable gives false, because the ServiceController exception is
        /// caught.
        /// </summary>
        public bool isServiceRunning(string servicename)
        {
            clsLog.WriteLog("[Debug Prep] - isServiceRunning: Begin", 3, (int)LOG_EXTRA.DEBUG_PREP);
            try
            {
                ServiceController sc = new ServiceController(servicename);

                if (sc.Status == ServiceControllerStatus.Running)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Compares the first three characters of the path, such as "C:\", exactly and
        /// case-sensitively against the fixed-drive names in LocalDrives. UNC paths and relative
        /// paths therefore return false. If LoadDrives has not run and LocalDrives is null, the
        /// foreach throws and the catch returns false.
        /// </summary>
        public bool isFileLocal(string filepath)
        {
            clsLog.WriteLog("[Debug Prep] - isFileLocal: Begin", 3, (int)LOG_EXTRA.DEBUG_PREP);
            try
            {
                string rootDrive = Microsoft.VisualBasic.Strings.Left(filepath, 3);
                foreach (string drive in LocalDrives)
                {
                    if (rootDrive == drive)
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                clsLog.WriteLog("Exception in isFileLocal(), Err: " + ex.Message, (int)LOG_TYPE.LOG_PARTIAL, (int)LOG_OPERATION_TYPE.BACKUP);
                return false;
            }
        }
        /// <summary>
        /// Rebuilds LocalDrives from scratch with the names of fixed drives only, such as "C:\", so
        /// removable, network and optical drives count as non-local in isFileLocal. Any error is
        /// swallowed and leaves a list that may be only partly filled.
        /// </summary>
        private void LoadDrives()
        {
            clsLog.WriteLog("[Debug Prep] - LoadDrives : Begin", 3, (int)LOG_EXTRA.DEBUG_PREP);
            try
            {
                LocalDrives = new ArrayList();
                foreach (DriveInfo drive in DriveInfo.GetDrives())
                {
                    
                
                    if (drive.DriveType == DriveType.Fixed)
                    {
                        LocalDrives.Add(drive.Name);
                    }
                }
            }
            catch (Exception ex)
            {
                
            }
        }
        /// <summary>
        /// Returns true only for a file inside TempPath whose extension is one of seven plugin
        /// extensions. The file name must be strictly longer than TempPath and must begin with it,
        /// ignoring case. For example, with TempPath "C:\Temp\", "c:\temp\ad.rbad" gives true,
        /// while "D:\x.rbad" gives false.
        /// </summary>
        public bool checkPluginExt(string filename)
        {
            clsLog.WriteLog("[Debug Prep] - checkPluginExt: Begin", 3, (int)LOG_EXTRA.DEBUG_GENERIC);
            bool retVal = false;
            if (Microsoft.VisualBasic.Strings.Len(filename) > Microsoft.VisualBasic.Strings.Len(TempPath)
                && Microsoft.VisualBasic.Strings.LCase(Microsoft.VisualBasic.Strings.Mid(filename, 1, Microsoft.VisualBasic.Strings.Len(TempPath))) == Microsoft.VisualBasic.Strings.LCase(TempPath))
            {
                // FileExtensionOnly returns the extension without its dot, so the list below holds
                // bare extensions. This list includes rbsql but not rbss.
                string ext = (FileExtensionOnly(filename));
                if (ext == "rbsss" || ext == "rbad" || ext == "rbexag" || ext == "rbsp" || ext == "rbexvss" || ext == "rbadvss" || ext == "rbsql")
                {
                    retVal = true;
                }
            }
            return retVal;
        }
        /// <summary>
        /// Maps a file's bare extension to its plugin display name. Both rbss and rbsss map to
        /// System State. Any other extension, or a path that cannot be parsed, gives "".
        /// </summary>
        public string getPluginFromExt(string filename)
        {
            clsLog.WriteLog("[Debug Prep] - getPluginFromExt: Begin", 3, (int)LOG_EXTRA.DEBUG_GENERIC);
            string plugin;            
            switch (FileExtensionOnly(filename))
            {
                case "rbss":
                case "rbsss":
                    plugin = "System State";
                    break;
                case "rbad":
                    plugin = "Active Directory";
                    break;
                case "rbsql":
                    plugin = "SQL Server";
                    break;
                case "rbexag":
                    plugin = "Exchange Server";
                    break;
                case "rbsp":
                    plugin = "SharePoint";
                    break;
                case "rbexvss":
                    plugin = "Exchange Server-Database Level";
                    break;
                case "rbadvss":
                    plugin = "Active Directory(VSS)";
                    break;
            default:
                plugin = "";
                break;
            }
            return plugin;
        }
        /// <summary>
        /// Returns the file name with its last extension removed, and only for six plugin
        /// extensions; rbsql and rbss are not among them. For example, "C:\t\Mail.Store.rbexag"
        /// gives "Mail.Store". Every other file gives "".
        /// </summary>
        public string getPluginItemName(string sfilename)
        {
            clsLog.WriteLog("[Debug Prep] - getPluginItemName: Begin", 3, (int)LOG_EXTRA.DEBUG_GENERIC);
            string ext;
            string pluginname = "";
            ext = FileExtensionOnly(sfilename);
            if (ext == "rbsss" || ext == "rbad" || ext == "rbexag" || ext == "rbsp" || ext == "rbexvss" || ext == "rbadvss")
            {
                pluginname = OnlyFileName(FileNameOnly(sfilename));
            }
            return pluginname;
        }       
        /// <summary>
        /// Returns true as soon as any filter in globalfilters matches the file. Each filter is
        /// tried against several shapes in turn, with no else between them. A filter too short for
        /// one of the Mid slices, such as a lone "*", makes Mid throw; the catch then returns false
        /// for the whole call, even if a later filter would have matched.
        /// </summary>
        bool CheckGlobalFilters(string filename)
        {
            clsLog.WriteLog("[Debug Prep] - CheckGlobalFilters: Begin", 3, (int)LOG_EXTRA.DEBUG_GENERIC);
            bool retVal = false;
            try
            {

                foreach (string sfilter in globalfilters)
                {
                    // This shape is "*text*" where the second character is not a dot: the text
                    // between the stars must appear anywhere in the bare file name, ignoring case.
                    // For example, "*temp*" matches "mytemp.doc".
                    if (Microsoft.VisualBasic.Strings.Left(sfilter, 1) == "*" 
                        && Microsoft.VisualBasic.Strings.Right(sfilter, 1) == "*"
                        && Microsoft.VisualBasic.Strings.Mid(sfilter, 2, 1) != ".")
                    {
                        string tempfilter = Strings.Mid(sfilter, 2, sfilter.Length - 2);
                        if (Microsoft.VisualBasic.Strings.InStr(Microsoft.VisualBasic.Strings.LCase(FileNameOnly(filename)),
                            Microsoft.VisualBasic.Strings.LCase(tempfilter), Microsoft.VisualBasic.CompareMethod.Text) > 0)
                        {
                            retVal = true;
                            return retVal;
                        }
                    }

                    // This shape is "*.xx*": the slice starts after "*." and drops the trailing
                    // star. It is searched for inside FileExtOnly, which keeps the dot. For
                    // example, "*.tm*" (length 5) gives Mid(3, 2) = "tm", which is found in
                    // ".tmp".
                    if (Microsoft.VisualBasic.Strings.Left(sfilter, 1) == "*"
                        && Microsoft.VisualBasic.Strings.Right(sfilter, 1) == "*"
                        && Microsoft.VisualBasic.Strings.Mid(sfilter, 2, 1) == ".")
                    {
                        string tempfilter = Strings.Mid(sfilter, 3, sfilter.Length - 3);
                        if (Microsoft.VisualBasic.Strings.InStr(Microsoft.VisualBasic.Strings.LCase(FileExtOnly(filename)),
                            Microsoft.VisualBasic.Strings.LCase(tempfilter), Microsoft.VisualBasic.CompareMethod.Text) > 0)
                        {
                            retVal = true;
                            return retVal;
                        }
                    }

                    // This shape is "*.ext": Mid from 3 with length len-2 asks for one character
                    // more than remains, and Mid clamps it, so "*.tmp" gives "tmp". That value
                    // must equal the dotless extension exactly, ignoring case.
                    if (Microsoft.VisualBasic.Strings.Left(sfilter, 2) == "*.")
                    {
                        string tempfilter = Strings.Mid(sfilter, 3, sfilter.Length - 2);
                        if (Microsoft.VisualBasic.Strings.LCase(FileExtensionOnly(filename)) == Microsoft.VisualBasic.Strings.LCase(tempfilter))
                        {
                            retVal = true;
                            return retVal;
                        }
                    }

                    // This shape is any filter that starts with a star: the file name must end
                    // with the rest of the filter. For example, "*.tmp" gives ".tmp". A "*text*"
                    // filter that did not match above also reaches this test with its trailing
                    // star still attached.
                    if (Microsoft.VisualBasic.Strings.Left(sfilter, 1) == "*")
                    {
                        string tempfilter = Strings.Mid(sfilter, 2, sfilter.Length - 1);
                        if (Microsoft.VisualBasic.Strings.LCase(Strings.Right(FileNameOnly(filename), tempfilter.Length)) == Microsoft.VisualBasic.Strings.LCase(tempfilter))
                        {
                            retVal = true;
                            return retVal;

                        }
                    }

                    // This shape is a filter that ends with a star: the file name must start with
                    // the text before the star. For example, "~$*" matches "~$report.docx".
                    if (Microsoft.VisualBasic.Strings.Right(sfilter, 1) == "*")
                    {
                        string tempfilter = Strings.Left(sfilter, sfilter.Length - 1);
                        if (Microsoft.VisualBasic.Strings.LCase(Strings.Left(FileNameOnly(filename), tempfilter.Length)) == Microsoft.VisualBasic.Strings.LCase(tempfilter))
                        {
                            retVal = true;
                            return retVal;

                        }
                    }

                    // This shape is "%Name%": the name between the percent signs is resolved by
                    // GetSpecialFolderPath. The full path must contain that folder path, ignoring
                    // case. Unknown names resolve to "" and are skipped.
                    if (Microsoft.VisualBasic.Strings.Left(sfilter, 1) == "%")
                    {
                        string tempfilter = Strings.Mid(sfilter, 2, sfilter.Length - 2);
                        string specialfolder = GetSpecialFolderPath(tempfilter);
                        if (specialfolder != "")
                        {
                            if (Microsoft.VisualBasic.Strings.InStr(Microsoft.VisualBasic.Strings.LCase(filename), Microsoft.VisualBasic.Strings.LCase(specialfolder),
                                Microsoft.VisualBasic.CompareMethod.Text) > 0)
                            {
                                retVal = true;
                                return retVal;
                            }
                        }
                    }

                    //filter "?filter?"
                    if((Microsoft.VisualBasic.Strings.Left(sfilter,1)=="?" && (Microsoft.VisualBasic.Strings.Right(sfilter,1)=="?")))
                    {
                        // Inside "?...?" the wrapped text is tested against the file's directory.
                        // Plain text containing a backslash must appear in the full path. Plain
                        // text without a backslash must equal one whole folder segment of the
                        // directory.
                        string tempfilter = Strings.Mid(sfilter , 2, sfilter.Length - 2);
                        //"?filter?"
                        if (Microsoft.VisualBasic.Strings.InStr(tempfilter, "*", Microsoft.VisualBasic.CompareMethod.Text) == 0) 
                        {
                            if (Microsoft.VisualBasic.Strings.InStr(tempfilter, "\\", Microsoft.VisualBasic.CompareMethod.Text) > 0)
                            {
                                string sPath = Strings.Mid(sfilter, 2, sfilter.Length - 2);
                                if (Microsoft.VisualBasic.Strings.InStr(Microsoft.VisualBasic.Strings.LCase(filename), Microsoft.VisualBasic.Strings.LCase(sPath), Microsoft.VisualBasic.CompareMethod.Text) > 0)
                                {
                                    retVal = true;
                                    return retVal;
                                }
                            }
                            else
                            {
                                string tempfoldername = Strings.Mid(sfilter, 2, sfilter.Length - 2);
                                FileInfo fi = new FileInfo(filename);
                                string[] Folders = fi.DirectoryName.Split('\\');
                                foreach (string folder in Folders)
                                {
                                    if (Microsoft.VisualBasic.Strings.LCase(folder) == Microsoft.VisualBasic.Strings.LCase(tempfoldername))
                                    {
                                        retVal = true;
                                        return retVal;
                                    }
                                }
                            }
                        }

                        // "?file*"
                        if ((Microsoft.VisualBasic.Strings.Left(tempfilter, 1) != "*") && (Microsoft.VisualBasic.Strings.Right(tempfilter, 1) == "*"))
                        {
                            // For "?cache*?" (length 8), Mid(2, 5) gives "cache", and a folder
                            // segment must start with it.
                            string tempfoldername = Strings.Mid(sfilter, 2, sfilter.Length - 3);
                            FileInfo fi = new FileInfo(filename);
                            string[] Folders = fi.DirectoryName.Split('\\');
                            foreach (string folder in Folders)
                            {
                                if (Microsoft.VisualBasic.Strings.LCase(Strings.Left(folder, tempfoldername.Length)) == Microsoft.VisualBasic.Strings.LCase(tempfoldername))
                                {
                                    retVal = true;
                                    return retVal;
                                }
                            }
                        }

                        //"?*file*?"
                        if ((Microsoft.VisualBasic.Strings.Left(tempfilter, 1) == "*") && (Microsoft.VisualBasic.Strings.Right(tempfilter, 1) == "*"))
                        {
                            // For "?*cache*?" (length 9), Mid(3, 5) gives "cache", and a folder
                            // segment must contain it.
                            string tempfoldername = Strings.Mid(sfilter, 3, sfilter.Length - 4);
                            FileInfo fi = new FileInfo(filename);
                            string[] Folders = fi.DirectoryName.Split('\\');
                            foreach (string folder in Folders)
                            {
                                if (Microsoft.VisualBasic.Strings.InStr(Microsoft.VisualBasic.Strings.LCase(folder), Microsoft.VisualBasic.Strings.LCase(tempfoldername), Microsoft.VisualBasic.CompareMethod.Text) > 0)
                                {
                                    retVal = true;
                                    return retVal;
                                }
                            }
                        }

                        // "?*file?"
                        if ((Microsoft.VisualBasic.Strings.Left(tempfilter, 1) == "*") && (Microsoft.VisualBasic.Strings.Right(tempfilter, 1) != "*"))
                        {
                            // For "?*cache?" (length 8), Mid(3, 5) gives "cache", and a folder
                            // segment must end with it.
                            string tempfoldername = Strings.Mid(sfilter, 3, sfilter.Length - 3);
                            FileInfo fi = new FileInfo(filename);
                            string[] Folders = fi.DirectoryName.Split('\\');
                            foreach (string folder in Folders)
                            {
                                if (Microsoft.VisualBasic.Strings.LCase(Strings.Right(folder, tempfoldername.Length)) == Microsoft.VisualBasic.Strings.LCase(tempfoldername))
                                {
                                    retVal = true;
                                    return retVal;
                                }
                            }
                        }
                    }
                    else if (Microsoft.VisualBasic.Strings.InStr(Microsoft.VisualBasic.Strings.LCase(filename), Microsoft.VisualBasic.Strings.LCase(sfilter), Microsoft.VisualBasic.CompareMethod.Text) > 0)
                    {
                        retVal = true;
                        return retVal;
                    }
                }
                return retVal;
            }
            catch (Exception ex)
            {
                clsLog.WriteLog("(CheckGlobalFilters() - excepion: " + ex.Message, (int)LOG_TYPE.LOG_PARTIAL, (int)LOG_OPERATION_TYPE.BACKUP);
                return false;
            }
        }

        /// <summary>
        /// Maps the name taken from a "%Name%" filter to a folder path. Both "Windows" and "Winnt"
        /// resolve to the windir environment variable. Unknown names, or a failure while reading a
        /// path, give "".
        /// </summary>
        private string GetSpecialFolderPath(string sfilter)
        {
            clsLog.WriteLog("[Debug Prep] - GetSpecialFolderPath: Begin", 3, (int)LOG_EXTRA.DEBUG_GENERIC);
            try
            {
                string specialfolder;
                switch (sfilter)
                {
                    case "Windows":
                        specialfolder = Environment.GetEnvironmentVariable("windir");
                        break;
                    case "Winnt":
                        specialfolder = Environment.GetEnvironmentVariable("windir");
                        break;
                    case "System":
                        specialfolder = Environment.GetFolderPath(Environment.SpecialFolder.System);
                        break;
                    case "Temporary":
                        specialfolder = Microsoft.VisualBasic.FileIO.SpecialDirectories.Temp;
                        break;
                    case "Temporary Internet Files":
                        specialfolder = Environment.GetFolderPath(Environment.SpecialFolder.InternetCache);
                        break;
                    case "Cookies":
                        specialfolder = Environment.GetFolderPath(Environment.SpecialFolder.Cookies);
                        break;
                    case "History":
                        specialfolder = Environment.GetFolderPath(Environment.SpecialFolder.History);
                        break;
                    case "Application Data":
                        specialfolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                        break;
                    default:
                        specialfolder = "";
                        break;
                }
                return specialfolder;
            }
            catch (Exception ex)
            {
                return "";
            }
        }
        /// <summary>
        /// Returns the last path segment, including its extension, as FileInfo.Name gives it. A
        /// path that FileInfo rejects gives "".
        /// </summary>
        private string FileNameOnly(string fname)
        {
            clsLog.WriteLog("[Debug Prep] - FileNameOnly: Begin", 3, (int)LOG_EXTRA.DEBUG_GENERIC);
            try
            {
                FileInfo fi = new FileInfo(fname);
                return fi.Name;
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// Cuts the text at its last dot by scanning backwards from the end. The loop stops before
        /// index 0, so a leading dot is never treated as an extension. For example, "a.b.c" gives
        /// "a.b", ".profile" is returned unchanged, and text without a dot is returned whole.
        /// </summary>
        private string OnlyFileName(string fname)
        {
            clsLog.WriteLog("[Debug Prep] - OnlyFileName: Begin", 3, (int)LOG_EXTRA.DEBUG_GENERIC);
            try
            {
                // Find last occurrence of '.'
                string retStr = fname;
                string tempStr = retStr;
                int Count = Microsoft.VisualBasic.Strings.Len(tempStr);
                for (int i = Count; i > 1; i--)
                {
                    if (tempStr.Substring(i - 1, 1) == ".")
                    {
                        retStr = tempStr.Substring(0, i - 1);
                        break;
                    }
                }
                return retStr;
            }
            catch (Exception ex)
            {
                return "";
            }
        }
        /// <summary>
        /// Returns the containing directory passed through AppendBS, or "" when FileInfo rejects
        /// the input.
        /// </summary>
        private string GetFilePath(string strIn)
        {
            clsLog.WriteLog("[Debug Prep] - GetFilePath: Begin", 3, (int)LOG_EXTRA.DEBUG_GENERIC);
            try
            {
                
                FileInfo fi = new FileInfo(strIn);
                return AppendBS(fi.DirectoryName);
            }
            catch (Exception ex)
            {
                return ("");
            }
        }
        /// <summary>
        /// Returns the extension with its leading dot, such as ".txt", or "" when there is no
        /// extension or the path is invalid. CheckGlobalFilters relies on the dot in the "*.xx*"
        /// shape.
        /// </summary>
        private string FileExtOnly(string fname)
        {
            clsLog.WriteLog("[Debug Prep] - FileExtOnly: Begin", 3, (int)LOG_EXTRA.DEBUG_GENERIC);
            try
            {
                
                FileInfo fi = new FileInfo(fname);
                return fi.Extension;
            }
            catch (Exception ex)
            {
                return ("");
            }
        }
        /// <summary>
        /// Returns the extension without its dot by taking Mid from position 2, so ".txt" gives
        /// "txt". No extension gives "", because Mid past the end returns "".
        /// </summary>
        private string FileExtensionOnly(string fname)
        {
            clsLog.WriteLog("[Debug Prep] - FileExtensionOnly: Begin", 3, (int)LOG_EXTRA.DEBUG_GENERIC);
            try
            {
                FileInfo fi = new FileInfo(fname);
                return Microsoft.VisualBasic.Strings.Mid(fi.Extension, 2);
            }
            catch (Exception ex)
            {
                return ("");
            }
        }

        public static void CreateEmptyFile(string filename)
        {
            clsLog.WriteLog("[Debug Prep] - CreateEmptyFile: Begin", 3, (int)LOG_EXTRA.DEBUG_GENERIC);
            try
            {
                // File.Create truncates any existing file to zero bytes. Disposing the stream
                // right away releases the handle so later code can open the file. Failures are
                // swallowed, so callers must check whether the file exists.
                System.IO.File.Create(filename).Dispose();
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Records one item to be prepared. A cFile is built from the arguments and the same values
        /// are placed in three collections: lstcFile_List, preparationQueue (for the compress and
        /// encrypt stage) and arrCompItems. Errors are logged at level 0 and the item is then not
        /// added.
        /// </summary>
        protected void AddFilestoProcessedMDB(string fullname, string strStoreName, double size, int intEncryptMethod, long lschFilesToProcess, int iPatchType, string strSubFolder, double lngPathId, string lngPathName, string strPluginName, string strPorcessStage, long catid, bool split, bool IsOnlyEncryption,string BBOrigName,string FilenameForLog, string sOneDriveDownloadFileID, string sOneDriveDownloadFile)
        {
             try
            {
                
                #region FOR DEBUGGING PURPOSE
                clsLog.WriteLog("[Debug-Prep] Lib - AddFilestoProcessedMDB() fullname : " + fullname.ToString(), 3, (int)LOG_EXTRA.DEBUG_GENERIC);
                clsLog.WriteLog("[Debug-Prep] Lib - AddFilestoProcessedMDB() strStoreName : " + strStoreName.ToString(), 3, (int)LOG_EXTRA.DEBUG_GENERIC);
                clsLog.WriteLog("[Debug-Prep] Lib - AddFilestoProcessedMDB() size : " + size.ToString().ToString(), 3, (int)LOG_EXTRA.DEBUG_GENERIC);                
                clsLog.WriteLog("[Debug-Prep] Lib - AddFilestoProcessedMDB() strPluginName : " + strPluginName.ToString().ToString(), 3, (int)LOG_EXTRA.DEBUG_GENERIC);                
                clsLog.WriteLog("[Debug-Prep] Lib - AddFilestoProcessedMDB() strPorcessStage : " + strPorcessStage.ToString().ToString(), 3, (int)LOG_EXTRA.DEBUG_GENERIC);                
                #endregion

                cFile myFile = new cFile();                
                // A zero-size item is replaced by a fresh empty file in VssTempFolder, named with
                // the current tick count plus the original extension. If that placeholder cannot
                // be created, the original name is kept.
                if (size == 0)
                {
                    string sNewFile = string.Empty;
                    sNewFile = AppendBS(VssTempFolder) + DateAndTime.Now.Ticks + FileExtOnly(fullname);
                    clsLog.WriteLog("[Debug-Prep] Lib - AddFilestoProcessedMDB() sNewFile : " + sNewFile.ToString().ToString(), 3, (int)LOG_EXTRA.DEBUG_GENERIC);                
                    // The folder is created first because CreateEmptyFile swallows its own errors
                    // and would otherwise fail silently.
                    if(!Directory.Exists(AppendBS(VssTempFolder)))
                    {
                        Directory.CreateDirectory(AppendBS(VssTempFolder));
                    }
                    CreateEmptyFile(sNewFile);
                    if (System.IO.File.Exists(sNewFile))
                    {
                        myFile.OriginalName = sNewFile;
                    }
                    else
                    {
                        myFile.OriginalName = fullname;
                    }
                }
                else
                {
                    myFile.OriginalName = fullname;
                }
                myFile.ProcessStage = strPorcessStage;
                myFile.IsOnlyEncryption = IsOnlyEncryption;
                myFile.BBOrigName = BBOrigName;
                myFile.FilenameForLog = FilenameForLog;
                myFile.Split = split;
                myFile.CatID = catid;
                // EncryptedName and CompressedName are both set to the same store name.
                myFile.EncryptedName = strStoreName;
                myFile.CompressedName = strStoreName;
                myFile.OriginalSize = Convert.ToInt64(size.ToString());
                myFile.BackupStatus = 0;
                myFile.EncryptMethod = EncryptMethod;
                myFile.FileCount = lschFilesToProcess;
                myFile.PatchType = intPatchType;
                myFile.CompressComplete = false;
                myFile.SubFolder = strSubFolder;
                myFile.LongPathID = lngPathId;
                myFile.LongPathName = lngPathName;
                myFile.PluginName = strPluginName;
                myFile.OneDriveDownloadFileID = sOneDriveDownloadFileID;
                myFile.OneDriveDownloadFile = sOneDriveDownloadFile;

                // The final two constructor arguments, 0d and false, are fixed starting values for
                // this list entry.
                lstcFile_List.Add(new cFile_List(myFile.OriginalName, myFile.ProcessStage, myFile.IsOnlyEncryption, myFile.BBOrigName, myFile.FilenameForLog, myFile.Split, myFile.CatID,
                            myFile.EncryptedName, myFile.CompressedName, myFile.OriginalSize, myFile.BackupStatus, myFile.EncryptMethod, myFile.FileCount, myFile.PatchType, myFile.CompressComplete,
                            myFile.SubFolder, myFile.LongPathID, myFile.LongPathName, myFile.PluginName, myFile.OneDriveDownloadFileID, myFile.OneDriveDownloadFile, 0d, false));
                preparationQueue.Enqueue(
                        new StructCompressEncrypt()
                        {
                            OriginalName = myFile.OriginalName, ProcessStage = myFile.ProcessStage, IsOnlyEncryption = myFile.IsOnlyEncryption, BBOrigName = myFile.BBOrigName, FilenameForLog = myFile.FilenameForLog, Split = myFile.Split, CatID = myFile.CatID,
                            EncryptedName = myFile.EncryptedName, CompressedName = myFile.CompressedName, OriginalSize = myFile.OriginalSize, BackupStatus = myFile.BackupStatus, EncryptMethod = myFile.EncryptMethod, FileCount = myFile.FileCount, PatchType = myFile.PatchType, CompressComplete = myFile.CompressComplete,
                            SubFolder = myFile.SubFolder, LongPathID = myFile.LongPathID, LongPathName = myFile.LongPathName, PluginName = myFile.PluginName,
                            OneDriveDownloadFileID = myFile.OneDriveDownloadFileID, OneDriveDownloadFile = myFile.OneDriveDownloadFile
                        }
                );
                arrCompItems.Add(myFile);
                
                // On a resumed run that uses a SQL temp database, the progress baseline is seeded
                // once, while it is still zero or less, with the bytes already prepared.
                // ZipProgressEvent then adds new progress on top of that baseline.
                if(IsSQLTempDatabase && IsResumeLast && mlngBytesPrepared<=0)
                {
                    mlngBytesPrepared=lngBytesPrepared;
                }
                
            }
            catch (Exception ex)
             {
                 clsLog.WriteLog("[Debug-Prep] Lib - AddFilestoProcessedMDB Error = " + ex.ToString(), 0, (int)LOG_OPERATION_TYPE.BACKUP);
             }
        }  
        /// <summary>
        /// Turns a four-character string of '0' and '1' into transfer flags. Positions 0 to 3 set
        /// bIsServerTrans, bIsLocalTrans, bIsCloudTrans and bIsC2DTrans. The flags are only ever
        /// set to true here, never cleared. A string shorter than four characters throws at the
        /// indexing step, the exception is swallowed, and only the flags already set remain.
        /// </summary>
        private void getBackupLocation(string bLocationBits)
        {
            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
            {
                clsLog.WriteLog("[Debug-Prep] - getBackupLocation() - Begin", 0, (int)LOG_EXTRA.DEBUG_PREP);
                clsLog.WriteLog("[Debug-Prep] - getBackupLocation() - BackupLocation = " + bLocationBits.ToString(), 0, (int)LOG_EXTRA.DEBUG_PREP);                
            }

            try
            {
                string BackUpLocation = string.Empty;
                // The combination "1001" is rewritten as "0001", so only the C2D flag is set and
                // the server flag is not.
                if (bLocationBits.ToString() == "1001")
                {
                    BackUpLocation = "0001";
                }
                else
                {
                    BackUpLocation = bLocationBits.ToString();
                }

                char[] aChar = (BackUpLocation.ToCharArray());
                if (aChar[0].ToString() == "1")
                {
                    bIsServerTrans = true;
                }
                if (aChar[1].ToString() == "1")
                {
                    bIsLocalTrans = true;
                }
                if (aChar[2].ToString() == "1")
                {
                    bIsCloudTrans = true;
                }
                if (aChar[3].ToString() == "1")
                {
                    bIsC2DTrans = true;
                }
                
                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                {
                    clsLog.WriteLog("[Debug-Prep] - getBackupLocation() - bIsServerTrans= " + bIsServerTrans.ToString(), 0, (int)LOG_EXTRA.DEBUG_PREP);
                    clsLog.WriteLog("[Debug-Prep] - getBackupLocation() - bIsLocalTrans= " + bIsLocalTrans.ToString(), 0, (int)LOG_EXTRA.DEBUG_PREP);
                    clsLog.WriteLog("[Debug-Prep] - getBackupLocation() - bIsCloudTrans= " + bIsCloudTrans.ToString(), 0, (int)LOG_EXTRA.DEBUG_PREP);
                    clsLog.WriteLog("[Debug-Prep] - getBackupLocation() - bIsC2DTrans= " + bIsC2DTrans.ToString(), 0, (int)LOG_EXTRA.DEBUG_PREP);
                }
            }
            catch (Exception Ex)
            {

            }
        }

        /// <summary>
        /// Progress callback for compression. In single-processor mode it sets lngBytesPrepared to
        /// the baseline plus the bytes done in the current file; for example, a baseline of 1000
        /// with processedbytes 250 gives 1250. When Multiprocessor is true it returns without
        /// touching the counter.
        /// </summary>
        private void ZipProgressEvent(string fname, long processedbytes, long totalbytes)
        {
            clsLog.WriteLog("[Debug Prep] - ZipProgressEvent: Begin", 3, (int)LOG_EXTRA.DEBUG_PREP);
            clsLog.WriteLog("[Debug Prep] - ZipProgressEvent: filename = " + fname.ToString(), 3, (int)LOG_EXTRA.DEBUG_PREP);
            clsLog.WriteLog("[Debug Prep] - ZipProgressEvent: processedbytes = " + processedbytes.ToString(), 3, (int)LOG_EXTRA.DEBUG_PREP);
            clsLog.WriteLog("[Debug Prep] - ZipProgressEvent: totalbytes = " + totalbytes.ToString(), 3, (int)LOG_EXTRA.DEBUG_PREP);

            try
            {
                if (Multiprocessor)
                {
                    return;
                }
                lngBytesPrepared = mlngBytesPrepared + processedbytes;
            }
            catch (Exception ex)
            {
                
            }
        }
        #endregion
    }

}
