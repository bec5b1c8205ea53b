// The product's own restore engine library Restore.UIControls is missing from the first commit; this is its static
// Manager (restore state, settings and helpers), written from the calls of 002_CalbeZo and 017_garleRix.
using System;
using System.Data;
using System.IO;
using System.Text;
using Ionic.Zip;
using RBSysLibNet82;

namespace Restore.UIControls
{
    public static class Manager
    {
        public enum rbDBType { MSAccess = 0, SQLServer = 1 }

        // ---- catalog and paths
        public static int DBType;
        public static string DBName = "", DBServer = "", DBUser = "", DBPass = "", DBPath = "", ConnString = "";
        public static string iniConfigDBpath = "", iniConfigDBLoca = "", BkupSetUp_INI_Path = "", CLIENT_PATH = "", ApplicPath = "";
        // Is64Bit: the Settings are read under Software\Wow6432Node, where Windows keeps a 32-bit program's settings on a
        // 64-bit system. Mono has no registry redirection: the client and run.sh write the key itself, so it is false there.
        public static bool Is64Bit = Environment.Is64BitOperatingSystem && Type.GetType("Mono.Runtime") == null;
        public static bool bSIsConfigDB, RUN_Via_SourceCode;
        public static string DisAES256 = "False", SQLServiceName = "", sCommArg = "";

        // ---- log
        public static string LogFile = "", LogPath = "", LogFolderPath = "", DevLog = "", sDEVLOG = "";
        public static int LogLevel, RestoreLogLevel;
        public static bool DEVLog, RestoreDevLog, bsDRLog;

        // ---- culture (017)
        public static string langfile = "", gCulture = "", strOverrideRoot = "";
        public static bool bLoadCustom;
        public static int iOverrideEncMethod;

        // ---- state machine read by calbeZo's tmrProgress_Tick
        public static string ENH_Status = "", ENH_SubStatus = "", ENH_Total_Bytes_Count = "", Restore_Complete_Status = "";
        public static long ENH_Total_Files_Count;
        public static int ENH_Batch_Size = 25000, ENH_Current_Batch, Folders_Count;
        public static bool ENH_Batch, ENH_FirstBatch, ENH_LastBatch, ENH_DownloadDone, ENH_LoadingFiles, ENH_RestoreAll, ENH_ResumeRestore;
        public static bool RESTORE_COMPLETED, RESTORE_COMPLETED_WITH_ERRORS, UpdateInProgress, CheckResMarkedFile, TVChecked = true;
        public static bool Grid_ProcessA, Grid_ProcessB, Adjust_Counters, RetryFailedFiles, FRestart, ForceRestart;
        public static int Grid_BatchSize = 500000, Grid_PageSize = 1000, Counter_colRemoved, ForceRestart_Limit = 50000000;
        public static string ForceRestart_SectionName = "ForceRestart", Filters_Filename = "", Filters_Date = "", Filters_SetName = "";

        // ---- restore choices
        public static bool IsBatch, IsRestoreAll, IsResumeRestoreAll, RestoreAll, ResumeRestore, ResumeRestoreAll, Start_RestoreAll, SKIP_SERVER_AUTH;
        public static string SelectedBatch = "", selected_SetNameText = "", RestoreLocation = "", RedirectLoc_RestoreAll = "", BkupLoc_RestoreAll = "";
        public static string HaveADiskLoc_RestoreAll = "", strHaveDiskPath = "", sDPathNew = "", sDPathTemps = "", sRedirectdisplay_Text = "";
        public static int Date_Index_RA;
        public static DateTime dtpFrom = DateTime.Today, dtpTo = DateTime.Today;
        public static long raFilesSelected, raBytesSelected, raAllFilesRestored, raAllFilesNotRestored, raAllFilesBatchRestored, raAllFilesNotBatchRestored;

