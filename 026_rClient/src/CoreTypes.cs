// rClient's small own types, written from their callers in this part: the catalog engines, the in-memory backup
// set item of CBUSet, an ErrorHandling row (frmRbclient.get_ErrorHandling_Info), the print form values, the
// registry helpers rKey/RKey (with InitPlugIns, which fills Global.lstPlugIn) and the SVG icons (Svg package).
using System;
using System.Drawing;
using Microsoft.Win32;

namespace rClient
{
    public enum enumDBType
    {
        enumSQLite = 0,
        enumSQLServer = 1
    }

    public class CBUSetItem
    {
        public string key;
        public int RcdID;
        public string Filepath;
        public string Filename;
        public string FileExt;
        public int BackupType;
        public bool Permanent;
        public int Status;
        public int DBStatus;

        public CBUSetItem()
        {
        }

        public CBUSetItem(string sKey, int lngID, string sFilePath, string sFileName, string sFileExt, int intType, bool bPermanent, int intStatus, int intDBStatus)
        {
            key = sKey;
            RcdID = lngID;
            Filepath = sFilePath;
            Filename = sFileName;
            FileExt = sFileExt;
            BackupType = intType;
            Permanent = bPermanent;
            Status = intStatus;
            DBStatus = intDBStatus;
        }
    }

    public class ErrorHandling_Info
    {
        public long ID;
        public DateTime DateStamp;
        public long SetNameID;
        public string Name;
        public string ErrorMsg;
        public string ErrorCode;
        public int Status;

        public ErrorHandling_Info(long iID, DateTime dtDateStamp, long iSetNameID, string sName, string sErrMsg, string sErrCode, int iStatus)
        {
            ID = iID;
            DateStamp = dtDateStamp;
            SetNameID = iSetNameID;
            Name = sName;
            ErrorMsg = sErrMsg;
            ErrorCode = sErrCode;
            Status = iStatus;
        }
    }

    public class PrintFormInformation
    {
        public static string UserName = "";
        public static string Password = "";
        public static string AccountGroup = "";
        public static string EncryptionMethod = "";
        public static string EncryptionKeyAscii = "";
        public static string EncryptionKeyHex = "";
        public static string DateAndTime = "";
    }

    /// <summary>The shared registry settings class, with the plug-in list that only the client reads.</summary>
    public class RKey : RBCommon.RKey
    {
        /// <summary>Fills Global.lstPlugIn from the subkeys of ...\Remote Backup\Plugins (value ClassName; FriendlyName or the key name).</summary>
        public static void InitPlugIns()
        {
            Global.lstPlugIn.Clear();
            string path = @"SOFTWARE\" + System.IO.Path.GetDirectoryName(Global.REMOTE_BACKUP_SETTINGS) + @"\Plugins";
            using (RegistryKey k = Registry.LocalMachine.OpenSubKey(path))
            {
                if (k == null) return;
                foreach (string name in k.GetSubKeyNames())
                    using (RegistryKey p = k.OpenSubKey(name))
                    {
                        string cls = Convert.ToString(p.GetValue("ClassName"));
                        if (string.IsNullOrEmpty(cls)) continue;
                        Global.lstPlugIn.Add(new Global.PlugIn { ClassName = cls, FriendlyName = Convert.ToString(p.GetValue("FriendlyName") ?? name) });
                    }
            }
        }
    }

    /// <summary>Registry reads and writes under HKLM\SOFTWARE (Wow6432Node as fallback).</summary>
    public class rKey
    {
        public static string GetRegKeyValue(string sPath, string sKey, string sDefault = "") => new RBCommon.RKey().GetRegKeyValue(sPath, sKey, sDefault);

        public static void SetRegKeyValue(string sPath, string sKey, string sValue) => new RBCommon.RKey().SetRegKeyValue(sPath, sKey, sValue);

        public static string ReadRegistry(RegistryKey hive, string sPath, string sKey, string sDefault)
        {
            using (RegistryKey k = hive.OpenSubKey(sPath))
            {
                object v = k?.GetValue(sKey);
                return v == null ? sDefault : Convert.ToString(v);
            }
        }
    }

    /// <summary>Renders the SVG images of the window through the Svg package, no larger than MaximumSize.</summary>
    public class SVGParser
    {
        public static Size MaximumSize = new Size(32, 32);

        public static Bitmap GetBitmapFromSVG(string sFilePath)
        {
            Svg.SvgDocument doc = Svg.SvgDocument.Open(sFilePath);
            Size size = new Size((int)Math.Round(doc.Width.Value), (int)Math.Round(doc.Height.Value));
            if (size.Width <= 0 || size.Height <= 0 || size.Width > MaximumSize.Width || size.Height > MaximumSize.Height)
                size = MaximumSize;
            return doc.Draw(size.Width, size.Height);
        }
    }
}
