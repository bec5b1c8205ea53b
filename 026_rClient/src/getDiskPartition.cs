// The disk list of the BMR (full image) tree: getDiskPartition.clsDiskInfoEx.GetAllLocalDrives gives one entry a fixed
// drive, "volume\=disk\=label\=format\=total\=free", as frmRbclient splits it: the volume (the drive name, "C:") is the
// list item saved as "C:.vhd" (the item Zalrovel's Backup_BMRFiles images), the disk the tree node (here the drive's
// root: no WMI gives the physical disk), fields 4 and 5 the Total Size and Free Space columns.
using System.IO;
using System.Linq;

namespace getDiskPartition
{
    public class clsDiskInfoEx
    {
        public string[] GetAllLocalDrives()
        {
            return DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Fixed && d.IsReady)
                .Select(d => string.Join("\\=", d.Name.TrimEnd('\\'), d.Name, d.VolumeLabel, d.DriveFormat, d.TotalSize / 1048576 + " MB", d.AvailableFreeSpace / 1048576 + " MB")).ToArray();
        }
    }
}
