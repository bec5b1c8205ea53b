using System;
using System.Collections;
using System.DirectoryServices;
using System.Runtime.InteropServices;
using System.Threading;
using ADODB;
using Microsoft.Win32;
using Xceed.Zip;

namespace ExchangeBackup
{
	/// <summary>
	/// Represents a session with Exchange server and its Active Directory
	/// </summary>
	public class Session : MarshalByRefObject
	{
		//session data
		private string _user;
		private string _password;
		private string _domain;
		private string _fqdn;

		//operation status
		private bool _isOpened = false;
		private bool _rerrors = false; //set to true by Restoremanager if restore error occur
		private bool _berrors = false; //set to true by Backupmanager if backup error occur
		private string _rerrmess = "";
		private string _berrmess = "";

		private bool _bwarn = false;
		private string _bwarnmess = "";

		private string _storePath = null;
		private string _addressListStorePath = null;

		private bool infoMess = false;

		private long lngLongItemCount = 0;
		private string _CurNodeType = "";
		private string _CurNodeName = "";
		private string _CurSaveNode = "";
		private string _BackupPath = "";
		private string _RestorePath = "";
		private bool skipPublic;
		private string _CBackupObject = "";
		private double _ObjectCount = 0;
		private double _ObjectDoneCount = 0;
		private double _SubObjectCount = 0;
		private double _SubObjectDoneCount = 0;
		private int _ObjectSet = 0;
		private bool _overwriteMode = false;
		private bool _backupRunning = false;
		private bool _backupSucc = false;
		private bool _restoreSucc = false;
		private bool _restoreOverwrite = true;
		private string _restoreRecoverError = null;
		private string _SessError;
		private PublicFolders _publicFolders = null;
		private MailBoxes _mailBoxes = null;
		private BackupManager bm = null;
		private RestoreManager rm = null;
		private ADODB.Connection _publicFoldersConnection = null;
		private ADODB.Connection _mailBoxConnection = null;
		private string _publicFoldersPath = null;
		private string _homemdb = null;
		private ArrayList tempStor = null;
		private Thread backupThread;
		private Thread restoreThread;
		private Thread procThread;
		private string[] retNodeList;

