/*
 * Wraps a WMI virtual-switch object and reads its offload, address-learning and residence
 * properties from the underlying instance.
 */
using System.Management;
using C2M = System.Management.HyperV.Model.Msvm.CIM;

namespace System.Management.HyperV.Model.Msvm
{
    public class VirtualSwitch : C2M.ComputerSystem
    {
        protected internal VirtualSwitch(ManagementObject wmiInstance) : base(wmiInstance) { }
        public uint MaxChimneyOffloads { get { return (uint)_dmo.MaxChimneyOffloads; } }
        public uint MaxVMQOffloads { get { return (uint)_dmo.MaxVMQOffloads; } }
        public uint NumLearnableAddresses { get { return (uint)_dmo.NumLearnableAddresses; } }
        /// <summary>
        /// This getter gives null for a non-string value, while the casts above fail.
        /// </summary>
        public string ScopeOfResidence { get { return _dmo.ScopeOfResidence as string; } }
    }
}
