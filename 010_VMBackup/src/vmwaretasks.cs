/*
 * Wraps Vestris.VMWareLib calls to list running VMware Workstation machines, snapshot them and
 * clone one into a folder, with helpers for the registry, .vmx files and processes. The listing
 * methods share one host connection in virtualHost and rebuild the DataTable dt, returning its
 * PathName column as a string array. A backup starts at CreateSnapShot, which runs
 * FullSnapshotClone on a background thread. That method reports progress through VMStatus and
 * VMProgress, writes BackupStatus to VMInstances.ini in the folder returned by GetRegKeyValue for
 * ClientDB, and then uses EditvmxFile to strip "Clone of " from the clone's .vmx. Most methods
 * catch their own exceptions, log them through WriteLog and keep the text in strLastErrMsg, so
 * callers get false, empty strings or a previous array instead of an exception.
 */
using System;
using System.IO;
using Vestris.VMWareLib;
using System.Threading;
using Microsoft.VisualBasic;
using Microsoft.Win32;
using System.Data;
namespace VMBackup
{
	/// <remarks>
	/// You can control the execution of virtual machines or take snapshots using the Vestris.VMWareLib .NET library. 
	/// Here is a VMWare control library sample wrapper class.
	/// </remarks>
	public partial class vmwaretasks
	{
		//Private DataMembers
		VMWareVirtualHost virtualHost = new VMWareVirtualHost();
		/// <summary>
		/// Relative file name, so the log is created in the process's current directory, not in the
		/// application folder.
		/// </summary>
		public string strLog = "VMBackup.Log";
		/// <summary>
		/// Holds the most recent caught error text, with the failing method's name appended.
		/// </summary>
		private string strLastErrMsg;
		private string strSessionLog = "";
		public string strLogFile = System.AppDomain.CurrentDomain.BaseDirectory;
		private System.Data.DataTable dt = new System.Data.DataTable();
		private DataTable objDT = new DataTable();
		/// <summary>
		/// Result of the last listing call; a listing call that fails returns whatever is still
		/// here, which is null if no call has succeeded.
		/// </summary>
		private string[] Coleccion;
		/// <summary>
		/// Status, error and progress are written by FullSnapshotClone on the thread started by
		/// CreateSnapShot and read by other callers through the VMStatus, VMError and VMProgress
		/// properties.
		/// </summary>
		private string strVMStatus = "Ready";
		private string strVMError = "";
		private int intVMProgress = 0;
		private Thread BackupThread;
		
		/// <summary>
		/// VMware Workstation's key under HKLM, read first; the Wow6432Node path below is the
		/// 32-bit view on a 64-bit registry and is tried only when this key is missing.
		/// </summary>
		private const string REG_CLIENT_SETTINGS = @"Software\VMware, Inc.\VMware Workstation";
		private const string REG_CLIENT_SETTINGS_64 = @"Software\Wow6432Node\VMware, Inc.\VMware Workstation";
		
