/*
 * Exposes a virtual system's global settings as read-only, typed properties over the inherited
 * _dmo member. Nothing is cached here: each property reads _dmo on every access. String properties
 * use "as" and all others use direct casts.
 */
using System.Management;
using System.Management.HyperV.Model.Msvm.CIM;

namespace System.Management.HyperV.Model.Msvm
{
	public class VirtualSystemGlobalSettingData : VirtualSystemSettingData
	{
		protected internal VirtualSystemGlobalSettingData(ManagementObject wmiInstance)
		: base(wmiInstance) { }

		public string AdditionalRecoveryInformation
		{
			// Using "as" returns null when the property is empty or is not a string, instead of
			// throwing.
			get { return _dmo.AdditionalRecoveryInformation as string; }
		}

		public bool AllowFullSCSICommandSet
		{
			// Unlike the string properties, this cast and the other value-type casts below throw
			// when the property holds null.
			get { return (bool)_dmo.AllowFullSCSICommandSet; }
		}

		public ushort AutomaticRecoveryAction
		{
			get { return (ushort)_dmo.AutomaticRecoveryAction; }
		}

		public ushort AutomaticShutdownAction
		{
			get { return (ushort)_dmo.AutomaticShutdownAction; }
		}

		public ushort AutomaticStartupAction
		{
			get { return (ushort)_dmo.AutomaticStartupAction; }
		}

		public string AutomaticStartupActionDelay
		{
			get { return _dmo.AutomaticStartupActionDelay as string; }
		}

		public uint DebugChannelId
		{
			get { return (uint)_dmo.DebugChannelId; }
		}

		public string ExternalDataRoot
		{
			get { return _dmo.ExternalDataRoot as string; }
		}

		public string ScopeOfResidence
		{
			get { return _dmo.ScopeOfResidence as string; }
		}

		public string SnapshotDataRoot
		{
			get { return _dmo.SnapshotDataRoot as string; }
		}

		public string Version
		{
			get { return _dmo.Version as string; }
		}
	}
}
