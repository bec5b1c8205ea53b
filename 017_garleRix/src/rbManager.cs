// The wizard's own static manager, missing from the first commit: its log (<LogFolderPath>\Disaster.log), culture
// file and override settings. The key, zip and
// decrypt helpers are the restore library's (Restore.UIControls.Manager).
using System;
using System.IO;
using Restore.UIControls;

namespace garleRix
{
    public static class rbManager
    {
        public static string langfile = "";
        public static string gCulture = "English US";
        public static bool bLoadCustom;
        public static string strOverrideRoot = "";
        public static int iOverrideEncMethod;
        public static string LogFolderPath = "";

        public static void WriteLog(string sMsg, int iLevel)
        {
            try
            {
                string sFolder = string.IsNullOrEmpty(LogFolderPath) ? frmEncryptionKey.LogPath : LogFolderPath;
                Directory.CreateDirectory(sFolder);
                File.AppendAllText(Path.Combine(sFolder, "Disaster.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " - " + sMsg + Environment.NewLine);
            }
            catch (Exception) { }
        }

        /// <summary>The folder with a separator at its end (the system's own: "\\" on Windows).</summary>
        public static string AppendBS(string s)
        {
            s = s ?? "";
            return s.EndsWith("\\") || s.EndsWith("/") ? s : s + Path.DirectorySeparatorChar;
        }

        public static string AppendFS(string s, string sSub) { return Manager.AppendFS(s, sSub); }
        public static string ConvertKeytoText(string sKey) { return Manager.ConvertKeytoText(sKey); }
        public static string CheckandAddKeyLength(string sKey, int iMethod) { return Manager.CheckandAddKeyLength(sKey, iMethod); }
        public static bool HasUnicodeChar(string s) { return Manager.HasUnicodeChar(s); }

        public static bool DecompressFile(string sSource, string sDestPath, string sKey, ref string sZipFilename, ref string sZipComments, ref string sError)
        {
            return Manager.DecompressFile(sSource, sDestPath, sKey, ref sZipFilename, ref sZipComments, ref sError);
        }

        /// <summary>Decrypts with the key as given; failing that, with the key as the user typed it (strOrgKey).</summary>
        public static bool DecryptFile(string sIn, string sOut, string sKey, int iMethod, bool bText, bool bFixKey, string strOrgKey)
        {
            if (Manager.DecryptFile(sIn, sOut, sKey, iMethod, bText, bFixKey)) return true;
            return !string.IsNullOrEmpty(strOrgKey) && strOrgKey != sKey && Manager.DecryptFile(sIn, sOut, strOrgKey, iMethod, bText, bFixKey);
        }
    }
}