		public string SessionLog
		{
			get {
				return strSessionLog;
			}
			set {
				strSessionLog = value;
			}
		}
		//Generic functions
		/// <summary>
		/// Function to write log data
		/// </summary>
		/// <param name="strMessage"></param>
		public void WriteLog(string strMessage)
		{
			try {
				if ((strLog != null)) {
					if (!System.IO.File.Exists(strLog)) {
						// The handle returned by File.Create is disposed at once, so the
						// StreamWriter below can open the same file for appending.
						System.IO.File.Create(strLog).Dispose();
					}
					strMessage = System.DateTime.Now.ToString() + " " + strMessage;
					// The writer is opened and closed for every message, so nothing stays buffered
					// if the process stops; any I/O error is swallowed by the empty catch.
					System.IO.StreamWriter sw = new System.IO.StreamWriter(strLog, true);
					sw.WriteLine(strMessage);
					sw.Close();
				}
			} catch (Exception ex) {
			}
		}
		public string[] GetVMInstances()
		{
			bool running = false;
			string memSize = null;
			string pathName = string.Empty;
			running = false;
			memSize = string.Empty;
			
			// A new table is built on each call so the columns are not added a second time to the
			// previous table.
			dt = null;
			dt = new System.Data.DataTable();
			if ((dt != null))
				DynamicDataTable();
			try {
				// Uses the shared virtualHost, the same connection that VM_CancelBackup
				// disconnects.
				virtualHost.ConnectToVMWareWorkstation();
				int i = 0;
				foreach (var vm in virtualHost.RunningVirtualMachines) {
					pathName = vm.PathName;
					running = vm.IsRunning;
					memSize = Convert.ToString(vm.MemorySize);
					// Argument order must match the columns made by DynamicDataTable: ID,
					// PathName, Running, MemSize.
					dt.Rows.Add(i + 1, pathName, running, memSize);
					i = i + 1;
				}
				
				virtualHost.Disconnect();
				// Count - 1 + 1 is just Count, so no running machines gives an empty array rather
				// than null.
				Coleccion = new string[(int)(Convert.ToInt32(dt.Rows.Count - 1) + 1)];
				
				if ((dt != null && dt.Rows.Count > 0)) {
					int j;
					for (j = 0; j <= (int)(dt.Rows.Count - 1); j++) {
						// Column 1 is PathName, so the result holds .vmx paths, not display names.
						Coleccion[j] = dt.Rows[j].ItemArray[1].ToString();
					}
				}
			} catch (Exception ex) {
				strLastErrMsg = ex.Message + " in GetVMInstances()";
				WriteLog(strLastErrMsg);
			}
			return Coleccion;
		}
		
		/// <summary>
		/// Function to get list of running virtual machines
		/// </summary>
		/// <returns>Array of running virtual machines</returns>
		public string[] GetRunningVirtualMachines()
		{
			string pathName = null;
			INIFile objINI;
			
			bool running = false;
			string memSize = null;
			
			RKey objReg = new RKey();
			string displayName = string.Empty;
			running = false;
			memSize = string.Empty;
			
			dt = null;
			dt = new System.Data.DataTable();
			if ((dt != null))
				AddDynamicDataTable();
			
			//Get the path from registry
			string strTempPath = "";
			// This fixed folder only locates an INIFile used to call GetRegKeyValue; its result
			// replaces the folder, and the INI built on the next line is the one actually written.
			strTempPath = @"C:\Program Files (x86)\Remote Backup";
			objINI = new INIFile(strTempPath + @"\VMInstances.ini");
			strTempPath = objINI.GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "ClientDB", "");
			
			objINI = new INIFile(strTempPath + @"\VMInstances.ini");
			
			try {
				virtualHost.ConnectToVMWareWorkstation();
				int i = 0;
				string sInstances = "";
				foreach (var vm in virtualHost.RunningVirtualMachines) {
					pathName = vm.PathName;
					displayName = ReadvmxFileforRunningVirtualMachines(pathName);
					running = vm.IsRunning;
					memSize = Convert.ToString(vm.MemorySize);
					dt.Rows.Add(i + 1, pathName, displayName, running, memSize);
					i = i + 1;
					// Each entry has the form displayName@&#&@pathName followed by a NUL, e.g. two
					// machines give "Web@&#&@C:\vms\web.vmx\0Db@&#&@C:\vms\db.vmx\0", and the
					// whole string is written as the Instances section.
					sInstances += displayName + "@&#&@" + pathName + "\0";
				}
				objINI.WriteSection("Instances", sInstances);
				
				virtualHost.Disconnect();
				// Same sizing as GetVMInstances; the array again holds column 1, which is PathName
				// in the five-column layout too.
				Coleccion = new string[(int)(Convert.ToInt32(dt.Rows.Count - 1) + 1)];
				
				if ((dt != null && dt.Rows.Count > 0)) {
					int j;
					for (j = 0; j <= (int)(dt.Rows.Count - 1); j++) {
						Coleccion[j] = dt.Rows[j].ItemArray[1].ToString();
					}
				}
			} catch (Exception ex) {
				strLastErrMsg = ex.Message + " in GetRunningVirtualMachines()";
				WriteLog(strLastErrMsg);
			}
			return Coleccion;
		}
		
