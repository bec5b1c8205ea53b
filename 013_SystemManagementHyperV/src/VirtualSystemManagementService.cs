/*
 * Drives Hyper-V virtual machines through the WMI class Msvm_VirtualSystemManagementService:
 * snapshots, defining and destroying machines, export, import settings and the ScopeOfResidence
 * setting. Most public methods take a machine's display name and turn it into its
 * Msvm_ComputerSystem object through GetVmByName. They then fill a parameter object from
 * ManagementServiceInstance.GetMethodParameters and pass it to the inherited InvokeMethod under
 * the same method name. Snapshots are found among a machine's related setting data by name. Names
 * go through EscapeWqlString before entering a WQL query, and a name matching more than one object
 * throws HyperVException.
 */
namespace System.Management.HyperV
{
    using Model;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Management;

    public class VirtualSystemManagementService : ManagementServiceBase
    {
        /// <summary>
        /// Names the WMI class that the parameterless constructor hands to the base class.
        /// </summary>
        public const string WmiClassName = "Msvm_VirtualSystemManagementService";

        /// <summary>
        /// Initializes a new VirtualSystemManagementService instance
        /// </summary>
        public VirtualSystemManagementService()
            : base(WmiClassName)
        {

        }

        public Snapshot CreateVirtualSystemSnapshot(string vmName)
        {
            string methodName = "CreateVirtualSystemSnapshot";
            using (var virtualSystemSnapshot = ManagementServiceInstance.GetMethodParameters(methodName))
            {
                // SourceSystem takes the machine's WMI path string, whereas the other methods here
                // pass the ManagementObject itself.
                virtualSystemSnapshot["SourceSystem"] = GetVmByName(vmName).Path.Path;
                var result = InvokeMethod(methodName, virtualSystemSnapshot);
                // The new snapshot is read from the settings objects related to the returned job,
                // and the first one is taken; First throws if the job has no such related object.
                var newSnapshotSettings = result.Job.RawJob.GetRelated("Msvm_VirtualSystemsettingData").OfType<ManagementObject>().First();
                return new Snapshot(newSnapshotSettings);
            }
        }

        /// <summary>
        /// The machine and the snapshot are both resolved before the parameters are built, so an
        /// unknown or ambiguous name throws before any WMI method is invoked.
        /// </summary>
        public void ApplyVirtualSystemSnapshot(string vmName, string snapshotName)
        {
            var vm = GetVmByName(vmName);
            var snapshot = GetSnapshotByUniqueName(snapshotName, vm);
            const string methodName = "ApplyVirtualSystemSnapshot";
            using (var param = ManagementServiceInstance.GetMethodParameters(methodName))
            {
                param["ComputerSystem"] = vm;
                param["SnapshotSettingData"] = snapshot;
                InvokeMethod(methodName, param);
            }
        }

        /// <summary>
        /// Only the snapshot's setting object is passed; the machine is looked up just to find that
        /// snapshot among its settings.
        /// </summary>
        public void RemoveVirtualSystemSnapshot(string vmName, string snapshotName)
        {
            var vm = GetVmByName(vmName);
            var snapshot = GetSnapshotByUniqueName(snapshotName, vm);
            const string methodName = "RemoveVirtualSystemSnapshot";
            using (var param = ManagementServiceInstance.GetMethodParameters(methodName))
            {
                param["SnapshotSettingData"] = snapshot;
                InvokeMethod(methodName, param);
            }
        }

        /// <summary>
        /// Same lookups and the same single parameter as RemoveVirtualSystemSnapshot; only the WMI
        /// method name differs.
        /// </summary>
        public void RemoveVirtualSystemSnapshotTree(string vmName, string snapshotName)
        {
            var vm = GetVmByName(vmName);
            var snapshot = GetSnapshotByUniqueName(snapshotName, vm);
            const string methodName = "RemoveVirtualSystemSnapshotTree";
            using (var param = ManagementServiceInstance.GetMethodParameters(methodName))
            {
                param["SnapshotSettingData"] = snapshot;
                InvokeMethod(methodName, param);
            }
        }

