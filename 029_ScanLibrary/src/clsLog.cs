using System;
using System.IO;
using System.Text;

namespace ScanLibrary
{
	/// <summary>
	/// Process-wide log settings and writer. All fields are static, so every caller shares one set
	/// of log paths and one level.
	/// </summary>
	public static class clsLog
	{
		#region Public Members
		public static string strBackupLog;
		public static string strSessionLog;
		public static string strScanLog;
		public static string strVssLog;
		/// <summary>
		/// A message is written only when its level is at or below this value. A higher value gives
		/// more detail.
		/// </summary>
		public static int intLogLevel;
		public static string strVersion;
		public static string strPrepLog;
		public static string strNotPrepLog;
		public static string strNotTransLog;
		
		public static string strVssPrepLog;
		
		public static string strVssNotPrepLog;
		
		/// <summary>
		/// This is the size threshold in bytes at which a log file is rotated. A value of zero or
		/// less disables rotation.
		/// </summary>
		public static double dblLogSize;
		#endregion

		#region Log levels and files of the newer calls
		/// <summary>Log file numbers (the LogType of WriteLog) for the prep and exception lines.</summary>
		public const int FileName_Prep = 3;
		public const int FileName_Exce = 0;

		/// <summary>Levels: a line is written when intLogLevel is at or above its value.</summary>
		public enum LogLevels { ERROR = 0, EXCEPTIONS = 0, WARNING = 1, EXECBACKUP = 1, INFO = 2, DEBUG_PREP = 3 }

		/// <summary>Log files: the protocol (session) log and the file-list (scan) log.</summary>
		public enum ProtocolLogTypes { PROTOCOL_LOG = 0, FILELIST_LOG = 2 }

		public static void WriteLog(string strmessage, uint nLevel, int LogType)
		{
			WriteLog(strmessage, (int)nLevel, LogType);
		}

		public static void WriteLog(string strmessage, ProtocolLogTypes LogType, LogLevels nLevel)
		{
			WriteLog(strmessage, (int)nLevel, (int)LogType);
		}
		#endregion

		#region Write log to file
		/// <param name="LogType">0 = Session Log, 1 = Backup log</param>
		public static void WriteLog(string strmessage, int nLevel, int LogType)
		{
			try 
			{
				DateTime dtNow = DateTime.Now;
				string sSessionmsg = null;
				string sBackupmsg = null;
				if (intLogLevel >= nLevel) 
				{
					// The session-style line carries strVersion, and every log type except the
					// backup log uses it.
					sSessionmsg = " " + dtNow.ToShortDateString() + " " + dtNow.ToLongTimeString() + " " + strVersion + ": " + strmessage;
					sBackupmsg = " " + dtNow.ToShortDateString() + " " + dtNow.ToLongTimeString() + " " + strmessage;
					if (LogType == 0) 
					{
						//Session Log
						StreamWriter oLogWriter = new StreamWriter(strSessionLog, true, Encoding.UTF8);
						oLogWriter.WriteLine(sSessionmsg);
						oLogWriter.Close();
						// Rotation is checked after the write, so the line that crosses the limit
						// stays in the old file.
						if (dblLogSize > 0) 
						{
							Split_Logfile(strSessionLog);
						}
					}
					else if (LogType == 1) 
					{
						//Backup log
						StreamWriter oLogWriter = new StreamWriter(strBackupLog, true, Encoding.UTF8);
						oLogWriter.WriteLine(sBackupmsg);
						oLogWriter.Close();
						if (dblLogSize > 0) 
						{
							Split_Logfile(strBackupLog);
						}
					}
					else if (LogType == 2) 
					{
						//Scan log
						StreamWriter oLogWriter = new StreamWriter(strScanLog, true, Encoding.UTF8);
						oLogWriter.WriteLine(sSessionmsg);
						oLogWriter.Close();
						if (dblLogSize > 0) 
						{
							Split_Logfile(strScanLog);
						}
					}
					else if (LogType == 3)
					{
						//Prep log
						StreamWriter oLogWriter = new StreamWriter(strPrepLog, true, Encoding.UTF8);
						oLogWriter.WriteLine(sSessionmsg);
						oLogWriter.Close();
						if (dblLogSize > 0) 
						{
							Split_Logfile(strPrepLog);
						}
					}
					else if (LogType == 4) 
					{
						//Not Prep log
						StreamWriter oLogWriter = new StreamWriter(strNotPrepLog, true, Encoding.UTF8);
						oLogWriter.WriteLine(sSessionmsg);
						oLogWriter.Close();
						if (dblLogSize > 0) 
						{
							Split_Logfile(strNotPrepLog);
						}
					}
					else if (LogType == 5) 
					{
						//Vss log
						StreamWriter oLogWriter = new StreamWriter(strVssLog, true, Encoding.UTF8);
						oLogWriter.WriteLine(sSessionmsg);
						oLogWriter.Close();
						if (dblLogSize > 0) 
						{
							Split_Logfile(strVssLog);
						}
					}
					else if (LogType == 7) 
					{
						//Not Trans log
						StreamWriter oLogWriter = new StreamWriter(strNotTransLog, true, Encoding.UTF8);
						oLogWriter.WriteLine(sSessionmsg);
						oLogWriter.Close();
						if (dblLogSize > 0) 
						{
							Split_Logfile(strNotTransLog);
						}
					}
					else if (LogType == 8) 
					{
						 //VssPrep log
						StreamWriter oLogWriter = new StreamWriter(strVssPrepLog, true, Encoding.UTF8);
						oLogWriter.WriteLine(sSessionmsg);
						oLogWriter.Close();
						if (dblLogSize > 0) 
						{
							Split_Logfile(strVssPrepLog);
						}
					}
					else if (LogType == 9) 
					{
						//VssNotPrep log
						StreamWriter oLogWriter = new StreamWriter(strVssNotPrepLog, true, Encoding.UTF8);
						oLogWriter.WriteLine(sSessionmsg);
						oLogWriter.Close();
						if (dblLogSize > 0) 
						{
							Split_Logfile(strVssNotPrepLog);
						}
					}
				}
				
			}
			catch (Exception) 
			{
			}
		}
		#endregion