		/// <summary>
		/// Function to take a snapshot of a virtual machine
		/// </summary>
		/// <param name="strPathName"></param>
		public bool BackupVirtualMachines(string strPathName)
		{
			try {
				// A new host is opened here instead of the shared virtualHost, so this call does
				// not disturb the listing connection.
				VMWareVirtualHost host = new VMWareVirtualHost();
				host.ConnectToVMWareWorkstation();
				VMWareVirtualMachine vm = host.Open(strPathName);
				// The name is built from the current local time, so two backups within the same
				// second get the same name.
				string snapShotName = "RBVMBackup_" + System.DateTime.Now.ToString();
				string strDescription = snapShotName;
				vm.Snapshots.CreateSnapshot(snapShotName, strDescription, 1, 120);
				host.Disconnect();
				return true;
			} catch (Exception ex) {
				strLastErrMsg = ex.Message + " in BackupVirtualMachines()";
				WriteLog(strLastErrMsg);
				return false;
			}
		}
		
		/// <summary>
		/// Function to restore virtual machines
		/// </summary>
		/// <param name="strPathName"></param>
		public bool RestoreVirtualMachines(string strPathName)
		{
			try {
				// Opens the machine and looks up a snapshot with a fixed name; it returns true
				// whenever the lookup does not throw, and false after logging if any step fails.
				using (VMWareVirtualHost host = new VMWareVirtualHost()) {
					host.ConnectToVMWareWorkstation();
					using (VMWareVirtualMachine vm = host.Open(strPathName)) {
						string snapshotName = "Demo Test Snapshot";
						using (VMWareSnapshot snapshot = vm.Snapshots.GetNamedSnapshot(snapshotName)) {
						}
					}
					host.Disconnect();
				}
				return true;
			} catch (Exception ex) {
				strLastErrMsg = ex.Message + " in RestoreVirtualMachines()";
				WriteLog(strLastErrMsg);
				return false;
			}
		}
		
		/// <summary>
		/// Function to create the data table columns
		/// </summary>
		private void DynamicDataTable()
		{
			//create empty columns
			DataColumn column = new DataColumn("ID", typeof(int));
			dt.Columns.Add(column);
			column = new DataColumn("PathName", typeof(string));
			dt.Columns.Add(column);
			column = new DataColumn("Running", typeof(bool));
			dt.Columns.Add(column);
			column = new DataColumn("MemSize", typeof(int));
			dt.Columns.Add(column);
		}
		/// <summary>
		/// Function to AddDynamicDataTable
		/// </summary>
		private void AddDynamicDataTable()
		{
			//create empty columns
			DataColumn column = new DataColumn("ID", typeof(int));
			dt.Columns.Add(column);
			column = new DataColumn("PathName", typeof(string));
			dt.Columns.Add(column);
			column = new DataColumn("InstanceName", typeof(string));
			dt.Columns.Add(column);
			column = new DataColumn("Running", typeof(bool));
			dt.Columns.Add(column);
			column = new DataColumn("MemSize", typeof(int));
			dt.Columns.Add(column);
		}
		/// <summary>
		/// Function to VMwareversion
		/// </summary>
		public string VMWareVersion()
		{
			string version = "";
			RegistryKey vmWareKey = null;
			RegistryKey vmWareKey_x64 = null;
			try {
				// If the 32-bit key is missing, the Wow6432Node key is tried next; if a key exists
				// but has no ProductVersion value, the ToString call throws and the catch returns
				// "".
				vmWareKey = Registry.LocalMachine.OpenSubKey(REG_CLIENT_SETTINGS, false);
				
				if (vmWareKey == null) {
					vmWareKey_x64 = Registry.LocalMachine.OpenSubKey(REG_CLIENT_SETTINGS_64, false);
					
					if (vmWareKey_x64 == null)
						version = "";
					else {
						version = vmWareKey_x64.GetValue("ProductVersion").ToString();
					}
				} else {
					version = vmWareKey.GetValue("ProductVersion").ToString();
				}
				// Conversion.Val reads only the leading number, e.g. "15.5.1" gives 15.5 and the
				// result "15.5", while "7.1.4" gives 7.1, which is below 8, so the result is "0".
				if (!(version == null || version == ""))
					if (Convert.ToDouble(Conversion.Val(version)) >= 8)
						version = Convert.ToString(Conversion.Val(version));
					else {
						version = "0";
					}
				else {
					// An empty version gives Val("") = 0, so a missing key also returns "0"; only
					// an exception returns "".
					version = Convert.ToString(Conversion.Val(version));
				}
			} catch (Exception ex) {
				version = "";
				strLastErrMsg = ex.Message + " in VMWareVersion()";
				WriteLog(strLastErrMsg);
			}
			return version;
		}
		
