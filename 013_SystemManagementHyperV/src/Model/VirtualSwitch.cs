/*
 * Exposes a public constructor over Msvm.VirtualSwitch, forwarding the WMI instance and adding
 * nothing else.
 */
namespace System.Management.HyperV.Model
{
    using System.Management;

    public class VirtualSwitch : Msvm.VirtualSwitch
    {

        public VirtualSwitch(ManagementObject wmiInstance)
            : base(wmiInstance)
        {

        }
    }
}