        // ---- resume counters (BackupSetUp.ini [ForceRestart])
        public static string RES_LOGFileName = "", RES_BackupLoc = "", RES_BackupLocPath = "", RES_DateSearch = "", RES_FileSearch = "", RES_SetName = "", RES_RestorePath = "";
        public static DateTime RES_DateFrom, RES_DateTo;
        public static int RES_SetNameID;
        public static bool RES_OMRV;
        public static TimeSpan RES_ElapsedTime;
        public static long RES_Total_Files_Selected, RES_Restore_Done_Count, RES_Restore_Error_Count;
        public static double RES_Total_Bytes_Selected, RES_Restore_Done_Bytes, RES_Not_Restored_Bytes, RES_Coll_Removed_Bytes;

        // ---- plug-in and long path data
        public static bool bSIsVMBackup, bSIsHVBackup, isVHDVolumeCompleted;
        public static string strVMBackupPath = "", strVMFilePath = "", strHVFilePath = "", strLPBSID = "", strLPID = "";
        public static DataTable objds256, objdsTempPath;

        private static readonly object logLock = new object();

        public static void WriteLog(string sMsg)
        {
            WriteLog(sMsg, 0);
        }

        /// <summary>Appends a time-stamped line to LogFile when the level is within LogLevel (0 always).</summary>
        public static void WriteLog(string sMsg, int iLevel)
        {
            if (string.IsNullOrEmpty(LogFile) || iLevel > LogLevel) return;
            try
            {
                lock (logLock)
                    File.AppendAllText(LogFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " - " + sMsg + Environment.NewLine);
            }
            catch (Exception) { }
        }

        public static string AppendBS(string s)
        {
            if (s == null) return "\\";
            return s.EndsWith("\\") ? s : s + "\\";
        }

        /// <summary>Joins an FTP folder and a sub folder with forward slashes, ending in "/".</summary>
        public static string AppendFS(string strA, string sSub)
        {
            string r = strA.EndsWith("/") ? strA : strA + "/";
            if (!string.IsNullOrEmpty(sSub))
            {
                r += sSub.StartsWith("/") ? sSub.Substring(1) : sSub;
                if (!sSub.EndsWith("/")) r += "/";
            }
            return r;
        }

        /// <summary>A byte count as text in B, KB, MB, GB or TB.</summary>
        public static string FileSize(double bytes)
        {
            string[] units = { "Bytes", "KB", "MB", "GB", "TB" };
            int i = 0;
            while (bytes >= 1024 && i < units.Length - 1) { bytes /= 1024; i++; }
            return (i == 0 ? bytes.ToString("0") : bytes.ToString("0.00")) + " " + units[i];
        }

        /// <summary>The path without its last folder or file ("a\b\c" gives "a\b").</summary>
        public static string GetUpOneFolderLevel(string sPath)
        {
            string p = (sPath ?? "").TrimEnd('\\', '/');
            int i = p.LastIndexOfAny(new[] { '\\', '/' });
            return i < 0 ? "" : p.Substring(0, i);
        }

        /// <summary>A SharePoint web address as a folder name: "http://host/site" gives "host\site" (bToFolder) and back.</summary>
        public static string ConvertSPWebsite(string sWeb, bool bToFolder)
        {
            if (bToFolder)
            {
                string s = sWeb ?? "";
                int p = s.IndexOf("://");
                if (p >= 0) s = s.Substring(p + 3);
                return s.Replace("/", "\\").Replace(":", "$");
            }
            return "http://" + (sWeb ?? "").Replace("$", ":").Replace("\\", "/");
        }

        public static bool HasUnicodeChar(string s)
        {
            foreach (char c in s ?? "") if (c > 255) return true;
            return false;
        }

        /// <summary>A hex key as its text ("414243" gives "ABC").</summary>
        public static string ConvertKeytoText(string sHexKey)
        {
            return RBCommon.RKey.IsValidHex(sHexKey) ? RBCommon.RKey.Hex2String(sHexKey) : sHexKey;
        }

