using System;
using System.Linq;
using Microsoft.Win32;

/// <summary>The client's Settings key pointed at a test's catalog folder: ClientDB and ApplicationFolder are the folder,
/// DBType 0 (the Jet catalog), Culture English US, and BackupSet and the other names given are cleared. Disposing puts every one of
/// these values back as it was.</summary>
public sealed class ClientSettings : IDisposable
{
    public const string Key = @"SOFTWARE\Quantum Tech, Inc.\Remote Backup\Settings";
    readonly string[] names;
    readonly object[] saved;

    public ClientSettings(string folder, params string[] cleared)
    {
        // the set the client last loaded (BackupSet) is cleared too: it opens at the next start
        cleared = cleared.Concat(new[] { "BackupSet" }).ToArray();
        names = new[] { "ClientDB", "ApplicationFolder", "DBType", "Culture" }.Concat(cleared).ToArray();
        using (RegistryKey k = Registry.LocalMachine.CreateSubKey(Key))
        {
            saved = names.Select(n => k.GetValue(n)).ToArray();
            foreach (string n in cleared) k.DeleteValue(n, false);
            k.SetValue("ClientDB", folder);
            k.SetValue("ApplicationFolder", folder);
            k.SetValue("DBType", "0");
            k.SetValue("Culture", "English US");
        }
    }

    public void Dispose()
    {
        using (RegistryKey k = Registry.LocalMachine.CreateSubKey(Key))
            for (int i = 0; i < names.Length; i++)
                if (saved[i] == null) k.DeleteValue(names[i], false); else k.SetValue(names[i], saved[i]);
    }
}