		public Session()
		{

			// Both managers are created once per session and their failure events are wired here,
			// so item failures during any later backup or restore set this session's error flags
			// and messages.
			tempStor = new ArrayList();
			bm = new BackupManager();
			bm.BackupItemFailed += new BackuperItemFailedEventHandler(bm_CurBackupItemFailed);
			rm = new RestoreManager();
			rm.RestoreItemFailed += new RestorerItemFailedEventHandler(rm_RestoreItemFailed);
			rm.CreateDirectoryFailed += new RestorerItemFailedEventHandler(rm_CreateDirectoryFailed);
		}
		/// <summary>
		/// Open session with Exchange server
		/// </summary>
		/// <param name="domain">Determines windows domain on which Exchange is installed</param>
		/// <param name="user">User name to be used in connection</param>
		/// <param name="password">Password for user to be used in connection</param>
		/// <exception cref="System.ArgumentException">General I/O error</exception>
		/// <exception cref="System.ArgumentNullException">One of passed parameters is null</exception>
		public void Open(string fqdn, string domain, string user, string password)
		{
			if (domain == null)
				throw new ArgumentNullException("domain");
			if (user == null)
				throw new ArgumentNullException("user");
			if (password == null)
				throw new ArgumentNullException("password");
			this._fqdn = fqdn;
			// Until the directory steps below, _domain holds the fqdn, so the public folders path
			// is built from it; it is replaced with the domain argument before the LDAP search.
			this._domain = fqdn;
			this._user = user;
			this._password = password;

			Logger.WriteLog("Session.cs Open() fqdn: " + this._fqdn.ToString(), (int)Logger.LogLevel.INFORMATION);
			Logger.WriteLog("Session.cs Open() domain: " + this._domain.ToString(), (int)Logger.LogLevel.INFORMATION);
			Logger.WriteLog("Session.cs Open() user: " + this._user.ToString(), (int)Logger.LogLevel.INFORMATION);
			Logger.WriteLog("Session.cs Open() password: ********", (int)Logger.LogLevel.INFORMATION);


			// Reset before connecting so that a failed Open leaves IsOpened false and no paths
			// from an earlier Open.
			_isOpened = false;
			_storePath = null;
			_addressListStorePath = null;

			


			// Both Xceed licensers are set here, before any backup or restore can reach the zip
			// library.
			Xceed.FileSystem.Licenser.LicenseKey = "YOUR-XCEED-LICENSE-KEY";
			Xceed.Zip.Licenser.LicenseKey = "YOUR-XCEED-LICENSE-KEY";

			skipPublic = false;

			RegistryKey myReg;
			// The plugin key is looked up in the native view first, then under Wow6432Node, so the
			// setting is found from either registry view.
			myReg = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Quantum Tech, Inc.\\Remote Backup\\Plugins\\Exchange Server", true);
			if (myReg == null)
			{
				myReg = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\Quantum Tech, Inc.\\Remote Backup\\Plugins\\Exchange Server", true);
			}
			// A missing SkipPublicFolders value converts to false; a string value must parse as
			// "True" or "False", otherwise Convert throws out of Open.
			if (myReg != null)
				skipPublic = Convert.ToBoolean(myReg.GetValue("SkipPublicFolders"));

			// When public folders are skipped, _publicFoldersConnection and _publicFoldersPath
			// stay null, so PublicFolderConnection and the public folders branch of GetConnectwion
			// return null.
			if (!skipPublic)
			{
				//open connection to public folders
				try
				{
					_publicFoldersPath = "file://./backofficestorage/" + _domain + "/public folders/";
					_publicFoldersConnection = new ADODB.ConnectionClass();
					this._publicFoldersConnection.Provider = "ExoleDb.DataSource";
					this._publicFoldersConnection.Open(_publicFoldersPath, _user, _password, 0);
				}
				catch (System.Runtime.InteropServices.COMException e)
				{
					_SessError = "Failed to connect to Exchange Server (public folder), " + e.Message;
					Logger.WriteLog("Session.cs Error in Open(): " + _SessError, (int)Logger.LogLevel.ERROR);
					throw new LogonException("Failed to connect to Exchange Server (public folder). Error: " + e.Message, e);
				}
			}
			_domain = domain;
			//open connection to mailboxes
			try
			{
				// Finds any one user with a mailbox and keeps its homeMDB. If no such user exists,
				// FindOne returns null and the property access throws, which is reported as a
				// LogonException.
				DirectoryEntry searchRoot = new DirectoryEntry("LDAP://" + _domain, _user, _password);
				DirectorySearcher srchr = new DirectorySearcher(searchRoot, "(&(objectClass=user)(homeMDB=*))");
				System.DirectoryServices.SearchResult res = srchr.FindOne();
				_homemdb = res.Properties["homemdb"][0].ToString();
			}
			catch(Exception e)
			{
				_SessError = "Failed to connect to Exchange Server (Mailboxes), " + e.Message;
				Logger.WriteLog("Session.cs Error in Open(): " + _SessError, (int)Logger.LogLevel.ERROR);
				throw new LogonException("Failed to connect to Exchange Server(Mailboxes)", e);
			}


			_storePath = "file://./backofficestorage/" + _domain.ToLower() +"/" ;

			String hostPart ="DC=" +  string.Join(",DC=",_domain.Split('.'));
			_addressListStorePath = string.Format(@"LDAP://CN={0},CN={1},CN={2},{3}", "microsoft exchange", "services", "configuration", hostPart);
			
			//Check if an Address Lists Container exists under the organization container
			// If yes then use it else use the microsoft exchange services container

			_SessError = _addressListStorePath;
			try
			{
				DirectoryEntry searchRoot = new DirectoryEntry(_addressListStorePath, _user, _password, AuthenticationTypes.Secure);
				bool alContainerExists = false;
				// Descends into the first organization container, if there is one; otherwise the
				// Address Lists search below runs directly under the services container.
				foreach (DirectoryEntry entry in searchRoot.Children)
				{
					if (entry.SchemaClassName == "msExchOrganizationContainer")
					{
						searchRoot = entry;
						break;
					}
				}
				foreach (DirectoryEntry entry in searchRoot.Children)
				{
					if (entry.Name == "CN=Address Lists Container")
					{
						searchRoot = entry;
						alContainerExists = true;
						break;
					}
				}
				// If no Address Lists Container is found, the services container path is kept as
				// the address list root.
				if (alContainerExists)
					_addressListStorePath = searchRoot.Path;

			}
			catch (Exception e)
			{
				_SessError = "Failed to connect to Exchange Server(Addresslists), " + e.Message + " Detailed: " + e.ToString();
				Logger.WriteLog("Session.cs Error in Open(): " + _SessError, (int)Logger.LogLevel.ERROR);
				throw new LogonException("Failed to connect to Exchange Server(Addresslists)", e);
			}

			// Set only after the public folder, mailbox and address list steps have all succeeded.
			_isOpened = true;
		}
		/// <summary>
		/// Indicates if Session is Opened
		/// </summary>
		public bool IsOpened
		{
			get { return _isOpened; }
		}
		/// <summary>
		/// Indicates error message that occurs in last operation
		/// </summary>
		public string SessionError
		{ 
			get {return _SessError;} 
			set { _SessError = value; }
		}
		/// <summary>
		/// Indicates recoverable error message that occurs during last restore operation
		/// </summary>
		 public string RestoreRecoverableError
		{
			get { return _restoreRecoverError; }
			set { _restoreRecoverError = value; }
		}
		/// <summary>
		/// turns True if backup Running Mode is Overwrite
		/// </summary>
		public bool OverwriteMode
		{
			get { return _overwriteMode; }
			set { _overwriteMode = value; }
		}
		/// <summary>
		/// Indicates if backup process is running
		/// </summary>
		public bool isBackupRunning
		{
			get { return backupThreadState(); }
		}
		/// <summary>
		/// indicates backup warning mode
		/// </summary>
		public bool hasBackupWarning
		{
			get { return _bwarn ; }
			set { _bwarn = value; }
		}
		/// <summary>
		/// indicates backup warning message
		/// </summary>
		public string BackupWarningMessage
		{
			get { return _bwarnmess; }
			set { _bwarnmess = value; }
		}
		/// <summary>
		/// indicates if Restore process contain errors
		/// </summary>
		public bool hasRestoreErrors
		{
			get { return _rerrors; }
			set { _rerrors = value; }
		}
		/// <summary>
		/// indicated restore error message
		/// </summary>
		public string RestoreErrorMessage
		{
			get { return _rerrmess; }
			set {_rerrmess = value ; }
		}
		/// <summary>
		/// indicates if backup process contains errors
		/// </summary>
		public bool hasBackupErrors
		{
			get { return _berrors ; }
			set { _berrors = value; }
		}
		/// <summary>
		/// indicated backup error message
		/// </summary>
		public string BackupErrorMessage
		{
			get { return _berrmess; }
			set { _berrmess = value; }
		}
		/// <summary>
		/// name of current backup item
		/// </summary>
		public string CBackupObject
		{
			get { return _CBackupObject; }
			set { _CBackupObject = value; }
		}
		/// <summary>
		/// count of objects to be backuped
		/// </summary>
		public double ObjectCount
		{
			get { return _ObjectCount; }
			set { _ObjectCount = value; }
		}
		/// <summary>
		/// count of objects that are backuped
		/// </summary>
		public double ObjectDoneCount
		{
			get { return _ObjectDoneCount; }
			set { _ObjectDoneCount = value; }
		}
		/// <summary>
		/// code of current objects set
		/// </summary>
		public int ObjectSet
		{
			get { return _ObjectSet; }
			set { _ObjectSet = value; }
		}
		/// <summary>
		/// count of current subobjects
		/// </summary>
		public double SubObjectCount
		{
			get { return _SubObjectCount; }
			set { _SubObjectCount = value; }
		}
		/// <summary>
		/// count of current subobjects which was backed up
		/// </summary>
		public double SubObjectDoneCount
		{
			get { return _SubObjectDoneCount; }
			set { _SubObjectDoneCount = value; }
		}
		/// <summary>
		/// Indicates success of backup operation
		/// </summary>
		public bool isBackupSuccess
		{
			get { return _backupSucc; }
		}
		/// <summary>
		/// Indicates if restore process is running
		/// </summary>
		public bool isRestoreRunning
		{
			get { return restoreThreadState(); }
		}
		/// <summary>
		/// indicates success of restore operation
		/// </summary>
		public bool isRestoreSuccess {
			get { return _restoreSucc; }
		}
		/// <summary>
		/// indiacates if backend process is running
		/// </summary>
		public bool isProcessRunning
		{			
			get { return procThreadState(); }
		}

