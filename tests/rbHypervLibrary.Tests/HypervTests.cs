/*
 * Exercises the hyperv class and rbHypervLibrary end to end against machines described by plain
 * files under a per-test temp folder, whose store path reaches the code through the
 * HYPERV_VM_STORE environment variable. Each test builds machines with AddVm and runs backups
 * through Backup, which starts a snapshot and polls HVStatus until the job settles. It then checks
 * the copied folders, the reference-point count or a restore. The constructor must set the
 * variable before any hyperv call, and Dispose deletes the whole temp tree, so each test starts
 * with an empty host.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using rbHypervLib;
using Xunit;

namespace rbHypervLibrary.Tests
{
    // Runs through rbHypervLib.hyperv as Zalrovel and rbClient call it, and rbHypervLibrary for restore, on machines
    // that the PowerShell stand-in holds in a folder (HYPERV_VM_STORE).
    public class HypervTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID for each instance keeps repeated runs from sharing machines or backup
        /// output. The "N" format gives 32 hex digits with no dashes.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "hv" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Computed from root on every access, so it names this instance's store even before the
        /// folder exists; AddVm creates it.
        /// </summary>
        private string Store { get { return Path.Combine(root, "store"); } }

        /// <summary>
        /// The variable is process-wide, and xUnit constructs a new instance for every test, so
        /// each test points it at its own store before its body runs.
        /// </summary>
        public HypervTests() { Environment.SetEnvironmentVariable("HYPERV_VM_STORE", Store); }
        /// <summary>
        /// The recursive delete removes the store, the disk folders and all backup and restore
        /// output. The existence check covers a test that never created anything under root.
        /// </summary>
        public void Dispose() { if (Directory.Exists(root)) Directory.Delete(root, true); }

        // a machine on the host: <store>\<Id>\<Id>.vmcx naming its disk folder <root>\<name>-disks
        private string AddVm(string name, params string[] disks)
        {
            // The id is an upper-case GUID with dashes. It names both the machine's folder and its
            // .vmcx file, which is how the restore test later finds the backed-up config as
            // <id>.vmcx.
            string id = Guid.NewGuid().ToString().ToUpper(), diskDir = Path.Combine(root, name + "-disks");
            Directory.CreateDirectory(Path.Combine(Store, id));
            Directory.CreateDirectory(diskDir);
            // The config is two text lines, Name= and Disks=. The disk folder lies outside the
            // store, so deleting the machine's store folder later leaves its disks in place.
            File.WriteAllText(Path.Combine(Store, id, id + ".vmcx"), "Name=" + name + "\nDisks=" + diskDir);
            // Each disk holds its own file name followed by " data" (a.vhdx holds "a.vhdx data"),
            // which the restore tests compare against.
            foreach (string d in disks) File.WriteAllText(Path.Combine(diskDir, d), d + " data");
            return id;
        }

        // as Process_Hyperv: start the snapshot, then poll HVStatus while it is ready or running
        private hyperv Backup(string vm, string path)
        {
            hyperv hv = new hyperv();
            hv.CreateSnapShot(vm, path);
            // Polls every 50 ms for at most 400 rounds, about 20 seconds, and stops as soon as
            // HVStatus is anything other than Ready, Started or Running, such as Completed or
            // Error. On timeout the last status is returned as it stands, so the caller's
            // assertion fails instead of hanging.
            for (int i = 0; i < 400 && new[] { "Ready", "Started", "Running" }.Contains(hv.HVStatus); i++) Thread.Sleep(50);
            return hv;
        }

        private string[] Disks(string folder)
        {
            // Returns only the file names in the backup's Virtual Hard Disks folder, sorted so the
            // comparison does not depend on directory listing order.
            return Directory.GetFiles(Path.Combine(folder, "Virtual Hard Disks")).Select(Path.GetFileName).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void ListsTheHostsMachines()
        {
            // The machines are added in reverse order and the result is sorted before comparing,
            // so the test checks the set of names and not any listing order.
            AddVm("VM2");
            AddVm("VM1");
            Assert.Equal(new[] { "VM1", "VM2" }, new hyperv().GetHypervInstances().OrderBy(n => n));
        }

        [Fact]
        public void BacksUpFullThenDifferential()
        {
            AddVm("VM1", "a.vhdx", "b.vhdx");
            // The machine's files land in a subfolder named after the machine under the given
            // output path, here <root>\full\VM1.
            Assert.Equal("Completed", Backup("VM1", root + "\\full\\").HVStatus);
            Assert.Equal(new[] { "a.vhdx", "b.vhdx" }, Disks(Path.Combine(root, "full", "VM1")));
            // Besides the disks, the backup holds exactly one .vmcx under Virtual Machines, which
            // the restore tests later import.
            Assert.Single(Directory.GetFiles(Path.Combine(root, "full", "VM1", "Virtual Machines"), "*.vmcx"));

            // Only b.vhdx changes after the full backup, so the second backup must copy that disk
            // alone, as the diff folder check shows.
            File.WriteAllText(Path.Combine(root, "VM1-disks", "b.vhdx"), "changed");
            Assert.Equal("Completed", Backup("VM1", root + "\\diff\\").HVStatus);
            Assert.Equal(new[] { "b.vhdx" }, Disks(Path.Combine(root, "diff", "VM1")));
        }

        [Fact]
        public void MissingMachineReportsError()
        {
            // Backup's polling also ends on Error, so the assertions run only after the failed job
            // has settled.
            hyperv hv = Backup("Nope", root + "\\out\\");
            Assert.Equal("Error", hv.HVStatus);
            Assert.Contains("VM Does not exist, VMName: Nope", hv.HVError);
            // A machine that was not found must not leave an empty folder under the output path.
            Assert.False(Directory.Exists(Path.Combine(root, "out", "Nope")));
        }

        [Fact]
        public void CancelStopsTheBackup()
        {
            AddVm("VM1");
            // 64 << 20 is 64 MiB. SetLength sizes the disk without writing data, so there is a
            // large disk to copy when the cancel arrives.
            using (FileStream f = File.Create(Path.Combine(root, "VM1-disks", "big.vhdx"))) f.SetLength(64 << 20);
            hyperv hv = new hyperv();
            // CreateSnapShot is called directly instead of through Backup, so there is no polling
            // and PS_CancelBackup runs right after the start.
            hv.CreateSnapShot("VM1", root + "\\out\\");
            hv.PS_CancelBackup();
            Assert.Equal("Cancelled", hv.HVStatus);
            // no reference point was made, so the next backup is a full one again
            Assert.Equal(0, new rbHypervLibrary().CheckVMReferencePointsCount("VM1"));
        }

        [Fact]
        public void ClearingReferencePointsResetsTheChain()
        {
            AddVm("VM1", "a.vhdx");
            // A completed full backup leaves exactly one reference point, as the next assertion
            // checks.
            Backup("VM1", root + "\\full\\");
            rbHypervLibrary lib = new rbHypervLibrary();
            Assert.Equal(1, lib.CheckVMReferencePointsCount("VM1"));
            // Clearing returns true and brings the count back to zero, which is what makes the
            // next backup a full one again.
            Assert.True(lib.Clear_HyperV_VM_ReferencePoints("VM1"));
            Assert.Equal(0, lib.CheckVMReferencePointsCount("VM1"));
        }

        [Fact]
        public void RestoresFullBackupUnderTheNameGiven()
        {
            string id = AddVm("VM1", "a.vhdx");
            Backup("VM1", root + "\\full\\");
            // The machine is removed from the store before restoring, so the restore has to import
            // it, and afterwards only the restored name is listed.
            Directory.Delete(Path.Combine(Store, id), true);
            Directory.CreateDirectory(Path.Combine(root, "restore"));

            rbHypervLibrary lib = new rbHypervLibrary();
            // The config path follows the layout checked in BacksUpFullThenDifferential:
            // <backup>\VM1\Virtual Machines\<id>.vmcx.
            string config = Path.Combine(root, "full", "VM1", "Virtual Machines", id + ".vmcx");
            // imported, then renamed to the name asked for
            Assert.True(lib.RestoreHyperV_VM("VM1-copy", "", "", Path.Combine(root, "restore"), true, config));
            Assert.Equal(new[] { "VM1-copy" }, new hyperv().GetHypervInstances());
            // The restored disks go under <restore folder>\<new name>\Virtual Hard Disks and keep
            // the content AddVm wrote.
            Assert.Equal("a.vhdx data", File.ReadAllText(Path.Combine(root, "restore", "VM1-copy", "Virtual Hard Disks", "a.vhdx")));
        }

        [Fact]
        public void RestoresDifferentialOverFull()
        {
            string id = AddVm("VM1", "a.vhdx", "b.vhdx");
            Backup("VM1", root + "\\full\\");
            File.WriteAllText(Path.Combine(root, "VM1-disks", "b.vhdx"), "changed");
            Backup("VM1", root + "\\diff\\");
            Directory.Delete(Path.Combine(Store, id), true);
            Directory.CreateDirectory(Path.Combine(root, "restore"));

            rbHypervLibrary lib = new rbHypervLibrary();
            // With the flag false and no config path, the restore reads the full and the
            // differential backup folders instead of a single config.
            Assert.True(lib.RestoreHyperV_VM("VM1", Path.Combine(root, "full", "VM1"), Path.Combine(root, "diff", "VM1"), Path.Combine(root, "restore"), false, ""));
            string disks = Path.Combine(root, "restore", "VM1", "Virtual Hard Disks");
            Assert.Equal("a.vhdx data", File.ReadAllText(Path.Combine(disks, "a.vhdx")));
            // a.vhdx exists only in the full backup, and b.vhdx's new content only in the
            // differential. Seeing both shows the two backups were merged, with the differential's
            // copy winning.
            Assert.Equal("changed", File.ReadAllText(Path.Combine(disks, "b.vhdx")));
            Assert.Equal(new[] { "VM1" }, new hyperv().GetHypervInstances());
        }

        [Fact]
        public void RestoreWithoutBackupFails()
        {
            Directory.CreateDirectory(Path.Combine(root, "empty"));
            rbHypervLibrary lib = new rbHypervLibrary();
            // Using the same empty folder for both the full and the differential backup leaves no
            // config to import, so the restore returns false.
            Assert.False(lib.RestoreHyperV_VM("VM1", Path.Combine(root, "empty"), Path.Combine(root, "empty"), root, false, ""));
            Assert.Equal("Error", lib.HV_Status);
            // This is PowerShell's own text for binding null to a Path parameter, showing the
            // missing config reached the import call.
            Assert.Contains("Cannot bind argument to parameter 'Path' because it is null.", lib.HV_Error);
        }

        [Fact]
        public void FailedRestoreFailsWhileTheOriginalMachineStillExists()
        {
            AddVm("VM1", "a.vhdx");
            Directory.CreateDirectory(Path.Combine(root, "empty"));
            rbHypervLibrary lib = new rbHypervLibrary();
            // The backup folders are empty as before, but a machine named VM1 still exists on the
            // host. The restore must still report failure.
            Assert.False(lib.RestoreHyperV_VM("VM1", Path.Combine(root, "empty"), Path.Combine(root, "empty"), root, false, ""));
            Assert.Equal("Error", lib.HV_Status);
        }
    }
}
