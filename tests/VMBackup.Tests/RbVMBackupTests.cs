using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// rbVMBackup.exe run as 014 and 026 start it (the form drives vmwaretasks), each run with its own registry
// (MONO_REGISTRY_PATH: ApplicationFolder and ClientDB = app/) and VMware machine folder (VMWARE_VM_FOLDER = vms/).
public class RbVMBackupTests : IDisposable
{
    private readonly string dir = Path.Combine(Path.GetTempPath(), "VMBackupTests_" + Guid.NewGuid().ToString("N"));
    private readonly string app, vms;
    private readonly Process rbclient;

    public RbVMBackupTests()
    {
        app = Path.Combine(dir, "app");
        vms = Path.Combine(dir, "vms");
        Directory.CreateDirectory(app);
        // Mono's file-based registry keeps each key as a folder under MONO_REGISTRY_PATH, with its
        // values in values.xml. This folder is therefore the settings key under LocalMachine.
        string key = Path.Combine(dir, "reg", "LocalMachine", "software", "quantum tech, inc.", "remote backup", "settings");
        Directory.CreateDirectory(key);
        File.WriteAllText(Path.Combine(key, "values.xml"), "<values><value name=\"ApplicationFolder\" type=\"string\">" + app +
            "/</value><value name=\"ClientDB\" type=\"string\">" + app + "/</value></values>");
        // Only Win7 has running = "TRUE", and it is the machine expected in the instance list.
        Machine("Win7", "displayName = \"Windows 7\"\nmemsize = \"2048\"\nrunning = \"TRUE\"\n");
        Machine("Lin", "displayName = \"Linux\"\nmemsize = \"1024\"\n");
        File.WriteAllBytes(Path.Combine(vms, "Win7", "Win7.vmdk"), new byte[100000]);
        // the form cancels the clone once no rbclient process runs: stand in for the running client
        File.Copy("/bin/sleep", Path.Combine(dir, "rbclient"));
        // chmod makes the copied binary executable before it is started.
        Process.Start("chmod", "+x " + Path.Combine(dir, "rbclient")).WaitForExit();
        // The argument 300 keeps the process alive for five minutes, longer than any run. Dispose
        // kills it and waits before deleting the folder.
        rbclient = Process.Start(Path.Combine(dir, "rbclient"), "300");
    }

    public void Dispose()
    {
        rbclient.Kill();
        rbclient.WaitForExit();
        Directory.Delete(dir, true);
    }

    private string Machine(string name, string vmx)
    {
        Directory.CreateDirectory(Path.Combine(vms, name));
        string path = Path.Combine(vms, name, name + ".vmx");
        File.WriteAllText(path, ".encoding = \"UTF-8\"\n" + vmx);
        return path;
    }

    private void Run(string arg)
    {
        // The program path comes from the referenced assembly's CodeBase. The argument is quoted
        // because clone arguments carry full paths.
        var psi = new ProcessStartInfo("mono", "\"" + new Uri(typeof(rbVMBackup.VMBackup).Assembly.CodeBase).LocalPath + "\" \"" + arg + "\"")
        { UseShellExecute = false, WorkingDirectory = dir };
        psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(dir, "reg");
        psi.EnvironmentVariables["VMWARE_VM_FOLDER"] = vms;
        // A run that has not exited within 60 seconds fails the test.
        using (Process p = Process.Start(psi))
            Assert.True(p.WaitForExit(60000), "rbVMBackup.exe did not close");
    }

    private string Ini(string section, string key)
    {
        return new INIFile(Path.Combine(app, "VMInstances.ini")).IniReadValue(section, key, null);
    }

    [Fact]
    public void Instances_ListsTheRunningMachines()
    {
        Run("I");
        // Line index 1 of the file must hold the display name and the full .vmx path, joined by
        // the separator @&#&@.
        Assert.Equal("Windows 7@&#&@" + Path.Combine(vms, "Win7", "Win7.vmx"),
            File.ReadAllLines(Path.Combine(app, "VMInstances.ini"))[1]);
        Assert.Equal("True", Ini("VM", "IsVM"));
    }

    [Fact]
    public void IsVM_WithoutWorkstation_False()
    {
        // Removing the whole machine folder leaves nothing to find, and the run must then write
        // IsVM=False.
        Directory.Delete(vms, true);
        Run("A");
        Assert.Equal("False", Ini("VM", "IsVM"));
    }

    [Fact]
    public void Clone_CopiesTheMachineAndCompletes()
    {
        // The target folder does not exist before the run; the clone must create it and copy the
        // 100000-byte disk into it.
        string clone = Path.Combine(dir, "temp", "636");
        Run(Path.Combine(vms, "Win7", "Win7.vmx") + "$$$" + clone);
        Assert.Equal("Completed", Ini("VM", "BackupStatus"));
        Assert.Equal(100000, new FileInfo(Path.Combine(clone, "Win7.vmdk")).Length);
        // a path with no backslash gives Clone.vmx; the "Clone of " the clone gets is taken out again
        string vmx = File.ReadAllText(Path.Combine(clone, "Clone.vmx"));
        Assert.Contains("displayName = \"Windows 7\"", vmx);
        // The source .vmx has running = "TRUE", but the clone's file must not contain it.
        Assert.DoesNotContain("running", vmx);
        // The source machine's .vmsd file must name a snapshot starting with RBVMBackup_.
        Assert.Contains("RBVMBackup_", File.ReadAllText(Path.Combine(vms, "Win7", "Win7.vmsd")));
    }

    [Fact]
    public void Clone_MissingVmx_Error()
    {
        // None.vmx was never created, so the run must end in Error, with the missing path in
        // ErrorMessage2.
        Run(Path.Combine(vms, "None", "None.vmx") + "$$$" + Path.Combine(dir, "temp"));
        Assert.Equal("Error", Ini("VM", "BackupStatus"));
        Assert.Contains("None.vmx", Ini("VM", "ErrorMessage2"));
    }

    [Fact]
    public void Clone_CancelledWhileCopying()
    {
        // a disk that is a FIFO holds the copy open until the run ends
        string vmx = Machine("Slow", "displayName = \"Slow\"\nrunning = \"TRUE\"\n");
        // mkfifo puts a named pipe where the disk file should be, and no writer ever opens it.
        Process.Start("mkfifo", Path.Combine(vms, "Slow", "Slow.vmdk")).WaitForExit();
        // An existing VMCancelled.ini is the cancel request. The run must delete it, write
        // Cancelled and leave no Clone.vmx in the target.
        File.WriteAllText(Path.Combine(app, "VMCancelled.ini"), "");
        Run(vmx + "$$$" + Path.Combine(dir, "temp"));
        Assert.Equal("Cancelled", Ini("VM", "BackupStatus"));
        Assert.False(File.Exists(Path.Combine(app, "VMCancelled.ini")));
        Assert.False(File.Exists(Path.Combine(dir, "temp", "Clone.vmx")));
    }

    [Fact]
    public void Cancel_MarksTheBackupCancelled()
    {
        // A status of Running is seeded so that the C run has a backup to mark as cancelled.
        File.WriteAllText(Path.Combine(app, "VMInstances.ini"), "[VM]\r\nBackupStatus=Running\r\n");
        Run("C");
        Assert.Equal("Cancelled", Ini("VM", "BackupStatus"));
    }
}