		public long LongItemCount
		{
			get { return lngLongItemCount; }
			set { lngLongItemCount = value; }
		}

		public string[] getNodeList
		{
			get { return retNodeList; }
		}

		public string getBackupInfo()
		{
			// Read-and-clear: each call returns only the text added since the previous call.
			// BackupInfo is static, so it is shared by every session in the process.
			string retval = "";
			retval = BackupManager.BackupInfo;
			BackupManager.BackupInfo = "";
			return retval;
		}
		/// <summary>
		/// Close conenction to Exchange Server
		/// </summary>
		public void Close()
		{
		}
		/// <summary>
		/// Gets Path for Public Folders Store
		/// </summary>
		public string PublicStorePath
		{
			get
			{
				// The public folders path uses the fqdn, while MailBoxStorePath uses the domain
				// name; both are null until Open has stored a domain.
				if (_domain != null)
					return "file://./backofficestorage/" + _fqdn + "/Public Folders";
				else return null;
			}
		}
		/// <summary>
		/// Gets path for Mailboxes store
		/// </summary>
		public string MailBoxStorePath
		{
			get
			{
				if (_domain != null)
					return "file://./backofficestorage/" + _domain + "/MBX";
				else return null;
			}
		}
		/// <summary>
		/// Gets path for Adress Lists store
		/// </summary>
		public string AdressListStorePath
		{
			get
			{
					return _addressListStorePath;
			}
		}
		/// <summary>
		/// Gets a connection to store resource
		/// </summary>
		/// <param name="sourcePath">source path to resource of interest</param>
		/// <returns>Connection to resource </returns>
		public ADODB.Connection GetConnectwion(string sourcePath)
		{
			// Returns null before Open and for paths outside backofficestorage. After the prefix,
			// at least two segments are required, and three for mbx; shorter paths throw
			// IndexOutOfRangeException.
			if (_domain == null)
				return null;
			string mailBoxStrPath = "file://./backofficestorage/";
			string[] parts;
			string sourceStr = sourcePath.ToLower();
			if (!sourceStr.StartsWith(mailBoxStrPath))
			{
				return null;
			}
			sourceStr = sourceStr.Substring(mailBoxStrPath.Length);
			parts = sourceStr.Split('/');
			string secondCheck = parts[1];

			switch (secondCheck)
			{
				case "public folders":
					
					// Returns the shared connection opened in Open, not a new one.
					return _publicFoldersConnection;
				case "mbx":				
					string connPath = mailBoxStrPath + parts[0] + "/mbx/" +parts[2];
					ADODB.Connection conn = null;
					conn = new ADODB.ConnectionClass();
					conn.Provider = "ExoleDb.DataSource";
					conn.Open(connPath, _user, _password, 0);
					return conn;
			}
			return null;
		}
		/// <summary>
		/// Gets path for resource type
		/// </summary>
		/// <param name="resourcePath">Path to resource</param>
		/// <returns>"PublicFolder", "MailBoxFolder", "MailBox", "AddressList"</returns>
		/// <exception cref="System.ArgumentNullException">If passed ResourcePath is NULL</exception>
		/// <exception cref="FormatException">If passed ResourcePath is invalid</exception>
		public string GetResourceTypeByPath(string resourcePath)
		{
			if (resourcePath == null || resourcePath=="")
				throw new System.ArgumentNullException(resourcePath);

			string tempresPath;
			int bspos = resourcePath.IndexOf(@"/./", 0);
			if (bspos >= 0)
			{
				string preBSpath = resourcePath.Substring(0, bspos);
				tempresPath = preBSpath + resourcePath.Substring((bspos + 2), (resourcePath.Length - bspos - 2));
			}
			else
			{
				// Without "/./", a plain substring match decides the type. Only if none matches is
				// the path parsed as a URI.
				tempresPath = resourcePath.ToLower();

				if (tempresPath.IndexOf("mbx/", 0) >= 0)
					return "MailBoxFolder";

				if (tempresPath.IndexOf("public folders/", 0) >= 0)
					return "PublicFolder";

				if (tempresPath.IndexOf("adr//", 0) >= 0)
					return "AddressList";
			}
			
			string tempres = tempresPath.ToLower();
			Uri src;
			try
			{
				src = new Uri(tempres);

				// Only folder paths with a trailing slash and at least four segments are accepted.
				if (!src.AbsolutePath.EndsWith(@"/"))
					throw new System.FormatException(resourcePath + "is not a folder");

				if (src.Segments.Length < 4)
					throw new System.FormatException(resourcePath + "is too small");

				switch (src.Segments[2])
				{
					case "mbx/":
					{
						if (src.Segments.Length > 4)
							return "MailBoxFolder";
						break;
					}
					// Uri escapes the space, so "public folders/" is compared in its escaped form.
					case "public%20folders/":
						return "PublicFolder";
					case "adr/":
						return "AddressList";
					default:
						throw new System.FormatException(resourcePath + "is not valid Exchanger Server resource path");
				}
				// Reached only for "mbx/" with exactly four segments, i.e. the mailbox root
				// itself.
				return "MailBox";				
				
			}
			catch(System.UriFormatException e)
			{
				throw new System.FormatException(resourcePath + "is not valid URI path", e);
			}
		}
		/// <summary>
		/// Public Folder connection
		/// </summary>
		public ADODB.Connection PublicFolderConnection
		{
			get { return _publicFoldersConnection; }
		}
		/// <summary>
		/// Returns a MailBox connection
		/// </summary>
		/// <param name="mailBoxName">Name of the mailBox</param>
		/// <returns></returns>
		public ADODB.Connection MailBoxConnection(string mailBoxName)
		{
			// Each call opens and returns a new connection; the field keeps only the most recent
			// one.
			_mailBoxConnection = new ADODB.ConnectionClass();
			_mailBoxConnection.Provider = "ExoleDb.DataSource";
			_mailBoxConnection.Open(MailBoxStorePath + "/"+mailBoxName, _user, _password, 0);
			return _mailBoxConnection;
		}

