// RBDelete.exe's own small classes that the first commit lacks, written from FtpSession's calls: the session state
// (Global), the server of the catalog's Preferences, the log (the restore/delete controls' Manager), the queued
// delete and its list item.
namespace RBDelete
{
    public static class Global
    {
        public static string ACCT = "", HOST = "", PORT = "", USER = "", PASS = "", VER = "", THROTTLE = "";
        public static bool AdvFtpServer, ReuseFTPConnection;
        public static long DeQueueCount;
        public static Dart.Ftp.Ftp[] Ftpsessions;
    }

    public static class Preferences
    {
        public static string ServerURL = "", FTPPort = "";
    }

    public static class Manager
    {
        public static void WriteLog(string sMsg) { Restore.UIControls.Manager.WriteLog(sMsg); }
        public static void WriteLog(string sMsg, int iLevel) { Restore.UIControls.Manager.WriteLog(sMsg, iLevel); }
        public static string AppendFS(string strA, string sSub) { return Restore.UIControls.Manager.AppendFS(strA, sSub); }
    }

    /// <summary>One store file to delete: /SubFolder/RemotePath on the server, for catalog row lngCatID.</summary>
    public class FtpDownload
    {
        public string RemotePath, SubFolder;
        public int iRetry;
        public long lngCatID;
        public DeleteListItem lstItem;
    }

    /// <summary>The outcome of one listed file.</summary>
    public class DeleteListItem
    {
        public string OrigName;
        public bool DELETED_FROM_SERVER, DELETE_FAILED = true;
    }
}