		/// <summary>
		/// Function to VMWareVersion_Old
		/// </summary>
		public string VMWareVersion_Old()
		{
			string version = "";
			RegistryKey vmWareKey = null;
			RegistryKey vmWareKey_x64 = null;
			try {
				vmWareKey = Registry.LocalMachine.OpenSubKey(REG_CLIENT_SETTINGS, false);
				
				// Checks ValueCount instead of null, so a missing key throws a
				// NullReferenceException, which the catch turns into "".
				if (vmWareKey.ValueCount == 0) {
					vmWareKey_x64 = Registry.LocalMachine.OpenSubKey(REG_CLIENT_SETTINGS_64, false);
					
					if (vmWareKey_x64.ValueCount == 0)
						version = "";
					else {
						version = vmWareKey_x64.GetValue("ProductVersion").ToString();
					}
				} else {
					// Returns the raw ProductVersion text, without the numeric parsing or the
					// 8-or-above check done by VMWareVersion.
					version = vmWareKey.GetValue("ProductVersion").ToString();
				}
			} catch (Exception ex) {
				version = "";
				strLastErrMsg = ex.Message + " in VMWareVersion()";
				WriteLog(strLastErrMsg);
			}
			return version;
		}
		/// <summary>
		/// Function to generate a new VM instance 
		/// </summary>
		/// <param name="strPathName"></param>
		/// <param name="strClonePath"></param>
		public bool FullSnapshotClone(string strPathName, string strClonePath)
		{
			//Get the path from registry
			string strTempPath = "";
			// The INI lookup sits outside the try, so an exception here reaches the caller;
			// VMBackupThread catches it.
			RKey objReg = new RKey();
			strTempPath = @"C:\Program Files (x86)\Remote Backup";
			INIFile objINI = new INIFile(strTempPath + @"\VMInstances.ini");
			strTempPath = objINI.GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "ClientDB", "");
			
			objINI = new INIFile(strTempPath + @"\VMInstances.ini");
			