		/// <summary>
		/// Gets Public Folders collection
		/// </summary>
		public PublicFolders PublicFolders
		{
			get
			{
				// A new collection is built on every get. Its path is null when public folders
				// were skipped in Open.
				return new PublicFolders(_publicFoldersPath, this, null);
			}
		}
		/// <summary>
		/// Gets MailBoxes collection
		/// </summary>
		public MailBoxes MailBoxes
		{
			get { return new MailBoxes(this); }
		}
		/// <summary>
		/// Returns Adress Lists collection
		/// </summary>
		/// <returns></returns>
		public AddressLists GetAdressLists()
		{
			return new AddressLists(AdressListStorePath, this, null);
		}

		public string[] GetNodes(string strNodeType, string strNodeName)
		{
			string[] retVal;
			try
			{
				retVal = ClientIntr.getNodes(strNodeType, strNodeName,this);
			}
			catch (Exception e)
			{
				// On failure the result is a single marker entry, and the reason is left in
				// SessionError.
				_SessError = e.Message;
				string[] retExp = new string[1];
				retExp[0] = "Error in Opening Object";
				retVal = retExp;
			}
			
			return retVal;
		}

		public void GetChildNodes(string strNodeType, string strNodeName)
		{
			// GetNodeCol reads these fields on the worker thread, so they must not change
			// (initiateBackup also writes them) until isProcessRunning is false.
			_CurNodeType = strNodeType;
			_CurNodeName = strNodeName;
			procThread = new Thread(new ThreadStart(GetNodeCol));
			procThread.IsBackground = true;
			procThread.Start();
		}

