/*
 * Builds the coded file names used to store backed-up items, builds Xceed file filters from the
 * engine's skip, include, size and date settings, passes Xceed scan events on to the engine's own
 * events, and opens the temporary and main database connections. StoreNameCreate joins fixed-width
 * fields, using CalculateCRC for the checksum and BackupTypeDescription for the type letter.
 * GetFilters and GetFileFilters read the same m_bSkip*, size and date fields, which are set
 * through the accessor region or by callers. Both connection methods share one retry loop: a lock
 * message leads to a sleep and another pass, while other failures are logged and the method
 * returns without throwing. Both hand their connection strings to xzip, and the main connection
 * reads the registry only until it has built a string.
 */
using System;
using System.Collections;
using System.Linq;
using System.IO;
using Microsoft.Win32;
using System.Diagnostics;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using Microsoft.VisualBasic;
using Xceed.Compression;
using Xceed.Compression.Formats;
using Xceed.FileSystem;
using rbstam;
using solrivik;
using static ScanLibrary.clsLog;
using File = System.IO.File;

namespace ScanLibrary
{
    public partial class ScanEngine
    {
        public string StoreNameCreate(string strOrigName, string sExt, long lCount, int BackupType, int ResultCode, string PluginType, int LinkType, long lngSize)
        {
            clsLog.WriteLog("[Debug Prep] - StoreNameCreate: Begin", ProtocolLogTypes.FILELIST_LOG, LogLevels.INFO);
            string strExt, strRet, strCount, strDate, strNameOnly, strTypeCode, lngsize, strCRC;
            string strDisk;
            string strType, strPType, strLink;

            // The checksum of the original path fills the CRC field. A failed calculation returns
            // "" and a result of "0" is also possible; both are replaced with eight zeros so the
            // field is never empty or a single digit.
            strCRC = CalculateCRC(strOrigName);
            if (strCRC == "0")
            {
                strCRC = "00000000";
            }
            else if (strCRC == "")
            {
                strCRC = "00000000";
            }


            // intStoreNameChars, set through the StoreNameChars property, caps how much of the
            // original name starts the stored name. At zero or below the name part is dropped and
            // the stored name begins with the date stamp.
            if (intStoreNameChars > 0)
            {
                strNameOnly = FileNameOnly(strOrigName);

                // Names with Unicode characters first go through ReplacedUnicodeFilename and are
                // cut afterwards, so the cap counts the replaced text. Example: with a cap of 5
                // and a name of "My Report", Left keeps "My Re" and the space replacement gives
                // "My_Re".
                if (!clsgen.ContainsUnicodeCharacter(strNameOnly))
                {
                    if (Strings.Len(strNameOnly) > intStoreNameChars)
                    {
                        strNameOnly = Strings.Left(strNameOnly, intStoreNameChars);
                    }
                    strNameOnly = strNameOnly.Replace(" ", "_"); //XS-1565
                }
                else
                {
                    strNameOnly = clsgen.ReplacedUnicodeFilename(strNameOnly);

                    if (Strings.Len(strNameOnly) > intStoreNameChars)
                    {
                        strNameOnly = Strings.Left(strNameOnly, intStoreNameChars);
                    }

                    strNameOnly = strNameOnly.Replace(" ", "_"); //XS-1565
                }
            }
            else
            {
                strNameOnly = "";
            }
            strExt = sExt;
            DateTime dtNow = DateTime.Now;
            // The stamp is twelve digits: yyyyMMdd followed by the hour and minute as hhmm.
            strDate = dtNow.ToString("yyyyMMdd") + dtNow.ToString("hhmm");
            // Count and size are zero-padded to 7 and 12 digits, so 42 becomes "0000042" and 1536
            // bytes becomes "000000001536". Values longer than the pattern are not cut, so the
            // stored name grows.
            strCount = lCount.ToString("0000000");
            lngsize = lngSize.ToString("000000000000");
            // The drive letter is stored as its character code, not as the letter. "c:" becomes
            // "C", then 67, so the field is "67"; a path without a drive gives its first character's code.
            strDisk = Convert.ToString(Strings.Asc(strOrigName.ToUpper()));
            // The type letter comes from the description text, so renaming a description in
            // BackupTypeDescription changes every stored name built afterwards.
            strType = BackupTypeDescription(BackupType);
            strTypeCode = "";
            // Only DrateRel takes its code from ResultCode: 0 gives F, 1 gives B and 2 gives P.
            // Any other ResultCode leaves the type code empty, so the stored name is one character
            // shorter.
            if (strType == "DrateRel")
            {
                if (ResultCode == 0)
                {
                    strTypeCode = "F";
                }
                if (ResultCode == 1)
                {
                    strTypeCode = "B";
                }
                if (ResultCode == 2)
                {
                    strTypeCode = "P";
                }
            }
            else
            {
                //--set only first char of strType so it will be F/I/D
                strTypeCode = Strings.Left(strType, 1);
            }

            strPType = "";
            // Each plugin name maps to one letter. Both Exchange VSS and Exchange database-level
            // share "C", and any name not listed, including null, falls to "N".
            switch (PluginType)
            {
                case "System State":
                    strPType = "S";
                    break;
                case "Active Directory":
                    strPType = "A";
                    break;
                case "SQL Server":
                    strPType = "Q";
                    break;
                case "Exchange Server":
                    strPType = "X";
                    break;
                case "SharePoint":
                    strPType = "P";
                    break;
                case "Exchange Server(VSS)":
                    strPType = "C";
                    break;
                case "Exchange Server-Database Level":
                    strPType = "C";
                    break;
                case "Active Directory(VSS)":
                    strPType = "D";
                    break;
                case "Outlook":
                    strPType = "O";
                    break;
                default:
                    strPType = "N";
                    break;
            }
            // Link types 0, 1 and 2 give N, F and D. Any other value leaves this field empty and
            // the stored name one character shorter.
            strLink = "";
            if (LinkType == 0)
            {
                strLink = "N";
            }
            if (LinkType == 1)
            {
                strLink = "F";
            }
            if (LinkType == 2)
            {
                strLink = "D";
            }
            // The underscore separator is added only when a name part exists, so a StoreNameChars
            // of zero yields no leading underscore.
            if (strNameOnly != "")
            {
                strNameOnly = strNameOnly + "_";
            }

            // Order: name_, date stamp, ".", CRC, size, count, drive code, type letter, plugin
            // letter, link letter, last three characters of the extension, ".rbx". Example: CRC
            // eight zeros, size 1536, count 42, drive C, Full, unknown plugin, link 0 and
            // extension "docx" give "<name_><stamp>.00000000000000001536000004267FNNocx.rbx".
            // Extensions under three characters are used whole.
            strRet = strNameOnly + strDate + "." + strCRC + lngsize + strCount + strDisk + strTypeCode + strPType + strLink + Strings.Right(strExt, 3) + ".rbx";
            return strRet;

        }

