// Stands in for rdll.exe, the Windows System State collector. Zalrovel's System State item (.rbss) starts it from the client
// folder as `rdll.exe -backup "<folder>"`, waits for it, then zips that folder into the item's .rbss and catalogs it
// (Process_SystemState_Plugin_Files, collect_FilesForZip). Windows' system state (registry hives, boot and COM+ files) is not
// here: the stand-in writes this machine's registry, HKEY_LOCAL_MACHINE (under Mono its registry store), into the folder, one
// regedit export a hive (SOFTWARE.reg, ...), and what it saved into SysStateOutput.Log there, the log the engine's message names.
using System;
using System.IO;
using System.Text;
using Microsoft.Win32;

namespace Rdll
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 2 || !args[0].Equals("-backup", StringComparison.OrdinalIgnoreCase))
            {
                Console.Error.WriteLine("usage: rdll -backup <folder>");
                return 1;
            }
            string folder = args[1];
            Directory.CreateDirectory(folder);
            StringBuilder log = new StringBuilder();
            int failed = 0;
            foreach (string hive in Registry.LocalMachine.GetSubKeyNames())
            {
                string name = "HKEY_LOCAL_MACHINE\\" + hive.ToUpperInvariant();
                try
                {
                    StringBuilder reg = new StringBuilder("Windows Registry Editor Version 5.00\r\n");
                    using (RegistryKey k = Registry.LocalMachine.OpenSubKey(hive)) Export(k, reg);
                    File.WriteAllText(Path.Combine(folder, hive.ToUpperInvariant() + ".reg"), reg.ToString(), Encoding.Unicode);
                    log.AppendLine(DateTime.Now + " Saved " + name);
                }
                catch (Exception e)
                {
                    failed++;
                    log.AppendLine(DateTime.Now + " Failed " + name + ": " + e.Message);
                }
            }
            File.WriteAllText(Path.Combine(folder, "SysStateOutput.Log"), log.ToString());
            return failed;
        }

        /// <summary>The key, its values and its sub-keys in regedit's export format.</summary>
        static void Export(RegistryKey key, StringBuilder reg)
        {
            reg.Append("\r\n[").Append(key.Name).Append("]\r\n");
            foreach (string name in key.GetValueNames())
            {
                object v = key.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                RegistryValueKind kind = key.GetValueKind(name);
                reg.Append(name == "" ? "@" : Quote(name)).Append('=');
                if (kind == RegistryValueKind.DWord)
                    reg.Append("dword:").Append(((int)v).ToString("x8"));
                else if (kind == RegistryValueKind.String)
                    reg.Append(Quote((string)v));
                else
                {
                    byte[] b = v is byte[] bin ? bin : v is long q ? BitConverter.GetBytes(q)
                        : Encoding.Unicode.GetBytes((v is string[] m ? string.Join("\0", m) + "\0" : Convert.ToString(v)) + "\0");
                    reg.Append(kind == RegistryValueKind.Binary ? "hex:" : "hex(" + ((int)kind).ToString("x") + "):")
                        .Append(BitConverter.ToString(b).Replace('-', ',').ToLowerInvariant());
                }
                reg.Append("\r\n");
            }
            foreach (string sub in key.GetSubKeyNames())
                using (RegistryKey k = key.OpenSubKey(sub)) Export(k, reg);
        }

        static string Quote(string s) => "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
    }
}