		private void GetNodeCol()
		{
			_SessError = "";
			string[] retVal;
			try
			{
				retVal = ClientIntr.getNodes(_CurNodeType, _CurNodeName, this);
			}
			catch (Exception e)
			{
				_SessError = e.Message;
				string[] retExp = new string[1];
				retExp[0] = "Error in Opening Object";
				retVal = retExp;
			}
			
			// getNodeList keeps returning the previous result until this assignment runs.
			retNodeList = retVal;
		}
		#region callbacks
		private void rm_CreateDirectoryFailed(object sender, RestorerItemFailedEventArgs e)
		{
			// Only the latest failure is kept in _rerrmess, while _SessError accumulates every
			// message. Restore messages are appended without a separator.
			_rerrmess = "";
			_rerrmess = e.ItemPath + e.Exception.Message;
			_rerrors = true;
			_SessError = _SessError + e.Exception.Message;
		}

		private void rm_RestoreItemFailed(object sender, RestorerItemFailedEventArgs e)
		{
			_rerrmess = "";
			_rerrmess = e.ItemPath + e.Exception.Message;
			_rerrors = true;
			_SessError = _SessError + e.Exception.Message;
		}

		private void bm_CurBackupItemFailed(object sender, BackuperItemFailedEventArgs e)
		{
			_berrmess = "";
			// Backup messages are separated by a space, unlike restore messages.
			_berrmess = e.ItemPath + " " + e.Exception.Message;
			_berrors = true;
			_SessError = _SessError + " " + e.Exception.Message;
		}
		#endregion

