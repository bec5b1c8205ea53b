// rClient's Logs: the session log <LOGFolder>\rClient.log, written from its callers in this part
// (WriteLog(message[, level[, type]])); a message above the Settings LOG_LEVEL is not written.
using System;
using System.IO;

namespace rClient
{
    public class Logs
    {
        private static readonly object sync = new object();

        public static void WriteLog(string sMessage, int iLevel = 0, int iType = 0)
        {
            if (iLevel > Global.LOG_LEVEL) return;
            try
            {
                string folder = !string.IsNullOrEmpty(Global.LOGFolder) ? Global.LOGFolder : Common.AppendBS(string.IsNullOrEmpty(Global.ClientDB) ? System.Windows.Forms.Application.StartupPath : Global.ClientDB) + "Logs";
                Directory.CreateDirectory(folder);
                lock (sync)
                    File.AppendAllText(Path.Combine(folder, "rClient.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  " + sMessage + Environment.NewLine);
            }
            catch (Exception)
            {
            }
        }
    }
}
