using System.Management;

namespace System.Management.HyperV.Model.Msvm.CIM
{        
    /// <summary>
    /// Adds naming, owner and role data on top of the enabled-state members inherited from
    /// EnabledLogicalElement.
    /// </summary>
    public abstract class System : EnabledLogicalElement
    {
        protected internal System(ManagementObject wmiInstance)
            : base(wmiInstance)
        {
        }

        /// <summary>
        /// Gets the CreationClassName.
        /// </summary>
        public string CreationClassName
        {
            // Each string getter here uses "as", so a null or non-string WMI value reads as null.
            get { return _dmo.CreationClassName as string; }
        }
        
        /// <summary>
        /// Gets the NameFormat.
        /// </summary>
        public string NameFormat
        {
            get { return _dmo.NameFormat as string; }
        }
        
        /// <summary>
        /// Gets the PrimaryOwnerContact.
        /// </summary>
        public string PrimaryOwnerContact
        {
            get { return _dmo.PrimaryOwnerContact as string; }
        }
        
        /// <summary>
        /// Gets the PrimaryOwnerName.
        /// </summary>
        public string PrimaryOwnerName
        {
            get { return _dmo.PrimaryOwnerName as string; }
        }
        
        /// <summary>
        /// Gets the Roles.
        /// </summary>
        public string[] Roles
        {
            // Null unless the value is exactly a string array; any other array type also gives
            // null.
            get { return _dmo.Roles as string[]; }
        }
    }        
}
