namespace ScanLibrary
{
    /// <summary>
    /// Summary description for constants.
    /// </summary>
    internal class constants
    {
        /// <summary>
        /// The class is kept only as a holder for constants.
        /// </summary>
        public constants()
        {
        }
        ///-----------------------------------------------------------------
        /// <summary>
        ///     Constants
        /// </summary>
        public const int LANRERO_PREPARED = 4;
    }
}