		public void backupErrorNotify(string itemPath, string excpMess)	{

			_berrmess = "";
			_berrmess = itemPath + " " + excpMess;
			_berrors = true;
			_SessError = _SessError + " " + excpMess;			
	
		}

		public void restoreErrorNotify(string itemPath, string excpMess)
		{
			_rerrmess = "";
			_rerrmess = itemPath + excpMess;
			_rerrors = true;
			_SessError = _SessError + excpMess;
		}

		public void initiateRestore(string strRestorePath, bool ROverwrite)
		{
			_RestorePath = strRestorePath;
			_restoreOverwrite = ROverwrite;
			// Cleared before the thread starts so that a poll during the run never shows the
			// previous run's success.
			this._restoreSucc = false;
			// Logging is isolated so that a logging failure cannot prevent the restore thread from
			// starting.
			try
			{
				Logger.WriteLog("Session.cs initiateRestore() this._RestorePath: " + _RestorePath, (int)Logger.LogLevel.ERROR);
				Logger.WriteLog("MailBox.cs initiateRestore() this._restoreOverwrite: " + _restoreOverwrite, (int)Logger.LogLevel.ERROR);
			}
			catch (Exception ex)
			{
			}
			restoreThread = new Thread(new ThreadStart(startRestore));
			restoreThread.IsBackground = true;
			restoreThread.Start();

			
		}

		private void startRestore()
		{
			try
			{
				Logger.WriteLog("Session.cs startRestore()", (int)Logger.LogLevel.ERROR);
			}
			catch (Exception ex)
			{
			}
			// Flags are reset on the worker thread. Item failures raised during ExRestore set
			// _rerrors through the event handlers, and that also makes the result below false.
			_rerrors = false;
			_SessError = "";
			RestoreMode resMode;

			if (_restoreOverwrite)
				resMode = RestoreMode.Overwrite;
			else resMode = RestoreMode.Append;

			try
			{
					rm.ExRestore(_RestorePath, this, resMode);
			}
			catch (Exception e)
			{
				_SessError += e.Message;
				RestoreErrorMessage += e.Message;
				_rerrors = true;
			}
			_restoreSucc = !_rerrors;
			
		}

