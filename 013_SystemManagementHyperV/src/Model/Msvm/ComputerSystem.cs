/*
 * Adds Hyper-V-specific computer-system properties on top of the common ones, and Host and Guest
 * derive from it.
 */
using System.Management.HyperV.Model.Msvm.CIM;
using System.Management;

namespace System.Management.HyperV.Model.Msvm
{
    public class ComputerSystem : System.Management.HyperV.Model.Msvm.CIM.ComputerSystem
    {
        protected internal ComputerSystem(ManagementObject wmiInstance) : base(wmiInstance) { }
        public ulong OnTimeInMilliseconds { get { return (ulong)_dmo.OnTimeInMilliseconds; } }
        public uint ProcessID { get { return (uint)_dmo.ProcessID; } }

        public string TimeOfLastConfigurationChange
        {
            get
            {
                // The raw string value is returned unparsed, and any non-string value gives null.
                return _dmo.TimeOfLastConfigurationChange as string;
            }
        }
    }
}
