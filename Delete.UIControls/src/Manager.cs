// The product's own delete control library Delete.UIControls is missing from the first commit; its Manager holds the
// same catalog settings and log as Restore.UIControls.Manager, so it hands on to it (016's calls only).
using R = Restore.UIControls;

namespace Delete.UIControls
{
    public static class Manager
    {
        public static int DBType { get { return R.Manager.DBType; } set { R.Manager.DBType = value; } }
        public static string DBName { get { return R.Manager.DBName; } set { R.Manager.DBName = value; } }
        public static string DBServer { get { return R.Manager.DBServer; } set { R.Manager.DBServer = value; } }
        public static string DBUser { get { return R.Manager.DBUser; } set { R.Manager.DBUser = value; } }
        public static string DBPass { get { return R.Manager.DBPass; } set { R.Manager.DBPass = value; } }
        public static string DBPath { get { return R.Manager.DBPath; } set { R.Manager.DBPath = value; } }
        public static string strLPID { get { return R.Manager.strLPID; } set { R.Manager.strLPID = value; } }

        public static void WriteLog(string sMsg) { R.Manager.WriteLog(sMsg); }
        public static void WriteLog(string sMsg, int iLevel) { R.Manager.WriteLog(sMsg, iLevel); }
        public static string GetUpOneFolderLevel(string sPath) { return R.Manager.GetUpOneFolderLevel(sPath); }
        public static string ConvertSPWebsite(string sWeb, bool bToFolder) { return R.Manager.ConvertSPWebsite(sWeb, bToFolder); }
    }
}
