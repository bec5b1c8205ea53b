using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Threading;

namespace rbHypervLib
{
    /// <summary>
    /// The Hyper-V class that Zalrovel (Process_Hyperv) and rbClient (BindTreeView_HyperV) call: a thin class over
    /// rbHypervLibrary. HVStatus starts at "Ready", the idle state the callers poll for.
    /// </summary>
    public class hyperv
    {
        private global::rbHypervLibrary.rbHypervLibrary oHVLib = new global::rbHypervLibrary.rbHypervLibrary { HV_Status = "Ready" };
        private Thread BackupThread;

        public string HVStatus
        {
            get { return oHVLib.HV_Status; }
            set { oHVLib.HV_Status = value; }
        }
        public string HVError
        {
            get { return oHVLib.HV_Error; }
        }

        /// <summary>
        /// Starts the backup of one machine into sPath\sInstanceName on a background thread. A machine with no
        /// reference point yet gets a full backup; after that each backup is differential.
        /// </summary>
        public bool CreateSnapShot(string sInstanceName, string sPath)
        {
            oHVLib.HV_VMName = sInstanceName;
            oHVLib.DestinationPath = sPath;
            oHVLib.IsFullBackup = oHVLib.CheckVMReferencePointsCount(sInstanceName) == 0;
            BackupThread = new Thread(() => oHVLib.StartHyperVBackup());
            BackupThread.IsBackground = true;
            BackupThread.Start();
            return true;
        }

        public void GetHVStatus()
        {
            oHVLib.GetHVStatus();
        }

        /// <summary>
        /// Stops a running backup (its PowerShell work ends with the thread) and sets HVStatus to "Cancelled".
        /// </summary>
        public void PS_CancelBackup()
        {
            if (BackupThread == null || !BackupThread.IsAlive)
                return;
            BackupThread.Abort();
            BackupThread.Join();
            oHVLib.WriteLog("PS_CancelBackup() VMName: " + oHVLib.HV_VMName);
            oHVLib.HV_Status = "Cancelled";
        }

        /// <summary>
        /// The names of the host's machines (Get-VM).
        /// </summary>
        public string[] GetHypervInstances()
        {
            List<string> lstInstances = new List<string>();
            using (Runspace sPowerShellRunSpace = RunspaceFactory.CreateRunspace())
            {
                sPowerShellRunSpace.Open();
                using (PowerShell sPowerShellSession = PowerShell.Create())
                {
                    sPowerShellSession.Runspace = sPowerShellRunSpace;
                    sPowerShellSession.AddCommand("Get-VM");
                    foreach (PSObject objVM in sPowerShellSession.Invoke())
                        lstInstances.Add(objVM.Members["Name"].Value as string);
                }
            }
            return lstInstances.ToArray();
        }
    }
}
