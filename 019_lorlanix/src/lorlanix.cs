using System;
using System.IO;

namespace lorlanix
{
    /// <summary>
    /// Settings of the downloader and its log: HTTP timeouts in milliseconds (the HttpWebRequest
    /// defaults) and the number of retries after the first failed attempt.
    /// </summary>
    public static class lorlanix
    {
        public static int HttpTimeOut = 100000;
        public static int HttpReadWriteTimeout = 300000;
        public static int HttpRetryCount = 3;

        /// <summary>
        /// Appends one line to a log file per day in the application base folder. Failures to
        /// write are swallowed so logging never stops a download.
        /// </summary>
        public static void WriteLog(string strMessage, int nLevel)
        {
            string strLogFileName = AppDomain.CurrentDomain.BaseDirectory + "Downloader-" + DateTime.Now.ToString("yyyyMMdd") + ".log";
            try
            {
                DateTime now = DateTime.Now;
                File.AppendAllText(strLogFileName, now.ToShortDateString() + " " + now.ToLongTimeString() + ": " + strMessage + Environment.NewLine);
            }
            catch
            {
            }
        }
    }
}
