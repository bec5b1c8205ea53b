namespace System.Management.HyperV
{
    /// <summary />
    public enum EnabledDefaultOption : ushort
    {
        /// <summary>
        /// The element is enabled
        /// </summary>
        Enabled = 2,

        /// <summary>
        /// The element is disabled
        /// </summary>
        Disabled = 3,

        /// <summary>
        /// The enabled state of the element is not applicable
        /// </summary>
        NotApplicable = 5,

        /// <summary>
        /// The element might be enabled or it might be disabled, but the attempt to read
        /// its value has failed.
        /// </summary>
        EnabledButOffline = 6,

        /// <summary>
        /// The element might be enabled or it might be disabled, but no default value exists.
        /// This is an inDetermined state
        /// </summary>
        NoDefault = 7
    }
}
