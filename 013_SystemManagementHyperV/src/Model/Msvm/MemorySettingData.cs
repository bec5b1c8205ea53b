/*
 * Adds no members of its own; the WMI instance goes unchanged to the ResourceAllocationSettingData
 * base constructor.
 */
namespace System.Management.HyperV.Model.Msvm
{
    using System.Management;

    public class MemorySettingData : CIM.ResourceAllocationSettingData
    {
        protected internal MemorySettingData(ManagementObject wmiInstance)
            : base(wmiInstance)
        {

        }
    }
}
