namespace System.Management.HyperV.Model.Msvm
{
    using System;
    using System.Management;
    
    
    /// <summary>
    /// Contains the configuration for a Virtual System Instance. The configuration 
    /// properties are common to all Virtual Systems.
    /// </summary>
    public abstract class VirtualSystemSettingData : System.Management.HyperV.Model.Msvm.CIM.VirtualSystemSettingData
    {
        /// <summary>
        /// Adds the host-specific firmware, NUMA and parent properties on top of the CIM base.
        /// </summary>
        protected internal VirtualSystemSettingData(ManagementObject wmiInstance) : 
                base(wmiInstance)
        {
        }
        
        /// <summary>
        /// String value used to set he serial number of a Virtual Motherboard.
        /// </summary>
        public string BaseBoardSerialNumber
        {
            get
            {
                // "as string" gives null for a missing value, so callers cannot tell unset from
                // absent.
                return (this._dmo.BaseBoardSerialNumber as string);
            }
        }
        
        /// <summary>
        /// This string is used to set the BIOS GUID of a Virtual Motherboard.
        /// </summary>
        public string BiosGuid
        {
            get
            {
                return (this._dmo.BiosGuid as string);
            }
        }
        
        /// <summary>
        /// If true, then at bootup, the Virtual Motherboard will have its BIOS turn 
        /// on NumLock.
        /// </summary>
        public bool BiosNumLock
        {
            get
            {
                // Throws if the value is null or not a boolean, unlike the string properties,
                // which return null.
                return ((bool)(this._dmo.BiosNumLock));
            }
        }
        
        /// <summary>
        /// String value used to set the serial number of a Virtual Motherboard.
        /// </summary>
        public string BiosSerialNumber
        {
            get
            {
                return (this._dmo.BiosSerialNumber as string);
            }
        }
        
        /// <summary>
        /// An array of UInt16, ordered by known attached bootable device types.
        /// </summary>
        public ushort[] BootOrder
        {
            get
            {
                // A null array passes through this cast as null, so callers must check before
                // indexing. The array is returned as read, so changes to it are not written back
                // to the host.
                return ((ushort[])(this._dmo.BootOrder));
            }
        }
        
        /// <summary>
        /// A string value to set the value of the SMBIOS chassis asset tag. This 
        /// value is used to create the SMBIOS Chassis Asset Tag data table in VM 
        /// firmware.
        /// </summary>
        public string ChassisAssetTag
        {
            get
            {
                // Feeds the SMBIOS chassis table; null here means no value was read, not an empty
                // tag.
                return (this._dmo.ChassisAssetTag as string);
            }
        }
        
        /// <summary>
        /// A string value to set the value of the SMBIOS chassis serial number. This 
        /// value is used to create the SMBIOS Chassis Serial Number data table in VM 
        /// firmware.
        /// </summary>
        public string ChassisSerialNumber
        {
            get
            {
                return (this._dmo.ChassisSerialNumber as string);
            }
        }
        
        /// <summary>
        /// Provides user-supplied notes about the Virtual System. For example, this 
        /// could include the purpose for the Virtual System.
        /// </summary>
        public string Notes
        {
            get
            {
                return (this._dmo.Notes as string);
            }
        }
        
        /// <summary>
        /// An array of UInt16 numerically indexed, containing a list of host NUMA 
        /// nodes used by the virtual system.
        /// </summary>
        public ushort[] NumaNodeList
        {
            get
            {
                // Numbers are host NUMA node indices in list order; an empty or null array means
                // no nodes are listed.
                return ((ushort[])(this._dmo.NumaNodeList));
            }
        }
        
        /// <summary>
        /// When true, whenever this VM is turned on, the VMMS will require that NUMA 
        /// node mappings exist for the VM. If the mapping does not exist, when set 
        /// to true, the VM will not be allowed to start, but must be altered to map 
        /// to nodes. When set to false, the VMMS automatically changes the virtual 
        /// nodes to match an existing set of host nodes.
        /// </summary>
        public bool NumaNodesAreRequired
        {
            get
            {
                // Read together with NumaNodeList: when true, a VM whose listed nodes cannot be
                // mapped will not start.
                return ((bool)(this._dmo.NumaNodesAreRequired));
            }
        }
        
        /// <summary>
        /// REF to the Parent instance for this instance. It may be null, if this is 
        /// not a runtime instance, or if it does not have a Parent property in its 
        /// model.
        /// WMIv2 MPs should set the Key qualifier on this property.
        /// </summary>
        public string Parent
        {
            get
            {
                // A reference path string, not a resolved object; null for non-runtime instances
                // or models without a parent.
                return (this._dmo.Parent as string);
            }
        }
    }
}
