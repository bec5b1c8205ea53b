/*
 * Presents a settings-data object as a snapshot named by its ElementName.
 */
using System.Management;

namespace System.Management.HyperV.Model
{
    public sealed class Snapshot : Msvm.VirtualSystemSettingData
    {
        internal Snapshot(ManagementObject mo) : base(mo) { }
        public string Name { get { return this.ElementName; } }
    }
}
