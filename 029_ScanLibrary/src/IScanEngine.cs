/*
 * Declares the COM dispatch contract through which script hosts drive the scan engine: scanning,
 * backup preparation, archive and catalog handling, plugin items, VSS open-file processing and log
 * archives. Because the interface is exposed as IDispatch, callers bind to members by name at run
 * time, so renaming a member or changing its parameters breaks scripts that call it.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics.Eventing;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using Delimon.Win32.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using ADODB;
using rbSetting;
using rbSqlSettings;
using Microsoft.VisualBasic;
using Microsoft.Win32;
using naru.cl;
using System.Security.Principal;
using RemoteExchClient;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

using Xceed.FileSystem;
using Xceed.Compression.Formats;
using Xceed.Zip;

namespace ScanLibrary
{
    //=========================================================================================
    // Interface for the class to be called from script
    // 
        [Guid("41FD2EB5-0C72-46AB-A3C7-04C269BF677C")]
        [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        public interface IScanEngine
        {
            string test();
            string test1();
            /// <summary>
            /// ScanTable takes its two date bounds as strings and returns the result as a DataTable
            /// rather than through an out parameter.
            /// </summary>
            DataTable ScanTable(string strRBPath, string strSRCPath, string smart, string strDate1, string strDate2);
            /// <summary>
            /// Success comes back as the bool and any text through strMsg; as an out parameter
            /// strMsg must be assigned on every path of the implementation.
            /// </summary>
            bool DoScanNew(string strRBPath, string strSRCPath, string strExclude, bool incFile, bool incFold, bool incSubFold, out string strMsg);
            bool Backup(string strRBPath, string strSRCPath, string strExclude, bool incFile, bool incFold, bool incSubFold, string smart, string strNewExt, out string strMsg);
            bool BackupData(string strRBPath, string strSRCPath, string strExclude, bool incFile, bool incFold, bool incSubFold);

            void SetDraterelTempFolder(string sTempFolder, int StoreChars);
            long SetActiveArchive(string sPath);
            void setDebugging();
            long createNewArchive(string strArchName, string strFolderPath);
            bool Compress(string strRBPath, string strSRCPath, string strExclude, bool incFile, bool incFold, bool incSubFold, out string strMsg);
            long getFilesSelected();
            long getBytesSelected();
            long getFilesIncludedInFilters();
            bool Backup_Files(string strFilePath);
            string[] GetFiles(string parentDir, string query);
            bool SetExclude();
            long getFullCount();
            long SetBackupType(string BackupType_No);
            long SetBackupDetails(string UserName, string DomainName, string MachineName, string IPAddress, string BackupArchive, System.DateTime StartDate, System.DateTime EndDate, long FilesCount, long BytesCount);
            /// <summary>
            /// BackupType and NeedToAdd are ref parameters, so the caller's values go in and the
            /// evaluated values come back through them alongside the long result.
            /// </summary>
            long EvaluateBackupType(bool AllowAppendRemove, bool AllowCatBaSwitch, string strGroupExt, string strFileName, System.DateTime FileModifyDate, System.DateTime FileCreateDate, long FileSize, long IntendedBackupType, long BackupMethod, ref long BackupType, ref bool NeedToAdd);
            long AddFileCatalog(int Catalog, string SourceFile, string SourcePath, string SourceType, string SourceSize, string SourceDate, string SourceUser, string BackupFile, long BackupType);
            long CheckForCatalog(string FileName);
            long AppendToCatalog(int Catalog, string SourceFile, string SourcePath, System.DateTime FileDate, long FileSize, string BackupFile, long BackupType);
            string ExtractFrRBB(string strTargetRbFile, string destfile);
            void Dispose();
            bool AppendCatalog(string filename, string fullname, System.DateTime lastwrite, System.DateTime lastaccess, System.DateTime created, long size);
            long CloseCatalog();
            void InitializeDB();
            long CloseArchive();            
            bool IsArchiveOpen();
            string RelativePath(ref string inPath);
            string AppendBS(string sInPath);
            /// <summary>
            /// arrStForms is passed by ref, so the implementation can replace the caller's array as
            /// well as read it.
            /// </summary>
            void setSchedule(long schtype, long since, long addremove, long level, long testmode, long bt, bool catba, long stype, int enctype, long lngFiles, bool blnpreview, int intCompLevel, long lngCompEngine, bool blnVolSnap, ref string[] arrStForms, int intErrorCheckMethod, System.DateTime dteStopAttemptBakupAt);
            bool Preview(string target, System.DateTime since, long addremove, long level, long bt, bool catBa, string inclext, string exclext);

            void AddPluginItem(long lngSetid, string sItem, string sBkpType, string sDepFolder, string sPluginType, string sPluginExt, string sIncrList, string sBackupType, string sFilePath, string FullBackupStamp, string strFile, string strWriterId);


            /// <summary>
            /// This overload adds SourceFull to the AddFileCatalog above; COM export gives
            /// overloaded members decorated names, so script callers do not reach both under one
            /// name.
            /// </summary>
            long AddFileCatalog(int Catalog, string SourceFile, string SourceFull, string SourcePath, string SourceType, string SourceSize, string SourceDate, string SourceUser, string BackupFile, long BackupType);

            string GenEncryptFileName(string Path, int lngCount, string Ext);
            void ProcessDataComplete(cDataZip datazip);
            void getDataComplete();
            string ProcessData2(cDataZip datazip);
            /// <summary>
            /// Both parameters have defaults, "--" for the culture and false for Isx64, which apply
            /// when a caller leaves them out.
            /// </summary>
            void getVersionForService(string strCulture = "--", bool Isx64 = false);

            //Log Archive

            bool setupLogArchive(string strArchiveName, string strTargetPath);
            bool processFilesToZipLogArchive();

            void Cancel();

            string GetIncrListFromFolder(string sItem, string sPluginName, string workingFullBkpStamp);
            //Returns the base backup stamp (used as persistent unit identifier) for 
            //subsequent incremental/differential log backup, if any.
            int getIncrementalBackupCount(string sItem, string sPluginName, ref string workingIndex, ref string workingFullBkpStamp);


            //VSS Open File Prep
            void BCVssOpenFilesProcess32();
            void CleanUpRawDataEncryptToRBT(string resultFileName);


            void WriteSQLPortValue(string sValue);
            void Unload();
        }
}
