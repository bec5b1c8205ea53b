/*
 * Holds settings and status for a background job and the database and naming helpers around it.
 * GetAll256FilesfromDir starts a thread that runs GetAll256FilesfromDirectories on the given path
 * and returns Coleccion at once, before that work has finished; GetAll256Files reads the same
 * array later. CheckDataExists and Insert256Records query and write the LongPaths256 table through
 * DBModule, choosing the Access or SQL Server call by DbType and using the public connection
 * fields set by the caller. FileNameCreation picks a free "(n)" name in a folder with a long-path
 * existence check and reports it through the static strFName.
 */
using System;
using System.Data.OleDb;
using System.Data;
using System.Threading;
using System.IO;


namespace PrivaTor
{
	public partial class LongFiles
	{

		private string DBPath;
		private bool bDBOpen;
		private string connstring;
		private string connstringtemp;
		private string AppFolder;
		private string strExtension;
		private string strSecureKey;
		private int intEncryptMethod;
		private string AccessConnectTemp;
		private string TempDBPath;
		private string strSessionLog;
		private string strVersion;
		private OleDbConnection db;

		private string strExchTempFolder;
		private string strLastErrMsg;

		public DataTable objDT = new DataTable();

		/// <summary>
		/// Per instance here, unlike the static strFName below, so instances share the chosen name
		/// but keep separate counters.
		/// </summary>
		public int intFleCNT = 0;
		private static string strFName;

        /// <summary>
        /// Typed as object, so DynamicDataTable casts it to DataTable before adding columns.
        /// </summary>
        public object dt = new DataTable();
		public string strLog;
		public string strLogFile;

