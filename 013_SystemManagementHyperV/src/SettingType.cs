namespace System.Management.HyperV
{
    /// <summary />
    public enum SettingType : ushort
    {
        /// <summary />
        VirtualSystemCurrent = 3,

        /// <summary />
        VirtualSystemSnapshot = 5
    }
}
