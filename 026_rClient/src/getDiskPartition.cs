// The disk list of the BMR (full image) tree: getDiskPartition.clsDiskInfoEx.GetAllLocalDrives gives one entry a fixed
// drive, "name\=drive" (the volume label, then the drive), as frmRbclient splits it.
using System.IO;
using System.Linq;

namespace getDiskPartition
{
    public class clsDiskInfoEx
    {
        public string[] GetAllLocalDrives()
        {
            return DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Fixed && d.IsReady)
                .Select(d => (string.IsNullOrEmpty(d.VolumeLabel) ? d.Name : d.VolumeLabel) + "\\=" + d.Name).ToArray();
        }
    }
}
