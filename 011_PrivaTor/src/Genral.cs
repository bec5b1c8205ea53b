/*
 * Reads database settings from the local machine registry, builds an OLE DB connection string for
 * either an Access file named backup.mdb or a SQL Server catalog, and uses it to find files in a
 * folder that the backup catalog does not list for a given set and extension. GetLongFileName
 * drives the flow. Initialize opens the connection, GetFilesfromDir lists the folder and points
 * the log at AppFolder, and GetFilesfromDB closes that connection and reads the catalog on a fresh
 * one. The first unlisted file is copied to a temporary folder under a name cut to a length limit
 * and made unique by FileNameCreation, which reports its choice through the static strFName and
 * intFleCNT.
 */
using System;
using System.Data.OleDb;
using System.Data;
using System.Threading;
using System.IO;
using Microsoft.Win32;
namespace PrivaTor
{
	public partial class Genral
	{

		private string DBPath;
		private bool bDBOpen;
		/// <summary>
		/// Built by Initialize and read again by OpenDB, GetFilesfromDB and
		/// GetTempPathFromPrefrences, each of which makes its own connection from it.
		/// </summary>
		private string connstring;
		private string connstringtemp;
		private string AppFolder;
		private long lngSetID;
		private string strExtension;
		private string strSecureKey;
		private int intEncryptMethod;
		private string AccessConnectTemp;
		private string TempDBPath;
		private string strSessionLog;
		private string strVersion;
		/// <summary>
		/// Replaced, disposed and set to null by GetFilesfromDB and GetTempPathFromPrefrences, so
		/// after either call db is null until Initialize or OpenDB creates a new one.
		/// </summary>
		private OleDbConnection db;

		private string strExchTempFolder;
		/// <summary>
		/// 0 selects the Access file; any other value selects SQL Server.
		/// </summary>
		private int intDBType;
		private string sDBUser;
		private string sDBPass;
		private string sDBServer;
		private string sDBDatabase;
		private string strLastErrMsg;
		private DataTable objDT = new DataTable();
		/// <summary>
		/// Static, so shared by every instance: FileNameCreation leaves the chosen copy name here
		/// and GetLongFileName reads it when building its result.
		/// </summary>
		private static string strFName;
		public string strLog;
		public string strLogFile;
		/// <summary>
		/// Static counter for the "(n)" suffix; GetLongFileName resets it to 0 before each
		/// FileNameCreation call.
		/// </summary>
		private static int intFleCNT = 0;

		public Genral()
		{
			// strLog starts empty, so WriteLog calls fail silently until GetFilesfromDir sets a
			// log file path, which also overwrites strLogFile.
			strLog = "";
			strLogFile = AppDomain.CurrentDomain.BaseDirectory;
		}

		public string ExchTempFolder
		{
			get
			{
				return strExchTempFolder;
			}
			set
			{
				strExchTempFolder = value;
			}
		}

		public bool IsDBOpen
		{
			get
			{
				return bDBOpen;
			}
			set
			{
				bDBOpen = value;
			}
		}

		public string Version
		{
			get
			{
				return strVersion;
			}
			set
			{
				strVersion = value;
			}
		}

		public string SessionLog
		{
			get
			{
				return strSessionLog;
			}
			set
			{
				strSessionLog = value;
			}
		}

		public string strDBPath
		{
			get
			{
				return DBPath;
			}
			set
			{
				DBPath = value;
			}
		}
		public string Extension
		{
			get
			{
				return strExtension;
			}
			set
			{
				strExtension = value;
			}
		}

		public string LastError
		{
			get
			{
				return strLastErrMsg;
			}
			set
			{
				strLastErrMsg = value;
			}
		}

		public string SecureKey
		{
			get
			{
				return strSecureKey;
			}
			set
			{
				strSecureKey = value;
			}
		}

		public long SetID
		{
			get
			{
				return lngSetID;
			}
			set
			{
				lngSetID = value;
			}
		}

		public int EncryptMethod
		{
			get
			{
				return intEncryptMethod;
			}
			set
			{
				intEncryptMethod = value;
			}
		}

		/// <summary>
		/// Keeps the current connection while bDBOpen is true; otherwise opens a new one from
		/// connstring. Returns false on failure, with the message in LastError and the log.
		/// </summary>
		public bool OpenDB()
		{
			bool OpenDBRet = default(bool);
			try
			{
				if (!(bDBOpen == true))
				{
					db = new OleDbConnection();
					db.ConnectionString = connstring;
					db.Open();
					bDBOpen = true;
				}
				OpenDBRet = bDBOpen;
			}
			catch (Exception ex)
			{
				strLastErrMsg = ex.Message + " in OpenDB()";
				WriteLog(strLastErrMsg);
				bDBOpen = false;
			}
			return OpenDBRet;
		}

