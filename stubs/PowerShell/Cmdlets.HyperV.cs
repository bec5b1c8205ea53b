// Stands in for the Hyper-V PowerShell module (Get-VM, Import-VM, Rename-VM) and the backup-checkpoint cmdlets
// (New-/Export-/Convert-VmBackupCheckpoint, Get-VmReferencePoints, Remove-VmReferencePoint) that rbHypervLibrary sends.
// The host's machines are held in a folder, %HYPERV_VM_STORE% (default <application folder>\HyperV):
//   <store>\<Id>\<Id>.vmcx                 lines Name=<machine name> and Disks=<folder of its disk files>
//   <store>\<Id>\Checkpoints\<cp>.txt      a backup checkpoint: the MD5 of every disk file when it was taken
//   <store>\<Id>\ReferencePoints\<cp>.txt  a checkpoint converted into a reference point
// An export writes <dest>\Virtual Machines\<Id>.vmcx and <dest>\Virtual Hard Disks\...; with a reference point it
// holds only the disk files that changed since that point.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace System.Management.Automation
{
    internal static partial class Cmdlets
    {
        private static string Store
        {
            get { return Environment.GetEnvironmentVariable("HYPERV_VM_STORE") ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HyperV"); }
        }

        private static void RegisterHyperV()
        {
            Add("Get-VM", "Name|", c =>
            {
                string name = c.Str("Name");
                // The name is matched exactly, ignoring case, while Hyper-V's Get-VM also takes
                // wildcards in -Name.
                List<string> ids = VmIds().Where(id => name == null || VmName(id).Equals(name, StringComparison.OrdinalIgnoreCase)).ToList();
                if (ids.Count == 0 && name != null) NotFound(c, name);
                c.Output.AddRange(ids.Select(Vm));
            });

            Add("New-VmBackupCheckpoint", "|VmName ConsistencyLevel", c =>
            {
                string id = FindVm(c);
                if (id == null) return;
                string cp = DateTime.UtcNow.Ticks.ToString("D19");
                string file = Path.Combine(Store, id, "Checkpoints", cp + ".txt");
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllLines(file, DiskHashes(Config(id)["Disks"]).Select(d => d.Value + " " + d.Key));
                c.Output.Add(new PSObject("Name", "Backup checkpoint " + cp, "VMName", VmName(id), "VMId", id, "Id", cp, "CreationTime", DateTime.Now));
            });

            Add("Export-VMBackupCheckpoint", "|VmName DestinationPath BackupCheckpoint ReferencePoint", c =>
            {
                string id = FindVm(c);
                if (id == null) return;
                string dest = c.Need("DestinationPath").ToString();
                Dictionary<string, string> now = Hashes(c, id, "Checkpoints", c.Need("BackupCheckpoint"));
                Dictionary<string, string> before = c.Obj("ReferencePoint") == null ? new Dictionary<string, string>() : Hashes(c, id, "ReferencePoints", c.Obj("ReferencePoint"));
                if (now == null || before == null) return;
                string disks = Config(id)["Disks"], hash;
                foreach (KeyValuePair<string, string> d in now)
                {
                    if (before.TryGetValue(d.Key, out hash) && hash == d.Value) continue;
                    string target = Path.Combine(dest, "Virtual Hard Disks", d.Key);
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(Path.Combine(disks, d.Key), target, true);
                }
                Directory.CreateDirectory(Path.Combine(dest, "Virtual Machines"));
                File.WriteAllText(Path.Combine(dest, "Virtual Machines", id + ".vmcx"), "Name=" + VmName(id) + "\n");
            });

            Add("Convert-VmBackupCheckpoint", "|BackupCheckpoint", c =>
            {
                object cp = c.Need("BackupCheckpoint");
                string id = Prop(cp, "VMId"), cpId = Prop(cp, "Id");
                string from = Path.Combine(Store, id, "Checkpoints", cpId + ".txt"), to = Path.Combine(Store, id, "ReferencePoints", cpId + ".txt");
                if (!File.Exists(from)) { c.WriteError("The backup checkpoint '" + cpId + "' was not found."); return; }
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Move(from, to);
                c.Output.Add(ReferencePoint(id, cpId));
            });

            Add("Get-VmReferencePoints", "|VmName", c =>
            {
                string id = FindVm(c), folder = id == null ? null : Path.Combine(Store, id, "ReferencePoints");
                if (folder != null && Directory.Exists(folder))
                    c.Output.AddRange(Directory.GetFiles(folder, "*.txt").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n).Select(rp => ReferencePoint(id, rp)));
            });

            Add("Remove-VmReferencePoint", "|ReferencePoint", c =>
            {
                object rp = c.Need("ReferencePoint");
                string file = Path.Combine(Store, Prop(rp, "VMId"), "ReferencePoints", Prop(rp, "Id") + ".txt");
                if (File.Exists(file)) File.Delete(file);
                else c.WriteError("The reference point '" + Prop(rp, "Id") + "' was not found.");
            });

            Add("Import-VM", "Path|GenerateNewId! Copy! VirtualMachinePath VhdDestinationPath", c =>
            {
                object p = c.Need("Path");
                if (p is object[]) throw new RuntimeException("Cannot convert 'System.Object[]' to the type 'System.String' required by parameter 'Path'. Specified method is not supported.");
                string path = p.ToString();
                if (!File.Exists(path)) { c.WriteError("Cannot find path '" + path + "' because it does not exist."); return; }
                string id = c.Has("GenerateNewId") ? Guid.NewGuid().ToString().ToUpper() : Path.GetFileNameWithoutExtension(path);
                if (File.Exists(ConfigFile(id))) { c.WriteError("Failed to import the virtual machine: a virtual machine with the identifier '" + id + "' already exists."); return; }
                string home = Path.GetDirectoryName(Path.GetDirectoryName(path)), disks = Path.Combine(home, "Virtual Hard Disks");
                if (c.Has("Copy"))
                {
                    // the copy goes to the given folders; without -Copy the machine is registered where it is
                    string vmPath = c.Str("VirtualMachinePath") ?? home, source = disks;
                    disks = c.Str("VhdDestinationPath") ?? Path.Combine(vmPath, "Virtual Hard Disks");
                    if (Directory.Exists(source)) CopyFolder(source, disks);
                    Directory.CreateDirectory(Path.Combine(vmPath, "Virtual Machines"));
                    File.Copy(path, Path.Combine(vmPath, "Virtual Machines", id + ".vmcx"), true);
                }
                Directory.CreateDirectory(Path.Combine(Store, id));
                WriteConfig(id, new Dictionary<string, string> { { "Name", ReadConfig(path)["Name"] }, { "Disks", disks } });
                c.Output.Add(Vm(id));
            });

            Add("Rename-VM", "|NewName VM", c =>
            {
                // The machines come only from -VM or the pipeline, while Hyper-V's Rename-VM also
                // takes them by -Name.
                foreach (object vm in c.Has("VM") ? Engine.Items(c.Obj("VM")) : c.Input)
                {
                    string id = Prop(c.Need("VM", vm), "Id");
                    if (!File.Exists(ConfigFile(id))) { c.WriteError("Hyper-V was unable to find a virtual machine with identifier \"" + id + "\"."); continue; }
                    Dictionary<string, string> cfg = Config(id);
                    cfg["Name"] = c.Need("NewName").ToString();
                    WriteConfig(id, cfg);
                }
            });
        }

        private static IEnumerable<string> VmIds()
        {
            if (!Directory.Exists(Store)) return new string[0];
            return Directory.GetDirectories(Store).Select(Path.GetFileName).Where(id => File.Exists(ConfigFile(id))).OrderBy(id => id);
        }

        private static string ConfigFile(string id) { return Path.Combine(Store, id, id + ".vmcx"); }
        private static Dictionary<string, string> Config(string id) { return ReadConfig(ConfigFile(id)); }
        private static Dictionary<string, string> ReadConfig(string file)
        {
            return File.ReadAllLines(file).Where(l => l.Contains("="))
                .ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1), StringComparer.OrdinalIgnoreCase);
        }
        private static void WriteConfig(string id, Dictionary<string, string> cfg) { File.WriteAllLines(ConfigFile(id), cfg.Select(kv => kv.Key + "=" + kv.Value)); }
        private static string VmName(string id) { return Config(id)["Name"]; }
        private static string Prop(object o, string name) { return Convert.ToString(Engine.Member(o, name)); }
        /// <summary>
        /// The object carries only Name and Id, with Id a string, while Hyper-V's VM objects have a
        /// Guid Id and many more properties such as State.
        /// </summary>
        private static PSObject Vm(string id) { return new PSObject("Name", VmName(id), "Id", id); }

        private static void NotFound(Cmd c, string name) { c.WriteError("Hyper-V was unable to find a virtual machine with name \"" + name + "\"."); }
        private static string FindVm(Cmd c)
        {
            string name = c.Need("VmName").ToString(), id = VmIds().FirstOrDefault(i => VmName(i).Equals(name, StringComparison.OrdinalIgnoreCase));
            if (id == null) NotFound(c, name);
            return id;
        }

        private static PSObject ReferencePoint(string id, string rp)
        {
            return new PSObject("VMName", VmName(id), "VMId", id, "Id", rp, "ResilientChangeTrackingIdentifiers", "rct:" + rp, "CreationTime", new DateTime(long.Parse(rp), DateTimeKind.Utc).ToLocalTime());
        }

        // the disk hashes kept with a checkpoint or reference point of this machine; null (and an error) when it is gone
        private static Dictionary<string, string> Hashes(Cmd c, string id, string kind, object point)
        {
            string file = Path.Combine(Store, id, kind, Prop(point, "Id") + ".txt");
            if (Prop(point, "VMId") != id || !File.Exists(file)) { c.WriteError("The " + (kind == "Checkpoints" ? "backup checkpoint" : "reference point") + " '" + Prop(point, "Id") + "' was not found for virtual machine '" + VmName(id) + "'."); return null; }
            return File.ReadAllLines(file).ToDictionary(l => l.Substring(l.IndexOf(' ') + 1), l => l.Substring(0, l.IndexOf(' ')));
        }

        private static Dictionary<string, string> DiskHashes(string folder)
        {
            Dictionary<string, string> hashes = new Dictionary<string, string>();
            if (!Directory.Exists(folder)) return hashes;
            string root = new DirectoryInfo(folder).FullName.TrimEnd('/', '\\');
            using (MD5 md5 = MD5.Create())
                foreach (FileInfo f in new DirectoryInfo(folder).GetFiles("*", SearchOption.AllDirectories))
                    using (FileStream s = f.OpenRead())
                        hashes[f.FullName.Substring(root.Length + 1)] = BitConverter.ToString(md5.ComputeHash(s)).Replace("-", "");
            return hashes;
        }
    }
}
