/*
 * Appends one line, prefixed with a space and the local date and time, to the file at sLogPath,
 * creating it if absent; any failure is ignored.
 */
using System;
using System.IO;

namespace ZalroVel
{

    public partial class frmBackupProgress
    {
        public void WriteNewLog(string strMessage, string sLogPath)
        {
            try
            {
                strMessage = " " + DateTime.Now.ToString() + " " + strMessage;

                StreamWriter file = new StreamWriter(sLogPath, true);
                file.WriteLine(strMessage);
                file.Flush();
                file.Close();
            }
            catch (Exception ex)
            {
            }
        }
    }
}
