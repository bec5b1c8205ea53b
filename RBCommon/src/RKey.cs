// The product's shared registry settings class RBCommon.RKey, written from its callers in 010, 014, 024 and 026:
// the settings key paths (relative to HKLM\SOFTWARE), the settings the programs load into it, the hex helpers and
// the registry read/write that 026 and 010 call on an instance.
using System;
using System.Text;
using Microsoft.Win32;

namespace RBCommon
{
    public class RKey
    {
        // Every part reads one key (the QuadaVio names are the same key under the older product name).
        public static string REMOTE_BACKUP_SETTINGS = @"Quantum Tech, Inc.\Remote Backup\Settings";
        public static string REMOTE_BACKUP_SQL_SERVER = @"Quantum Tech, Inc.\Remote Backup\Plugins\SQL Server";
        public static string REMOTE_BACKUP_VERSION = @"Quantum Tech, Inc.\Versions";
        public static string QUADAVIO_SETTINGS = REMOTE_BACKUP_SETTINGS;
        public static string QUADAVIO_SQL_SERVER = REMOTE_BACKUP_SQL_SERVER;
        public static string QUADAVIO_VERSION = REMOTE_BACKUP_VERSION;

        public static string ProductName = "Remote Backup";
        public static string SVERSION = "";
        public static string strCulture = "English US";
        public static string ComputerName = Environment.MachineName;
        public static string OSInfo = "";
        public static string LOGFolder = "";
        public static string PreBackupLog = "";
        public static string NPLogs = "";
        public static string BMR_STATUS = "";
        public static string MDBFullPatch = "";
        public static string Bit_MDBFullPatch = "";
        public static string gSQLVersion = "";
        public static string gSoftwareVersion = "";
        public static int LOG_LEVEL;
        public static long LOG_SIZE = 52428800;
        public static int ClientEdition = 2;
        public static int EncryptionMethod;
        public static int KLVersions;
        public static int DrateRelFolderLimit = 10000;
        public static int SubfolderLimit = 6000;
        public static int QueueLimit = 1000;
        public static int StoreNameChars;
        public static int MaxSyncTransactions;
        public static int MDBBaseCompSize;
        public static int MDBLastPatchSize;
        public static int MDBPatchThreshold;
        public static long Bit_MDBBaseCompSize;
        public static long Bit_MDBLastPatchSize;
        public static int Bit_MDBPatchThreshold;
        public static int Bit_MemoryLimit;
        public static int Bit_Priority;
        public static int Bit_SpeedLevel;
        public static long MaxFileSizeLimit;
        public static long MaxFileSplitSize;
        public static int SQL_Timeout;
        public static int SQL_DiffCount;
        public static int SQL_DiffMaxCount;
        public static int SQL_DiffPerct;
        public static bool SQL_AllowDifferential;
        public static bool SQL_EnableThreshold;
        public static bool SQL_ForceFull;
        public static bool SQL_ShrinkDB;
        public static bool Is64Bit;
        public static bool NPLog;
        public static bool bTraceLog;
        public static bool bWriteEventLog;
        public static bool EnableVSS;
        public static bool EncryptionChange;
        public static bool Bit_EncryptionChange;
        public static bool DisableFirstFull;
        public static bool Fast_Scan;
        public static bool IncPartialCheck;
        public static bool OVERRIDE_INCLUDE;
        public static bool OverrideAS;
        public static bool ServerOS;
        public static bool SkipHidden;
        public static bool SkipReadOnly;
        public static bool SkipSystem;
        public static bool SkipTemporary;
        public static bool SkipSync;
        public static bool gCreateRecovery;
        public static bool gSyncAlways;

        // The hidden key of the product's string cipher (the placeholder the first commit names for it).
        internal const string STRING_KEY = "DECRYPTION_KEY_PLACEHOLDER";

        /// <summary>Reads HKLM\SOFTWARE\Path, then HKLM\SOFTWARE\Wow6432Node\Path, value Key; sDefault when missing.</summary>
        public string GetRegKeyValue(string Path, string Key, string sDefault = "")
        {
            return ReadSoftwareValue(Path, Key, sDefault);
        }

        /// <summary>Writes HKLM\SOFTWARE\Path value Key (the key is made when missing).</summary>
        public void SetRegKeyValue(string Path, string Key, string nodevalue)
        {
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\" + Path))
                k.SetValue(Key, nodevalue);
        }

        internal static string ReadSoftwareValue(string Path, string Key, string sDefault)
        {
            foreach (string root in new[] { @"SOFTWARE\", @"SOFTWARE\Wow6432Node\" })
            {
                using (RegistryKey k = Registry.LocalMachine.OpenSubKey(root + Path))
                {
                    string v = k == null ? null : Convert.ToString(k.GetValue(Key));
                    if (!string.IsNullOrEmpty(v)) return v;
                }
            }
            return sDefault;
        }

        /// <summary>Each character as two upper-case hex digits (its code in the ANSI range).</summary>
        public static string String2Hex(string s)
        {
            var sb = new StringBuilder();
            foreach (char c in s) sb.Append(((int)c & 0xFF).ToString("X2"));
            return sb.ToString();
        }

        /// <summary>The hex of the key as the registry and the cipher take it: the same two digits per character.</summary>
        public static string Reg_String2Hex(string s)
        {
            return String2Hex(s);
        }

        public static string Hex2String(string hex)
        {
            var sb = new StringBuilder();
            for (int i = 0; i + 1 < hex.Length; i += 2) sb.Append((char)Convert.ToByte(hex.Substring(i, 2), 16));
            return sb.ToString();
        }

        /// <summary>True for a non-empty, even-length string of hex digits (an encrypted value).</summary>
        public static bool IsValidHex(string s)
        {
            if (string.IsNullOrEmpty(s) || s.Length % 2 != 0) return false;
            foreach (char c in s)
                if (!Uri.IsHexDigit(c)) return false;
            return true;
        }

        public static string StringEncrypt(string s)
        {
            return new RBSysLibNet82.cCryptoSys().stringEncrypt(s, STRING_KEY);
        }

        public static string StringDecrypt(string s)
        {
            return new RBSysLibNet82.cCryptoSys().stringDecrypt(s, STRING_KEY);
        }
    }
}
