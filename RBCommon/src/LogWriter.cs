// The product's log writer, written from its callers: 008 (one log file given to the constructor) and 014/024 (the
// static log paths they set, written by level, log and stage).
using System;
using System.IO;

public class LogWriter : IDisposable
{
    public static string LOG_PATH = "";
    public static string SESSION_LOG_PATH = "";
    public static string BACKUP_LOG_PATH = "";
    public static string DEBUG_LOG_PATH = "";
    public static string SCAN_LOG_PATH = "";
    public static string TEMPCHECK_LOG_PATH = "";

    private static readonly object oLock = new object();
    private readonly string sLogFile;

    public LogWriter()
    {
    }

    public LogWriter(string sPath)
    {
        sLogFile = sPath;
    }

    /// <summary>Appends a time-stamped line to the file given to the constructor.</summary>
    public void WriteLog(string sMessage)
    {
        Append(sLogFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + sMessage);
    }

    /// <summary>Writes when iLevel is within RKey.LOG_LEVEL. iLog: 0 session log, 1 backup log, 2 debug log,
    /// 3 both session and backup log; sStage tags the line.</summary>
    public void WriteLog(string sMessage, int iLevel, int iLog, string sStage = "")
    {
        if (iLevel > RBCommon.RKey.LOG_LEVEL) return;
        string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + (string.IsNullOrEmpty(sStage) ? "" : " [" + sStage + "]") + " " + sMessage;
        if (iLog == 0 || iLog == 3) Append(SESSION_LOG_PATH, line);
        if (iLog == 1 || iLog == 3) Append(BACKUP_LOG_PATH, line);
        if (iLog == 2) Append(DEBUG_LOG_PATH, line);
    }

    public void Dispose()
    {
    }

    // A log that cannot be written (no path, missing folder, locked file) is skipped.
    private static void Append(string sFile, string sLine)
    {
        if (string.IsNullOrEmpty(sFile)) return;
        lock (oLock)
        {
            try
            {
                File.AppendAllText(sFile, sLine + Environment.NewLine);
            }
            catch (Exception)
            {
            }
        }
    }
}
