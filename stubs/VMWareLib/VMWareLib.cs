// Stand-in for Vestris.VMWareLib, the .NET wrapper of VMware Workstation's VIX library, with the members that
// 010_VMBackup calls. The Workstation host is a folder of machines, %VMWARE_VM_FOLDER% (default <application
// folder>\VMware); it must exist to connect. Each machine is a .vmx file (key = "value" lines) in that folder or below:
//   displayName, memsize  as VMware writes them;
//   running = "TRUE"      marks a powered-on machine (RunningVirtualMachines lists these);
//   <name>.vmsd           beside the .vmx holds its snapshots (snapshotN.displayName/description, snapshot.current).
// A full clone copies the machine's files (not its snapshot files) to the clone's folder, the .vmx under the given
// name with displayName "Clone of <name>" and powered off.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Vestris.VMWareLib
{
    public enum VMWareVirtualMachineCloneType
    {
        Full = 0,
        Linked = 1
    }

    public class VMWareVirtualHost : IDisposable
    {
        private string folder;

        public void ConnectToVMWareWorkstation()
        {
            string f = Environment.GetEnvironmentVariable("VMWARE_VM_FOLDER") ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VMware");
            if (!Directory.Exists(f))
                throw new InvalidOperationException("Cannot connect to VMware Workstation: no machine folder " + f);
            folder = f;
        }

        public void Disconnect()
        {
            folder = null;
        }

        public VMWareVirtualMachine Open(string fileName)
        {
            Connected();
            if (!File.Exists(fileName))
                throw new FileNotFoundException("The virtual machine file was not found: " + fileName, fileName);
            return new VMWareVirtualMachine(Path.GetFullPath(fileName));
        }

        public IEnumerable<VMWareVirtualMachine> RunningVirtualMachines
        {
            get
            {
                Connected();
                return Directory.GetFiles(folder, "*.vmx", SearchOption.AllDirectories).OrderBy(p => p)
                    .Select(p => new VMWareVirtualMachine(p)).Where(vm => vm.IsRunning).ToList();
            }
        }

        private void Connected()
        {
            if (folder == null) throw new InvalidOperationException("Not connected to VMware Workstation");
        }

        public void Dispose()
        {
            Disconnect();
        }
    }

    public class VMWareVirtualMachine : IDisposable
    {
        internal VMWareVirtualMachine(string pathName)
        {
            PathName = pathName;
            Snapshots = new VMWareRootSnapshotCollection(this);
        }

        public string PathName { get; private set; }

        public bool IsRunning
        {
            get { return string.Equals(Vmx.Get(PathName, "running"), "TRUE", StringComparison.OrdinalIgnoreCase); }
        }

        public int MemorySize
        {
            get { int n; return int.TryParse(Vmx.Get(PathName, "memsize"), out n) ? n : 0; }
        }

        public VMWareRootSnapshotCollection Snapshots { get; private set; }

        public void Dispose()
        {
        }
    }

    public class VMWareRootSnapshotCollection
    {
        private readonly VMWareVirtualMachine vm;

        internal VMWareRootSnapshotCollection(VMWareVirtualMachine vm)
        {
            this.vm = vm;
        }

        private string Vmsd
        {
            get { return Path.ChangeExtension(vm.PathName, ".vmsd"); }
        }

        public VMWareSnapshot CreateSnapshot(string name, string description, int flags, int timeoutInSeconds)
        {
            int n = 0;
            while (Vmx.Get(Vmsd, "snapshot" + n + ".displayName") != null) n++;
            File.AppendAllLines(Vmsd, new[] {
                "snapshot" + n + ".displayName = \"" + name + "\"",
                "snapshot" + n + ".description = \"" + description + "\"" });
            Vmx.Set(Vmsd, "snapshot.current", n.ToString());
            return new VMWareSnapshot(vm, name);
        }

        public VMWareSnapshot GetNamedSnapshot(string name)
        {
            for (int n = 0; Vmx.Get(Vmsd, "snapshot" + n + ".displayName") != null; n++)
                if (Vmx.Get(Vmsd, "snapshot" + n + ".displayName") == name)
                    return new VMWareSnapshot(vm, name);
            throw new InvalidOperationException("The snapshot does not exist: " + name);
        }

        public VMWareSnapshot GetCurrentSnapshot()
        {
            string cur = Vmx.Get(Vmsd, "snapshot.current");
            if (cur == null) throw new InvalidOperationException("The virtual machine has no current snapshot");
            return new VMWareSnapshot(vm, Vmx.Get(Vmsd, "snapshot" + cur + ".displayName"));
        }
    }

    public class VMWareSnapshot : IDisposable
    {
        private readonly VMWareVirtualMachine vm;
        private readonly string name;

        internal VMWareSnapshot(VMWareVirtualMachine vm, string name)
        {
            this.vm = vm;
            this.name = name;
        }

        public void Clone(VMWareVirtualMachineCloneType cloneType, string destConfigPathName, int timeoutInSeconds)
        {
            if (cloneType != VMWareVirtualMachineCloneType.Full)
                throw new NotSupportedException("Only full clones are made");
            string src = Path.GetDirectoryName(vm.PathName), dest = Path.GetDirectoryName(Path.GetFullPath(destConfigPathName));
            Directory.CreateDirectory(dest);
            foreach (string f in Directory.GetFiles(src))
            {
                string ext = Path.GetExtension(f).ToLowerInvariant();
                if (ext == ".vmx" || ext == ".vmsd" || ext == ".vmsn" || ext == ".lck") continue;
                File.Copy(f, Path.Combine(dest, Path.GetFileName(f)), true);
            }
            File.WriteAllLines(destConfigPathName, File.ReadAllLines(vm.PathName)
                .Where(l => Vmx.KeyOf(l) != "running")
                .Select(l => Vmx.KeyOf(l) == "displayName" ? "displayName = \"Clone of " + Vmx.Get(vm.PathName, "displayName") + "\"" : l));
        }

        public void Dispose()
        {
        }
    }

    // key = "value" files (.vmx, .vmsd)
    internal static class Vmx
    {
        internal static string KeyOf(string line)
        {
            int eq = line.IndexOf('=');
            return eq < 0 ? null : line.Substring(0, eq).Trim();
        }

        internal static string Get(string file, string key)
        {
            if (!File.Exists(file)) return null;
            foreach (string l in File.ReadAllLines(file))
                if (string.Equals(KeyOf(l), key, StringComparison.OrdinalIgnoreCase))
                    return l.Substring(l.IndexOf('=') + 1).Trim().Trim('"');
            return null;
        }

        internal static void Set(string file, string key, string value)
        {
            List<string> lines = File.ReadAllLines(file).Where(l => !string.Equals(KeyOf(l), key, StringComparison.OrdinalIgnoreCase)).ToList();
            lines.Add(key + " = \"" + value + "\"");
            File.WriteAllLines(file, lines);
        }
    }
}