		/// <summary>
		/// Clears bDBOpen only after Close succeeds; when Close throws, for instance because db is
		/// null, the message goes to LastError and the flag keeps its value.
		/// </summary>
		public bool CloseDB()
		{
			bool CloseDBRet = default(bool);
			try
			{
				db.Close();
				bDBOpen = false;
			}
			catch (Exception ex)
			{
				strLastErrMsg = ex.Message + " in CloseDB()";
				WriteLog(strLastErrMsg);
			}
			return CloseDBRet;
		}

		/// <summary>
		/// Must run before the other database methods, since it alone builds connstring, reads
		/// AppFolder and sets intDBType.
		/// </summary>
		public object Initialize()
		{
			object initializeRet = default(object);
			try
			{
				WriteLog("Calling Initialize()...");
                RegistryKey crkey;
                string key = "SOFTWARE\\Quantum Tech, Inc.\\Remote Backup\\Settings";
                // Tries the native registry view first, then the Wow6432Node view that 64-bit
                // Windows uses for 32-bit program settings.
                crkey = Registry.LocalMachine.OpenSubKey(key, true);
                if (crkey == null)
                {
                    key = "SOFTWARE\\Wow6432Node\\Quantum Tech, Inc.\\Remote Backup\\Settings";
                    crkey = Registry.LocalMachine.OpenSubKey(key, true);
                }

                // A missing or non-numeric DBType falls back to 0, the Access file; if neither key
                // opened, crkey is null, this read fails too, and the next read outside this try
                // sends control to the outer catch.
                try
				{
					intDBType = Convert.ToInt32(crkey.GetValue("DBType"));
				}
				catch (Exception ex)
				{
					intDBType = 0;
				}

				// Convert.ToString turns a missing registry value into an empty string.
				sDBDatabase = Convert.ToString(crkey.GetValue("DBName"));
				sDBServer = Convert.ToString(crkey.GetValue("DBServer"));
				sDBUser = Convert.ToString(crkey.GetValue("DBUser"));
				sDBPass = Convert.ToString(crkey.GetValue("DBPass"));

				AppFolder = Convert.ToString(crkey.GetValue("ClientDB"));
				// The Access file is always named backup.mdb inside the ClientDB folder.
				DBPath = AppendBS(AppFolder) + "backup.mdb";
				if (intDBType == 0)
				{
					connstring = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + DBPath + ";User Id=;Password=;";
				}
				else
				{
					// An empty DBUser switches to Windows integrated authentication; otherwise the
					// user and password go into the string.
					if (!(sDBUser == string.Empty | sDBUser == ""))
					{
						connstring = "Provider=SQLOLEDB;Data Source=" + sDBServer + ";Initial Catalog=" + sDBDatabase + ";User ID=" + sDBUser + ";Password=" + sDBPass + ";";
					}
					else
					{
						connstring = "Provider=SQLOLEDB;Data Source=" + sDBServer + ";Initial Catalog=" + sDBDatabase + ";Integrated Security=SSPI;";
					}
				}

				// This connection stays open until GetFilesfromDB or GetTempPathFromPrefrences
				// closes it.
				db = new OleDbConnection(connstring);
				db.Open();
				bDBOpen = true;
				WriteLog("connstring : " + db.ConnectionString);
				// True is logged as -1 and false as 0.
				WriteLog("bDBOpen : " + Convert.ToString(0 + (bDBOpen ? -1 : 0)));
			}
			catch (Exception ex)
			{
				// Errors are recorded in LastError and the log rather than thrown; the method's
				// return value is always null.
				strLastErrMsg = ex.Message + " in Initialize()";
				WriteLog(strLastErrMsg);
			}
			return initializeRet;
		}

		/// <summary>
		/// Returns bare file names, not full paths, one per entry of the directory listing. It also
		/// sets the log file to LongFileName.log inside AppFolder, so it must run after Initialize
		/// has read AppFolder.
		/// </summary>
		public string[] GetFilesfromDir(string Path)
		{
			strLogFile = AppFolder;
			strLog = AppendBS(strLogFile) + "LongFileName.log";
			System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(Path);
			System.IO.FileInfo[] fileList = di.GetFiles();
			string[] FilesArray = new string[fileList.Length];
            int intCount = -1;
			if (Directory.Exists(Path))
			{
				foreach (System.IO.FileInfo fi in fileList)
				{
					WriteLog("Dana " + fi.Name);
					// intCount starts at -1 so the first increment yields index 0; the array was
					// sized to the listing, so every name fits.
					FilesArray[System.Threading.Interlocked.Increment(ref intCount)] = fi.Name;
				}

			}
			return FilesArray;
		}


