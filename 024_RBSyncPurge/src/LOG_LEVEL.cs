namespace RBSyncPurge
{
    /// <summary>
    /// Implicit values 0 to 3 match the LOG0 to LOG3 levels.
    /// </summary>
    public enum LOG_LEVEL
    {
        /// <summary>
        ///     0
        /// </summary>
        STANDARD,

        /// <summary>
        ///     1
        /// </summary>
        DETAILED,

        /// <summary>
        ///     2
        /// </summary>
        VERBOSE,

        /// <summary>
        ///     3
        /// </summary>
        TRACE
    }
}
