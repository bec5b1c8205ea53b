using System.Management;

namespace System.Management.HyperV.Model.Msvm.CIM
{
    /// <summary>
    /// Read-only view over a WMI instance; each getter reads the underlying object through _dmo at
    /// the time of the call, so values are never cached here.
    /// </summary>
    public abstract class EnabledLogicalElement : LogicalElement
    {
        protected internal EnabledLogicalElement(ManagementObject wmiInstance)
            : base(wmiInstance)
        {
        }

        /// <summary>
        /// Gets the EnabledDefault.
        /// </summary>
        public UInt16 EnabledDefault
        {
            // Unboxing cast: if the WMI property is null or not a UInt16 this throws instead of
            // returning a default.
            get { return (UInt16)_dmo.EnabledDefault; }
        }

        /// <summary>
        /// Gets the EnabledState.
        /// </summary>
        public UInt16 EnabledState
        {
            get { return (UInt16)_dmo.EnabledState; }
        }
        
        /// <summary>
        /// Gets the OtherEnabledState.
        /// </summary>
        public string OtherEnabledState
        {
            // The "as" cast yields null when the property is absent or not a string, rather than
            // throwing.
            get { return _dmo.OtherEnabledState as string; }
        }
        
        /// <summary>
        /// Gets the RequestedState.
        /// </summary>
        public UInt16 RequestedState
        {
            get { return (UInt16)_dmo.RequestedState; }
        }
        
        /// <summary>
        /// Gets the TimeOfLastStateChange.
        /// </summary>
        public string TimeOfLastStateChange
        {
            get { return _dmo.TimeOfLastStateChange as string; }
        }
    }
}