		/// <summary>
		/// Reads TempPath from the Preferences table on a connection of its own, closing any open
		/// one first. A null TempPath yields the string "1"; errors are logged and rethrown, and db
		/// is disposed and left null in every case.
		/// </summary>
		private string GetTempPathFromPrefrences()
		{
			WriteLog("Calling GetTempPathFromPrefrences()...");
			
				OleDbCommand Command;
				string sQuery;
				string strTempPath = "";
				if (bDBOpen)
					CloseDB();
				db = new OleDbConnection();
				db.ConnectionString = connstring;

				try
				{
					db.Open();
					sQuery = "Select [TempPath] From [Preferences]";
					Command = new OleDbCommand(sQuery, db);
					Command.CommandType = CommandType.Text;
					WriteLog("sQuery : " + sQuery);
					
					if (Microsoft.VisualBasic.Information.IsDBNull(Command.ExecuteScalar()))
						{
							strTempPath = "1";
					}
				else
				{
					strTempPath = Convert.ToString(Command.ExecuteScalar());
				}
				
					db.Close();
					WriteLog("strTempPath : " + strTempPath);
				
				}
				catch (Exception ex)
				{
					WriteLog("Error in GetTempPathFromPrefrences(). Err : " + ex.Message.ToString());
					throw ex;

				}
				finally
				{
					db.Dispose();
					db = null;
				}
			
			return strTempPath;
		}
		/// <summary>
		/// Copies at most one file per call: the first file in Path whose full path matches no
		/// catalog row of the set and extension. Returns the source path and the copy's path, both
		/// empty when every file is listed or the catalog query returns no rows.
		/// </summary>
		public string[] GetLongFileName(string Path, string strExt, long intSetID, string strTempLocation, long intFileNameLength)
		{
			Initialize();
			string[] strarray = new string[2];
			string strFileToCopy;

			string[] FilesArray;
			FilesArray = GetFilesfromDir(Path);
			objDT = GetFilesfromDB(Path, strExt, intSetID);

			strFileToCopy = "";

			if ((objDT != null) & objDT.Rows.Count > 0)
			{
				int h = 0;
				int j = 0;
				for (h = 0; h <= FilesArray.Length - 1; h++)
				{
					int CountOfFile = 0;
					for (j = 0; j <= objDT.Rows.Count - 1; j++)
					{
						// Column 3 is LongPathID from the GetFilesfromDB query: when it is set,
						// the stored full path is the joined LongPath in column 0; otherwise it is
						// Filename in column 2.
						if (objDT.Rows[j].ItemArray[3].ToString() != "")
						{
							if ((AppendBS(Path) + FilesArray[h]) == objDT.Rows[j].ItemArray[0].ToString())
							{
								CountOfFile = CountOfFile + 1;
							}
						}
						else
						{
							if ((AppendBS(Path) + FilesArray[h]) == objDT.Rows[j].ItemArray[2].ToString())
							{
								CountOfFile = CountOfFile + 1;
							}
						}
					}

                    // Only a file with no matching row is copied, and the break below ends the
                    // scan after it.
                    if (CountOfFile == 0)
                    {
                        string lname = "";
                        string sname = "";
                        if (strTempLocation != "")
                        {
                            if (!Directory.Exists(strTempLocation))
                            {
                                Directory.CreateDirectory(strTempLocation);
                            }
                        }

                        // A name longer than the limit keeps its extension and cuts the part
                        // before it to intFileNameLength; for example, with a limit of 8,
                        // verylongname.docx becomes verylong.docx.
                        if (FilesArray[h].Length > intFileNameLength)
                        {
                            Extension = System.IO.Path.GetExtension(FilesArray[h]);
                            sname = string.IsNullOrEmpty(Extension) ? FilesArray[h] : FilesArray[h].Replace(Extension, "");
                            sname = sname.Substring(0, Convert.ToInt32(intFileNameLength));
                            sname += Extension;
                        }
                        else
                        {
                            sname = FilesArray[h].ToString();
                        }

                        // If that name is taken in the temporary folder, the counter and strFName
                        // are reset before FileNameCreation picks a numbered name; otherwise
                        // strFName takes the name directly. Either copy overwrites any file at the
                        // target.
                        if (CheckFileAlreayExists(AppendBS(strTempLocation) + sname))
                        {
                            intFleCNT = 0;
                            strFName = "";
                            sname = FileNameCreation(AppendBS(strTempLocation), sname, intFileNameLength);
                            Microsoft.Experimental.IO.LongPathFile.Copy(AppendBS(Path) + FilesArray[h].ToString(), AppendBS(strTempLocation) + sname, true);
                        }
                        else
                        {
                            strFName = sname;
                            Microsoft.Experimental.IO.LongPathFile.Copy(AppendBS(Path) + FilesArray[h].ToString(), AppendBS(strTempLocation) + sname, true);
                        }

                        // Recording the source path also marks that a copy was made, which the
                        // second result slot depends on.
                        strFileToCopy = AppendBS(Path) + FilesArray[h].ToString();
                        break;
                    }
				}
			}


			strarray = new string[2];
			strarray[0] = strFileToCopy;
			// strFName holds the name the copy got; slot 1 is empty when nothing was copied.
			strarray[1] = strFileToCopy == "" ? "" : AppendBS(strTempLocation) + strFName;
			return strarray;
		}


