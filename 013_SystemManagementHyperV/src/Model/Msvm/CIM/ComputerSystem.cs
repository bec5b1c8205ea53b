/*
 * Exposes the common computer-system properties of the wrapped WMI object to subclasses as typed,
 * read-only values.
 */
using System.Management;

namespace System.Management.HyperV.Model.Msvm.CIM
{
    public abstract class ComputerSystem : System
    {
        protected internal ComputerSystem(ManagementObject wmiInstance) : base(wmiInstance) { }
        /// <summary>
        /// A direct cast fails when the value has another type, while the as casts below give null
        /// instead.
        /// </summary>
        public ushort[] Dedicated { get { return (ushort[])_dmo.Dedicated; } }
        public string[] IdentifyingDescriptions { get { return _dmo.IdentifyingDescriptions as string[]; } }
        public string[] OtherDedicatedDescriptions { get { return _dmo.OtherDedicatedDescriptions as string[]; } }
        public string[] OtherIdentifyingInfo { get { return _dmo.OtherIdentifyingInfo as string[]; } }
        public ushort[] PowerManagementCapabilities { get { return (ushort[])_dmo.PowerManagementCapabilities; } }
        public ushort ResetCapability { get { return (ushort)_dmo.ResetCapability; } }
    }
}