        /// <summary>The key (as text) padded on the right with "Û" (chr 219) to the length of the product method's cipher, as
        /// the client fits the key it stores (0 and 2 DES: 8, 3 Triple-DES: 24, 5/6/7 AES: 16/24/32, others as it is);
        /// a longer key stays as it is.</summary>
        public static string CheckandAddKeyLength(string sKey, int iMethod)
        {
            int[] length = { 8, 0, 8, 24, 0, 16, 24, 32 };
            return (sKey ?? "").PadRight(iMethod >= 0 && iMethod < length.Length ? length[iMethod] : 0, (char)219);
        }

        /// <summary>The cCryptoSys cipher of a product encryption method, as rbCompress.xzip writes store files:
        /// 0 and 2 DES, 3 Triple-DES, 4 Blowfish, 5/6/7 AES-128/192/256; -1 for none (1, 10, and 9 = zip AES).</summary>
        public static short CipherOf(int iEncMethod)
        {
            if (iEncMethod == 0) return 0;
            if (iEncMethod >= 2 && iEncMethod <= 7) return (short)(iEncMethod - 2);
            return -1;
        }

        /// <summary>Decrypts sIn into sOut with the product's method number and the key as text (bText) or hex; bFixKey
        /// fits the key to the method as the client does (CheckandAddKeyLength). A method without whole-file encryption
        /// copies the file.</summary>
        public static bool DecryptFile(string sIn, string sOut, string sKey, int iEncMethod, bool bText, bool bFixKey)
        {
            try
            {
                short method = CipherOf(iEncMethod);
                if (method < 0)
                {
                    File.Copy(sIn, sOut, true);
                    return true;
                }
                string hex = bText ? RBCommon.RKey.String2Hex(sKey) : sKey;
                if (bFixKey) hex = RBCommon.RKey.String2Hex(CheckandAddKeyLength(ConvertKeytoText(hex), iEncMethod));
                bool fileOut = true, encrypt = false;
                return new cCryptoSys().EncryptFile(ref method, ref sIn, ref sOut, ref fileOut, ref hex, ref encrypt);
            }
            catch (Exception ex)
            {
                WriteLog("Error in DecryptFile() - " + ex.Message);
                return false;
            }
        }

        /// <summary>Decrypts a text file into sOutput without writing it to disk.</summary>
        public static bool DecryptFileinMemory(string sIn, ref string sOutput, string sKey, int iEncMethod, bool bText)
        {
            string tmp = Path.GetTempFileName();
            try
            {
                if (!DecryptFile(sIn, tmp, sKey, iEncMethod == 0 ? 4 : iEncMethod, bText, false)) return false;
                sOutput = File.ReadAllText(tmp);
                return true;
            }
            finally { File.Delete(tmp); }
        }

        /// <summary>Unzips the store file sSource (rbCompress.xzip's zip) into the folder sDestPath, each entry under its
        /// own file name, with the zip password sKey where an entry is encrypted (method 9). Gives back the first
        /// entry's name, the archive comment and the error text.</summary>
        public static bool DecompressFile(string sSource, string sDestPath, string sKey, ref string sZipFilename, ref string sZipComments, ref string sError)
        {
            try
            {
                using (ZipFile zip = ZipFile.Read(sSource))
                {
                    sZipComments = zip.Comment ?? "";
                    foreach (ZipEntry entry in zip)
                    {
                        if (entry.IsDirectory) continue;
                        string name = Path.GetFileName(entry.FileName.TrimEnd('/'));
                        if (string.IsNullOrEmpty(sZipFilename)) sZipFilename = entry.FileName;
                        Directory.CreateDirectory(sDestPath);
                        using (FileStream fs = File.Create(Path.Combine(sDestPath, name)))
                        {
                            if (entry.UsesEncryption) entry.ExtractWithPassword(fs, sKey);
                            else entry.Extract(fs);
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                sError = ex.Message;
                WriteLog("Error in DecompressFile() - " + ex.Message);
                return false;
            }
        }

        /// <summary>Called first in garleRix's frmEncryptionKey(); the first commit shows no body, result or key for it:
        /// it does nothing here but log.</summary>
        public static void RunRegister()
        {
            WriteLog("RunRegister()");
        }
    }
}
