using System;


namespace rbRegWizard
{
    /// <summary>
    /// A sealed class for the constant of service registry for OS.
    /// </summary>
    public sealed class RegistryConst
    {
        /// <summary>
        /// Holds only static values and is never instantiated. ERROR_SUCCESS (0) is what the native
        /// registry calls return on success. The HKEY values are predefined root handles that are
        /// used without being opened.
        /// </summary>
        private RegistryConst()
        {
        }
        // Constants
        /// <summary>
        /// The VALUE_SUCCESS
        /// </summary>
        internal static int ERROR_SUCCESS = 0;

        /// <summary>
        /// Hkey local machine
        /// </summary>
        public static UIntPtr HKEY_LOCAL_MACHINE = new UIntPtr(0x80000002);

        /// <summary>
        /// Hkey current user
        /// </summary>
        public static UIntPtr HKEY_CURRENT_USER = new UIntPtr(0x80000001);

    }
}