		/// <summary>
		/// An empty name counts as absent without consulting File.Exists.
		/// </summary>
		private bool CheckFileAlreayExists(string strFileName)
		{

			if (strFileName == "")
			{
				return false;
			}

			if (File.Exists(strFileName))
			{
				return true;
			}
			else
			{
				return false;
			}

		}


		/// <summary>
		/// Finds a free name by adding "(n)" before the extension and calling itself until no file
		/// exists at that name. A name longer than intFileNameLength is cut to that length first.
		/// </summary>
		private string FileNameCreation(string strFolderName, string strFileName, long intFileNameLength)
		{
			string strReturn;
			string actualFileNamewithLength = "";
			string sname = "";
			if (strFileName != "")
			{
				if (CheckFileAlreayExists(strFolderName + strFileName))
				{

					string strOutPath;
					strOutPath = "";


					Extension = System.IO.Path.GetExtension(strFileName);

					if (strFileName.Length > intFileNameLength)
					{
						strFileName = strFileName.Substring(0, Convert.ToInt32(intFileNameLength));
					}
					sname = string.IsNullOrEmpty(Extension) ? strFileName : strFileName.Replace(Extension, "");
                    // Example: report.txt exists and intFleCNT is 0, so strFName becomes
                    // report(1).txt; the recursive call checks that name and, if it is free,
                    // stores it in strFName, which this frame then returns. The answer travels
                    // through strFName rather than through the recursive call's return value.
                    intFleCNT = intFleCNT + 1;
					strFName = sname + "(" + intFleCNT + ")" + Extension;
					FileNameCreation(strFolderName, strFName, intFileNameLength);
				}
				else
				{
					strFName = strFileName;
					strReturn = strFileName;
					return strReturn;
				}
			}
			return strFName;
		}

		/// <summary>
		/// Returns rows in a fixed column order (LongPath, File, Filename, LongPathID) that
		/// GetLongFileName reads by index, so reordering the select changes its matching. The LEFT
		/// JOIN keeps catalog rows that have no LongPaths entry, leaving LongPath null for them.
		/// </summary>
		public DataTable GetFilesfromDB(string strPath, string strExt, long intSetID)
		{
			OleDbCommand Command;
			DataTable dtFilenameNPath = new DataTable();
			// Closes the connection that Initialize opened before db is replaced.
			if (bDBOpen)
				CloseDB();
			db = new OleDbConnection();
			db.ConnectionString = connstring;
			WriteLog("Calling GetFilesfromDB()...");
			
				try
				{
					db.Open();
					string sQuery;
					sQuery = "";
				sQuery = "Select LPath.LongPath, Cat.File, Cat.Filename, Cat.LongPathID FROM [Catalog] Cat LEFT JOIN [LongPaths] LPath On Cat.LongPathID = LPath.PathID Where ((Cat.SetNameID) = " + intSetID + ") And ((Cat.Extension) = ?)";
					WriteLog("sQuery : " + sQuery);
					Command = new OleDbCommand(sQuery, db);
					// OLE DB binds ? markers by position, so the parameter name does not matter; a
					// null extension is sent as an empty string.
					Command.Parameters.AddWithValue("@Extension", strExt ?? "");
					OleDbDataAdapter da = new OleDbDataAdapter();
					da.SelectCommand = Command;
					da.Fill(dtFilenameNPath);
				}
				catch (Exception ex)
				{
					WriteLog("Error in GetFilesfromDB(). Err : " + ex.Message.ToString());
					throw ex;
				}
				finally
				{
					// db is disposed and nulled even on success, so the connection Initialize
					// opened is gone afterward.
					db.Dispose();
					db = null;
				}
			
			return dtFilenameNPath;
		}

		private void InsertLongFileNametoDB()
		{

		}

		/// <summary>
		/// Prefixes each message with the local time and appends it to strLog, creating the file if
		/// needed. Any failure is swallowed, including the empty path the constructor leaves in
		/// strLog, so logging errors never reach the caller.
		/// </summary>
		public void WriteLog(string strMessage)
		{
			try
			{
				if (strLog != null)
				{
					if (!File.Exists(strLog))
					{
						File.Create(strLog).Close();
					}
					strMessage = DateTime.Now.ToString() + " " + strMessage;
					StreamWriter file = new StreamWriter(strLog, true);
					file.WriteLine(strMessage);
					file.Close();
				}
			}
			catch (Exception ex)
			{
			}
		}
	}
}
