/*
 * Runs Hyper-V backup and restore work by building PowerShell script text and invoking it in a new
 * runspace for each call. A caller sets HV_VMName, DestinationPath and IsFullBackup, then calls
 * CreateSnapShot, which runs StartHyperVBackup on a background thread; that checks the VM exists
 * and hands off to BackupHyperV_VM, which moves HV_Status through "Started", "Running" and then
 * "Completed" or "Error". Every method that invokes PowerShell passes its session and output to
 * GetPowerShellOutPutError, which logs the output and appends error-stream records to HV_Error.
 * Restores import a VM from backup folders, rename it and confirm it with CheckVMExists. WriteLog
 * filters messages by LogLevel and appends them to a per-day file.
 */
using System;
using System.Collections.ObjectModel;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.IO;
using System.Threading;

namespace rbHypervLibrary
{
    /// <summary>
    /// Holds the settings for one backup plus the status and error text it produces. HV_Status and
    /// HV_Error are written by the backup thread and read by the caller, so one instance tracks one
    /// job at a time.
    /// </summary>
    public class rbHypervLibrary
    {
        /// <summary>
        /// Threshold that WriteLog compares each message level against. At the default of 0, only
        /// level-0 messages are written; the many level-3 "Calling ..." traces appear only when
        /// this is 3 or more.
        /// </summary>
        public int LogLevel
        {
            get
            {
                return iLogLevel;
            }
            set
            {
                iLogLevel = value;
            }
        }
        /// <summary>
        /// Accumulated error text. GetPowerShellOutPutError appends to it and BackupHyperV_VM's
        /// catch replaces it; no shown code clears it, so text from earlier calls on the same
        /// instance stays in it.
        /// </summary>
        public string HV_Error
        {
            get
            {
                return sHV_Error;
            }
            set
            {
                sHV_Error = value;
            }
        }
        /// <summary>
        /// Progress of the current job. Backup sets "Started", then "Running", then "Completed" or
        /// "Error". RestoreHyperV_VM and RestoreHyperV_VM_OLd1 set only the final value.
        /// </summary>
        public string HV_Status
        {
            get
            {
                return sHV_Status;
            }
            set
            {
                sHV_Status = value;
            }
        }
        /// <summary>
        /// Chooses the script branch in BackupHyperV_VM: true exports a plain checkpoint, false
        /// exports it against a reference point.
        /// </summary>
        public bool IsFullBackup
        {
            get
            {
                return bIsFullBackup;
            }
            set
            {
                bIsFullBackup = value;
            }
        }
        /// <summary>
        /// Reads and writes the public field sHV_VMName, so setting either one changes what
        /// StartHyperVBackup backs up.
        /// </summary>
        public string HV_VMName
        {
            get
            {
                return sHV_VMName;
            }
            set
            {
                sHV_VMName = value;
            }
        }
        /// <summary>
        /// Parent folder for backups; BackupHyperV_VM appends the VM name to it to form the export
        /// folder.
        /// </summary>
        public string DestinationPath
        {
            get
            {
                return sDestinationPath;
            }
            set
            {
                sDestinationPath = value;
            }
        }
        /// <summary>
        /// Ensures a trailing backslash so a name can be appended directly, e.g. "D:\Bk" becomes
        /// "D:\Bk\" and "D:\Bk\" stays as is. An empty string makes Substring(-1) throw
        /// ArgumentOutOfRangeException, and null throws NullReferenceException, so callers must
        /// pass a non-empty path.
        /// </summary>
        public string AppendBS(string strA)
        {

            string strB = null;
            if (strA.Substring(strA.Length - 1) != "\\")
            {
                strB = strA + "\\";
            }
            else
            {
                strB = strA;
            }
            return strB;
        }
        /// <summary>
        /// Doubles each single quote so the value can sit inside a PowerShell single-quoted literal
        /// without ending it, e.g. "Dev's VM" becomes "Dev''s VM". Every script in this class
        /// builds its '...' assignments through this method.
        /// </summary>
        private static string EscapePSString(string strA)
        {
            if (strA == null)
                return null;
            return strA.Replace("'", "''");
        }
        
