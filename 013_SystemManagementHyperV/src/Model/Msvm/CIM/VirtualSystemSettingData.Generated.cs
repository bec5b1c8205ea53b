namespace System.Management.HyperV.Model.Msvm.CIM
{
    using global::System.Management;
    
    
    /// <summary>
    /// Contains the configuration for a Virtual System Instance. The configuration 
    /// properties are common to all Virtual Systems.
    /// </summary>
    public abstract class VirtualSystemSettingData : SettingData
    {
        /// <summary>
        /// Only passes the instance on; every property below reads from the shared _dmo object, so
        /// this constructor only adds the CIM-level properties.
        /// </summary>
        protected internal VirtualSystemSettingData(ManagementObject wmiInstance) : 
                base(wmiInstance)
        {
        }
        
        /// <summary>
        /// If true (default value), then a Virtual System should automatically 
        /// become active when powered on. Otherwise, the Virtual System is left 
        /// in the Not Activated state after being Powered On.
        /// </summary>
        public bool AutoActivate
        {
            get
            {
                // A hard cast rather than "as", so a missing or non-boolean value throws at read
                // time instead of yielding a default.
                return ((bool)(this._dmo.AutoActivate));
            }
        }
        
        /// <summary>
        /// Time at which the virtual system was created.
        /// </summary>
        public string CreationTime
        {
            get
            {
                // Returned as the raw string, not parsed into a DateTime; null when the value is
                // absent or not a string.
                return (this._dmo.CreationTime as string);
            }
        }
        
        /// <summary>
        /// A string describing the virtual system type, when the VirtualSystemType 
        /// property is set to "Other".
        /// </summary>
        public string OtherVirtualSystemType
        {
            get
            {
                // Only meaningful when VirtualSystemType indicates "Other"; otherwise this is
                // expected to be null.
                return (this._dmo.OtherVirtualSystemType as string);
            }
        }
        
        /// <summary>
        /// The type of settings represented by this instance. InstanceID and 
        /// ConfigurationName should be part of the key that uniquely identifies 
        /// these settings in a given context.
        /// </summary>
        public SettingType SettingType
        {
            get
            {
                // The raw number is cast straight to the enum with no range check, so an unknown
                // value comes back as an unnamed SettingType rather than failing.
                return ((SettingType)(this._dmo.SettingType));
            }
        }
        
        /// <summary>
        /// The Name property for the scoping system, either a domain in an Active 
        /// Directory Domain Services environment, or a computer system in a workgroup 
        /// environment.
        /// </summary>
        public string SystemName
        {
            get
            {
                return (this._dmo.SystemName as string);
            }
        }
        
        /// <summary>
        /// Describes the type of virtual system represented by this instance.
        /// </summary>
        public ushort VirtualSystemType
        {
            get
            {
                // An unboxing cast, so a null or differently typed value throws instead of
                // returning zero.
                return ((ushort)(this._dmo.VirtualSystemType));
            }
        }
    }
}
