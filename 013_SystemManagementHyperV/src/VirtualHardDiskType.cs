namespace System.Management.HyperV
{
    /// <summary />
    public enum VirtualHardDiskType : ushort
    {
        /// <summary>
        /// 2 - VHDs of this type have a fixed size when created in the host file system.
        /// </summary>
        Fixed = 2,

        /// <summary>
        /// 3 - VHDs of this type are initially small and they increase in size according
        /// to write operations in the virtual disk.
        /// </summary>
        Dynamic = 3,

        /// <summary>
        /// 4 - VHDs of this type are associated with a parent VHD
        /// </summary>
        Differencing = 4
    }

}