        /// <summary>
        /// Returns as soon as the thread starts, so true means only that the backup was launched.
        /// The real outcome arrives later in HV_Status and HV_Error.
        /// </summary>
        public bool CreateSnapShot()
        {
            bool bReturn = false;

            try
            {
                WriteLog("Calling CreateSnapShot()", 3);

                // The lambda reads HV_VMName, DestinationPath and IsFullBackup when the thread
                // runs, so they must be set before this call. Each call replaces the stored thread
                // reference.
                BackupThread = new Thread(() => StartHyperVBackup());
                // A background thread does not keep the process alive, so a backup still running
                // when the process exits is stopped with it.
                BackupThread.IsBackground = true;
                BackupThread.Start();

                bReturn = true;
            }
            catch (Exception ex)
            {
                HV_Error = "Excp(CreateSnapShot()) Ex: " + ex.Message + " in CreateSnapShot()";
                WriteLog(HV_Error);
                bReturn = false;
            }
            return bReturn;
        }
        /// <summary>
        /// Thread entry point. Any exception is only logged here, so the caller learns of a failure
        /// only through HV_Status and HV_Error.
        /// </summary>
        public void StartHyperVBackup()
        {
            WriteLog("StartHyperVBackup() VMName: " + HV_VMName);
            try
            {
                // An existence check first, so a wrong name yields a clear "VM Does not exist"
                // error instead of a PowerShell failure part way through the export.
                if (this.CheckVMExists(this.HV_VMName) == false)
                {
                    WriteLog("VM Does not exist, VMName: " + HV_VMName);
                    HV_Status = "Error";
                    HV_Error = "VM Does not exist, VMName: " + HV_VMName;
                    return;
                }

                BackupHyperV_VM(this.HV_VMName, this.DestinationPath, this.IsFullBackup);
            }
            catch (Exception ex)
            {
                WriteLog("Excp(StartHyperVBackup()) Ex: " + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Writes the current status to the log at level 0; it returns nothing, so callers that
        /// need the value read HV_Status directly.
        /// </summary>
        public void GetHVStatus()
        {
            WriteLog("HV_Status: " + HV_Status + ", VMName: " + HV_VMName);
        }
        /// <summary>
        /// Exports a VM through a chain of scripts run in one session. The export folder is the
        /// destination plus the VM name, e.g. "D:\Bk" and "Web01" give "D:\Bk\Web01". Success
        /// depends only on whether the PowerShell error stream got records, not on the output
        /// count.
        /// </summary>
        public void BackupHyperV_VM(string sVMName, string sDestinationPath, bool IsFull)
        {
            HV_Status = "Started";
            WriteLog("BackupHyperV_VM() VMName: " + sVMName);
            WriteLog("Calling BackupHyperV_VM() VMName: " + sVMName, 3);
            WriteLog("Calling BackupHyperV_VM() Destination Path: " + this.AppendBS(sDestinationPath) + sVMName, 3);
            WriteLog("Calling BackupHyperV_VM() Is Full Backup: " + IsFull.ToString(), 3);
            try
            {
                using (Runspace sPowerShellRunSpace = RunspaceFactory.CreateRunspace())
                {
                    HV_Status = "Running";
                    sPowerShellRunSpace.Open();

                    using (PowerShell sPowerShellSession = PowerShell.Create())
                    {
                        HV_Status = "Running";
                        sPowerShellSession.Runspace = sPowerShellRunSpace;

                        // The later scripts refer to $vmName and $diffBackupPath, so these two
                        // assignments must come first.
                        sPowerShellSession.AddScript("$vmName = '" + EscapePSString(sVMName) + "';");
                        sPowerShellSession.AddScript("$diffBackupPath = '" + EscapePSString(this.AppendBS(sDestinationPath) + sVMName) + "';");
                        if (IsFull == true)
                        {
                            // Full branch: create an application-consistent checkpoint, export it
                            // to the folder, then convert it.
                            sPowerShellSession.AddScript("$checkpoint = New-VmBackupCheckpoint -VmName  $vmName -ConsistencyLevel ApplicationConsistent;");
                            sPowerShellSession.AddScript("Export-VMBackupCheckpoint -VmName $vmName -DestinationPath $diffBackupPath -BackupCheckpoint $checkpoint;");
                            sPowerShellSession.AddScript("Convert-VmBackupCheckpoint -BackupCheckpoint $checkpoint;");
                        }
                        else
                        {
                            // Differential branch: the same steps, but the export gets
                            // -ReferencePoint with the first reference point after sorting by the
                            // properties matching Res*. $referencePoints is set but not read by
                            // the later scripts.
                            sPowerShellSession.AddScript("$checkpoint = New-VmBackupCheckpoint -VmName  $vmName -ConsistencyLevel ApplicationConsistent;");
                            sPowerShellSession.AddScript("$referencePoints = Get-VmReferencePoints -VmName  $vmName;");
                            sPowerShellSession.AddScript("$lastreferencepoint = Get-VmReferencePoints -VmName  $vmName | sort Res* |select -First 1;");
                            sPowerShellSession.AddScript("Export-VMBackupCheckpoint -VmName $vmName -DestinationPath $diffBackupPath -BackupCheckpoint $checkpoint -ReferencePoint $lastreferencepoint;");
                            sPowerShellSession.AddScript("Convert-VmBackupCheckpoint -BackupCheckpoint $checkpoint;");
                        }

                        HV_Status = "Running";
                        // Runs all the added scripts in one call. Errors that don't stop the
                        // pipeline land in the session's error stream rather than throwing, which
                        // is why the stream is checked next.
                        Collection<PSObject> PSOutput = sPowerShellSession.Invoke();
                        bool bHasError = GetPowerShellOutPutError(sPowerShellSession, PSOutput, "BackupHyperV_VM");
                        // The inner empty catch swallows anything thrown while setting the status
                        // or logging the count. The log line reads the HV_VMName property, not the
                        // sVMName parameter.
                        try
                        {
                            if (bHasError == false)
                                HV_Status = "Completed";
                            else
                                HV_Status = "Error";

                            WriteLog("BackupHyperV_VM() Result: " + PSOutput.Count.ToString() + ", VMName: " + HV_VMName);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches runspace or invocation exceptions. This replaces, rather than appends
                // to, any text GetPowerShellOutPutError already put in HV_Error.
                HV_Status = "Error";
                HV_Error = "Excp(BackupHyperV_VM()) Ex: " + ex.Message.ToString();
                WriteLog("Excp(BackupHyperV_VM()) Ex: " + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Restores a VM under its own name into restorePath\VMName. The disk folder always comes
        /// from the full backup, and the .vmcx config comes from the full or differential folder
        /// depending on IsFullRestore. Returns true only when no error records were written and a
        /// VM of that name then exists.
        /// </summary>
        public bool RestoreHyperV_VM_OLd1(string sVMName, string sFullBackupPath, string sDiffrentialBackupPath, string sRestorePath, bool IsFullRestore)
        {
            bool bReturn = false;
            WriteLog("RestoreHyperV_VM() VMName: " + sVMName);
            WriteLog("Calling RestoreHyperV_VM() VMName: " + sVMName, 3);
            WriteLog("Calling RestoreHyperV_VM() Full Backup Path: " + sFullBackupPath, 3);
            WriteLog("Calling RestoreHyperV_VM() Differential Backup Path: " + sDiffrentialBackupPath, 3);
            WriteLog("Calling RestoreHyperV_VM() Restore Path: " + sRestorePath, 3);
            WriteLog("Calling RestoreHyperV_VM() Is Full VM Restore: " + IsFullRestore.ToString(), 3);

            try
            {                
                try
                {
                    // Creates the VM subfolder only if the parent restore folder already exists.
                    // Failures are ignored, so a missing folder surfaces later as an Import-VM
                    // error.
                    if (Directory.Exists(sRestorePath)) Directory.CreateDirectory(this.AppendBS(sRestorePath) + sVMName);
                }
                catch (Exception)
                {
                }
                // From here on, sRestorePath is the VM's own folder, e.g. "E:\R" plus "Web01"
                // gives "E:\R\Web01".
                sRestorePath = this.AppendBS(sRestorePath) + sVMName; 

                WriteLog("Calling RestoreHyperV_VM() Final Restore Path: " + sRestorePath, 3);

                using (Runspace sPowerShellRunSpace = RunspaceFactory.CreateRunspace())
                {
                    sPowerShellRunSpace.Open();

                    using (PowerShell sPowerShellSession = PowerShell.Create())
                    {

                        sPowerShellSession.Runspace = sPowerShellRunSpace;

                        sPowerShellSession.AddScript("$vmName = '" + EscapePSString(sVMName) + "';");
                        sPowerShellSession.AddScript("$fullBackupPath = '" + EscapePSString(sFullBackupPath) + "';");
                        sPowerShellSession.AddScript("$diffBackupPath = '" + EscapePSString(sDiffrentialBackupPath) + "';");
                        sPowerShellSession.AddScript("$restorePath = '" + EscapePSString(sRestorePath) + "';");
                        sPowerShellSession.AddScript("$disksPathSource = Join-Path $fullBackupPath \"Virtual Hard Disks\";");
                        sPowerShellSession.AddScript("$diskPathDestination = Join-Path $restorePath \"Virtual Hard Disks\";");
                        // SilentlyContinue keeps copy failures out of the error stream, so they
                        // don't mark the restore as failed by themselves.
                        sPowerShellSession.AddScript("Copy-Item $disksPathSource $diskPathDestination -Recurse -Force -ErrorAction SilentlyContinue;");
                        if (IsFullRestore)
                            sPowerShellSession.AddScript("$vmConfigFile = Get-ChildItem -Path $fullBackupPath -Recurse -Include \"*.vmcx\";");
                        else
                            sPowerShellSession.AddScript("$vmConfigFile = Get-ChildItem -Path $diffBackupPath -Recurse -Include \"*.vmcx\";");

                        // -Copy with -GenerateNewId imports a copy under a new ID, placing config
                        // under the restore path and disks in its "Virtual Hard Disks" folder. The
                        // rename that follows gives the imported VM the requested name.
                        sPowerShellSession.AddScript("$imported = Import-VM -Path $vmConfigFile.FullName -GenerateNewId -Copy -VirtualMachinePath $restorePath -VhdDestinationPath \"$restorePath\\Virtual Hard Disks\";");
                        sPowerShellSession.AddScript("$imported | Rename-VM -NewName $vmName;");

                        Collection<PSObject> PSOutput = sPowerShellSession.Invoke();
                        bool bHasError = GetPowerShellOutPutError(sPowerShellSession, PSOutput, "RestoreHyperV_VM");
                        try
                        {
                            // Both checks are needed: no error records, and Get-VM finding the
                            // renamed VM.
                            if(bHasError == false && this.CheckVMExists(sVMName) == true)
                            {
                                bReturn = true;
                                WriteLog("RestoreHyperV_VM() Result: 1");
                                HV_Status = "Completed";
                            }
                            else
                            {
                                WriteLog("RestoreHyperV_VM() Result: 0");
                                HV_Status = "Error";
                            }
                        }
                        catch (Exception ex)
                        {
                            HV_Status = "Error";
                            WriteLog("Excp(RestoreHyperV_VM()) Ex: " + ex.Message.ToString(),0);
                        }                      
                    }
                }
            }
            catch (Exception ex)
            {
                HV_Status = "Error";
                WriteLog("Excp(RestoreHyperV_VM()) Ex: " + ex.Message.ToString(),0);
            } finally
            {
                
            }
            return bReturn;
        }
        /// <summary>
        /// Same flow as RestoreHyperV_VM_OLd1, but the VM is renamed to its name plus
        /// "-restored-diff". It returns nothing and doesn't touch HV_Status; the result shows only
        /// as a "Result: 1" log line when that VM is found.
        /// </summary>
        public void RestoreHyperV_VM_Old(string sVMName, string sFullBackupPath, string sDiffrentialBackupPath, string sRestorePath, bool IsFullRestore)
        {
            WriteLog("Calling RestoreHyperV_VM() VMName: " + sVMName, 3);
            WriteLog("Calling RestoreHyperV_VM() Full Backup Path: " + sFullBackupPath, 3);
            WriteLog("Calling RestoreHyperV_VM() Differential Backup Path: " + sDiffrentialBackupPath, 3);
            WriteLog("Calling RestoreHyperV_VM() Restore Path: " + sRestorePath, 3);
            WriteLog("Calling RestoreHyperV_VM() Is Full VM Restore: " + IsFullRestore.ToString(), 3);

            try
            {
                try
                {
                    if (Directory.Exists(sRestorePath)) Directory.CreateDirectory(this.AppendBS(sRestorePath) + sVMName);
                }
                catch (Exception)
                {
                }
                sRestorePath = this.AppendBS(sRestorePath) + sVMName;

                WriteLog("Calling RestoreHyperV_VM() Final Restore Path: " + sRestorePath, 3);

                using (Runspace sPowerShellRunSpace = RunspaceFactory.CreateRunspace())
                {
                    sPowerShellRunSpace.Open();

                    using (PowerShell sPowerShellSession = PowerShell.Create())
                    {
                        sPowerShellSession.Runspace = sPowerShellRunSpace;

                        // The suffix is part of $vmName, so Rename-VM applies it, and the
                        // existence check below must add the same suffix.
                        sPowerShellSession.AddScript("$vmName = '" + EscapePSString(sVMName) + "-restored-diff';");
                        sPowerShellSession.AddScript("$fullBackupPath = '" + EscapePSString(sFullBackupPath) + "';");
                        sPowerShellSession.AddScript("$diffBackupPath = '" + EscapePSString(sDiffrentialBackupPath) + "';");
                        sPowerShellSession.AddScript("$restorePath = '" + EscapePSString(sRestorePath) + "';");
                        sPowerShellSession.AddScript("$disksPathSource = Join-Path $fullBackupPath \"Virtual Hard Disks\";");
                        sPowerShellSession.AddScript("$diskPathDestination = Join-Path $restorePath \"Virtual Hard Disks\";");
                        sPowerShellSession.AddScript("Copy-Item $disksPathSource $diskPathDestination -Recurse -Force -ErrorAction SilentlyContinue;");
                        if (IsFullRestore)
                            sPowerShellSession.AddScript("$vmConfigFile = Get-ChildItem -Path $fullBackupPath -Recurse -Include \"*.vmcx\";");
                        else
                            sPowerShellSession.AddScript("$vmConfigFile = Get-ChildItem -Path $diffBackupPath -Recurse -Include \"*.vmcx\";");

                        sPowerShellSession.AddScript("$imported = Import-VM -Path $vmConfigFile.FullName -GenerateNewId -Copy -VirtualMachinePath $restorePath -VhdDestinationPath \"$restorePath\\Virtual Hard Disks\";");
                        sPowerShellSession.AddScript("$imported | Rename-VM -NewName $vmName;");

                        Collection<PSObject> PSOutput = sPowerShellSession.Invoke();
                        bool bHasError = GetPowerShellOutPutError(sPowerShellSession, PSOutput, "RestoreHyperV_VM");
                        try
                        {
                            // Only VM existence is checked here; error-stream records are added to
                            // HV_Error but don't change what gets logged.
                            if (this.CheckVMExists(sVMName + "-restored-diff") == true)
                                WriteLog("RestoreHyperV_VM() Result: 1");
                        }
                        catch (Exception)
                        {
                        }                        
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog("Excp(RestoreHyperV_VM()) Ex: " + ex.Message.ToString(), 0);
            }
        }
        /// <summary>
        /// Restores a VM into restorePath\VMName with the requested name. A full restore imports
        /// directly from the config file at sConfigFileLocation, and the two backup paths are not
        /// used. A differential restore copies disks from the full backup and imports the .vmcx
        /// found under the differential folder. Returns true only if no error records were written
        /// and the VM then exists.
        /// </summary>
        public bool RestoreHyperV_VM(string sVMName, string sFullBackupPath, string sDiffrentialBackupPath, string sRestorePath, bool IsFullRestore, string sConfigFileLocation)
        {
            bool bReturn = false;
            WriteLog("RestoreHyperV_VM() VMName: " + sVMName);
            WriteLog("Calling RestoreHyperV_VM() VMName: " + sVMName, 3);
            WriteLog("Calling RestoreHyperV_VM() Full Backup Path: " + sFullBackupPath, 3);
            WriteLog("Calling RestoreHyperV_VM() Differential Backup Path: " + sDiffrentialBackupPath, 3);
            WriteLog("Calling RestoreHyperV_VM() Restore Path: " + sRestorePath, 3);
            // The config location is logged only for full restores because only that branch reads
            // it.
            if (IsFullRestore)
            {
                WriteLog("Calling RestoreHyperV_VM() Is Full VM Restore: " + IsFullRestore.ToString(), 3);
                WriteLog("Calling RestoreHyperV_VM() ConfigFileLocation: " + sConfigFileLocation, 3);
            }

            try
            {
                try
                {
                    // Same rule as in the other restores: the VM subfolder is created only under
                    // an existing parent, and errors are ignored.
                    if (Directory.Exists(sRestorePath)) Directory.CreateDirectory(this.AppendBS(sRestorePath) + sVMName);
                }
                catch (Exception)
                {
                }
                sRestorePath = this.AppendBS(sRestorePath) + sVMName;

                WriteLog("Calling RestoreHyperV_VM() Final Restore Path: " + sRestorePath, 3);

                using (Runspace sPowerShellRunSpace = RunspaceFactory.CreateRunspace())
                {
                    sPowerShellRunSpace.Open();

                    using (PowerShell sPowerShellSession = PowerShell.Create())
                    {

                        sPowerShellSession.Runspace = sPowerShellRunSpace;

                        sPowerShellSession.AddScript("$vmName = '" + EscapePSString(sVMName) + "';");
                        if (IsFullRestore)
                        {
                            WriteLog("RestoreHyperV_VM() Full VM Restore");
                            sPowerShellSession.AddScript("$restorePath = '" + EscapePSString(sRestorePath) + "';");
                            // The config path is embedded as an escaped literal; Import-VM copies
                            // the VM under a new ID into the restore folder.
                            sPowerShellSession.AddScript("$imported = Import-VM -Path '" + EscapePSString(sConfigFileLocation) + "' -GenerateNewId -Copy -VirtualMachinePath $restorePath -VhdDestinationPath \"$restorePath\\Virtual Hard Disks\";");

                        }
                        else
                        {
                            WriteLog("RestoreHyperV_VM() Differential VM Restore");
                            sPowerShellSession.AddScript("$fullBackupPath = '" + EscapePSString(sFullBackupPath) + "';");
                            sPowerShellSession.AddScript("$diffBackupPath = '" + EscapePSString(sDiffrentialBackupPath) + "';");
                            sPowerShellSession.AddScript("$restorePath = '" + EscapePSString(sRestorePath) + "';");
                            sPowerShellSession.AddScript("$disksPathSource = Join-Path $fullBackupPath \"Virtual Hard Disks\";");
                            sPowerShellSession.AddScript("$diskPathDestination = Join-Path $restorePath \"Virtual Hard Disks\";");
                            // Disk files come from the full backup even on a differential restore.
                            // A failed copy is silenced, so it shows only if the later import
                            // fails.
                            sPowerShellSession.AddScript("Copy-Item $disksPathSource $diskPathDestination -Recurse -Force -ErrorAction SilentlyContinue;");
                            sPowerShellSession.AddScript("$vmConfigFile = Get-ChildItem -Path $diffBackupPath -Recurse -Include \"*.vmcx\";");
                            sPowerShellSession.AddScript("$imported = Import-VM -Path $vmConfigFile.FullName -GenerateNewId -Copy -VirtualMachinePath $restorePath -VhdDestinationPath \"$restorePath\\Virtual Hard Disks\";");
                        }
                            
                        // Shared by both branches: $imported holds the VM from whichever Import-VM
                        // ran, and this gives it the requested name.
                        sPowerShellSession.AddScript("$imported | Rename-VM -NewName $vmName;");

                        Collection<PSObject> PSOutput = sPowerShellSession.Invoke();
                        bool bHasError = GetPowerShellOutPutError(sPowerShellSession, PSOutput, "RestoreHyperV_VM");
                        try
                        {
                            // Checks by the requested name, which the rename above should have
                            // applied. If the import fails, $imported is empty and the VM won't be
                            // found.
                            if (bHasError == false && this.CheckVMExists(sVMName) == true)
                            {
                                bReturn = true;
                                WriteLog("RestoreHyperV_VM() Result: 1");
                                HV_Status = "Completed";
                            }
                            else
                            {
                                WriteLog("RestoreHyperV_VM() Result: 0");
                                HV_Status = "Error";
                            }
                        }
                        catch (Exception ex)
                        {
                            HV_Status = "Error";
                            WriteLog("Excp(RestoreHyperV_VM()) Ex: " + ex.Message.ToString(), 0);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HV_Status = "Error";
                WriteLog("Excp(RestoreHyperV_VM()) Ex: " + ex.Message.ToString(), 0);
            }
            finally
            {

            }
            return bReturn;
        }

        /// <summary>
        /// Reports only whether Get-VM returned at least one VM; the list itself is not kept. Error
        /// records are logged but don't affect the result.
        /// </summary>
        public bool GetVMList()
        {
            WriteLog("Calling GetVMList()", 3);
            bool bReturn = false;
            try
            {

                using (Runspace sPowerShellRunSpace = RunspaceFactory.CreateRunspace())
                {
                    sPowerShellRunSpace.Open();

                    using (PowerShell sPowerShellSession = PowerShell.Create())
                    {
                        sPowerShellSession.Runspace = sPowerShellRunSpace;
                        sPowerShellSession.AddCommand("Get-VM");

                        Collection<PSObject> PSOutput = sPowerShellSession.Invoke();
                        bool bHasError = GetPowerShellOutPutError(sPowerShellSession, PSOutput, "GetVMList");
                        if (PSOutput.Count > 0)
                        {
                            WriteLog("GetVMList() Count: " + PSOutput.Count.ToString(), 3);
                            bReturn = true;
                        }                            
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog("Excp(GetVMList()) Ex: " + ex.Message.ToString(), 0);
            }
            return bReturn;
        }


        /// <summary>
        /// Returns true when Get-VM -Name yields any object. Errors that Get-VM writes still reach
        /// HV_Error through GetPowerShellOutPutError, but only the output count decides the result,
        /// and exceptions give false.
        /// </summary>
        public bool CheckVMExists(string sVMName)
        {
            WriteLog("CheckVMExists() VMName: " + sVMName);
            WriteLog("Calling CheckVMExists() VMName: " + sVMName, 3);
            bool bReturn = false;
            try
            {
               
                using (Runspace sPowerShellRunSpace = RunspaceFactory.CreateRunspace())
                {
                    sPowerShellRunSpace.Open();

                    using (PowerShell sPowerShellSession = PowerShell.Create())
                    {
                        sPowerShellSession.Runspace = sPowerShellRunSpace;

                        sPowerShellSession.AddScript("$vmName = '" + EscapePSString(sVMName) + "';");
                        sPowerShellSession.AddScript("Get-VM -Name  $vmName;");

                        Collection<PSObject> PSOutput = sPowerShellSession.Invoke();
                        bool bHasError = GetPowerShellOutPutError(sPowerShellSession, PSOutput, "CheckVMExists");
                        if (PSOutput.Count > 0)
                        {
                            WriteLog("CheckVMExists() Count: " + PSOutput.Count.ToString(), 3);
                            bReturn = true;
                        }                            
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog("Excp(CheckVMExists()) Ex: " + ex.Message.ToString());
            }
            return bReturn;
        }
        /// <summary>
        /// Returns how many objects Get-VmReferencePoints outputs for the VM. Errors and exceptions
        /// both give 0, so 0 doesn't tell "none" from "failed".
        /// </summary>
        public int CheckVMReferencePointsCount(string sVMName)
        {
            WriteLog("CheckVMReferencePointsCount() VMName: " + sVMName);
            int nReturn = 0;
            WriteLog("Calling CheckVMReferencePoints() VMName: " + sVMName, 3);
            try
            {

                using (Runspace sPowerShellRunSpace = RunspaceFactory.CreateRunspace())
                {
                    sPowerShellRunSpace.Open();

                    using (PowerShell sPowerShellSession = PowerShell.Create())
                    {
                        sPowerShellSession.Runspace = sPowerShellRunSpace;

                        sPowerShellSession.AddScript("$vmName = '" + EscapePSString(sVMName) + "';");
                        sPowerShellSession.AddScript("Get-VmReferencePoints -VmName  $vmName;");

                        Collection<PSObject> PSOutput = sPowerShellSession.Invoke();
                        bool bHasError = GetPowerShellOutPutError(sPowerShellSession, PSOutput, "CheckVMReferencePoints");
                        if (PSOutput.Count > 0)
                        {
                            nReturn = PSOutput.Count;
                            WriteLog("CheckVMReferencePoints() Count: " + PSOutput.Count.ToString(), 3);
                        }                            
                        else
                        {
                            nReturn = 0;
                            WriteLog("CheckVMReferencePoints() Count: 0", 3);
                        }
                            
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog("Excp(CheckVMReferencePoints()) Ex: " + ex.Message.ToString());
            }
            return nReturn;
        }


        /// <summary>
        /// Logs the distinct output at level 3, moves error-stream records into HV_Error and
        /// returns true if any error record existed. Dedupe is by substring: outputs "A", "AB", "B"
        /// give "A" then "A\nAB", and "B" is skipped because "A\nAB" already contains it.
        /// </summary>
        public bool GetPowerShellOutPutError(PowerShell objPowerShell, Collection<PSObject> PSOutput, string sMethodName)
        {
            string powerShellOutput = "";
            bool bHasError = false;
           
            WriteLog("Calling GetPowerShellOutPutError() MethodName: " + sMethodName, 3);
            try
            {
                foreach (var outputItem in PSOutput)
                {
                    if (outputItem != null)
                    {
                        if (!powerShellOutput.Contains(outputItem.ToString()))
                        {                            
                         if (String.IsNullOrEmpty(powerShellOutput))
                            powerShellOutput = outputItem.ToString();
                        else
                            powerShellOutput = powerShellOutput + Environment.NewLine + outputItem.ToString();
                        }
                    }
                }
                if (!String.IsNullOrEmpty(powerShellOutput))
                    WriteLog("Output for: " + sMethodName + "(), Result: " + powerShellOutput.ToString(), 3);
                // The count is checked before ReadAll, which returns the records and empties the
                // stream, so a second call on the same session would report no error.
                if (objPowerShell.Streams.Error.Count > 0)
                {
                    bHasError = true;
                    foreach (var iError in objPowerShell.Streams.Error.ReadAll())
                    {
                        // HV_Error must not be null here; the field's "" initial value is what
                        // keeps Contains from throwing on the first error.
                        if (!HV_Error.Contains(iError.ToString()))
                        {
                            if (String.IsNullOrEmpty(HV_Error))
                                HV_Error = iError.ToString();
                            else
                                HV_Error = HV_Error + Environment.NewLine + iError.ToString();
                        }
                    }

                    WriteLog("Excp(GetPowerShellOutPutError())=>(" + sMethodName + "()), Error: " + HV_Error.ToString());
                }
                    
            }
            catch (Exception ex)
            {
                WriteLog("Excp(GetPowerShellOutPutError()) Ex: " + ex.Message.ToString(), 0);
            }
            return bHasError;
        }
        /// <summary>
        /// Appends one timestamped line per call when nLevel is at most LogLevel. Any failure, such
        /// as a locked or unwritable file, is swallowed, so logging never breaks the caller.
        /// </summary>
        public void WriteLog(string strMessage, int nLevel = 0)
        {           
            string strLogFile = System.AppDomain.CurrentDomain.BaseDirectory;

            string strLogFileName = strLogFile;
            // The file name is "HyperV_Backup-" plus the date as eight digits (year, month, day;
            // the dashes from the format are removed) plus ".log". A new file therefore starts
            // each day, in the application's base directory.
            strLogFileName = strLogFileName + "HyperV_Backup-" + DateTime.Now.ToString("yyyy-MM-dd").Replace("-", "") + ".log";

            try
            {
                if (nLevel <= LogLevel)
                {
                    DateTime dateTime = DateTime.MinValue;
                    dateTime = DateTime.Now;
                    // The file is opened in append mode and closed for every message, so lines
                    // written by the backup thread and the caller are each flushed right away.
                    StreamWriter sw = new StreamWriter(strLogFileName, true);
                    sw.Write(dateTime.ToShortDateString() + " " + dateTime.ToLongTimeString() + ": " + strMessage + Environment.NewLine);
                    sw.Close();
                    sw = null;
                }
            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// Removes every reference point of the VM one by one. A VM with no reference points leaves
        /// the loop empty and returns true. The result is false when any error record was written
        /// or an exception occurred.
        /// </summary>
        public bool Clear_HyperV_VM_ReferencePoints(string sVMName)
        {
            WriteLog("Clear_HyperV_VM_ReferencePoints() VMName: " + sVMName);
            WriteLog("Calling Clear_HyperV_VM_ReferencePoints() VMName: " + sVMName, 3);
            bool bReturn = false;

            try
            {
                using (Runspace sPowerShellRunSpace = RunspaceFactory.CreateRunspace())
                {
                    sPowerShellRunSpace.Open();

                    using (PowerShell sPowerShellSession = PowerShell.Create())
                    {
                        sPowerShellSession.Runspace = sPowerShellRunSpace;

                        sPowerShellSession.AddScript("$refs=Get-VmReferencePoints -VmName '" + EscapePSString(sVMName) + "';");
                        sPowerShellSession.AddScript("foreach ($ref in $refs){Remove-VmReferencePoint -ReferencePoint $ref}");
                        
                        Collection<PSObject> PSOutput = sPowerShellSession.Invoke();
                        bool bHasError = GetPowerShellOutPutError(sPowerShellSession, PSOutput, "Clear_HyperV_VM_ReferencePoints");
                        if(bHasError)
                        {
                            bReturn = false;
                        }
                        else
                        {
                            bReturn = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog("Excp(Clear_HyperV_VM_ReferencePoints()) Ex: " + ex.Message.ToString());
            }
            return bReturn;
        }
        /// <summary>
        /// Set by CreateSnapShot; nothing in this class reads it after the thread starts.
        /// </summary>
        private Thread BackupThread;
        private int iLogLevel = 0;
        /// <summary>
        /// Starts as "" rather than null because GetPowerShellOutPutError calls Contains on it.
        /// </summary>
        private string sHV_Error = "";
        private string sHV_Status = "";
        private bool bIsFullBackup = false;
        /// <summary>
        /// Public backing field for HV_VMName, so code can set the VM name either way.
        /// </summary>
        public string sHV_VMName = "";        
        private string sDestinationPath = "";
    }
}
