// The product's cloud plug-in (velreVelPlugins, missing from the first commit), written from its callers:
// 014 (Send_GCloud_Locations, the progress labels), 024 (the purge's cloud deletes) and 029 (Copy_No_Enc_Comp_Files).
// The callers set the static settings below, then make an instance and call one method; every method reports a
// failure by its result (false or an empty ID) and writes the error to the plug-in's logs.
using System;
using System.IO;
using System.Linq;

namespace velreVelPlugins
{
    public partial class velreVelPlugin
    {
        public static string ClientVersion = "";
        public static string BackupLog = "";
        public static string DebugLog = "";
        public static string SessionLog = "";
        public static int LogLevel;
        public static double LogSize;

        // Amazon S3 and Wasabi: the CloudDrive row's keys, bucket and Region. A Region that is a URL is the service
        // endpoint (Wasabi, or any S3-compatible server); otherwise it names an AWS region.
        public static string rbAWSAccessKey = "";
        public static string rbAWSSecretKey = "";
        public static string rbAWSBucketName = "";
        public static string rbAWSRegionEndpoint = "";
        public static string FtpUsernName = "";
        public static string rbAWSUploadStatus = "";

        // Google Drive: the folder under <program>\Json that holds the signed-in user's token.
        public static string GoogleDriveJasonName = "";
        public static string GoogleDriveUploadStatus = "";

        public static string Dropbox_AccessKey = "";
        public static string Dropbox_SecretKey = "";
        public static string Dropbox_RedirectUri = "";
        public static string Dropbox_AccessToken = "";
        public static string Dropbox_RefreshToken = "";
        public static int Dropbox_RetryCount = 5;
        public static int Dropbox_ChunkSize = 50 * 1024 * 1024;

        private static readonly object oLogLock = new object();

        // The file part of a store name (the callers pass it bare or behind a path).
        private static string NameOnly(string sName)
        {
            return (sName ?? "").Substring((sName ?? "").LastIndexOfAny(new[] { '\\', '/' }) + 1);
        }

        private static Exception Inner(Exception ex)
        {
            return ex is AggregateException && ex.InnerException != null ? Inner(ex.InnerException) : ex;
        }

        /// <summary>Writes the line to each log named when iLevel is within LogLevel; a log that reaches LogSize
        /// bytes is put aside as name(n).ext, as the product's other logs are.</summary>
        private static void WriteLog(string sMessage, int iLevel, params string[] sLogFiles)
        {
            if (iLevel > LogLevel) return;
            string sLine = " " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + " " + ClientVersion + ": " + sMessage;
            lock (oLogLock)
            {
                foreach (string sFile in sLogFiles.Where(f => !string.IsNullOrEmpty(f)).Distinct())
                {
                    try
                    {
                        File.AppendAllText(sFile, sLine + Environment.NewLine);
                        if (LogSize > 0 && new FileInfo(sFile).Length >= LogSize)
                        {
                            string sBase = Path.Combine(Path.GetDirectoryName(sFile), Path.GetFileNameWithoutExtension(sFile));
                            int n = 1;
                            while (File.Exists(sBase + "(" + n + ")" + Path.GetExtension(sFile))) n++;
                            File.Move(sFile, sBase + "(" + n + ")" + Path.GetExtension(sFile));
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