		public void initiateBackup(string strNodeType, string strNodeName, string strSaveNode, string TempPath, string strBackupPath,bool oMode,long SetID, string mdbPath, string exList)
		{
			int ZipLimit = 1000;
			_CurNodeType = strNodeType;
			_CurNodeName = strNodeName;
			_CurSaveNode = strSaveNode;
			_BackupPath =  strBackupPath;
			_overwriteMode = oMode;
			// These settings are static on BackupManager, so they apply to every session in the
			// process.
			BackupManager.ClientDB = mdbPath;
			BackupManager.SetID = SetID;
			BackupManager.TempPath = TempPath;
			BackupManager.ExcludeList = exList;
			int IncrementLimit = 0;
			object oIncrementLimit = IncrementLimit;
			string occ = null;
			bool is2007 = false;
			string sForce = "false";
			try
			{
				occ = BackupManager.AppendBS(System.IO.Path.GetDirectoryName(mdbPath));
				RegistryKey myReg;
				myReg = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Quantum Tech, Inc.\\Remote Backup\\Plugins\\Exchange Server", true);
				if (myReg == null)
				{
					myReg = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\Quantum Tech, Inc.\\Remote Backup\\Plugins\\Exchange Server", true);
				}
				try
				{
					string sIs64=null;
					if(myReg!=null)
					{
						// A non-string value makes this cast throw, which falls back to the ini
						// file check.
						sIs64 = (string)myReg.GetValue("64Bit");
					}
					if(sIs64 != null && sIs64 != "")
					{
						// Exact, case-sensitive match. When the value is absent or empty, the
						// presence of ExchIncremental.ini beside the client database decides
						// instead.
						if(sIs64 == "True")
							is2007 = true;
					}
					else
					{
						if(System.IO.File.Exists(occ +"ExchIncremental.ini"))
							is2007 = true;
					}
				}
				catch (Exception ex)
				{
					if(System.IO.File.Exists(occ +"ExchIncremental.ini"))
					{
						is2007 = true;
					}
				}
				// If no key was found, myReg is null and this throws, so the outer catch applies
				// the defaults. A present key without ZipLimit converts to 0, not 1000.
				object oRetryCount = myReg.GetValue("ZipLimit");
				object oIncLimit = myReg.GetValue("IncrementLimit", oIncrementLimit);
				ZipLimit = Convert.ToInt32(oRetryCount);
				IncrementLimit = Convert.ToInt32(oIncLimit);
				sForce = Convert.ToString(myReg.GetValue("ForceFull"));
			}
			catch (Exception e)
			{
				ZipLimit = 1000;
				IncrementLimit = 0;
				sForce = "false";
			}
			BackupManager.ZipMaxLimit = ZipLimit;
			BackupManager.IncrementScanLimit = IncrementLimit;
			BackupManager.isExch2007 = is2007;
			// ForceFull is compared without regard to case, unlike the 64Bit value.
			if (sForce.ToLower() == "true")
				BackupManager.ForceFull = true;
			else
				BackupManager.ForceFull = false;
			// Progress counters are reset before the thread starts, so clients polling them never
			// see the previous run's values.
			_CBackupObject = "";
			_ObjectCount = 0;
			_ObjectDoneCount = 0;
			_ObjectSet = 0;
			_SubObjectCount = 0;
			_SubObjectDoneCount = 0;
			_backupSucc = false;
			backupThread = new Thread(new ThreadStart(startBackup));
			backupThread.IsBackground = true;
			backupThread.Start();
		}

		private void startBackup()
		{
			_SessError = "";
			bool retbup = false;

			try
			{
				BackupMode bMode;

				if (_overwriteMode)
					bMode = BackupMode.Overwrite;
				else bMode = BackupMode.Append;

				retbup = ClientIntr.checkNode(_CurNodeType, _CurNodeName, _CurSaveNode, this, ref tempStor, bm, _BackupPath, bMode);
			}
			catch (Exception e)
			{
				_SessError += e.Message;
				retbup = false;
			}
			finally
			{
				// The client database connection is closed even when checkNode throws or the
				// thread is aborted.
				BackupManager.closeDBConn();
			}
			// Not reached after an abort, because ThreadAbortException is re-raised after the
			// catch; _backupSucc then keeps the false set in initiateBackup. Read it only once
			// isBackupRunning is false.
			_backupSucc = retbup;
		}
		private bool backupThreadState()
		{
			bool retval = false;
			if (backupThread == null)
				return false;

			// The result depends only on IsAlive; this test never sets true. Before any backup has
			// been started the thread is null, and the result is false.
			if((backupThread.ThreadState & ( ThreadState.Unstarted | ThreadState.Stopped ))!= 0)
				retval = false;
			
			if(backupThread.IsAlive)
				retval = true;

			return retval;
		}

