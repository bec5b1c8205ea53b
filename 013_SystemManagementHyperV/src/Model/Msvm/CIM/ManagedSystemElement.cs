/*
 * Adds health, status and identity properties, each read through the inherited dynamic wrapper.
 */
namespace System.Management.HyperV.Model.Msvm.CIM
{
    public abstract class ManagedSystemElement : ManagedElement
    {
        protected internal ManagedSystemElement(global::System.Management.ManagementObject wmiInstance) : base(wmiInstance)
        {
        }

        /// <summary>
        /// Throws RuntimeBinderException if the value is null.
        /// </summary>
        public ushort HealthState => (ushort)_dmo.HealthState;

        public string InstallDate => _dmo.InstallDate as string;

        public string Name => _dmo.Name as string;

        /// <summary>
        /// A null value passes through as null.
        /// </summary>
        public ushort[] OperationalStatus => (ushort[])_dmo.OperationalStatus;

        public string Status => _dmo.Status as string;

        public string[] StatusDescriptions => _dmo.StatusDescriptions as string[];
    }
}
