/*
 * Declares P/Invoke entry points into the Windows registry API in advapi32.dll: opening and
 * closing keys, reading a value, enumerating value and subkey names, and counting a key's subkeys
 * and values. Each call returns a Win32 error code, where 0 means success (the same value as
 * RegistryConst.ERROR_SUCCESS). A key handle from RegOpenKeyEx is passed to the query and
 * enumeration calls and must then be released with RegCloseKey.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace rbRegWizard
{
    /// <summary>
    /// The class for registry native methods
    /// </summary>
    internal sealed class RegistryNativeMethods
    {
        /// <summary>
        /// The private constructor stops anyone creating an instance, so the class only holds
        /// static externs.
        /// </summary>
        private RegistryNativeMethods()
        {
        }

        /// <summary>
        /// No CharSet is given, so lpSubKey is marshalled as ANSI, the C# DllImport default.
        /// </summary>
        [DllImport("Advapi32.dll", EntryPoint = "RegOpenKeyEx")]
        internal static extern uint RegOpenKeyEx(UIntPtr hKey, string lpSubKey, uint ulOptions, int samDesired, out UIntPtr phkResult);

        [DllImport("Advapi32.dll", EntryPoint = "RegCloseKey")]
        internal static extern uint RegCloseKey(UIntPtr hKey);

        /// <summary>
        /// This overload has no CharSet, so the value name and the StringBuilder data use ANSI
        /// marshalling, while the byte[] overload below uses Unicode. lpcbData is in/out and counts
        /// bytes, not characters.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "RegQueryValueEx")]
		internal static extern int RegQueryValueEx(UIntPtr hKey, string lpValueName, int lpReserved, ref RegistryValueKind lpType, StringBuilder lpData, ref uint lpcbData);

		[DllImport("advapi32.dll", EntryPoint = "RegQueryValueEx", CharSet = CharSet.Unicode)]
		internal static extern int RegQueryValueEx(UIntPtr hKey, string lpValueName, int lpReserved, ref RegistryValueKind lpType, [Out] byte[] lpData, ref uint lpcbData);

		/// <summary>
		/// The type and data pointers are IntPtr, so a caller can pass IntPtr.Zero and get only
		/// value names; lpcValueName is in/out and counts characters.
		/// </summary>
		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern uint RegEnumValue(UIntPtr hKey, uint dwIndex, StringBuilder lpValueName, 
		ref uint lpcValueName, IntPtr lpReserved,IntPtr lpType, IntPtr lpData, IntPtr lpcbData);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern int RegEnumKeyEx(
        UIntPtr hKey,
        uint index,
        StringBuilder lpName,
        ref uint lpcbName,
        IntPtr reserved,
        IntPtr lpClass,
        IntPtr lpcbClass,
        out long lpftLastWriteTime);


        /// <summary>
        /// The unused outputs are IntPtr, so IntPtr.Zero can be passed for them while still getting
        /// the subkey and value counts.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern int RegQueryInfoKey(UIntPtr hkey,
        StringBuilder lpClass,
        IntPtr lpcbClass,
        IntPtr lpReserved,
        out uint lpcSubKeys,
        IntPtr lpcbMaxSubKeyLen,
        IntPtr lpcbMaxClassLen,
        out uint lpcValues,
        IntPtr lpcbMaxValueNameLen,
        IntPtr lpcbMaxValueLen,
        IntPtr lpcbSecurityDescriptor,
        IntPtr lpftLastWriteTime);
    }
}
