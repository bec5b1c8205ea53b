// rClient's Common: string, path, registry and process helpers, written from their callers in this part.
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace rClient
{
    public class Common
    {
        private static readonly ToolTip toolTip = new ToolTip();

        /// <summary>The path with a trailing backslash (a path that already ends in a separator stays as it is).</summary>
        public static string AppendBS(string s)
        {
            if (string.IsNullOrEmpty(s)) return "\\";
            return s.EndsWith("\\") || s.EndsWith("/") ? s : s + "\\";
        }

        public static string RemoveBS(string s)
        {
            return !string.IsNullOrEmpty(s) && s.Length > 1 && (s.EndsWith("\\") || s.EndsWith("/")) ? s.Substring(0, s.Length - 1) : s;
        }

        public static char Chr(int code) => (char)code;

        /// <summary>VB Mid: iStart is 1-based; out-of-range parts give an empty string.</summary>
        public static string Mid(string s, int iStart, int iLength)
        {
            if (string.IsNullOrEmpty(s) || iStart < 1 || iStart > s.Length || iLength <= 0) return "";
            return s.Substring(iStart - 1, Math.Min(iLength, s.Length - iStart + 1));
        }

        public static string Mid(string s, int iStart)
        {
            return s == null ? "" : Mid(s, iStart, s.Length);
        }

        public static string Left(string s, int n) => string.IsNullOrEmpty(s) ? "" : s.Substring(0, Math.Min(Math.Max(n, 0), s.Length));

        public static string Right(string s, int n) => string.IsNullOrEmpty(s) ? "" : s.Substring(s.Length - Math.Min(Math.Max(n, 0), s.Length));

        /// <summary>VB InStr: the 1-based position of sFind in s from iStart, 0 when absent.</summary>
        public static int Instr(string s, string sFind, int iStart = 1)
        {
            if (s == null || sFind == null || iStart > s.Length + 1) return 0;
            return s.IndexOf(sFind, Math.Max(iStart, 1) - 1, StringComparison.Ordinal) + 1;
        }

        public static bool IsNumeric(string s) => double.TryParse(s, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CurrentCulture, out _);

        public static string ReplaceSingleQuote(string s) => s == null ? "" : s.Replace("'", "''");

        public static string StripNulls(string s)
        {
            if (s == null) return "";
            int i = s.IndexOf('\0');
            return i >= 0 ? s.Substring(0, i) : s;
        }

        /// <summary>The encryption key as Preferences' ValidateKey takes it for the method: padded with Chr(219) to the
        /// method's length (Blowfish 1 to 56 characters as it is; no length for the others); null when it is too long.</summary>
        public static string FitKey(string sKey, int iMethod)
        {
            int size = iMethod >= 0 && iMethod < KeySize.Length ? KeySize[iMethod] : 0;
            if (size == 0) return sKey;
            if (sKey.Length > size) return null;
            return iMethod == 4 ? sKey : sKey.PadRight(size, Chr(219));
        }

        private static readonly int[] KeySize = { 8, 0, 8, 24, 56, 16, 24, 32 };

        /// <summary>Encrypts a stored credential with the newer scheme unless it is already encrypted.</summary>
        public static string EncryptAndCheck(string s)
        {
            if (string.IsNullOrEmpty(s)) return s;
            if (Crypto.StringCheckAndDecrypt(s) != s) return s;
            return Crypto.StringEncrypt_DotNet(s);
        }

        /// <summary>A client lock: the 1-based flag iSwitch of Preferences.LockFeature is "1"; bDefault when the code has no such flag.</summary>
        public static bool Switch(int iSwitch, bool bDefault = false)
        {
            string s = Preferences.LockFeature;
            if (string.IsNullOrEmpty(s) || iSwitch < 1 || iSwitch > s.Length) return bDefault;
            return s[iSwitch - 1] == '1';
        }

        /// <summary>The lock flag iSwitch as the Settings key holds the lock code (value LockFeature, "1" on).</summary>
        public static bool Switch_Reg(int iSwitch)
        {
            string s = new RBCommon.RKey().GetRegKeyValue(Global.REMOTE_BACKUP_SETTINGS, "LockFeature", "");
            return iSwitch >= 1 && iSwitch <= s.Length && s[iSwitch - 1] == '1';
        }

        public static string FileNameOnly(string s)
        {
            if (string.IsNullOrEmpty(s)) return "";
            int i = Math.Max(s.LastIndexOf('\\'), s.LastIndexOf('/'));
            return s.Substring(i + 1);
        }

        public static string FileExtOnly(string s)
        {
            string n = FileNameOnly(s);
            int i = n.LastIndexOf('.');
            return i >= 0 ? n.Substring(i) : "";
        }

        public static string GetFileNameWithoutExtension(string s)
        {
            string n = FileNameOnly(s);
            int i = n.LastIndexOf('.');
            return i >= 0 ? n.Substring(0, i) : n;
        }

        /// <summary>The parent of a path ("" at the top).</summary>
        public static string UpOneLevel(string s)
        {
            s = RemoveBS(s ?? "");
            int i = Math.Max(s.LastIndexOf('\\'), s.LastIndexOf('/'));
            return i > 0 ? s.Substring(0, i) : "";
        }

        public static string ReturnUpLevel(string s) => UpOneLevel(s);

        public static string GetParents(int iLevels, string s)
        {
            for (int i = 0; i < iLevels; i++) s = UpOneLevel(s);
            return s;
        }

        /// <summary>The 1-based position of the last separator, 0 when none.</summary>
        public static int FindRoot(string s, string sSep) => s == null ? 0 : s.LastIndexOf(sSep, StringComparison.Ordinal) + 1;

        public static string GetStrFromBufferA(string s) => StripNulls(s);

        public static string FileInfoType(string s) => Directory.Exists(s) ? "Directory" : "File";

        /// <summary>The registry class name of a file's extension (HKCR\.ext default value).</summary>
        public static string FileTypeName(string sFile)
        {
            try
            {
                using (RegistryKey k = Registry.ClassesRoot.OpenSubKey(FileExtOnly(sFile)))
                    return k == null ? "" : Convert.ToString(k.GetValue(""));
            }
            catch (Exception) { return ""; }
        }

        public static bool ByTypeName(string s) => s == "By Type" || s == "File Types";

        public static string DriveTypes(string sLetter)
        {
            try
            {
                DriveInfo d = new DriveInfo(sLetter);
                return d.DriveType == DriveType.Network ? "Remote Drive" : d.DriveType == DriveType.Removable ? "Removable Drive" : d.DriveType == DriveType.CDRom ? "CD-ROM Drive" : "Local Drive";
            }
            catch (Exception) { return "Local Drive"; }
        }

        /// <summary>User data the client gives nodes it adds below a plug-in (the plug-in node they belong to, "MailBoxes",
        /// "VSS"); SharePoint's own user data is told apart by CheckSPUserData.</summary>
        public static bool CheckUserData(string s) => !string.IsNullOrEmpty(s) && !CheckSPUserData(s);

        public static bool CheckSPUserData(string s) => s == "Site Collections" || s == "Backup Items";

        public static string ConvertSPWebSite(string s, bool bBack)
        {
            return bBack ? s.Replace("_", "/").Replace("~", ":") : s.Replace(":", "~").Replace("/", "_").Replace("\\", "_");
        }

        /// <summary>True when the item's name matches one of the current set's wildcards (its BackupSet rows WILDCARDS).</summary>
        public static bool CheckGlobalFilters(string s)
        {
            string name = FileNameOnly(RemoveBS(s));
            System.Data.DataTable dt = new DBModule().get_Data("SELECT [FileName] FROM [BackupSet] WHERE [SetNameID] = " + Global.StartupSetID + " AND [FilePath] = 'WILDCARDS'");
            if (dt == null) return false;
            foreach (System.Data.DataRow r in dt.Rows)
            {
                string wildcard = Convert.ToString(r[0]).Trim();
                if (wildcard != "" && Microsoft.VisualBasic.CompilerServices.LikeOperator.LikeString(name, wildcard, Microsoft.VisualBasic.CompareMethod.Text)) return true;
            }
            return false;
        }

        /// <summary>True for a link (reparse point) whose target is a folder.</summary>
        public static bool GetLinkTarget(string s)
        {
            try
            {
                return Directory.Exists(s) && (File.GetAttributes(s) & FileAttributes.ReparsePoint) != 0;
            }
            catch (Exception) { return false; }
        }

        /// <summary>A profile's roaming junction is a link to a folder as well.</summary>
        public static bool GetRoamingShortcut(string s) => GetLinkTarget(s);

        /// <summary>Whether the VSS writer is installed: no Volume Shadow Copy service runs here, so none is.</summary>
        public static bool HasWriterInstalled(string sWriterId) => false;

        public static int ComboBoxDropDownWidth(ComboBox cmb)
        {
            int w = cmb.Width;
            using (System.Drawing.Graphics g = cmb.CreateGraphics())
                foreach (object o in cmb.Items)
                    w = Math.Max(w, (int)g.MeasureString(cmb.GetItemText(o), cmb.Font).Width + SystemInformation.VerticalScrollBarWidth);
            return w;
        }

        public static void ShowToolTip(string sText, Control ctl)
        {
            toolTip.SetToolTip(ctl, sText);
        }

        public static void ShowToolTip(string sText, string sTitle, ToolTipIcon icon, Control ctl)
        {
            toolTip.ToolTipTitle = sTitle;
            toolTip.ToolTipIcon = icon;
            toolTip.SetToolTip(ctl, sText);
        }

        public static string BrowseFolderDialog(string sTitle)
        {
            using (FolderBrowserDialog d = new FolderBrowserDialog { Description = sTitle })
                return d.ShowDialog() == DialogResult.OK ? d.SelectedPath : "";
        }

        /// <summary>Starts a program with arguments, window style "Normal" or "Hidden".</summary>
        public static void RunExternalExes(string sExe, string sArgs, string sStyle)
        {
            ProcessStartInfo psi = new ProcessStartInfo(sExe, sArgs ?? "");
            psi.WindowStyle = sStyle == "Hidden" ? ProcessWindowStyle.Hidden : ProcessWindowStyle.Normal;
            psi.UseShellExecute = false;
            Process.Start(psi);
        }

        public static void RunExternalExe(string sExe, string sArgs, string sStyle) => RunExternalExes(sExe, sArgs, sStyle);

        /// <summary>Reads the Settings values the client keeps in Global.</summary>
        public static void ReadAllRegistry()
        {
            RBCommon.RKey r = new RBCommon.RKey();
            string p = Global.REMOTE_BACKUP_SETTINGS;
            Global.ApplicationFolder = r.GetRegKeyValue(p, "ApplicationFolder", Application.StartupPath);
            Global.ClientDB = r.GetRegKeyValue(p, "ClientDB", Global.ApplicationFolder);
            int.TryParse(r.GetRegKeyValue(p, "DBType", "0"), out Global.intDBType);
            Global.strCulture = r.GetRegKeyValue(p, "Culture", "English US");
            // as the engine, purge and restore read it; ending in the system's separator, since Mono drops the backslash AppendBS would add from the file names the log menus give notepad.exe
            Global.LOGFolder = r.GetRegKeyValue(p, "LogFolder", Global.ClientDB).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            Global.DLog = r.GetRegKeyValue(p, "DLog", "");
            int.TryParse(r.GetRegKeyValue(p, "LOG_LEVEL", "0"), out Global.LOG_LEVEL);
            Global.C2DPath = r.GetRegKeyValue(p, "C2DPath", "");
            Global.FrmMain_Location = r.GetRegKeyValue(p, "FrmMain_Location", "");
            Global.OverrideAS = r.GetRegKeyValue(p, "OverrideAS", "");
            Global.OverrideValidUser = r.GetRegKeyValue(p, "OverrideValidUser", "");
            Global.OverrideHyperVBackupSet = r.GetRegKeyValue(p, "OverrideHyperVBackupSet", "");
            Global.OverrideVMwareBackupSet = r.GetRegKeyValue(p, "OverrideVMwareBackupSet", "");
            Global.AutoConvert = r.GetRegKeyValue(p, "AutoConvert", "False").ToLower() == "true";
            Global.LockOverride = r.GetRegKeyValue(p, "LockOverride", "False").ToLower() == "true";
            Global.LocalMirrorPath = r.GetRegKeyValue(p, "LocalTransferPath", "");
            Global.LocalMirror = Global.LocalMirrorPath != "";
            Global.CloudServicesPath = r.GetRegKeyValue(p, "CSPath", "");
            Global.CloudServices = r.GetRegKeyValue(p, "CS", "True").ToLower() == "true";   // as the engine reads it
            // the Preferences dialog's Advanced and stealth settings, under the names the engine reads (frmBackupProgress.LoadRegistry.cs and .PrepTimer.cs)
            Func<string, bool> b = n => r.GetRegKeyValue(p, n, "False").ToLower() == "true";
            Global.SkipHidden = b("SkipHidden");
            Global.SkipReadOnly = b("SkipReadOnly");
            Global.SkipSystem = b("SkipSystem");
            Global.SkipTemporary = b("SkipTemporary");
            Global.StealthMode = b("StealthMode");
            Global.QuietMode = b("QuietMode");
            Global.NewBackupProgress = b("NBProcess");
            Global.EInclude = r.GetRegKeyValue(Global.REMOTE_BACKUP_EXCHANGE_SERVER, "EInclude", "False").ToLower() == "true";
            int.TryParse(r.GetRegKeyValue(p, "StoreNameChars", "0"), out Global.StoreNameChars);
            int.TryParse(r.GetRegKeyValue(p, "DrateRelFolderLimit", "0"), out Global.DrateRelFolderLimit);
            long.TryParse(r.GetRegKeyValue(p, "BufferSize", "8388608"), out Global.BufferSize);
            int.TryParse(r.GetRegKeyValue(p, "Priority", "2"), out Global.OverridePriority);
            int.TryParse(r.GetRegKeyValue(p, "BitMaxMemoryUsage", "16"), out Global.BitMaxMemoryUsage);
            int.TryParse(r.GetRegKeyValue(p, "BitSpeedLevel", "4"), out Global.BitSpeedLevel);
            double.TryParse(r.GetRegKeyValue(p, "MaxFileSizeLimit", "0"), out Global.MaxFileSize);   // megabytes
            Global.MaxFileSizeMB = Global.MaxFileSize;
            Global.KeyEscrow = r.GetRegKeyValue(p, "KeyEscrow", "True").ToLower() == "true";
        }

        /// <summary>Writes the Settings values the Preferences dialog and the key step change, as ReadAllRegistry and the engine
        /// read them (bAll: the catalog's place too): with them the backup key as Zalrovel and restore read it, NP_UKey the key
        /// and NP_HKey its hex, each in the DESBytes scheme.</summary>
        public static void SaveRegValues(bool bAll)
        {
            RBCommon.RKey r = new RBCommon.RKey();
            string p = Global.REMOTE_BACKUP_SETTINGS;
            r.SetRegKeyValue(p, "Culture", Global.strCulture);
            r.SetRegKeyValue(p, "C2DPath", Global.C2DPath);
            string sKey = Crypto.StringCheckAndDecrypt(Preferences.EncryptPW ?? "");
            r.SetRegKeyValue(p, "NP_UKey", Crypto.StringEncrypt_DotNet(sKey));
            r.SetRegKeyValue(p, "NP_HKey", Crypto.StringEncrypt_DotNet(RBCommon.RKey.String2Hex(sKey)));
            foreach (var v in new (string n, object o)[] { ("SkipHidden", Global.SkipHidden), ("SkipReadOnly", Global.SkipReadOnly), ("SkipSystem", Global.SkipSystem),
                ("SkipTemporary", Global.SkipTemporary), ("StealthMode", Global.StealthMode), ("QuietMode", Global.QuietMode), ("StoreNameChars", Global.StoreNameChars),
                ("DrateRelFolderLimit", Global.DrateRelFolderLimit), ("BufferSize", Global.BufferSize), ("Priority", Global.OverridePriority),
                ("BitMaxMemoryUsage", Global.BitMaxMemoryUsage), ("BitSpeedLevel", Global.BitSpeedLevel), ("MaxFileSizeLimit", Global.MaxFileSize) })
                r.SetRegKeyValue(p, v.n, Convert.ToString(v.o, System.Globalization.CultureInfo.InvariantCulture));
            if (bAll)
            {
                r.SetRegKeyValue(p, "ClientDB", Global.ClientDB);
                r.SetRegKeyValue(p, "DBType", Global.intDBType.ToString());
            }
        }

        /// <summary>The scheduled task's state ("Ready", "Disabled"), status 0; "Not Scheduled" and 1 when there is no such task.</summary>
        public static string GetTaskStatus(string sTaskName, ref int iStatus)
        {
            using (Microsoft.Win32.TaskScheduler.TaskService ts = new Microsoft.Win32.TaskScheduler.TaskService())
            {
                Microsoft.Win32.TaskScheduler.Task t = ts.GetTask(sTaskName);
                iStatus = t == null ? 1 : 0;
                return t == null ? "Not Scheduled" : t.State.ToString();
            }
        }

        /// <summary>s padded with sPad to iLength characters, on the right when bRight, else on the left.</summary>
        public static string PadStr(string s, string sPad, int iLength, bool bRight) => bRight ? s.PadRight(iLength, sPad[0]) : s.PadLeft(iLength, sPad[0]);
    }
}
