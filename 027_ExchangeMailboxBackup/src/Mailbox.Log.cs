using System;

namespace Exchange.Mailbox.Backup
{
    public partial class Mailbox
    {
        /// <summary>
        /// Where a message goes: the log file (always written) or the console only.
        /// </summary>
        public enum LogType
        {
            File, Console
        }

        public static void WriteLog(string strMessage, LogType type)
        {
            if (type == LogType.Console)
                Console.WriteLine(strMessage);
            else
                WriteLog(strMessage, 0);
        }
    }
}