        /// <summary>
        /// Returns the one related setting object whose SettingType is VirtualSystemSnapshot (5)
        /// and whose ElementName equals snapshotName. Two or more matches throw HyperVException,
        /// and no match makes First throw InvalidOperationException.
        /// </summary>
        private static ManagementObject GetSnapshotByUniqueName(string snapshotName, ManagementObject targetVM)
        {
            const string relationshipName = "Msvm_VirtualSystemSettingData";
            // The boxed SettingType value is a ushort, the enum's underlying type, so the cast to
            // SettingType works; the machine's current settings (3) are filtered out here.
            IEnumerable<ManagementObject> snapshots = targetVM.GetRelated(relationshipName).OfType<ManagementObject>().Where(mo => (SettingType)mo.Properties["SettingType"].Value == SettingType.VirtualSystemSnapshot && (string)mo.Properties["ElementName"].Value == snapshotName);
            var snapshotsArray = snapshots.ToArray();
            if (snapshotsArray.Length > 1)
            {
                throw new HyperVException(string.Format("The provided snapshot name '{0}' is not unique. Please use GUID instead.", snapshotName));
            }
            return snapshots.First();
        }

        /// <summary>
        /// An unknown or duplicate machine name throws from GetVmByName before the WMI call is
        /// made.
        /// </summary>
        public void DestroyVirtualSystem(string vmName)
        {
            var vm = GetVmByName(vmName);
            const string methodName = "DestroyVirtualSystem";
            using (var param = ManagementServiceInstance.GetMethodParameters(methodName))
            {
                param["ComputerSystem"] = vm;
                InvokeMethod(methodName, param);
            }
        }

        /// <summary>
        /// The new machine's global settings travel as CIM-XML text, and the resource settings and
        /// source setting are set explicitly to null.
        /// </summary>
        public void DefineVirtualSystem(string vmDisplayName)
        {
            var vsgsd = GetDefaultVirtualSystemGlobalSettingData(vmDisplayName);
            const string methodName = "DefineVirtualSystem";
            using (var param = ManagementServiceInstance.GetMethodParameters(methodName))
            {
                param["ResourceSettingData"] = null;
                param["SourceSetting"] = null;
                param["SystemSettingData"] = vsgsd;
                InvokeMethod(methodName, param);
            }
        }

        /// <summary>
        /// A special case GetTextHack. Since WMI will not allow allocating
        /// Msvm_VirtualSystemGlobalSettingData's through newInstance in a WMI
        /// transaction, create it through code and return it's text representation.
        /// </summary>
        /// <returns>The text representation of the Msvm_VirtualSystemGlobalSettingData</returns>
        private string GetDefaultVirtualSystemGlobalSettingData(string vmDisplayName)
        {
            // The template class is bound to the service's scope, and the instance made from it is
            // never stored with Put; only its serialized text leaves this method.
            var objPath = new ManagementPath("Msvm_VirtualSystemGlobalsettingData");
            using (var virtualSystemGlobalSettingDataTemplate = new ManagementClass(ManagementServiceInstance.Scope, objPath, null))
            {
                using (var vsgsd = virtualSystemGlobalSettingDataTemplate.CreateInstance())
                {
                    vsgsd["ElementName"] = vmDisplayName;
                    // CimDtd20 yields CIM-XML text, the form in which DefineVirtualSystem passes
                    // SystemSettingData.
                    return vsgsd.GetText(TextFormat.CimDtd20);
                }
            }
        }

        /// <summary>
        /// exportSettingsData is passed through as a string, unchanged.
        /// </summary>
        public void ExportVirtualSystemEx(string vmName, string exportDirectory, string exportSettingsData)
        {
            var vm = GetVmByName(vmName);
            const string methodName = "ExportVirtualSystemEx";
            using (var param = ManagementServiceInstance.GetMethodParameters(methodName))
            {
                param["ComputerSystem"] = vm;
                param["ExportDirectory"] = exportDirectory;
                param["ExportSettingData"] = exportSettingsData;
                InvokeMethod(methodName, param);
            }
        }

        public ImportSettingData GetVirtualSystemImportSettingData(string importDirectory)
        {
            const string methodName = "GetVirtualSystemImportSettingData";
            using (var param = ManagementServiceInstance.GetMethodParameters(methodName))
            {
                param["ImportDirectory"] = importDirectory;
                var result = InvokeMethod(methodName, param);
                // The ImportSettingData entry of the call's output properties is handed to the
                // ImportSettingData model constructor.
                return new ImportSettingData(result.OutParameters["ImportSettingData"]);
            }
        }

        /// <summary>
        /// Returns the single Msvm_ComputerSystem whose ElementName equals vmName; zero matches and
        /// two or more matches each throw HyperVException.
        /// </summary>
        internal ManagementObject GetVmByName(string vmName)
        {
            // The name is escaped before formatting, so a quote in it cannot end the WQL string
            // literal; for example a'b becomes a\'b.
            var query = new ObjectQuery(string.Format("SELECT * FROM Msvm_ComputerSystem WHERE ElementName = '{0}'", EscapeWqlString(vmName)));
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(ManagementServiceInstance.Scope, query))
            {
                var foundVms = searcher.Get().OfType<ManagementObject>();
                if (foundVms.Count() == 0) throw new HyperVException("Virtual Machine name not found.");
                if (foundVms.Count() > 1) throw new HyperVException("Encountered duplicate ElementName in GetVmByName query results.");
                return foundVms.First();
            }
        }

