/*
 * Backs up one VMware virtual machine by launching the external helper rbVMBackup.exe, which
 * exports the machine into a new folder named from the current tick count. The code then records
 * the exported files in the backup catalog. The form and the helper share VMInstances.ini in the
 * database folder: this code writes BackupStatus there, compares the status through GetVMStatus,
 * and reads up to three error keys; VMCancelled.ini carries a cancel request. The steps run in
 * order on the UI thread: launch the helper, wait for its process, wait for the status file, wait
 * for a .vmx file, wait while the status is running, then act on the final status. Form-wide
 * counters, cancel flags and reverse-split flags are read and changed along the way.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Timers;
using System.Windows.Forms;

namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        #region "Process_VMware"

    /// <summary>
    /// sFilepath is passed unchanged to the helper, and its file name without the extension becomes
    /// the instance name used in status text and logs. The FileInfo built from it is created before
    /// the main try block, so a null or malformed path throws to the caller. Inside the main try,
    /// helper errors and exceptions are only logged and counted, never rethrown.
    /// </summary>
    private void Process_VMware(string sFilepath)
    {
        log.WriteLog("", LOG0, BACKUP_LOG, "S");		
        log.WriteLog("Calling Process_VMware()", LOG2, BACKUP_LOG, "S");
        log.WriteLog("IsSQLTempDatabase(Process_VMware) - " + BackupSetUp_INI_Info.IsSQLTempDatabase.ToString(), LOG3, SESSION_LOG, "S");
        bool bIsSplitFile = false;
        // Pumps UI messages for about one second before any work starts. Each Sleep(500) blocks
        // the UI thread, and the DoEvents calls around it let pending paints and clicks run.
        Application.DoEvents();
        System.Threading.Thread.Sleep(500);
        Application.DoEvents();
        System.Threading.Thread.Sleep(500);
        Application.DoEvents();
        // Set once an error message from the helper has been logged; while it is true, an error
        // block skips reading the remaining message keys.
        bool bIsError = false;
        string sTempPath = "";
        bool bCentralMirror = false;
        int iCount = 0;

        // Counts the selected destinations only when EncryptMethod is 1, and server adds 2, so any
        // server selection rules out the single-destination case below. Example: cloud only gives
        // 1; cloud plus local mirror gives 2; server alone gives 2. With any other EncryptMethod,
        // iCount stays 0 and the local temp route is taken.
        if (Sch_Prop.EncryptMethod == 1)
        {
            if (Sch_Prop.bCloudService )
            {
                iCount = iCount + 1;
            }
            if (Sch_Prop.bLocalMirror )
            {
                iCount = iCount + 1;
            }
            if (Sch_Prop.bCopy2Disk )
            {
                iCount = iCount + 1;
            }
            if (Sch_Prop.bServer )
            {
                iCount = iCount + 2;
            }
        }
        log.WriteLog("Process_VMware() - Step 1", LOG2, BACKUP_LOG, "S");
        string sDestination = "";
        string sNItem = "";

        // The tick count as text names the export folder for this call. The same value is later
        // the catalog prefix and the argument passed to UpdateBBCatalog_Plugins.
        sNItem = DateTime.Now.Ticks.ToString();
        // With exactly one of cloud, local mirror or copy-to-disk chosen, the helper exports
        // straight into that destination under the next subfolder. bCentralMirror then sends files
        // down the central-mirror catalog route. The tick folder is added here without AppendBS.
        if (iCount == 1 && Sch_Prop.EncryptMethod == 1)
        {
            if (Sch_Prop.bCloudService )
            {                
                sDestination = Sch_Prop.CloudServices_Path;
            }
            if (Sch_Prop.bLocalMirror )
            {                
                sDestination = Sch_Prop.LocalMirror_Path;
            }
            if (Sch_Prop.bCopy2Disk )
            {                
                sDestination = Sch_Prop.Copy2Disk_Path;
            }
            sTempPath = AppendBS(sDestination) + AppendBS(BackupSet_Info.Next_SubFolder) + sNItem;
            bCentralMirror = true;
        }
        else
        {
        // Otherwise the export goes into a tick-named folder under VMBackup in the preferred temp
        // path; this path ends with AppendBS, unlike the mirror branch.
        sTempPath = AppendBS(Preferences.TempPath) + AppendBS("VMBackup") + AppendBS(sNItem);
        bCentralMirror = false;
        }
        log.WriteLog("Process_VMware() - Step 2", LOG2, BACKUP_LOG, "S");
        string sDBPath = DBConn.DB_Path;
        string strInstanceName = "";

        FileInfo flName = new FileInfo(sFilepath);
        // String.Replace removes every occurrence of whatever FileExtOnly returns from the file
        // name, not only a trailing extension.
        strInstanceName = flName.Name.ToString().Replace(FileExtOnly(flName.Name.ToString()), "");
        log.WriteLog("Process_VMware() - Step 3", LOG2, BACKUP_LOG, "S");
        // Directory.Delete without the recursive flag throws if the folder holds anything. The
        // empty catch then also skips CreateDirectory, and the existing folder stays in place.
        try
        {
            if (Directory.Exists(sTempPath))
            {
                Directory.Delete(sTempPath);
            }
            if (!Directory.Exists(sTempPath))
            {
                Directory.CreateDirectory(sTempPath);
            }
        }
        catch 
        {
        }
        log.WriteLog("Process_VMware() - Step 4", LOG2, BACKUP_LOG, "S");
       
        try
        {
            // A cancel or an exhausted quota returns before the helper is launched; the export
            // folder just created is left on disk.
            if (sBackupProgressStatus.ToUpper() == "CANCEL" || bSessionQuotaLimitReached)
            {
                return;
            }
            else
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(500);
                Application.DoEvents();
            }
            // set_Backup_Audit runs only while bSetAudit is false, whereas gen_Trans_DB runs on
            // every call.
            if (!bSetAudit)
            {
                set_Backup_Audit();
            }
            log.WriteLog("Process_VMware() - Step 5", LOG2, BACKUP_LOG, "S");

            Application.DoEvents();
            System.Threading.Thread.Sleep(500);
            Application.DoEvents();
            gen_Trans_DB();

            log.WriteLog("Process_VMware() - Step 6", LOG2, BACKUP_LOG, "S");

            // intSPrepCount is this VM's position, shown as "x of VMWareFileCount" in the status
            // text and logs.
            intSPrepCount = intSPrepCount + 1;

            Application.DoEvents();
            System.Threading.Thread.Sleep(500);
            Application.DoEvents();
            System.Threading.Thread.Sleep(500);
            Application.DoEvents();
            bool procExist = false;
            // If an rbVMBackup process is already running, no second one is started and the
            // existing status file is kept; the waits below then follow that process by name.
            procExist = IsProcessOpen("rbVMBackup");
            
            log.WriteLog("Process_VMware() => procExist : " + procExist.ToString(), LOG2, BACKUP_LOG, "S");
            if (procExist == false)
            {
                // Removing the old status file means error keys left by an earlier run are not
                // read by the error checks below.
                if (File.Exists(sDBPath + "\\VMInstances.ini"))
                {
                    File.Delete(sDBPath + "\\VMInstances.ini");
                }
                string RBExchDLLPath = AppendBS(sDBPath) + "rbVMBackup.exe";
                // The helper gets one quoted argument: the source path and the export folder
                // (passed through RemoveBS), joined by "$$$". Example: C:\VMs\Web.vmx and folder X
                // give "C:\VMs\Web.vmx$$$X".
                string RBExchCParams = "\"" + sFilepath + "$$$" + RemoveBS(sTempPath) + "\"";

                log.WriteLog("Process_VMware() => filename : " + RBExchDLLPath.ToString(), LOG2, BACKUP_LOG, "S");
                log.WriteLog("Process_VMware() => cparams : " + RBExchCParams.ToString(), LOG2, BACKUP_LOG, "S");

                Process proc_VMWare_Client = new Process();
                proc_VMWare_Client.StartInfo.FileName = RBExchDLLPath;
                proc_VMWare_Client.StartInfo.Arguments = RBExchCParams;
                // Windows Vista and later report a major version of 6 or higher; the runas verb
                // then requests elevation when the process is started through the shell.
                if (Environment.OSVersion.Version.Major >= 6)
                {                    
                    proc_VMWare_Client.StartInfo.Verb = "runas";                   
                }
                proc_VMWare_Client.StartInfo.CreateNoWindow = true;
                proc_VMWare_Client.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                // Start returns without waiting; from here on the helper is tracked by process
                // name, not through this Process object.
                proc_VMWare_Client.Start();
                log.WriteLog("Process_VMware() => Started exe...", LOG2, BACKUP_LOG, "S");
            }
            // Any culture other than English US reads the text from the culture ini, with the
            // English text as the default.
            if (RKey.strCulture != "English US")
            {
                StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup7", "Processing VMware.") + " " + strInstanceName;
            }
            else
            {
                StatuslblBackup.Text = "Processing VMware. " + strInstanceName;
            }
            log.WriteLog("Processing VMware. " + strInstanceName, LOG0, BACKUP_LOG, "S");

            // Sets the status to Running before polling starts; later steps rewrite BackupStatus
            // in this same file.
            INIFile ini_VM = new INIFile(sDBPath + "\\VMInstances.ini");
            ini_VM.IniWriteValue("VM", "BackupStatus", "Running");

            // Pumps UI messages for about two seconds before the first poll.
            Application.DoEvents();
            System.Threading.Thread.Sleep(500);
            Application.DoEvents();
            System.Threading.Thread.Sleep(500);
            Application.DoEvents();
            System.Threading.Thread.Sleep(500);
            Application.DoEvents();
            System.Threading.Thread.Sleep(500);
            Application.DoEvents();

            log.WriteLog("Processing VMWare Items (" + intSPrepCount.ToString() + " of " + VMWareFileCount.ToString() + ")... Please Wait", LOG0, BACKUP_LOG, "S");
            bool bIsProcStatus = false;
            // First wait: bIsProcStatus becomes true as soon as an rbVMBackup process is seen, or
            // the helper already finished (a small machine's clone). It also becomes true if the
            // status reads Error first. With none of these, the loop has no timeout.
            while (bIsProcStatus == false)
            {
                log.WriteLog("Process_VMware() => Loop 1", LOG2, BACKUP_LOG, "S");
                bIsProcStatus = IsProcessOpen("rbVMBackup") || GetVMStatus() == "Completed";
                // Every error block follows this shape. It logs the first non-empty value of
                // ErrorMessage, ErrorMessage1 and ErrorMessage2, adds one to both exception
                // counters, deletes the status file, kills any helper and jumps to EndRoutine, so
                // nothing is catalogued.
                if (GetVMStatus() == "Error")
                {
                    bIsProcStatus = true;
                    string sErrorMessage = "";

                    try
                    {
                        if (File.Exists(sDBPath + "\\VMInstances.ini"))
                        {
                            INIFile ini_VMStatus = new INIFile(sDBPath + "\\VMInstances.ini");

                            if (bIsError == false)
                            {
                                sErrorMessage = ini_VMStatus.IniReadValue("VM", "ErrorMessage");
                                if (!string.IsNullOrEmpty(sErrorMessage))
                                {
                                    bIsError = true;
                                    log.WriteLog("Error in VM backup. " + sErrorMessage, LOG0, BACKUP_LOG, "S");
                                    log.WriteLog("InstanceName - " + strInstanceName, LOG0, BACKUP_LOG, "S");
                                }
                            }
                            if (bIsError == false)
                            {
                                sErrorMessage = ini_VMStatus.IniReadValue("VM", "ErrorMessage1");
                                if (!string.IsNullOrEmpty(sErrorMessage))
                                {
                                    bIsError = true;
                                    log.WriteLog("Error in VM backup. " + sErrorMessage, LOG0, BACKUP_LOG, "S");
                                    log.WriteLog("InstanceName - " + strInstanceName, LOG0, BACKUP_LOG, "S");
                                }
                            }
                            if (bIsError == false)
                            {
                                sErrorMessage = ini_VMStatus.IniReadValue("VM", "ErrorMessage2");
                                if (!string.IsNullOrEmpty(sErrorMessage))
                                {
                                    bIsError = true;
                                    log.WriteLog("Error in VM backup. " + sErrorMessage, LOG0, BACKUP_LOG, "S");
                                    log.WriteLog("InstanceName - " + strInstanceName, LOG0, BACKUP_LOG, "S");
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                    // Both the VMware and the scan-wide exception counters rise once per failed
                    // VM, whether or not a message was found.
                    IncrementVMWareExcpCount = IncrementVMWareExcpCount + 1;
                    Counter.Scan_ExcpCount = Counter.Scan_ExcpCount + 1;
                    // Deletes the status file on error, so its error keys are gone before another
                    // VM is processed; a failed delete is ignored.
                    try
                    {
                        if (File.Exists(sDBPath + "\\VMInstances.ini"))
                        {
                            File.Delete(sDBPath + "\\VMInstances.ini");
                        }
                    }
                    catch
                    {
                    }
                    try
                    {
                        // Both the try and the catch jump to EndRoutine, so the method exits there
                        // even if killing the process throws.
                        if (IsProcessOpen("rbVMBackup"))
                        {
                            FindKillProcess("rbVMBackup");
                        }
                        goto EndRoutine;
                    }
                    catch
                    {
                        goto EndRoutine;
                    }
                }

                Application.DoEvents();
                System.Threading.Thread.Sleep(500);
                Application.DoEvents();
            }
            log.WriteLog("Process_VMware() - Step 7", LOG2, BACKUP_LOG, "S");

            // Second wait: ends as soon as VMInstances.ini exists, when no rbVMBackup process is
            // running, or when the process check throws. While the file is missing and the helper
            // is alive, there is no timeout.
            Boolean bVM_Cmpl_Status = false;

            while (bVM_Cmpl_Status == false)
            {
                log.WriteLog("Process_VMware() => Loop 2", LOG2, BACKUP_LOG, "S");
                if (File.Exists(sDBPath + "\\VMInstances.ini"))
                {
                    
                    bVM_Cmpl_Status = true;
                }
                else
                {
                    try
                    {
                        if (IsProcessOpen("rbVMBackup"))
                        {
                            bVM_Cmpl_Status = false;
                        }
                        else
                        {
                            bVM_Cmpl_Status = true;
                        }
                    }
                    catch
                    {
                        bVM_Cmpl_Status = true;
                    }
                }

                Application.DoEvents();
                System.Threading.Thread.Sleep(500);
                Application.DoEvents();
            }
            log.WriteLog("Process_VMware() - Step 8", LOG2, BACKUP_LOG, "S");

            // Cnt counts *.vmx files for the third wait. It is never reset between polls, but the
            // loop stops as soon as it is above zero.
            var Cnt = 0;
            bool bVM_Cnt_Status = false;
            // An Error already present after the second wait is handled here, in the same way as
            // in the first wait, before the folder is scanned.
            if (GetVMStatus() == "Error")
            {
                bVM_Cnt_Status = true;
                string sErrorMessage = "";
                try
                {
                    if (File.Exists(sDBPath + "\\VMInstances.ini"))
                    {
                        INIFile ini_VMStatus = new INIFile(sDBPath + "\\VMInstances.ini");
                        if (bIsError == false)
                        {
                            sErrorMessage = ini_VMStatus.IniReadValue("VM", "ErrorMessage");
                            if (!string.IsNullOrEmpty(sErrorMessage))
                            {
                                bIsError = true;
                                log.WriteLog("Error in VM backup. " + sErrorMessage, LOG0, BACKUP_LOG, "S");
                                log.WriteLog("InstanceName - " + strInstanceName, LOG0, BACKUP_LOG, "S");
                            }
                        }

                        if (bIsError == false)
                        {
                            sErrorMessage = ini_VMStatus.IniReadValue("VM", "ErrorMessage1");
                            if (!string.IsNullOrEmpty(sErrorMessage))
                            {
                                bIsError = true;
                                log.WriteLog("Error in VM backup. " + sErrorMessage, LOG0, BACKUP_LOG, "S");
                                log.WriteLog("InstanceName - " + strInstanceName, LOG0, BACKUP_LOG, "S");
                            }
                        }

                        if (bIsError == false)
                        {
                            sErrorMessage = ini_VMStatus.IniReadValue("VM", "ErrorMessage2");
                            if (!string.IsNullOrEmpty(sErrorMessage))
                            {
                                bIsError = true;
                                log.WriteLog("Error in VM backup. " + sErrorMessage, LOG0, BACKUP_LOG, "S");
                                log.WriteLog("InstanceName - " + strInstanceName, LOG0, BACKUP_LOG, "S");
                            }
                        }

                    }
                }
                catch
                {
                }
                IncrementVMWareExcpCount = IncrementVMWareExcpCount + 1;
                Counter.Scan_ExcpCount = Counter.Scan_ExcpCount + 1;
                try
                {
                    if (File.Exists(sDBPath + "\\VMInstances.ini"))
                    {
                        File.Delete(sDBPath + "\\VMInstances.ini");
                    }
                }
                catch
                {
                }
                try
                {
                    if (IsProcessOpen("rbVMBackup"))
                    {
                        FindKillProcess("rbVMBackup");
                    }
                    goto EndRoutine;
                }
                catch
                {
                    goto EndRoutine;
                }
            }
            log.WriteLog("Process_VMware() - Step 9", LOG2, BACKUP_LOG, "S");
            // Third wait: polls every half second until at least one *.vmx file appears in the
            // export folder. It also stops early if the status turns to Error, or the helper
            // cancelled (the final check below reports it). There is no timeout.
            while (bVM_Cnt_Status == false && GetVMStatus() != "Cancelled")
            {
                log.WriteLog("Process_VMware() => Loop 3", LOG2, BACKUP_LOG, "S");
                Application.DoEvents();
                System.Threading.Thread.Sleep(500);
                Application.DoEvents();
                if (GetVMStatus() == "Error")
                {
                    bVM_Cnt_Status = true;
                    string sErrorMessage = "";
                    try
                    {
                        if (File.Exists(sDBPath + "\\VMInstances.ini"))
                        {
                            INIFile ini_VMStatus = new INIFile(sDBPath + "\\VMInstances.ini");

                            if (bIsError == false)
                            {
                                sErrorMessage = ini_VMStatus.IniReadValue("VM", "ErrorMessage");
                                if (!string.IsNullOrEmpty(sErrorMessage))
                                {
                                    bIsError = true;
                                    log.WriteLog("Error in VM backup. " + sErrorMessage, LOG0, BACKUP_LOG, "S");
                                    log.WriteLog("InstanceName - " + strInstanceName, LOG0, BACKUP_LOG, "S");
                                }
                            }
                            if (bIsError == false)
                            {
                                sErrorMessage = ini_VMStatus.IniReadValue("VM", "ErrorMessage1");
                                if (!string.IsNullOrEmpty(sErrorMessage))
                                {
                                    bIsError = true;
                                    log.WriteLog("Error in VM backup. " + sErrorMessage, LOG0, BACKUP_LOG, "S");
                                    log.WriteLog("InstanceName - " + strInstanceName, LOG0, BACKUP_LOG, "S");
                                }
                            }
                            if (bIsError == false)
                            {
                                sErrorMessage = ini_VMStatus.IniReadValue("VM", "ErrorMessage2");
                                if (!string.IsNullOrEmpty(sErrorMessage))
                                {
                                    bIsError = true;
                                    log.WriteLog("Error in VM backup. " + sErrorMessage, LOG0, BACKUP_LOG, "S");
                                    log.WriteLog("InstanceName - " + strInstanceName, LOG0, BACKUP_LOG, "S");
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                    IncrementVMWareExcpCount = IncrementVMWareExcpCount + 1;
                    Counter.Scan_ExcpCount = Counter.Scan_ExcpCount + 1;
                    try
                    {
                        if (File.Exists(sDBPath + "\\VMInstances.ini"))
                        {
                            File.Delete(sDBPath + "\\VMInstances.ini");
                        }
                    }
                    catch
                    {
                    }
                    try
                    {
                        if (IsProcessOpen("rbVMBackup"))
                        {
                            FindKillProcess("rbVMBackup");
                        }
                        goto EndRoutine;
                    }
                    catch
                    {
                        goto EndRoutine;
                    }
                }
                // GetFiles searches only the top of the export folder. A three-letter extension
                // pattern also matches longer extensions that begin with it, such as .vmxf. If the
                // folder is gone, GetFiles throws and the method ends in the outer catch.
                var files = new DirectoryInfo(RemoveBS(sTempPath)).GetFiles("*.vmx");
                foreach (var f in files)
                {
                    Cnt = Cnt + 1;
                }
                if (Cnt > 0)
                {
                    bVM_Cnt_Status = true;
                }
            }
            log.WriteLog("Process_VMware() - Step 10", LOG2, BACKUP_LOG, "S");    
            GetVMStatus();
            log.WriteLog("Process_VMware() => GetVMStatus : " + GetVMStatus().ToString(), LOG0, BACKUP_LOG, "S");
            // Fourth wait, compared without regard to case: it runs while the status reads
            // running. Once the helper process has gone, Completed is written so the loop can end.
            // Otherwise it continues until the status changes or the user cancels.
            while (GetVMStatus().ToLower() == "running")
            {
                log.WriteLog("Process_VMware() => Loop 4", LOG2, BACKUP_LOG, "S");
                try
                {
                    if (IsProcessOpen("rbVMBackup") == false)
                    {
                        INIFile ini_VMStatus = new INIFile(sDBPath + "\\VMInstances.ini");
                        ini_VMStatus.IniWriteValue("VM", "BackupStatus", "Completed");
                    }
                }
                catch
                {
                }
                if (RKey.strCulture != "English US")
                {
                    StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup7", "Processing VMware.") + " " + strInstanceName;
                }
                else
                {
                    StatuslblBackup.Text = "Processing VMware. " + strInstanceName;
                }
                Application.DoEvents();
                System.Threading.Thread.Sleep(500);
                Application.DoEvents();
                log.WriteLog("Process_VMware() => GetVMStatus : " + GetVMStatus().ToString(), LOG2, BACKUP_LOG, "S");
                // On a cancel or quota stop, VMCancelled.ini with Cancelled=True carries the
                // request to the helper. The method then returns at once, leaving the helper, the
                // status file and the export folder as they are and cataloguing nothing.
                if (sBackupProgressStatus.ToUpper() == "CANCEL" || bSessionQuotaLimitReached)
                {
                    //Backup Cancelled
                    INIFile ini_Cancel = new INIFile(sDBPath + "\\VMCancelled.ini");
                    ini_Cancel.IniWriteValue("VM", "Cancelled", "True");
                    if (RKey.strCulture != "English US")
                    {
                        StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup8", "Cancelling VMware backup.");
                    }
                    else
                    {
                        StatuslblBackup.Text = "Cancelling VMware backup.";
                    }
                    log.WriteLog("Cancelling VMWare backup.", LOG0, BACKUP_LOG, "S");
                    return;
                }
                else
                {
                    // Otherwise BackupStatus is rewritten with whatever GetVMStatus returns.
                    INIFile ini_VMState = new INIFile(sDBPath + "\\VMInstances.ini");
                    ini_VMState.IniWriteValue("VM", "BackupStatus", GetVMStatus().ToString());
                }
                try
                {
                    // Shows this VM's position, for example "Processing VMWare Items (2 of 5)...
                    // Please Wait" in English.
                    if (RKey.strCulture != "English US")
                    {
                        StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup9", "Processing VMWare Items") + " (" + intSPrepCount.ToString() + " " + ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup10", "of") + VMWareFileCount.ToString() + ")... " + ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup11", "Please Wait");
                    }
                    else
                    {
                        StatuslblBackup.Text = "Processing VMWare Items (" + intSPrepCount.ToString() + " of " + VMWareFileCount.ToString() + ")... Please Wait";
                    }
                }
                catch
                {
                }
            }
            log.WriteLog("Process_VMware() - Step 11", LOG2, BACKUP_LOG, "S");
            log.WriteLog("Process_VMware(.) => GetVMStatus : " + GetVMStatus().ToString(), LOG0, BACKUP_LOG, "S");
            // Only Completed leads to cataloguing. Error and Cancelled are handled in the else
            // branch, and any other value is only logged.
            if (GetVMStatus() == "Completed")
            {
                // The helper is killed on success too, then VMWareDonePrepare counts one more
                // exported VM.
                FindKillProcess("rbVMBackup");
                log.WriteLog("The VM exported successfully!", LOG0, BACKUP_LOG, "S");
                log.WriteLog("InstanceName - " + strInstanceName, LOG0, BACKUP_LOG, "S");
                VMWareDonePrepare = VMWareDonePrepare + 1;
                // Every file in the export folder and its subfolders is catalogued, not only the
                // .vmx files the third wait looked for.
                string[] sFiles = Directory.GetFiles(sTempPath, "*.*",SearchOption.AllDirectories);                

                if (sFiles != null && sFiles.Length > 0)
                {
                    foreach (string sFName in sFiles)
                    {
                        // Checked before each file: a cancel or quota stop returns at once, and
                        // the remaining files are not catalogued.
                        if (sBackupProgressStatus.ToUpper() == "CANCEL" || bSessionQuotaLimitReached)
                        {
                            return;
                        }

                        // Gathered once per file for the catalog calls. FileInfo.Length throws if
                        // the file has vanished, which ends the method through the outer catch.
                        DateTime dtFModified = System.IO.File.GetLastWriteTime(sFName);
                        DateTime dtCreationTime = System.IO.File.GetCreationTime(sFName);
                        long dbSize = new FileInfo(sFName).Length;
                        string sExt = new FileInfo(sFName).Extension.ToString();
                        if (bReverseSplit)
                        {
                            try
                            {                                
                                FileInfo fAtt = new FileInfo(sFName);
                                if (fAtt.Exists)
                                {
                                    if (fAtt.Length >= BackupSetUp_INI_Info.SplitSizeBytes)
                                    {
                                        bIsSplitFile = true;
                                    }
                                    else
                                    {
                                        bIsSplitFile = false;
                                    }
                                }
                                else
                                {
                                    bIsSplitFile = false;
                                }
                            }
                            catch
                            {
                                bIsSplitFile = false;
                            }
                        }
                        else
                        {
                            bIsSplitFile = false;
                        }
                        bIsSplitFile = true;
                        log.WriteLog("Process_VMware() => bReverseSplit : " + bReverseSplit.ToString(), LOG3, SESSION_LOG, "");
                        log.WriteLog("Process_VMware() => BackupSet_Info.BackupType : " + BackupSet_Info.BackupType.ToString(), LOG3, SESSION_LOG, "");
                        log.WriteLog("Process_VMware() => sFName : " + sFName, LOG3, SESSION_LOG, "");
                        log.WriteLog("Process_VMware() => bIsSplitFile : " + bIsSplitFile.ToString(), LOG3, SESSION_LOG, "");

                        // Reverse-split route, taken only for backup type 4 with reverse split on.
                        // The file is handed to UpdateBBCatalog_Plugins with its write time, the
                        // plugin name VMBackup and the tick folder name.
                        if ((BackupSet_Info.BackupType == 4 && bReverseSplit) && bIsSplitFile)
                        {
                            string sFN = sFName;
                            FileInfo fl = new FileInfo(sFN);
                            if (fl.Exists)
                            {
                                // These flags are reset before the hand-off, so the waits below do
                                // not see results left from a previous file.
                                RS_ScanCompleted = true;
                                RS_SplitCompleted = false;
                                bRS_Start_SplitRoutine = false;
                                bRSplit_BB_Completed = false;
                                DateTime dtMTime = fl.LastWriteTime;

                                UpdateBBCatalog_Plugins(sFN, dtMTime, "VMBackup", sNItem);

                                log.WriteLog("Process_VMware() => RS_SplitCompleted : " + RS_SplitCompleted.ToString(), LOG3, SESSION_LOG, "S");
                                // No timeout: nothing in this method sets RS_SplitCompleted to
                                // true, so the loop depends on code elsewhere setting it while
                                // DoEvents pumps messages.
                                while (RS_SplitCompleted == false)
                                {
                                    Application.DoEvents();
                                    System.Threading.Thread.Sleep(500);
                                    Application.DoEvents();
                                    log.WriteLog("Process_VMware() => RS_SplitCompleted : " + RS_SplitCompleted.ToString(), LOG3, SESSION_LOG, "S");
                                }
                                try
                                {
                                    // After splitting, the exported copy is deleted; a failed
                                    // delete is ignored.
                                    if (File.Exists(sFN))
                                    {
                                        File.Delete(sFN);
                                    }
                                }
                                catch
                                {
                                }

                                // Logs split outcomes by SplitStatus: 5 as completed, 4 as failed
                                // and 2 as VSS. It then starts a 500 ms System.Timers.Timer whose
                                // Elapsed handler, tmrRSplit_Plugins_Elapsed, runs on a
                                // thread-pool thread unless a SynchronizingObject is set.
                                if (lstRSplit_Coll.Count > 0)
                                {
                                    RS_ScanCompleted = true;
                                    RS_IsPlugin = true;
                                    log.WriteLog("RS: RS_ScanCompleted - " + RS_ScanCompleted.ToString(), LOG3, SESSION_LOG, "S");
                                    log.WriteLog("RS: RSplit FileCount - " + lstRSplit_Coll.Count, LOG3, SESSION_LOG, "S");
                                    int iSplitCount = 0;
                                    iSplitCount = (from item in lstRSplit_Coll
                                              where item.SplitStatus == 5
                                              select item).Count();
                                    log.WriteLog("RS: Split Completed  - " + iSplitCount, LOG3, SESSION_LOG, "S");

                                    iSplitCount = (from item in lstRSplit_Coll
                                              where item.SplitStatus == 4
                                              select item).Count();
                                    if (iSplitCount > 0)
                                    {
                                        log.WriteLog("RS: Split Failed     - " + iSplitCount, LOG3, SESSION_LOG, "S");
                                    }

                                    iSplitCount = (from item in lstRSplit_Coll
                                              where item.SplitStatus == 2
                                              select item).Count();
                                    if (iSplitCount > 0)
                                    {
                                        log.WriteLog("RS: Split VSS Count  - " + iSplitCount, LOG3, SESSION_LOG, "S");
                                    }
                                    tmrRSplit_Plugins = new System.Timers.Timer(500);
                                    tmrRSplit_Plugins.Enabled = true;
                                    tmrRSplit_Plugins.Elapsed += new System.Timers.ElapsedEventHandler(tmrRSplit_Plugins_Elapsed);
                                }
                                Application.DoEvents();
                                System.Threading.Thread.Sleep(600);
                                Application.DoEvents();

                                // Waits with no timeout until bRSplit_BB_InProgerss turns false,
                                // then stops the timer and clears the scan flags before the next
                                // file.
                                while (bRSplit_BB_InProgerss == true)
                                {
                                    Application.DoEvents();
                                    System.Threading.Thread.Sleep(500);
                                    Application.DoEvents();
                                }

                                tmrRSplit_Plugins.Enabled = false;
                                Application.DoEvents();
                                System.Threading.Thread.Sleep(500);
                                Application.DoEvents();
                                System.Threading.Thread.Sleep(500);
                                Application.DoEvents();
                                System.Threading.Thread.Sleep(500);
                                Application.DoEvents();
                                RS_ScanCompleted = false;
                                IsScanCompleted = false;
                                RS_IsPlugin = false;
                            }
                        }
                        else if (bCentralMirror)
                        {
                            // Central-mirror route: the catalog gets the path relative to the
                            // export folder, prefixed with the tick folder, plus a source path
                            // rebuilt under the temp VMBackup folder. Example: folder E\12345 and
                            // file E\12345\VM1\disk.vmdk give VM1\disk.vmdk and sNTemp
                            // 12345\VM1\disk.vmdk.
                            string sSrcPath = sFName.Replace(AppendBS(sTempPath), "");
                            string sNTemp = "";
                            sNTemp = AppendBS(sNItem) + sSrcPath;
                            sSrcPath = AppendBS(Preferences.TempPath) + AppendBS("VMBackup") + AppendBS(sNItem) + sSrcPath;

                            // With the SQL temp database option, the SQLTDB variant is called and
                            // Update_BTemp_Table runs after every file.
                            if (BackupSetUp_INI_Info.IsSQLTempDatabase)
                            {
                                Append_Catalog_VMWare_Plugin_MainDB_SQLTDB(sSrcPath, sExt, dbSize, dtFModified, dtCreationTime, sNTemp, strInstanceName, "", "", "");
                                Update_BTemp_Table();
                            }
                            else
                            {
                                Append_Catalog_VMWare_Plugin_MainDB(sSrcPath, sExt, dbSize, dtFModified, dtCreationTime, sNTemp, strInstanceName, "", "", "");
                            }
                        }
                        else
                        {
                            // Local-temp route: passes the export folder and the full file name,
                            // and the catalog method handles the path.
                            if (BackupSetUp_INI_Info.IsSQLTempDatabase)
                            {
                                Append_Catalog_VMWare_Plugin_SQLTDB(sTempPath, sFName, dbSize, dtFModified, dtCreationTime, strInstanceName);
                                Update_BTemp_Table();
                            }
                            else
                            {
                                Append_Catalog_VMWare_Plugin(sTempPath, sFName, dbSize, dtFModified, dtCreationTime, strInstanceName);
                            }
                        }
                    }
                }
            }
            else
            {
                // Same cleanup as the earlier error blocks, except that bIsError is not set here,
                // so each non-empty error key is logged rather than only the first.
                if (GetVMStatus() == "Error")
                {
                    string sErrorMessage = "";
                    try
                    {
                        if (File.Exists(sDBPath + "\\VMInstances.ini"))
                        {
                            INIFile ini_VMStatus = new INIFile(sDBPath + "\\VMInstances.ini");

                            if (bIsError == false)
                            {
                                sErrorMessage = ini_VMStatus.IniReadValue("VM", "ErrorMessage");
                                if (!string.IsNullOrEmpty(sErrorMessage))
                                {
                                    log.WriteLog("Error in VM backup. " + sErrorMessage, LOG0, BACKUP_LOG, "S");
                                    log.WriteLog("InstanceName - " + strInstanceName, LOG0, BACKUP_LOG, "S");
                                }
                            }
                            if (bIsError == false)
                            {
                                sErrorMessage = ini_VMStatus.IniReadValue("VM", "ErrorMessage1");
                                if (!string.IsNullOrEmpty(sErrorMessage))
                                {
                                    log.WriteLog("Error in VM backup. " + sErrorMessage, LOG0, BACKUP_LOG, "S");
                                    log.WriteLog("InstanceName - " + strInstanceName, LOG0, BACKUP_LOG, "S");
                                }
                            }
                            if (bIsError == false)
                            {
                                sErrorMessage = ini_VMStatus.IniReadValue("VM", "ErrorMessage2");
                                if (!string.IsNullOrEmpty(sErrorMessage))
                                {
                                    log.WriteLog("Error in VM backup. " + sErrorMessage, LOG0, BACKUP_LOG, "S");
                                    log.WriteLog("InstanceName - " + strInstanceName, LOG0, BACKUP_LOG, "S");
                                }
                            }

                        }
                    }
                    catch
                    {
                    }
                    IncrementVMWareExcpCount = IncrementVMWareExcpCount + 1;
                    Counter.Scan_ExcpCount = Counter.Scan_ExcpCount + 1;
                    try
                    {
                        if (File.Exists(sDBPath + "\\VMInstances.ini"))
                        {
                            File.Delete(sDBPath + "\\VMInstances.ini");
                        }
                    }
                    catch
                    {
                    }
                    try
                    {
                        if (IsProcessOpen("rbVMBackup"))
                        {
                            FindKillProcess("rbVMBackup");
                        }
                        goto EndRoutine;
                    }
                    catch
                    {
                        goto EndRoutine;
                    }
                }
                else if (GetVMStatus() == "Cancelled")
                {
                        log.WriteLog("The backup has been Cancelled.", LOG0, BACKUP_LOG, "S");
                        log.WriteLog("InstanceName - " + strInstanceName, LOG0, BACKUP_LOG, "S");
                   
                    IncrementVMWareExcpCount = IncrementVMWareExcpCount + 1;
                    Counter.Scan_ExcpCount = Counter.Scan_ExcpCount + 1;
                    try
                    {
                        if (File.Exists(sDBPath + "\\VMInstances.ini"))
                        {
                            File.Delete(sDBPath + "\\VMInstances.ini");
                        }
                    }
                    catch
                    {
                    }
                    try
                    {
                        if (IsProcessOpen("rbVMBackup"))
                        {
                            FindKillProcess("rbVMBackup");
                        }
                        goto EndRoutine;
                    }
                    catch
                    {
                        goto EndRoutine;
                    }
                }
                // Reached only for a status other than Completed, Error or Cancelled: the status
                // is logged, nothing is catalogued and no counter changes.
                log.WriteLog("Process_VMware(...) => GetVMStatus : " + GetVMStatus().ToString(), LOG0, BACKUP_LOG, "S");
            }
            // Every error and helper-cancel path jumps here; returns for a user cancel or quota
            // stop skip the Step 12 log line.
            EndRoutine: ;

            log.WriteLog("Process_VMware() - Step 12", LOG2, BACKUP_LOG, "S");

        }
        catch (Exception ex)
        {
            // An exception in the main body ends the method here with only its message logged; the
            // helper process and the export folder are left as they were.
            log.WriteLog("Excp(Process_VMware()) - Ex : " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
        }
    }
        #endregion
    }
}
