// The machine's volumes as the Full Image lists give them (rbClient's getDiskPartition, Zalrovel's clsDiskInfoEx) and the
// imaging tool finds them again: the ready fixed and removable drives, in the order DriveInfo reports them, each named in
// the product's Windows form, by its drive letter ("C:"). A volume whose name carries no letter (Mono lists mount points:
// "/", "/home") is given one by its place in that list, starting at C: (so "/" first is C:).
using System.IO;
using System.Linq;

public static class LocalVolumes
{
    public static DriveInfo[] Drives() => DriveInfo.GetDrives().Where(d => d.IsReady && (d.DriveType == DriveType.Fixed || d.DriveType == DriveType.Removable)).ToArray();

    /// <summary>The name ("C:") of the i-th volume of Drives().</summary>
    public static string Name(DriveInfo[] drives, int i) => drives[i].Name.Length > 1 && drives[i].Name[1] == ':' ? drives[i].Name.Substring(0, 2) : (char)('C' + i) + ":";
}
