// The disk list of the BMR (full image) tree: getDiskPartition.clsDiskInfoEx.GetAllLocalDrives gives one entry a volume
// of RBCommon's LocalVolumes (ready fixed and removable drives, as Zalrovel's drive list takes them),
// "volume\=disk\=label\=format\=total\=free", as frmRbclient splits it: the volume (the drive name, "C:") is the
// list item saved as "C:.vhd" (the item Zalrovel's Backup_BMRFiles images), the disk the tree node (here the drive's
// root, "C:\": no WMI gives the physical disk), fields 4 and 5 the Total Size and Free Space columns. Volumes are named
// in the product's Windows form: one without a drive letter (under Mono a mount point, "/") takes one by LocalVolumes' rule.
using System.IO;
using System.Linq;

namespace getDiskPartition
{
    public class clsDiskInfoEx
    {
        public string[] GetAllLocalDrives()
        {
            DriveInfo[] drives = LocalVolumes.Drives();
            return drives.Select((d, i) => string.Join("\\=", LocalVolumes.Name(drives, i), LocalVolumes.Name(drives, i) + "\\", d.VolumeLabel, d.DriveFormat, d.TotalSize / 1048576 + " MB", d.AvailableFreeSpace / 1048576 + " MB")).ToArray();
        }
    }
}
