/*
 * Abstract resource allocation setting data that passes the WMI instance unchanged to SettingData.
 */
using System.Management;

namespace System.Management.HyperV.Model.Msvm.CIM
{
	public abstract class ResourceAllocationSettingData : SettingData
	{
		protected internal ResourceAllocationSettingData(ManagementObject wmiInstance)
			: base(wmiInstance)
		{
		}
	}
}