		/// <summary>
		/// Status starts as Ready with no error and zero progress; objDB is created here because
		/// every query and insert goes through it.
		/// </summary>
		public LongFiles()
		{
			strLog = "";
			strLogFile = AppDomain.CurrentDomain.BaseDirectory;
			strLFStatus = "Ready";
			strLFError = "";
			intLFProgress = 0;
			objDB = new DBModule();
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

		/// <summary>
		/// Backed by the public lngSetID field declared further down, so both always hold the same
		/// value.
		/// </summary>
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
		/// Appends a timestamped line to strLog, creating the file first; any failure, including
		/// the empty path set by the constructor, is swallowed.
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

        /// <summary>
        /// Walks the tree depth-first with the long-path directory enumeration, passing sDir and
        /// each subdirectory to GetLongFilesfromDir. Any path containing $RECYCLE.BIN is skipped
        /// along with everything below it; the match is case-sensitive.
        /// </summary>
        private void TreeScan(string sDir)
        {
            GetLongFilesfromDir(sDir);
            foreach (string d in Microsoft.Experimental.IO.LongPathDirectory.EnumerateDirectories(sDir, "*.*"))
            {
                if (d.IndexOf("$RECYCLE.BIN") == -1)
                {
                    TreeScan(d);
                    GetLongFilesfromDir(d);
                }
            }
        }


        /// <summary>
        /// Returned as is by both GetAll256 methods.
        /// </summary>
        public string[] Coleccion;

        /// <summary>
        /// Returns the folder part of a path, all segments but the last, joined through AppendBS
        /// and ending with AppendBS. Empty segments are skipped; a path with one segment is
        /// returned unchanged, and any exception yields an empty string.
        /// </summary>
        private string GetDirNamefromFilePath(string sPat)
		{
			try
			{
				string[] FoldersArray;

				string sDestName = "";

                FoldersArray = sPat.Split(System.IO.Path.DirectorySeparatorChar);
				if (!(FoldersArray == null) & FoldersArray.Length > 0)
				{
					if (FoldersArray.Length == 1)
					{
						return FoldersArray[0].ToString();
					}
					else
					{
						for (int i = 0; i <= FoldersArray.Length - 2; i++)
						{
							if (FoldersArray[i] != "")
							{
								// Example: C:\Data\a.txt splits into C:, Data and a.txt; at i = 0
								// the first two are joined and i is advanced past Data, and the
								// loop stops before the file name.
								if (i == 0)
								{
									sDestName = AppendBS(FoldersArray[0].ToString()) + FoldersArray[1].ToString();
									i = i + 1;
								}
								else
								{
									sDestName = AppendBS(sDestName) + FoldersArray[i].ToString();
								}
							}
						}

						return AppendBS(sDestName);

					}
				}

				return "";
			}
			catch (Exception ex)
			{
				return "";
			}
		}
		/// <summary>
		/// Read and set through LFStatus, LFError and LFProgress.
		/// </summary>
		private string strLFStatus;
		private string strLFError;
		private int intLFProgress;

		/// <summary>
		/// True only when at least one row matches folder, file, set and extension; a failed query
		/// is logged and reported as false, the same as no match.
		/// </summary>
		private bool CheckDataExists(string sSourceFolder, string sSourceFile, int sSetID, string sExtension)
		{
			bool ErrReturn;

			DataTable Dt;
			string strQuery = "";

			// Doubling single quotes keeps them inside the SQL literals, so it's.txt becomes
			// it''s.txt. A null extension stays null and the concatenation turns it into an empty
			// literal, matching rows whose Extension is ''.
			sSourceFolder = sSourceFolder.Replace("'", "''");
			sSourceFile = sSourceFile.Replace("'", "''");
			if (sExtension != null)
			{
				sExtension = sExtension.Replace("'", "''");
			}

			strQuery = "Select * from [LongPaths256] Where SourceFolder = '" + sSourceFolder + "' and SourceFile = '" + sSourceFile + "' and SetNameID = " + sSetID + " and Extension = '" + sExtension + "'";
			try
			{
				if (DbType == 0)
				{
					Dt = objDB.GetData_MDB(MDBPath, MDBName, strQuery);
				}
				else
				{
					Dt = objDB.GetData_SQL(strQuery, SQLServerName, SQLUserName, SQLPassword, SQLDBName);
				}

				if (!(Dt == null) & Dt.Rows.Count > 0)
				{
					ErrReturn = true;
				}
				else
				{
					ErrReturn = false;
				}
			}
			catch (Exception ex)
			{
				WriteLog("Error in CheckDataExists(). Err : " + ex.Message.ToString());
				ErrReturn = false;

			}
			return ErrReturn;
		}

		/// <summary>
		/// The destination arguments are replaced with a single space, so every inserted row stores
		/// a space in DestFolder and DestFile whatever the caller passed.
		/// </summary>
		private void Insert256Records(string sSourceFolder, string sSourceFile, string sDestFolder, string sDestFile, int sSetID, string sExtension)
		{
			string strQuery = "";
			sDestFolder = " ";
			sDestFile = " ";

			sSourceFolder = sSourceFolder.Replace("'", "''");
			sSourceFile = sSourceFile.Replace("'", "''");
			if (sExtension != null)
			{
				sExtension = sExtension.Replace("'", "''");
			}

			strQuery = "Insert into [LongPaths256] (SourceFolder, SourceFile, DestFolder, DestFile, SetNameID, Extension) Values ('" + sSourceFolder + "', '" + sSourceFile + "', '" + sDestFolder + "', '" + sDestFile + "', " + sSetID + ", '" + sExtension + "')";
			try
			{
				if (DbType == 0)
				{
					// A result of zero or less from DBModule is logged as a failed insert;
					// exceptions are logged and not rethrown.
					if (objDB.InsertRecordstoOLEDB(strQuery, MDBPath, MDBName) <= 0)
					{
						WriteLog("Insertion failed.");
					}
				}
				else
				{
					if (objDB.InsertRecordstoSQLDB(strQuery, SQLDBName, SQLServerName, SQLUserName, SQLPassword) <= 0)
					{
						WriteLog("Insertion failed.");
					}
				}
			}
			catch (Exception ex)
			{
				WriteLog("Error in Insert256Records(). Err : " + ex.Message.ToString());


			}
		}

		/// <summary>
		/// DbType 0 selects the Access calls with MDBPath and MDBName; any other value selects the
		/// SQL Server calls with the four SQL fields.
		/// </summary>
		public int DbType;
		public long lngSetID;
		public string Ext;
		public string TempPath256;
		public string SQLUserName;
		public string SQLPassword;
		public string SQLServerName;
		public string SQLDBName;
		public string MDBPath;
		public string MDBName;




		/// <summary>
		/// Projects dt onto the given columns and keeps one row per distinct combination of their
		/// values, via DataView.ToTable with distinct set to true.
		/// </summary>
		public static DataTable GetDistinctRecords(DataTable dt, string[] Columns)
		{
			DataTable dtUnique = new DataTable();
			dtUnique = dt.DefaultView.ToTable(true, Columns);
			return dtUnique;
		}


		private static string strFolName = "";
		/// <summary>
		/// Uses the long-path existence check so names past the usual path limit can be tested; an
		/// empty name counts as absent.
		/// </summary>
		private bool CheckFileAlreayExists(string strFileName)
		{

			if (strFileName == "")
			{
				return false;
			}

			if (Microsoft.Experimental.IO.LongPathFile.Exists(strFileName))
			{
				return true;
			}
			else
			{
				return false;
			}

		}


		/// <summary>
		/// Passes the folder through AppendBS, so callers need not end it with a separator. Both
		/// branches build sname(n)ext; the first cuts the name to intFileNameLength before removing
		/// the extension.
		/// </summary>
		private string FileNameCreation(string strFolderName, string strFileName, long intFileNameLength)
		{
			string strReturn;
			string actualFileNamewithLength = "";
			string sname = "";
			if (strFileName != "")
			{
                if (CheckFileAlreayExists(AppendBS(strFolderName) + strFileName))
				{

					string strOutPath;
					strOutPath = "";


					Extension = System.IO.Path.GetExtension(strFileName);

					if (strFileName.Length > intFileNameLength)
					{
						strFileName = strFileName.Substring(0, Convert.ToInt32(intFileNameLength));
                        sname = string.IsNullOrEmpty(Extension) ? strFileName : strFileName.Replace(Extension, "");
                        intFleCNT = intFleCNT + 1;
						strFName = sname + "(" + intFleCNT + ")" + Extension;
						// Example: with intFleCNT at 0 and a.log taken, strFName becomes a(1).log,
						// the recursive call finds it free and stores it in strFName, and each
						// frame returns strFName.
						FileNameCreation(strFolderName, strFName, intFileNameLength);
					}
					else
					{
                        sname = string.IsNullOrEmpty(Extension) ? strFileName : strFileName.Replace(Extension, "");
                        intFleCNT = intFleCNT + 1;
						strFName = sname + "(" + intFleCNT + ")" + Extension;
						FileNameCreation(strFolderName, strFName, intFileNameLength);
					}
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
		/// Adds ID, FileName and DirectoryName columns to dt; calling it twice on the same table
		/// throws, because the column names already exist.
		/// </summary>
		private void DynamicDataTable()
		{
			DataColumn dtColumn;
			DataColumn dtColumn1;
			DataColumn dtColumn2;


			// -----------------------------
			// --- ID
			// -----------------------------
			dtColumn = new DataColumn("ID", typeof(int));
            ((DataTable)dt).Columns.Add(dtColumn);

			dtColumn1 = new DataColumn("FileName", typeof(string));
            ((DataTable)dt).Columns.Add(dtColumn1);

			dtColumn2 = new DataColumn("DirectoryName", typeof(string));
            ((DataTable)dt).Columns.Add(dtColumn2);


		}


		public string LFStatus
		{
			get
			{
				return strLFStatus;
			}
			set
			{
				strLFStatus = value;
			}
		}

		public string LFError
		{
			get
			{
				return strLFError;
			}
			set
			{
				strLFError = value;
			}
		}

		public int LFProgress
		{
			get
			{
				return intLFProgress;
			}
			set
			{
				intLFProgress = value;
			}
		}



		public Thread BackupThread;
		DBModule objDB;

		/// <summary>
		/// Returns Coleccion right after starting the thread, so the array shows whatever it held
		/// at that moment. The background flag lets the process exit while the thread is still
		/// running.
		/// </summary>
		public string[] GetAll256FilesfromDir(string Path)
		{
            try
			{
				BackupThread = new Thread(new ThreadStart(() => LFThread(Path)));
				BackupThread.IsBackground = true;
				BackupThread.Start();
				return Coleccion;
			}
			catch (Exception ex)
			{
				strLastErrMsg = ex.Message + " in GetAll256FilesfromDir()";
				WriteLog(strLastErrMsg);
				return Coleccion;
			}
		}

		/// <summary>
		/// Runs on BackupThread; the thread start drops its bool result, so failures are visible
		/// only through LastError and the log.
		/// </summary>
		private bool LFThread(string Path)
		{

			bool strError;

			try
			{
				GetAll256FilesfromDirectories(Path);
				strError = true;
			}
			catch (Exception ex)
			{
				strLastErrMsg = ex.Message + " in LFThread()";
				WriteLog(strLastErrMsg);
				strError = false;
			}

			return strError;
		}

		/// <summary>
		/// Returns Coleccion as it stands at the moment of the call, without waiting for
		/// BackupThread.
		/// </summary>
		public string[] GetAll256Files()
		{
			try
			{
				return Coleccion;
			}
			catch (Exception ex)
			{
				return Coleccion;
			}
		}

	}
}