        /// <summary>
        /// Adds a trailing backslash only when one is missing. "C:\Data" becomes "C:\Data\",
        /// "C:\Data\" is returned unchanged, and "" becomes "\". A null argument throws on
        /// EndsWith.
        /// </summary>
        public static string AppendBS(string strA)
        {
            string strRet;

            if (strA.EndsWith(@"\"))
            {
                strRet = strA;
            }
            else
            {
                strRet = strA + @"\";
            }

            return strRet;
        }

        /// <summary>
        /// Maps the numeric backup type to its name. StoreNameCreate depends on the first letter of
        /// each name and on the exact text "DrateRel". Unknown codes return "".
        /// </summary>
        public string BackupTypeDescription(int intType)
        {
            // The checks are independent equality tests, so their order does not affect the
            // result.
            if (intType == 3)
            {
                return "Full";
            }
            else if (intType == 1)
            {
                return "Incremental";
            }
            else if (intType == 4)
            {
                return "DrateRel";
            }
            else if (intType == 2)
            {
                return "Differential";
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Deletes a file, then deletes its folder if the folder holds no files. Each step has its
        /// own try block, so a failed file delete still lets the folder step run. Every failure is
        /// only logged and nothing reaches the caller.
        /// </summary>
        private void DelFileAndFolder(string strFile)
        {
            try
            {
                // Tracing is written only when strNpLog is "True" or "Prep".
                if ((strNpLog == "True") || (strNpLog == "Prep"))
                {
                    clsLog.WriteLog("Calling DelFileAndFolder().", ProtocolLogTypes.PROTOCOL_LOG, LogLevels.INFO);
                    clsLog.WriteLog("DelFileAndFolder(). --> strFile : " + strFile, ProtocolLogTypes.PROTOCOL_LOG, LogLevels.INFO);
                }

                //--Delete File if Exists.
                try
                {
                    FileInfo fi = new FileInfo(strFile);
                    if (fi.Exists == true)
                        fi.Delete();
                }
                catch (Exception file_ex)
                {
                    clsLog.WriteLog("Excp(DelFileAndFolder()). File Ex : " + file_ex.Message.ToString(), ProtocolLogTypes.PROTOCOL_LOG, LogLevels.INFO);
                }

                //--Delete Folder if Empty and Exists.
                string directory_path = GetFilePath(strFile);

                try
                {
                    DirectoryInfo fd = new DirectoryInfo(directory_path);
                    if (fd.Exists == true && fd.GetFiles().Length == 0)
                        fd.Delete();
                }
                catch (Exception folder_ex)
                {
                    clsLog.WriteLog("Excp(DelFileAndFolder()). Folder Ex : " + folder_ex.Message.ToString(), ProtocolLogTypes.PROTOCOL_LOG, LogLevels.INFO);
                }
            }
            catch (Exception ex)
            {
                clsLog.WriteLog("Excp(DelFileAndFolder()). Ex -- " + ex.Message.ToString(), ProtocolLogTypes.PROTOCOL_LOG, LogLevels.INFO);
            }
        }

        private void DelFileAndFolder_OLD(string strFile)
        {
            try
            {
                FileInfo fi = new FileInfo(strFile);
                if (fi.Exists == true)
                    fi.Delete();
                DirectoryInfo fd = new DirectoryInfo(GetFilePath(strFile));
                if (fd.GetFiles().Length == 0)
                    fd.Delete();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Creates a new rbstam.rbmiscClass on each call and passes the path by ref. Any exception
        /// is logged and turned into "", which StoreNameCreate replaces with eight zeros.
        /// </summary>
        public string CalculateCRC(string strFilename)
        {
            string strRet;
            try
            {
                rbstam.rbmiscClass cls = new rbstam.rbmiscClass();
                strRet = cls.CalculateCRC(ref strFilename);
            }
            catch (Exception ex)
            {
                clsLog.WriteLog("Excp(CalculateCRC()): " + ex.Message, ProtocolLogTypes.PROTOCOL_LOG, LogLevels.ERROR);
                strRet = "";
            }

            return strRet;
        }

        /// <summary>
        /// Builds positive filters that match the configured names and attributes. Unlike
        /// GetFilters, nothing is wrapped in NotFilter and the include list is not used. There is
        /// no catch, so exceptions reach the caller. Entries fill the array of 10 in order, and the
        /// non-null ones are copied into an array sized by intCount.
        /// </summary>
        public Filter[] GetFileFilters(string strExclude)
        {
            Filter[] filters = new Filter[10];
            Filter[] out_filter;

            int intCount = 0;

            // The engine-wide exclude list uses FilterScope.AllFolders, while the strExclude
            // argument uses FilterScope.Folder.
            if (m_sASExcludeList != "")
            {
                filters.SetValue(new NameFilter(m_sASExcludeList, FilterScope.AllFolders), intCount);
                intCount = intCount + 1;
            }
            if (strExclude != "")
            {
                filters.SetValue(new NameFilter(strExclude, FilterScope.Folder), intCount);
                intCount = intCount + 1;
            }
            if (this.m_bSkipHidden == true)
            {
                filters.SetValue(new AttributeFilter(FileAttributes.Hidden, FilterScope.AllFolders), intCount);
                intCount = intCount + 1;
            }
            if (this.m_bSkipReadOnly == true)
            {
                filters.SetValue(new AttributeFilter(FileAttributes.ReadOnly, FilterScope.AllFolders), intCount);
                intCount = intCount + 1;
            }
            if (this.m_bSkipSystem == true)
            {
                filters.SetValue(new AttributeFilter(FileAttributes.System, FilterScope.AllFolders), intCount);
                intCount = intCount + 1;
            }
            if (this.m_bSkipTemp == true)
            {
                filters.SetValue(new AttributeFilter(FileAttributes.Temporary, FilterScope.AllFolders), intCount);
                intCount = intCount + 1;
            }
            if (this.m_bSkipReparsePointFiles == true)
            {
                filters.SetValue(new AttributeFilter(FileAttributes.ReparsePoint, FilterScope.AllFolders), intCount);
                intCount = intCount + 1;
            }

            if (this.m_bSizeFilter == true)
            {
                filters.SetValue(new SizeFilter(this.m_MinFileSize, this.m_MaxFileSize), intCount);
                intCount = intCount + 1;
            }

            if (this.m_bDateFilter == true)
            {
                filters.SetValue(new DateTimeFilter(this.m_MinDate, this.m_MaxDate, DateTimeFilter.ApplicableDateTime.AnyOfTheDates, FilterScope.AllFolders), intCount);
                intCount = intCount + 1;
            }
            // At most nine settings can add an entry here, so the array of 10 has room. The copy
            // keeps the order in which the settings were checked.
            out_filter = new Filter[intCount];
            int ct = 0;
            foreach (Filter f in filters)
            {
                if (f != null)
                {
                    out_filter.SetValue(f, ct);
                    ct = ct + 1;
                }
            }

            return Filter.GetFiltersFromParams(out_filter);
        }

        /// <summary>
        /// Excluded names and skipped attributes are each wrapped in NotFilter so matching items
        /// are left out. The include list, size range and date range stay positive filters. All ten
        /// settings can be active together, which fills the array of 10 exactly. On any exception
        /// the error is logged and null is returned, so callers must handle a null result.
        /// </summary>
        public Filter[] GetFilters(string strExclude)
        {
            clsLog.WriteLog("[Debug Prep] - GetFilters: Begin", ProtocolLogTypes.FILELIST_LOG, LogLevels.INFO);
            try
            {
                Filter[] filters = new Filter[10];
                Filter[] out_filter;

                int intCount = 0;


                if (m_sASExcludeList != "")
                {
                    filters.SetValue(new NotFilter(new NameFilter(this.m_sASExcludeList, Xceed.FileSystem.FilterScope.AllFolders)), intCount);
                    intCount = intCount + 1;
                }
                if (m_sASIncludeList != "")
                {
                    filters.SetValue(new NameFilter(m_sASIncludeList, FilterScope.AllFolders), intCount);
                    intCount = intCount + 1;
                }
                if (strExclude != "")
                {
                    filters.SetValue(new NotFilter(new NameFilter(strExclude, FilterScope.Folder)), intCount);
                    intCount = intCount + 1;
                }
                if (this.m_bSkipHidden == true)
                {
                    filters.SetValue(new NotFilter(new AttributeFilter(FileAttributes.Hidden, FilterScope.AllFolders)), intCount);
                    intCount = intCount + 1;
                }
                if (this.m_bSkipReadOnly == true)
                {
                    filters.SetValue(new NotFilter(new AttributeFilter(FileAttributes.ReadOnly, FilterScope.AllFolders)), intCount);
                    intCount = intCount + 1;
                }
                if (this.m_bSkipSystem == true)
                {
                    filters.SetValue(new NotFilter(new AttributeFilter(FileAttributes.System, FilterScope.AllFolders)), intCount);
                    intCount = intCount + 1;
                }
                if (this.m_bSkipTemp == true)
                {
                    filters.SetValue(new NotFilter(new AttributeFilter(FileAttributes.Temporary, FilterScope.AllFolders)), intCount);
                    intCount = intCount + 1;
                }
                if (this.m_bSkipReparsePointFiles == true)
                {
                    filters.SetValue(new NotFilter(new AttributeFilter(FileAttributes.ReparsePoint, FilterScope.AllFolders)), intCount);
                    intCount = intCount + 1;
                }
                if (this.m_bSizeFilter == true)
                {
                    filters.SetValue(new SizeFilter(this.m_MinFileSize, this.m_MaxFileSize), intCount);
                    intCount = intCount + 1;
                }

                if (this.m_bDateFilter == true)
                {
                    filters.SetValue(new DateTimeFilter(this.m_MinDate, this.m_MaxDate, DateTimeFilter.ApplicableDateTime.AnyOfTheDates, FilterScope.AllFolders), intCount);
                    intCount = intCount + 1;
                }

                out_filter = new Filter[intCount];
                int ct = 0;
                foreach (Filter f in filters)
                {
                    if (f != null)
                    {
                        out_filter.SetValue(f, ct);
                        ct = ct + 1;
                    }
                }
                return Filter.GetFiltersFromParams(out_filter);
            }
            catch (Exception ex)
            {
                clsLog.WriteLog("Excp(GetFilters()): " + ex.Message, ProtocolLogTypes.PROTOCOL_LOG, LogLevels.ERROR);
                return null;
            }
        }

        /// <summary>
        /// Passes the item's name, full hosted name and three timestamps on to FileSelectedEvent.
        /// With no subscriber the event is ignored. The byte progression handler below sends the
        /// same data, so a subscriber wired to both can receive one item more than once.
        /// </summary>
        public void fileEvents_ItemProgression(object sender, ItemProgressionEventArgs e)
        {
            if (FileSelectedEvent != null)
            {
                FileSelectedEvent(e.CurrentItem.Name, e.CurrentItem.HostedFullName, e.CurrentItem.LastWriteDateTime, e.CurrentItem.LastAccessDateTime, e.CurrentItem.CreationDateTime);
            }
        }

        public void fileEvents_ByteProgression(object sender, ByteProgressionEventArgs e)
        {
            if (FileSelectedEvent != null)
            {
                FileSelectedEvent(e.CurrentItem.Name, e.CurrentItem.HostedFullName, e.CurrentItem.LastWriteDateTime, e.CurrentItem.LastAccessDateTime, e.CurrentItem.CreationDateTime);
            }
        }

        /// <summary>
        /// Item errors go to FException with the timestamps as strings and the text from
        /// Exception.ToString(), which includes the stack trace.
        /// </summary>
        public void fileEvents_ItemException(object sender, ItemExceptionEventArgs e)
        {
            if (FException != null)
            {
                FException(e.CurrentItem.Name, e.CurrentItem.HostedFullName, e.CurrentItem.LastWriteDateTime.ToString(), e.CurrentItem.LastAccessDateTime.ToString(), e.CurrentItem.CreationDateTime.ToString(), e.Exception.ToString());
            }

        }

        /// <summary>
        /// Each folder the scan enters is reported to FScan by its name and hosted full name.
        /// </summary>
        public void fileEvents_ScanningFolder(object sender, ScanningFolderEventArgs e)
        {
            if (FScan != null)
            {
                FScan(e.CurrentItem.Name, e.CurrentItem.HostedFullName);
            }
        }

        /// <summary>
        /// Only PathTooLongException is handled: the message is logged twice, at WARNING and at
        /// INFO level, and the item is skipped so the scan goes on. For any other path exception
        /// e.Action is left unchanged.
        /// </summary>
        public void fileEvents_PathException(object sender, PathExceptionEventArgs e)
        {
            if (e.Exception is PathTooLongException)
            {
                clsLog.WriteLog("Scan Warning: (non-fatal advisory) '" + e.Path.ToString() + "' (328) A file was skipped because its resulting filename on disk would exceed 260 characters.", ProtocolLogTypes.PROTOCOL_LOG, LogLevels.WARNING);
                clsLog.WriteLog("Scan Warning: (non-fatal advisory) '" + e.Path.ToString() + "' (328) A file was skipped because its resulting filename on disk would exceed 260 characters.", ProtocolLogTypes.PROTOCOL_LOG, LogLevels.INFO);
                e.Action = ItemExceptionAction.Skip;
            }
        }

        /// <summary>
        /// Turns the absolute exclude paths that begin with selectFolder into a pipe-separated list
        /// of name patterns. A trailing "\*" is removed first. Example: selectFolder "C:\Data" with
        /// "C:\Data\Temp\*", "C:\Data\Logs" and "D:\Other" gives "Temp*|Logs*". The test is a
        /// case-sensitive text prefix check. An empty list returns "", and a non-string element
        /// throws in the foreach.
        /// </summary>
        public string getCurrentExcludeList(string selectFolder, ArrayList excludeList)
        {
            clsLog.WriteLog("[Debug Prep] - getCurrentExcludeList: Begin", ProtocolLogTypes.PROTOCOL_LOG, LogLevels.INFO);
            string currentExcludeList = string.Empty;

            foreach (string excludePath in excludeList)
            {
                string itemPath = excludePath;
                if (Strings.Right(itemPath, 2) == "\\*")
                    itemPath = Strings.Left(excludePath, itemPath.Length - 2);
                if (itemPath.StartsWith(selectFolder))
                    currentExcludeList += (currentExcludeList == string.Empty ? Path.GetFileName(itemPath) + "*" : "|" + Path.GetFileName(itemPath) + "*");
            }
            return currentExcludeList;
        }

        #region Variables and Accessors

        /// <summary>
        /// Each accessor reads or writes its backing field directly, with no checks or side
        /// effects.
        /// </summary>
        public long SetID
        {
            get
            {
                return lngSetID;
            }
            set
            {
                lngSetID = value;
            }
        }

        public string Extension
        {
            get
            {
                return strExtension;
            }
            set
            {
                strExtension = value;
            }
        }

        public string DBError
        {
            get
            {
                return strDBError;
            }
            set
            {
                strDBError = value;
            }
        }

        public string SecureKey
        {
            get
            {
                return strSecureKey;
            }
            set
            {
                strSecureKey = value;
            }
        }

        public int EncryptMethod
        {
            get
            {
                return intEncryptMethod;
            }
            set
            {
                intEncryptMethod = value;
            }
        }

        public string StoreName
        {
            get
            {
                return strStorename;
            }
            set
            {
                strStorename = value;
            }
        }

        public string PluginName
        {
            get
            {
                return strPluginName;
            }
            set
            {
                strPluginName = value;
            }
        }

        public string DepFolder
        {
            get
            {
                return strDepFolder;
            }
            set
            {
                strDepFolder = value;
            }
        }

        public string BackupStamp
        {
            get
            {
                return strBackupStamp;
            }
            set
            {
                strBackupStamp = value;
            }
        }

        public string BasePatchName
        {
            get
            {
                return strBasePatchName;
            }
            set
            {
                strBasePatchName = value;
            }
        }

        public long PatchCount
        {
            get
            {
                return lngPatchCount;
            }
            set
            {
                lngPatchCount = value;
            }
        }

        public long BaseRes
        {
            get
            {
                return lngBaseRes;
            }
            set
            {
                lngBaseRes = value;
            }
        }

        public long PatchResult
        {
            get
            {
                return lngPatchResult;
            }
            set
            {
                lngPatchResult = value;
            }
        }

        public string PatchName
        {
            get
            {
                return strPatchName;
            }
            set
            {
                strPatchName = value;
            }
        }

        public string FullPFolder
        {
            get
            {
                return strFullPFolder;
            }
            set
            {
                strFullPFolder = value;
            }
        }

        public long schFilesToProcess
        {
            get
            {
                return lngschFilesToProcess;
            }
            set
            {
                lngschFilesToProcess = value;
            }
        }

        public bool IsStartScan
        {
            get
            {
                return bIsStartScan;
            }
            set
            {
                bIsStartScan = value;
            }
        }

        public int schType
        {
            get
            {
                return intschType;
            }
            set
            {
                intschType = value;
            }
        }

        /// <summary>
        /// Inside StoreNameCreate the parameter of the same name hides this property, so the value
        /// stored here reaches a stored name only if a caller passes it in.
        /// </summary>
        public int LinkType
        {
            get
            {
                return intLinkType;
            }
            set
            {
                intLinkType = value;
            }
        }

        /// <summary>
        /// StoreNameCreate reads this value. Zero or less drops the name part; a positive value
        /// caps the name part at that many characters.
        /// </summary>
        public int StoreNameChars
        {
            get
            {
                return intStoreNameChars;
            }
            set
            {
                intStoreNameChars = value;
            }
        }

        public int PatchType
        {
            get
            {
                return intPatchType;
            }
            set
            {
                intPatchType = value;
            }
        }

        public string TargetFile
        {
            get
            {
                return strTargetFile;
            }
            set
            {
                strTargetFile = value;
            }
        }

        public long FilesSelected
        {
            get
            {
                return mlngFilesSelected;
            }
            set
            {
                mlngFilesSelected = value;
            }
        }

        public long BytesSelected
        {
            get
            {
                return mlngBytesSelected;
            }
            set
            {
                mlngBytesSelected = value;
            }
        }

        public long FullSize
        {
            get
            {
                return mfullsize;
            }
            set
            {
                mfullsize = value;
            }
        }

        public long FullCount
        {
            get
            {
                return mlngFullCount;
            }
            set
            {
                mlngFullCount = value;
            }
        }

        public string TempPathLocation
        {
            get
            {
                return TempPath;
            }
            set
            {
                TempPath = value;
            }
        }

        public string DrateRelTemp
        {
            get { return DrateRelRefPath; }
            set { DrateRelRefPath = value; }
        }

        public string TempPathLocation_C2D
        {
            get
            {
                return TempPath_C2D;
            }
            set
            {
                TempPath_C2D = value;
            }
        }

        public bool CatalogTemp
        {
            get
            {
                return bCatalogTemp;
            }
            set
            {
                bCatalogTemp = value;
            }
        }

        public string PrepSubFolder
        {
            get
            {
                return sPrepSubFolder;
            }
            set
            {
                sPrepSubFolder = value;
            }
        }

        public string TempLocation_C2D
        {
            get
            {
                return Temp_C2D;
            }
            set
            {
                Temp_C2D = value;
            }
        }

        public string UnsecureKey
        {
            get
            {
                return mUnsecurekey;
            }
            set
            {
                mUnsecurekey = value;
            }
        }


        public string Comment
        {
            get
            {
                return strComment;
            }
            set
            {
                strComment = value;
            }
        }

        public string HexKey
        {
            get
            {
                return strHexKey;
            }
            set
            {
                strHexKey = value;
            }
        }

        public long NumOfPatches
        {
            get
            {
                return mlngNumOfPatches;
            }
            set
            {
                mlngNumOfPatches = value;
            }
        }

        public long ThresholdSize
        {
            get
            {
                return mlngThresholdSize;
            }
            set
            {
                mlngThresholdSize = value;
            }
        }

        public long FilesPrepared
        {
            get
            {
                return mlngFilesPrepared;
            }
            set
            {
                mlngFilesPrepared = value;
            }
        }


        #endregion

        // Initiate_TempDB_Connection-------Start
        public void Initiate_TempDB_Connection()
        {
            // i counts retries after the "placed in a state by user" message. Each retry sleeps
            // MDB_DELAY and re-enters the loop, up to MDB_RETRY_COUNT times, and after that the
            // error is logged. Every other outcome reaches the break, so the loop runs once when
            // nothing is locked. The Begin trace is logged again on each pass.
            int i = 0;
            while (true)
            {
                //---Temp DB Connection is used for Temp DB Operations.
                if (strNpLog == "Prep-DB" || strNpLog == "PrepP" || strNpLog == "True")
                    clsLog.WriteLog("[Debug-Prep] - Initiate_TempDB_Connection: Begin", ProtocolLogTypes.PROTOCOL_LOG, LogLevels.INFO);
                try
                {
                    // IsSQLTempDatabase selects SQL Server for temporary data. Otherwise a Jet
                    // .mdb file is opened, built from sdbPath_MDB and sdbName_MDB.
                    if (IsSQLTempDatabase)
                    {
                        // Integrated security is the default. The uid/pwd form replaces it only
                        // when both sDBUser and sDBPass are non-empty, so a user with no password
                        // still connects through SSPI.
                        _ConnString = "Server=" + sDBServer + ";Integrated security=SSPI;database=" + this.SqlTempDatabaseName + Conn_Timeout;

                        if (((sDBUser != null) && (sDBUser != "")) && ((sDBPass != null) && (sDBPass != "")))
                        {
                            _ConnString = "Server=" + sDBServer + ";database=" + this.SqlTempDatabaseName + ";uid=" + sDBUser + ";pwd=" + sDBPass + ";Trusted_Connection=False" + Conn_Timeout;
                        }

                        if (strNpLog == "Prep-DB" || strNpLog == "PrepP" || strNpLog == "True")
                            clsLog.WriteLog("[Debug-Prep] - Initiate_TempDB_Connection: _ConnString = " + HidePassword(_ConnString.ToString()), ProtocolLogTypes.PROTOCOL_LOG, LogLevels.INFO);

                        // A new connection object is created on each call, so the State check only
                        // guards Open on that new object.
                        sqlDB = new SqlConnection(_ConnString);

                        if ((sqlDB.State != System.Data.ConnectionState.Open))
                        {
                            sqlDB.Open();
                        }

                        // The active string is recorded only after Open succeeds, because an Open
                        // failure jumps to the outer catch.
                        sActiveSQLTempDBConnString = _ConnString;


                    }
                    else
                    {
                        _DBFullPath = AppendBS(sdbPath_MDB) + sdbName_MDB;

                        _ConnString = "Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + _DBFullPath + "; Mode=16";

                        if (strNpLog == "Prep-DB" || strNpLog == "PrepP" || strNpLog == "True")
                            clsLog.WriteLog("[Debug-Prep] - Initiate_TempDB_Connection: _ConnString = " + HidePassword(_ConnString.ToString()), ProtocolLogTypes.PROTOCOL_LOG, LogLevels.INFO);

                        // Jet open errors are handled here instead of in the outer catch. After a
                        // logged failure the code still falls through and passes _ConnString to
                        // xzip.
                        try
                        {
                            oleDB = new OleDbConnection(_ConnString);

                            if ((oleDB.State != System.Data.ConnectionState.Open))
                            {
                                oleDB.Open();
                            }

                        }
                        catch (System.Exception ex)
                        {
                            // Errors are told apart by matching the lower-cased message text, so
                            // this depends on the provider's wording.
                            if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                            {
                                if (i < MDB_RETRY_COUNT)
                                {
                                    System.Threading.Thread.Sleep(MDB_DELAY);
                                    i = i + 1;
                                    continue;
                                }
                                else
                                    clsLog.WriteLog("Excp(Initiate_TempDB_Connection(DB)) - " + ex.ToString(), ProtocolLogTypes.PROTOCOL_LOG, LogLevels.ERROR);
                            }
                            else
                            {
                                // These three messages are also kept in sPrep_DBError and written
                                // to the session info through WriteBackupErrorinSessioninfo. Every
                                // error that is not retried is logged either way.
                                if ((ex.Message.ToString().ToLower().Contains("system resource exceeded")) ||
                                     (ex.Message.ToString().ToLower().Contains("unspecified error")) ||
                                     (ex.Message.ToString().ToLower().Contains("could not update; currently locked")))
                                {
                                    sPrep_DBError = ex.Message.ToString();

                                    WriteBackupErrorinSessioninfo(sPrep_DBError);
                                }

                                clsLog.WriteLog("Excp(Initiate_TempDB_Connection(1)) Ex: " + ex.Message.ToString(), ProtocolLogTypes.PROTOCOL_LOG, LogLevels.ERROR);
                            }
                        }

                    }

                    xzip.TempDBConnectionString = _ConnString;

                }
                catch (System.Exception ex)
                {
                    // The outer catch applies the same retry and recording rules to errors from
                    // the SQL Server branch, such as a failed SqlConnection.Open. In that case
                    // xzip.TempDBConnectionString is not set.
                    if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                    {
                        if (i < MDB_RETRY_COUNT)
                        {
                            System.Threading.Thread.Sleep(MDB_DELAY);
                            i = i + 1;
                            continue;
                        }
                        else
                            clsLog.WriteLog("Excp(Initiate_TempDB_Connection(DB)) - " + ex.ToString(), ProtocolLogTypes.PROTOCOL_LOG, LogLevels.ERROR);
                    }
                    else
                    {
                        if ((ex.Message.ToString().ToLower().Contains("system resource exceeded")) ||
                            (ex.Message.ToString().ToLower().Contains("unspecified error")) ||
                            (ex.Message.ToString().ToLower().Contains("could not update; currently locked")))
                        {
                            sPrep_DBError = ex.Message.ToString();

                            WriteBackupErrorinSessioninfo(sPrep_DBError);
                        }

                        clsLog.WriteLog("Excp(Initiate_TempDB_Connection(2)) Ex: " + ex.Message, ProtocolLogTypes.PROTOCOL_LOG, LogLevels.ERROR);
                    }
                }
                break;
            }
        }

        // Initiate_MainDB_Connection-------Start
        public void Initiate_MainDB_Connection()
        {
            if (strNpLog == "Prep-DB" || strNpLog == "PrepP" || strNpLog == "True")
                clsLog.WriteLog("[Debug Prep] - Initiate_MainDB_Connection: Begin", ProtocolLogTypes.PROTOCOL_LOG, LogLevels.INFO);
            // Uses the same retry loop as the temporary connection: only the lock message leads to
            // another pass.
            int i = 0;
            while (true)
            {

                try
                {
                    //--Get DB Connection Values only at first time
                    if (_ConnString_MainDB == null)
                    {
                        RegistryKey reg = null;
                        // The settings key is tried in the native registry view first, then under
                        // Wow6432Node, where 32-bit applications on 64-bit Windows keep their
                        // keys. If both are missing, reg stays null and GetValue below throws. The
                        // outer catch logs that without retrying, and _ConnString_MainDB stays
                        // null, so the next call reads the registry again.
                        reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Quantum Tech, Inc.\Remote Backup\Settings", true);
                        if (reg == null)
                        {
                            reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Quantum Tech, Inc.\Remote Backup\Settings", true);
                        }
                        // backup.mdb is appended to the ClientDB folder. A missing value converts
                        // to "", so the path becomes "\backup.mdb".
                        _DBPath = AppendBS(Convert.ToString(reg.GetValue("ClientDB"))) + "backup.mdb";
                        if (_DBPath == null)
                        {
                            _DBPath = "C:\\Program Files\\Remote Backup\\backup.mdb";
                        }


                        try
                        {
                            // Convert.ToInt32 turns a missing DBType value into 0, which selects
                            // Jet. A value that cannot be converted also falls back to 0 through
                            // the catch.
                            intDBType = Convert.ToInt32(reg.GetValue("DBType"));
                        }
                        catch
                        {
                            intDBType = 0;
                        }
                        try
                        {
                            // The four values are read in order. ToString on a missing value
                            // throws, and the empty catch leaves that field and the later ones
                            // holding whatever they had before.
                            sDBDatabase = reg.GetValue("DBName").ToString();
                            sDBServer = reg.GetValue("DBServer").ToString();
                            sDBUser = reg.GetValue("DBUser").ToString();
                            sDBPass = reg.GetValue("DBPass").ToString();
                        }
                        catch
                        {

                        }

                        // Type 0 uses the Jet .mdb at _DBPath and type 1 uses SQL Server. Any
                        // other value builds no string, so _ConnString_MainDB stays null and the
                        // registry is read again on the next call.
                        if (intDBType == 0)
                        {
                            _ConnString_MainDB = "Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + _DBPath + "; Mode=16";
                        }
                        else if (intDBType == 1)
                        {
                            if (sDBUser == null || sDBUser == "")
                            {
                                _ConnString_MainDB = "Provider=SQLOLEDB;Data Source=" + sDBServer + ";Initial Catalog=" + sDBDatabase + ";Integrated Security=SSPI;";
                            }
                            else
                            {
                                _ConnString_MainDB = "Provider=SQLOLEDB;Data Source=" + sDBServer + ";Initial Catalog=" + sDBDatabase + ";uid=" + sDBUser + ";pwd=" + sDBPass + ";";
                            }

                            // The SqlConnection opened below gets this Server=/database= form.
                            // uid/pwd replaces SSPI only when both user and password are
                            // non-empty, the same rule as the temporary connection.
                            _ConnString_MainDB = "Server=" + sDBServer + ";Integrated security=SSPI;database=" + sDBDatabase + Conn_Timeout;

                            if (((sDBUser != null) && (sDBUser != "")) && ((sDBPass != null) && (sDBPass != "")))
                            {
                                _ConnString_MainDB = "Server=" + sDBServer + ";database=" + sDBDatabase + ";uid=" + sDBUser + ";pwd=" + sDBPass + ";Trusted_Connection=False" + Conn_Timeout;
                            }
                        }

                        if (strNpLog == "Prep-DB" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("[Debug Prep] - Initiate_MainDB_Connection: intDBType = " + intDBType.ToString(), ProtocolLogTypes.PROTOCOL_LOG, LogLevels.INFO);
                            clsLog.WriteLog("[Debug Prep] - Initiate_MainDB_Connection: _ConnString_MainDB = " + HidePassword(_ConnString_MainDB.ToString()), ProtocolLogTypes.PROTOCOL_LOG, LogLevels.INFO);
                        }

                    }

                    // Only the Jet path has its own catch. After a Jet failure the code still
                    // hands the settings to xzip, while a SQL Server open failure goes to the
                    // outer catch and skips those assignments.
                    if (intDBType == 0)
                    {
                        try
                        {
                            oleDB_Main = new OleDbConnection(_ConnString_MainDB);

                            if ((oleDB_Main.State != System.Data.ConnectionState.Open))
                            {
                                oleDB_Main.Open();
                            }
                        }
                        catch (System.Exception ex)
                        {
                            if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                            {
                                if (i < MDB_RETRY_COUNT)
                                {
                                    System.Threading.Thread.Sleep(MDB_DELAY);
                                    i = i + 1;
                                    continue;
                                }
                                else
                                    clsLog.WriteLog("Excp(Initiate_MainDB_Connection(DB)) Ex: " + ex.Message.ToString(), ProtocolLogTypes.PROTOCOL_LOG, LogLevels.ERROR);
                            }
                            else
                            {
                                if ((ex.Message.ToString().ToLower().Contains("system resource exceeded")) ||
                                    (ex.Message.ToString().ToLower().Contains("unspecified error")) ||
                                    (ex.Message.ToString().ToLower().Contains("could not update; currently locked")))
                                {
                                    sPrep_DBError = ex.Message.ToString();

                                    WriteBackupErrorinSessioninfo(sPrep_DBError);
                                }

                                clsLog.WriteLog("Excp(Initiate_MainDB_Connection(1)) Ex: " + ex.Message.ToString(), ProtocolLogTypes.PROTOCOL_LOG, LogLevels.ERROR);
                            }
                        }
                    }

                    if (intDBType == 1)
                    {
                        sqlDB_Main = new SqlConnection(_ConnString_MainDB);

                        if ((sqlDB_Main.State != System.Data.ConnectionState.Open))
                        {
                            sqlDB_Main.Open();
                        }
                    }

                    // xzip receives the current values of the main string, database type and
                    // temp-table settings. Changes made to them after this call reach xzip only
                    // through another call.
                    xzip.MainDBConnectionString = _ConnString_MainDB;
                    xzip.DBType = this.intDBType;
                    xzip.IsSQLTempDataBase = this.IsSQLTempDatabase;
                    xzip.SqlTempTableName = this.SqlTempTableName;

                }
                catch (System.Exception ex)
                {
                    // Applies the same lock-retry and error-recording rules as the Jet catch
                    // above, here for registry and SQL Server failures.
                    if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                    {
                        if (i < MDB_RETRY_COUNT)
                        {
                            System.Threading.Thread.Sleep(MDB_DELAY);
                            i = i + 1;
                            continue;
                        }
                        else
                            clsLog.WriteLog("Excp(Initiate_MainDB_Connection(DB)) Ex: " + ex.Message.ToString(), ProtocolLogTypes.PROTOCOL_LOG, LogLevels.ERROR);
                    }
                    else
                    {
                        if ((ex.Message.ToString().ToLower().Contains("system resource exceeded")) ||
                            (ex.Message.ToString().ToLower().Contains("unspecified error")) ||
                            (ex.Message.ToString().ToLower().Contains("could not update; currently locked")))
                        {
                            sPrep_DBError = ex.Message.ToString();

                            WriteBackupErrorinSessioninfo(sPrep_DBError);
                        }

                        clsLog.WriteLog("Excp(Initiate_MainDB_Connection(2)) Ex: " + ex.Message.ToString(), ProtocolLogTypes.PROTOCOL_LOG, LogLevels.ERROR);
                    }
                }
                break;
            }

        }
        //Initiate_MainDB_Connection-------End

        private static string HidePassword(string strConn)
        {
            // Null is returned as null. Otherwise each case-insensitive "pwd=" and the text up to
            // the next semicolon become "pwd=*****", so "uid=u;pwd=abc;" becomes
            // "uid=u;pwd=*****;". The Jet strings built here have no pwd and pass through
            // unchanged.
            if (strConn == null)
                return null;
            return System.Text.RegularExpressions.Regex.Replace(strConn, "pwd=[^;]*", "pwd=*****", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }
    }
}