		#region Split Logfile based on size
		/// <summary>
		/// Renames a file that has reached dblLogSize to the first free name, such as
		/// "backup(1).log" and then "backup(2).log". The next write recreates the original name.
		/// </summary>
		public static void Split_Logfile(string sFilename)
		{
            // FileInfo.Length throws if the file is missing. The empty catch below swallows that.
            FileInfo oFile = new FileInfo(sFilename);
			try 
			{
                if (oFile.Length >= dblLogSize)
				{
					//Get the filename, path and extension
					string sFileName = oFile.Name.Replace(oFile.Extension, string.Empty);
                    string sFilePath = oFile.Directory.FullName;
                    string sExtension = oFile.Extension;
                    //Check if this file already exists so we can get a new number for it
                    if (oFile.Exists)
					{
						int j = 0;
						bool IsnumberAdded = false;
						// Tries (1), (2) and so on until it finds a free name, so the loop always
						// ends once a free slot turns up.
						do
						{
							j++;
							string sNum = "(" + j + ")";
                            if (!File.Exists(sFilePath + "\\" + sFileName + sNum + sExtension)) 
							{
								IsnumberAdded = true;
								sFileName = sFileName + sNum;
							}
						}
						while (!(IsnumberAdded));
					}
					
					//rename file to new name
                    oFile.MoveTo(sFilePath + "\\" + sFileName + sExtension);

				}
			}
			catch (Exception) 
			{
			}
		}
		#endregion
	}

	/// <summary>Log file numbers (WriteLog's LogType) of the debug lines.</summary>
	public enum LOG_EXTRA { DEBUG_GENERIC = 0, DEBUG_PREP = 3 }
	/// <summary>Levels (WriteLog's nLevel) of the standard and the partial lines.</summary>
	public enum LOG_TYPE { LOG_PARTIAL = 0, LOG_STANDARD = 1 }
	/// <summary>Log file numbers (WriteLog's LogType) by operation.</summary>
	public enum LOG_OPERATION_TYPE { BACKUP = 1 }
	public static class COMMON_ENUMS
	{
		public enum LOG_LEVEL { LOG_DEBUG = 0 }
	}
}