        /// <summary>
        /// Edits ScopeOfResidence on the in-memory global setting object and sends its CIM-XML text
        /// through ModifyVirtualSystem. The object is not written back with Put, so the change
        /// reaches the server only through that call.
        /// </summary>
        public void SetScope(string vmName, string scopeName)
        {
            ManagementObject vm = GetVmByName(vmName);
            // Asks for related MSVM_VirtualSystemGlobalSettingData objects through the
            // MSVM_ElementSettingData association; the First call below throws if the machine has
            // none.
            var vmGlobalSettings = vm.GetRelated("MSVM_VirtualSystemGlobalSettingData", "MSVM_ElementSettingData", null, null, null, null, false, null)
                                     .OfType<ManagementObject>().AsQueryable();
            var msvmVirtualSystemSettingData = vmGlobalSettings.First();
            msvmVirtualSystemSettingData.SetPropertyValue("ScopeOfResidence", scopeName);
            const string methodName = "ModifyVirtualSystem";
            using (var p = ManagementServiceInstance.GetMethodParameters(methodName))
            {
                p["ComputerSystem"] = vm;
                p["SystemSettingData"] = msvmVirtualSystemSettingData.GetText(TextFormat.CimDtd20);
                var result = InvokeMethod(methodName, p);
                var modifiedSettingData = result.OutParameters["ModifiedSettingData"];
                var job = result.Job;
            }
        }

        /// <summary>
        /// Queries the global setting data directly by ElementName rather than through the machine
        /// object, with the same zero-match and duplicate checks as GetVmByName.
        /// </summary>
        public string GetScope(string vmName)
        {
            var query = new ObjectQuery(string.Format("SELECT * FROM MSVM_VirtualSystemGlobalSettingData WHERE ElementName = '{0}'", EscapeWqlString(vmName)));
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(ManagementServiceInstance.Scope, query))
            {
                var foundVms = searcher.Get().OfType<ManagementObject>();
                if (foundVms.Count() == 0) throw new HyperVException("Virtual Machine name not found.");
                if (foundVms.Count() > 1) throw new HyperVException("Encountered duplicate ElementName in GetVmByName query results.");
                return foundVms.First().GetPropertyValue("ScopeOfResidence").ToString();
            }
        }

        /// <summary>
        /// Backslashes are doubled before quotes are escaped. In the reverse order, the backslash
        /// added before a quote would itself be doubled, and the quote would then close the
        /// literal. Example: a\b'c becomes a\\b\'c. Null stays null, and string.Format writes
        /// nothing for it, so the query compares against an empty string.
        /// </summary>
        private static string EscapeWqlString(string value)
        {
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Lists the ElementName of every Msvm_ComputerSystem with no filter, so any host entry
        /// that GetHost would find is included here too.
        /// </summary>
        public string[] GetVmList()
        {
            var query = new ObjectQuery("SELECT * FROM Msvm_ComputerSystem");
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(ManagementServiceInstance.Scope, query))
            {
                var foundVms = searcher.Get().OfType<ManagementObject>().Select(mo => (string)mo.Properties["ElementName"].Value);
                return foundVms.ToArray();
            }
        }


        public void RequestStateChange()
        {
            throw new NotSupportedException();
        }

        public void StartService()
        {
            throw new NotSupportedException();
        }

        public void StopService()
        {
            throw new NotSupportedException();
        }


        public void PlanVirtualSystem()
        {
            throw new NotSupportedException();
        }

        public void InstantiateVirtualSystem()
        {
            throw new NotSupportedException();
        } 

        public void CloneVirtualSystem()
        {
            throw new NotSupportedException();
        }


        /// <summary>
        /// Picks the host out of Msvm_ComputerSystem by its Description text. The single-match
        /// check is a Debug.Assert, which runs only in debug builds; otherwise the first match is
        /// returned, and First throws if there is none.
        /// </summary>
        public Host GetHost()
        {
            var query = new ObjectQuery("SELECT * FROM Msvm_ComputerSystem WHERE Description = 'Microsoft Hosting Computer System' ");
            using (var searcher = new ManagementObjectSearcher(ManagementServiceInstance.Scope, query))
            {
                var query_results = searcher.Get().OfType<ManagementObject>().Select(mo => new Host(mo));
                System.Diagnostics.Debug.Assert(query_results.Count() == 1);
                return query_results.First();
            }
        }
    }
}
