// The product's registry helper for explicit 32/64-bit views, written from its callers in 017 (SQL Server instance
// lookup); the hive handles are 009's RegistryConst values (built here with it).
using System;
using Microsoft.Win32;

public class RegistryUtility
{
    public static string GetRegKey32(RegistryKey key, string sName)
    {
        return key == null ? "" : Convert.ToString(key.GetValue(sName, ""));
    }

    public static string GetRegKey64(RegistryKey key, string sName)
    {
        return key == null ? "" : Convert.ToString(key.GetValue(sName, ""));
    }

    public static string[] GetValueNames32(UIntPtr hKey, string sSubKey)
    {
        return GetValueNames(hKey, sSubKey, RegistryView.Registry32);
    }

    public static string[] GetValueNames64(UIntPtr hKey, string sSubKey)
    {
        return GetValueNames(hKey, sSubKey, RegistryView.Registry64);
    }

    private static string[] GetValueNames(UIntPtr hKey, string sSubKey, RegistryView view)
    {
        RegistryHive hive = hKey == rbRegWizard.RegistryConst.HKEY_CURRENT_USER ? RegistryHive.CurrentUser : RegistryHive.LocalMachine;
        using (RegistryKey root = RegistryKey.OpenBaseKey(hive, view))
        using (RegistryKey key = root.OpenSubKey(sSubKey))
            return key == null ? new string[0] : key.GetValueNames();
    }
}
