using System.Diagnostics;
using System.Linq;

namespace System.Management.HyperV
{
    /// <summary>
    /// Wrapper for the host's image management service, covering VHD creation, inspection, mounting
    /// and service status.
    /// </summary>
    public sealed class ImageManagementService
        : ManagementServiceBase
    {
        public const string WmiClassName = "Msvm_ImageManagementService";

        public ImageManagementService() : base(WmiClassName) { }

        public void CreateFixedVirtualHardDisk(string path, ulong maxInternalSize)
        {
            var methodName = "CreateFixedVirtualHardDisk";
            // The parameter object comes from the service instance so its property names match the
            // method's signature.
            using (var mop = ManagementServiceInstance.GetMethodParameters(methodName))
            {
                DebugDumpProperties(mop);
                mop["Path"] = path;
                mop["MaxInternalSize"] = maxInternalSize;

                // Disk creation can run as a host job, so this waits for it and throws if the job
                // fails.
                this.InvokeMethod(methodName, mop, waitForCompleted: true);
            }
        }

        /// <summary>
        /// The new disk records parentPath as its parent and holds only changes made on top of it.
        /// </summary>
        public void CreateDifferencingVirtualHardDisk(string path, string parentPath)
        {
            var methodName = "CreateDifferencingVirtualHardDisk";
            using (var mop = ManagementServiceInstance.GetMethodParameters(methodName))
            {
                DebugDumpProperties(mop);
                mop["Path"] = path;
                mop["ParentPath"] = parentPath;

                this.InvokeMethod(methodName, mop, waitForCompleted: true);
            }
        }

        public void CreateDynamicVirtualHardDisk(string path, ulong maxInternalSize)
        {
            var methodName = "CreateDynamicVirtualHardDisk";
            using (var mop = ManagementServiceInstance.GetMethodParameters(methodName))
            {
                DebugDumpProperties(mop);
                mop["Path"] = path;
                mop["MaxInternalSize"] = maxInternalSize;

                this.InvokeMethod(methodName, mop, waitForCompleted: true);
            }

        }

        public VirtualHardDiskInfo GetVirtualHardDiskInfo(string path)
        {
            var methodName = "GetVirtualHardDiskInfo";
            using (var mop = ManagementServiceInstance.GetMethodParameters(methodName))
            {
                DebugDumpProperties(mop);
                mop["Path"] = path;

                // No waiting here: the Info output is read straight from the returned parameters,
                // so it is present only when the call completes synchronously.
                InvokeResult outParams = this.InvokeMethod(methodName, mop);

                // Info arrives as an XML document string, parsed by VirtualHardDiskInfo.
                return new VirtualHardDiskInfo(outParams.OutParameters["Info"].Value.ToString());
            }
        }

        public void Mount(string path)
        {
            var methodName = "Mount";
            using (var mop = ManagementServiceInstance.GetMethodParameters(methodName))
            {
                DebugDumpProperties(mop);
                mop["Path"] = path;

                this.InvokeMethod(methodName, mop, waitForCompleted: true);
            }
        }

        /// <summary>
        /// Unmount is not a method of the service; it is called on the mounted image object whose
        /// Name equals path.
        /// </summary>
        public void Unmount(string path)
        {
            var methodName = "Unmount";
            var query = new ObjectQuery("SELECT * FROM Msvm_MountedStorageImage");

            using (var searcher = new ManagementObjectSearcher(this.ManagementServiceInstance.Scope, query))
            {
                // The match is an exact, case-sensitive string comparison against Name, so path
                // must be written the way the host reports it.
                var mvhds = searcher.Get().OfType<ManagementObject>().Where(vhd => vhd.Properties["Name"].Value.ToString() == path);
                // Checked only in debug builds; in release the first match is unmounted, and no
                // match makes First throw.
                Debug.Assert(mvhds.Count() == 1, "Searching by VHD path failed to return a unique result.");
                
                // The unmount's return value and any job are not inspected, so failures reported
                // that way go unseen.
                mvhds.First().InvokeMethod(methodName, new object[] { });
            }
            
        }

        /// <summary>
        /// A string that provides a brief description of the object.
        /// </summary>
        public string Caption
        {
            get { return this.ManagementServiceInstance.Properties["Caption"].Value.ToString(); }
        }

        /// <summary>
        /// The description of the object.
        /// </summary>
        public string Description
        {
            get { return this.ManagementServiceInstance.Properties["Description"].Value.ToString(); }
        }

        /// <summary>
        /// A user-friendly name for the object.
        /// </summary>
        public string ElementName
        {
            get { return this.ManagementServiceInstance.Properties["ElementName"].Value.ToString(); }
        }

        /// <summary>
        /// A string indicating when the object was installed. 
        /// </summary>
        public string InstallDate
        {
            get { return this.ManagementServiceInstance.Properties["InstallDate"].Value.ToString(); }
        }

        /// <summary>
        /// The name of the object.
        /// </summary>
        public string Name
        {
            get { return this.ManagementServiceInstance.Properties["Name"].Value.ToString(); }
        }

        /// <summary>
        /// The operational status of the object.
        /// </summary>
        public ushort[] OperationalStatus
        {
            // These getters cast the raw property value, so a null property throws for value types
            // and comes back null for reference types.
            get { return (ushort[]) this.ManagementServiceInstance.Properties["OperationalStatus"].Value; }
        }

        /// <summary>
        /// An array of human-understandable strings providing more detailed information about the object's OperationalStatus value.
        /// </summary>
        public string[] StatusDescriptions 
        {
            get { return (string[]) this.ManagementServiceInstance.Properties["StatusDescriptions"].Value; }
        }

        /// <summary>
        /// This property is deprecated in lieu of OperationalStatus, which includes the new states of 'Stressed', 'Predictive Failure', 'In Service', 'No Contact', and 'Lost Communication'. The Status property should still be used if compatibility with CIM V2.5 is desired.
        /// </summary>
        public string Status 
        {
            // Always null; OperationalStatus carries the status instead.
            get { return null; }
        }

        /// <summary>
        /// Indicates the health of the object.
        /// </summary>
        public HealthStateOption HealthState
        {
            get { return (HealthStateOption) this.ManagementServiceInstance.Properties["HealthState"].Value; }
        }

        /// <summary>
        /// Describes the enabled and disabled states of an object that can be obtained via the RequestStateChange method.
        /// </summary>
        public EnabledStateOption EnabledState
        {
            get { return (EnabledStateOption) this.ManagementServiceInstance.Properties["EnabledState"].Value; }
        }

        /// <summary>
        /// When the value of EnabledState is 1 ('Other'), this property provides a human-readable description of the other state.
        /// </summary>
        public string OtherEnabledState
        {
            get { return (string) this.ManagementServiceInstance.Properties["OtherEnabledState"].Value; }
        }

        /// <summary>
        /// EnabledState_UOM
        /// </summary>
        public EnabledStateOption RequestedState
        {
            get { return (EnabledStateOption) this.ManagementServiceInstance.Properties["RequestedState"].Value; }
        }

        /// <summary>
        /// The default value of the EnabledState property for an instance of this class.
        /// </summary>
        public EnabledDefaultOption EnabledDefault
        {
            get { return (EnabledDefaultOption) this.ManagementServiceInstance.Properties["EnabledDefault"].Value; }
        }

        /// <summary>
        /// Reflects the time that the State property was last changed.
        /// </summary>
        public DateTime? TimeOfLastStateChange
        {
            get
            {
                var value = this.ManagementServiceInstance.Properties["TimeOfLastStateChange"].Value;
                return value == null ? (DateTime?) null : ManagementDateTimeConverter.ToDateTime(value.ToString());
            }
        }

        /// <summary>
        /// The scoping System's CreationClassName.
        /// </summary>
        public string SystemCreationClassName
        {
            get { return this.ManagementServiceInstance.Properties["SystemCreationClassName"].Value.ToString(); }
        }

        /// <summary>
        /// The scoping System's Name.
        /// </summary>
        public string SystemName
        {
            get { return this.ManagementServiceInstance.Properties["SystemName"].Value.ToString(); }
        }

        /// <summary>
        /// CreationClassName indicates the name of the class or the subclass used in the creation of an instance. When used with the other key properties of this class, this property allows all instances of this class and its subclasses to be uniquely identified.
        /// </summary>
        public string CreationClassName
        {
            get { return this.ManagementServiceInstance.Properties["CreationClassName"].Value.ToString(); }
        }

        /// <summary>
        /// The name of the individual, group, organizational unit, or other entity associated with the primary use of this System.
        /// </summary>
        public string PrimaryOwnerName
        {
            get { return this.ManagementServiceInstance.Properties["PrimaryOwnerName"].Value.ToString(); }
        }

        /// <summary>
        /// The contact information for the primary owner, such as a phone number, email address, or other relevant contact information.
        /// </summary>
        public string PrimaryOwnerContact
        {
            get { return this.ManagementServiceInstance.Properties["PrimaryOwnerContact"].Value.ToString(); }
        }

        /// <summary>
        /// Indicates the operational mode of the service.
        /// </summary>
        public string StartMode
        {
            get { return (string) this.ManagementServiceInstance.Properties["StartMode"].Value; }
        }

        /// <summary>
        /// If TRUE, the service has been started. 
        /// </summary>
        public bool Started
        {
            // Parsed from the property's text form, so a null value throws before parsing.
            get { return bool.Parse(this.ManagementServiceInstance.Properties["Started"].Value.ToString()); }
        }

        public void RequestStateChange()
        {
            // http://msdn.microsoft.com/en-us/library/dd440988%28v=vs.85%29.aspx
            throw new NotSupportedException();
        }

        public void StartService()
        {
            // http://msdn.microsoft.com/en-us/library/dd441126%28v=vs.85%29.aspx
            throw new NotSupportedException();
        }

        public void StopService()
        {
            // http://msdn.microsoft.com/en-us/library/dd445587%28v=vs.85%29.aspx
            throw new NotSupportedException();
        }
    }
}