		private bool restoreThreadState()
		{
			bool retval = false;
			if (restoreThread == null)
				return false;
			
			if((restoreThread.ThreadState & ( ThreadState.Unstarted | ThreadState.Stopped ))!= 0)
				retval = false;
			
			if(restoreThread.IsAlive)
				retval = true;
			
			return retval;
		}

		private bool procThreadState()
		{
			bool retval = false;
			if (procThread == null)
				return false;

			if((procThread.ThreadState & ( ThreadState.Unstarted | ThreadState.Stopped ))!= 0)
				retval = false;
			
			if(procThread.IsAlive)
				retval = true;			
			
			return retval;
		}

		public void cancelBackup()
		{
			// Requires a prior initiateBackup, since backupThread is null until then. Join waits
			// until the finally block in startBackup has closed the database connection.
			if (backupThread.IsAlive)
			{
				backupThread.Abort();
				backupThread.Join();
			}
		}

		public void cancelRestore()
		{
			// Requires a prior initiateRestore. After an abort, _restoreSucc keeps the false set
			// when the restore was initiated.
			if (restoreThread.IsAlive)
			{
				restoreThread.Abort();
				restoreThread.Join();
			}
		}

		/// <summary>
		/// Runs a backup of the given node in the calling thread
		/// </summary>
		/// <param name="strNodeType">Type of the node to back up</param>
		/// <param name="strNodeName">Name of the node to back up</param>
		/// <param name="strSaveNode">Node to save</param>
		/// <param name="strBackupPath">Path to store the backup in</param>
		/// <returns>true if backup succeeded</returns>
		public bool startBackup(string strNodeType, string strNodeName, string strSaveNode, string strBackupPath)
		{
			// Runs on the caller's thread. Unlike the threaded version, it neither resets the
			// progress counters nor closes the client database connection.
			_SessError = "";
			bool retbup;
			BackupMode bMode;
			if (_overwriteMode)
				bMode = BackupMode.Overwrite;
			else
				bMode = BackupMode.Append;
			try
			{
				retbup = ClientIntr.checkNode(strNodeType, strNodeName, strSaveNode, this, ref tempStor, bm, strBackupPath, bMode);
			}
			catch (Exception e)
			{
				_SessError += e.Message;
				retbup = false;
			}

			return retbup;
		}
		/// <summary>
		/// Runs a restore in the calling thread
		/// </summary>
		/// <param name="strRestorePath">Path to restore from</param>
		/// <param name="rOverwrite">true to overwrite existing items</param>
		/// <returns>true if restore succeeded</returns>
		public bool startRestore(string strRestorePath, bool rOverwrite)
		{
			_rerrors = false;
			_SessError = "";
			RestoreMode resMode;
			if (rOverwrite)
				resMode = RestoreMode.Overwrite;
			else
				resMode = RestoreMode.Append;
			
			try
			{
					rm.ExRestore(strRestorePath, this, resMode);
			}
			catch (Exception e)
			{
				_SessError += e.Message;
				_rerrors = true;
			}
			// The result is only returned; isRestoreSuccess is not updated here.
			return _rerrors == false;

		}

		/// <summary>
		/// Gets Active Directory LDAP service object
		/// </summary>
		/// <returns>An instance of DirectoryEntry class</returns>
		public DirectoryEntry ActiveDirectoryObject
		{
			get
			{
				// A new DirectoryEntry with secure binding is built on every get.
				return new DirectoryEntry("LDAP://" + _domain, _user, _password, AuthenticationTypes.Secure);
			}
		}

		/// <summary>
		/// Returns a Domain
		/// </summary>
		public string Domain
		{
			get
			{
				return _domain;
			}
		}
		/// <summary>
		/// Returns HomeMDB for Exchange server
		/// </summary>
		public string HomeMDB
		{
			get { return _homemdb; }
		}
		/// <summary>
		/// Returns user name of the Dommain 
		/// </summary>
		public string User
		{
			get
			{
				return _user;
			}
		}
		/// <summary>
		/// Returns password of the user of the domain
		/// </summary>
		public string Password
		{
			get
			{
				return _password;
			}
		}
		/// <summary>
		/// Returns an ArrayList of holden folders
		/// </summary>
		public ArrayList StoredArray
		{
			// This is the same list that checkNode receives by reference during backup.
			get { return tempStor; }
		}
	}
}