			try {
				VMStatus = "Started";
				VMProgress = 0;
				VMWareVirtualHost host = new VMWareVirtualHost();
				host.ConnectToVMWareWorkstation();
				VMWareVirtualMachine vm = host.Open(strPathName);
				// Each progress step updates the in-memory status and then writes BackupStatus to
				// the INI. The progress values run 0, 10, 20, 30, 40, 50, 90 and 100.
				objINI.IniWriteValue("VM", "BackupStatus", VMStatus.ToString());
				
				VMStatus = "Running";
				VMProgress = 10;
				string snapShotName = "RBVMBackup_" + System.DateTime.Now.ToString();
				string strDescription = snapShotName;
				vm.Snapshots.CreateSnapshot(snapShotName, strDescription, 1, 120);
				VMStatus = "Running";
				VMProgress = 20;
				objINI.IniWriteValue("VM", "BackupStatus", VMStatus.ToString());
				
				// CreateDirectory does nothing if the folder already exists.
				System.IO.Directory.CreateDirectory(strClonePath);
				VMStatus = "Running";
				VMProgress = 30;
				objINI.IniWriteValue("VM", "BackupStatus", VMStatus.ToString());
				//The file name for the clone virtual machine
				string nvmPath = "";
				// Takes the file name after the last backslash, e.g. "C:\VMs\web.vmx" gives
				// "web.vmx". A path with no backslash after index 0 gets "Clone.vmx".
				if (strPathName.LastIndexOf("\\") > 0)
					nvmPath = strPathName.Substring(strPathName.LastIndexOf("\\")).Replace("\\", "");
				else {
					nvmPath = "Clone.vmx";
				}
				//The full path for the clone VM
				string f2 = System.IO.Path.Combine(strClonePath, nvmPath);
				VMStatus = "Running";
				VMProgress = 40;
				objINI.IniWriteValue("VM", "BackupStatus", VMStatus.ToString());
				using (VMWareSnapshot snapshot = vm.Snapshots.GetNamedSnapshot(snapShotName)) {
					VMStatus = "Running";
					VMProgress = 50;
					objINI.IniWriteValue("VM", "BackupStatus", VMStatus.ToString());
					// The full clone is made from the current snapshot to f2; the named snapshot
					// held by the using block is disposed both here and again at the end of the
					// block.
					vm.Snapshots.GetCurrentSnapshot().Clone(VMWareVirtualMachineCloneType.Full, f2, 18000);
					snapshot.Dispose();
					
					VMStatus = "Running";
					VMProgress = 90;
					objINI.IniWriteValue("VM", "BackupStatus", VMStatus.ToString());
				}
				host.Disconnect();
				// Runs after the host disconnects, so the clone's .vmx is rewritten only once
				// cloning has returned.
				EditvmxFile(f2);
				VMStatus = "Completed";
				VMProgress = 100;
				objINI.IniWriteValue("VM", "BackupStatus", VMStatus.ToString());
				return true;
			} catch (Exception ex) {
				strLastErrMsg = ex.Message + " in FullSnapshotClone()";
				WriteLog(strLastErrMsg);
				WriteLog("FullSnapshotClone() => strPathName : " + strPathName);
				WriteLog("FullSnapshotClone() => strClonePath : " + strClonePath);
				VMProgress = 0;
				strVMError = ex.Message.ToString();
				WriteLog("FullSnapshotClone() => strVMError : " + strVMError);
				// ErrorMessage and ErrorMessage1 both receive the bare exception message; VMError
				// is then replaced by the message with " in FullSnapshotClone()" appended.
				VMError = ex.Message.ToString();
				WriteLog("FullSnapshotClone() => VMError : " + VMError);
				VMStatus = "Error";
				
				objINI.IniWriteValue("VM", "BackupStatus", VMStatus.ToString());
				objINI.IniWriteValue("VM", "ErrorMessage", strVMError.ToString());
				objINI.IniWriteValue("VM", "ErrorMessage1", VMError.ToString());
				VMError = strLastErrMsg;
				
				return false;
			}
		}
		
		/// <summary>
		/// Function to transform copied clone to clone
		/// </summary>
		/// <param name="fileName"></param>
		public void EditvmxFile(string fileName)
		{
			string allText;
			StreamReader oReader;
			string tempName;
			StreamWriter writer;
			string modifiedText;
			try {
				// The GUID name gives a unique temporary file, so concurrent edits do not collide.
				tempName = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.Guid.NewGuid().ToString() + ".vmx");
				
				if (System.IO.File.Exists(fileName))
					System.IO.File.Move(fileName, tempName);
				oReader = new StreamReader(tempName);
				allText = oReader.ReadToEnd();
				writer = new StreamWriter(fileName, true);
				using (writer) {
					// Removes every "Clone of " in the file, e.g. displayName = "Clone of Web"
					// becomes displayName = "Web".
					modifiedText = allText.Replace("Clone of ", "");
					writer.AutoFlush = true;
					writer.Write(modifiedText);
					writer.Close();
					writer.Dispose();
				}
				
				oReader.Close();
				oReader.Dispose();
				
				if (System.IO.File.Exists(tempName))
					System.IO.File.Delete(tempName);
			} catch (Exception ex) {
				strLastErrMsg = ex.Message + " in EditvmxFile()";
				WriteLog(strLastErrMsg);
			}
		}
		/// <summary>
		/// Function to read vmx file
		/// </summary>
		/// <param name="fileName"></param>
		public string ReadvmxFile(string fileName)
		{
			string str = "";
			
			try {
				string line = null;
				using (StreamReader file = new StreamReader(fileName)) {
					line = file.ReadLine();
					while ((line != null)) {
						line = file.ReadLine();
						if (line != null && line.Contains("displayName = ")) {
							// The value is written to the log, so this call does not wait for the
							// user.
							WriteLog("ReadvmxFile() => displayName : " + line.Replace("displayName = ", ""));
							// Strips the key and every double quote, e.g. displayName = "Web
							// Server" gives Web Server. The method returns "" if no such line is
							// found or reading fails.
							str = line.Replace("displayName = ", "");
							str = str.Replace("\"", "");
							break;
						}
					}
					file.Close();
				}
			} catch (Exception ex) {
				strLastErrMsg = ex.Message + " in ReadvmxFile()";
				WriteLog(strLastErrMsg);
				str = "";
			}
			
			return str;
		}
		// Backgroung tasks to handle snapshot clone process
		#region Backgrond Tasks and properties
		
		//Properties for VM status and Errors
		/// <summary>
		/// Function to handle VM status
		/// </summary>
		public string VMStatus {
			get {
				return strVMStatus;
			}
			set {
				strVMStatus = value;
			}
		}
		/// <summary>
		/// Function to handle VM error
		/// </summary>
		public string VMError {
			get {
				return strVMError;
			}
			set {
				strVMError = value;
			}
		}
		/// <summary>
		/// Function to handle VM tikcer
		/// </summary>
		public int VMProgress {
			get {
				return intVMProgress;
			}
			set {
				intVMProgress = value;
			}
		}
		/// <summary>
		/// Function to create snapshot
		/// </summary>
		/// <param name="strVMPath"></param>
		/// <param name="strTempLocation"></param>
		public bool CreateSnapShot(string strVMPath, string strTempLocation)
		{
			try {
				// Each call starts a new background thread and replaces BackupThread. Being a
				// background thread, it does not keep the process alive.
				BackupThread = new Thread(() => VMBackupThread(strVMPath, strTempLocation));
				BackupThread.IsBackground = true;
				// Returns once the thread has started, not when the clone finishes. Callers follow
				// the outcome through VMStatus, VMProgress and the INI's BackupStatus.
				BackupThread.Start();
				// Start thread
				return true;
			} catch (Exception ex) {
				strLastErrMsg = ex.Message + " in CreateSnapShot()";
				WriteLog(strLastErrMsg);
				return false;
			}
		}
		/// <summary>
		/// Function to invole Full snapshot gneration on backgorund thread
		/// </summary>
		/// <param name="strVMPath"></param>
		/// <param name="strTempLocation"></param>
		private bool VMBackupThread(string strVMPath, string strTempLocation)
		{
			try {
				// The bool returned by FullSnapshotClone is ignored, so this returns true even
				// when the clone failed; failures show only in VMStatus and VMError. The thread
				// discards this method's return value as well.
				FullSnapshotClone(strVMPath, strTempLocation);
				return true;
			} catch (Exception ex) {
				strLastErrMsg = ex.Message + " in VMBackupThread()";
				WriteLog(strLastErrMsg);
				return false;
			}
		}
		
		/// <summary>
		/// Function to read vmx file for running virtual machines
		/// </summary>
		/// <param name="fileName"></param>
		public string ReadvmxFileforRunningVirtualMachines(string fileName)
		{
			string str = "";
			
			try {
				string tempName;
				// The .vmx is copied to a uniquely named temporary file, and the copy is read
				// instead of the original.
				tempName = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.Guid.NewGuid().ToString() + ".vmx");
				// If fileName is missing, no copy is made and the reader throws, so the result is
				// "". An exception after the copy leaves the temporary file behind.
				if (System.IO.File.Exists(fileName))
					System.IO.File.Copy(fileName, tempName);
				string line = null;
				using (StreamReader file = new StreamReader(tempName)) {
					line = file.ReadLine();
					while ((line != null)) {
						line = file.ReadLine();
						if (line != null && line.Contains("displayName = ")) {
							str = line.Replace("displayName = ", "");
							str = str.Replace("\"", "");
							break;
						}
					}
					file.Close();
				}
				if (System.IO.File.Exists(tempName))
					System.IO.File.Delete(tempName);
			} catch (Exception ex) {
				strLastErrMsg = ex.Message + " in ReadvmxFileforRunningVirtualMachines()";
				WriteLog(strLastErrMsg);
				str = "";
			}
			
			return str;
		}
		
		/// <summary>
		/// Function to GetRunningVirtualMachinesDisplayName
		/// </summary>
		public string[] GetRunningVirtualMachinesDisplayName()
		{
			bool running = false;
			string memSize = null;
			string pathName = string.Empty;
			running = false;
			memSize = string.Empty;
			
			dt = null;
			dt = new System.Data.DataTable();
			if ((dt != null))
				DynamicDataTable();
			try {
				virtualHost.ConnectToVMWareWorkstation();
				int i = 0;
				foreach (var vm in virtualHost.RunningVirtualMachines) {
					pathName = vm.PathName;
					running = vm.IsRunning;
					memSize = Convert.ToString(vm.MemorySize);
					dt.Rows.Add(i + 1, pathName, running, memSize);
					i = i + 1;
				}
				
				virtualHost.Disconnect();
				Coleccion = new string[(int)(Convert.ToInt32(dt.Rows.Count - 1) + 1)];
				
				if ((dt != null && dt.Rows.Count > 0)) {
					int j;
					for (j = 0; j <= (int)(dt.Rows.Count - 1); j++) {
						// Reads column 1, which is PathName in the DynamicDataTable layout, so
						// this returns the same paths as GetVMInstances.
						Coleccion[j] = dt.Rows[j].ItemArray[1].ToString();
					}
				}
			} catch (Exception ex) {
				strLastErrMsg = ex.Message + " in GetRunningVirtualMachinesDisplayName()";
				WriteLog(strLastErrMsg);
			}
			return Coleccion;
		}
		
		/// <summary>
		/// Function to GeneratePath
		/// </summary>
		/// <param name="VMTempPath"></param>
		public string GeneratePath(string VMTempPath)
		{
			string str = "";
			try {
				// Appends the current tick count to whatever AppendBS returns, so each call gives
				// a new name; the catch falls back to the fixed suffix "000001".
				str = AppendBS(VMTempPath) + System.DateTime.Now.Ticks.ToString();
			} catch (Exception ex) {
				str = AppendBS(VMTempPath) + "000001";
			}
			
			return str;
		}
		
		/// <summary>
		/// Function to check process open
		/// </summary>
		/// <param name="name"></param>
		public bool IsProcessOpen(string name)
		{
			WriteLog("Calling IsProcessOpen()");
			WriteLog("IsProcessOpen --> name : " + name);
			System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcesses();
			for (int i = 0; i <= processes.Length - 1; i++) {
				System.Diagnostics.Process clsProcess = processes[i];
				// Only the program name is lowercased, so name must be given in lower case.
				// Matching is by substring, e.g. "rbclient" also matches "rbclientservice".
				if (ProgramName(clsProcess).ToLower().Contains(name)) {
					WriteLog("IsProcessOpen : true");
					return true;
				}
			}
			WriteLog("IsProcessOpen : false");
			return false;
		}
		
		/// <summary>
		/// The program a process runs: Mono names a program it runs (rbClient.exe...) mono-sgen, such a one is known by the
		/// .exe on its command line
		/// </summary>
		public static string ProgramName(System.Diagnostics.Process p)
		{
			try {
				// On Linux, /proc/<pid>/cmdline lists the arguments separated by NUL. The first
				// one ending in .exe gives the name, with backslashes turned to slashes, e.g.
				// "C:\app\rbClient.exe" becomes "rbClient". If none ends in .exe, ProcessName is
				// used.
				if (p.ProcessName.StartsWith("mono"))
					foreach (string a in File.ReadAllText("/proc/" + p.Id + "/cmdline").Split('\0'))
						if (a.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
							return Path.GetFileNameWithoutExtension(a.Replace('\\', '/'));
				return p.ProcessName;
			} catch (Exception) {
				// Any failure, such as a process that has exited or no /proc, gives "", which
				// matches only an empty name.
				return "";
			}
		}

		/// <summary>
		/// Function to check whether the client is VM
		/// </summary>
		public bool IsVM()
		{
			int cnt = 0;
			RKey objReg = new RKey();
			WriteLog("Calling IsVM()");
			try {
				string AppPath = @"C:\Program Files (x86)\Remote Backup";
				INIFile objIni = new INIFile(AppPath + @"\VMInstances.ini");
				AppPath = objIni.GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "ClientDB", "");
				objIni = new INIFile(AppPath + @"\VMInstances.ini");
				string[] VmNames;
				// Only running machines are listed. If GetVMInstances has never succeeded it
				// returns null, so the loop throws and the catch returns false without writing
				// IsVM.
				VmNames = GetVMInstances();
				
				foreach (string vm in VmNames) {
					cnt = cnt + 1;
				}
				if (cnt > 0) {
					WriteLog("IsVM : true");
					objIni.IniWriteValue("VM", "IsVM", "True");
					return true;
				} else {
					WriteLog("IsVM : false");
					objIni.IniWriteValue("VM", "IsVM", "False");
					return false;
				}
			} catch (Exception ex) {
				strLastErrMsg = ex.Message + " in IsVM()";
				WriteLog(strLastErrMsg);
				return false;
			}
		}
		
		
		/// <summary>
		/// Function to return VM status
		/// </summary>
		public void GetVMStatus()
		{
			// Only logs the current status; callers read the value through VMStatus.
			WriteLog("VMStatus : " + VMStatus);
		}
		
		/// <summary>
		/// Function to change VM status to cancel
		/// </summary>
		public bool VM_CancelBackup()
		{
			RKey objReg = new RKey();
			try {
				WriteLog("Calling VM_CancelBackup()");
				
				string AppPath = @"C:\Program Files (x86)\Remote Backup";
				INIFile objIni = new INIFile(AppPath + @"\VMInstances.ini");
				AppPath = objIni.GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "ClientDB", "");
				objIni = new INIFile(AppPath + @"\VMInstances.ini");
				// Sets the status in memory and in the INI and disconnects the shared virtualHost.
				// A running FullSnapshotClone uses its own host and keeps writing BackupStatus, so
				// a later step can overwrite "Cancelled".
				VMStatus = "Cancelled";
				objIni.IniWriteValue("VM", "BackupStatus", "Cancelled");
				virtualHost.Disconnect();
				return true;
			} catch (Exception ex) {
				strLastErrMsg = ex.Message + " in VM_CancelBackup()";
				WriteLog(strLastErrMsg);
				return false;
			}
		}
		#endregion
	}
}
