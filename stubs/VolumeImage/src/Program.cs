// Stands in for the full-image (bare-metal) tool that the installer names in Settings\bmrFilePath. For each volume of a Full
// Image set Zalrovel starts it (Backup_BMRFiles, rbsBMR.BMRAction) as
//   VolumeImage.exe "<volume root>" "<image file>" <type> <partitioning> <mode> <bad block limit> <verbose>
// (type Fixed or Dynamic, fixedx or dynamicx for a VHDX image), waits for it, then reads [BMR] Status, Progress and Ftype in
// the .ini of the tool's own name beside it: "Backup operation finished successfully!" at "100.00%" is a finished image, a
// status with "failed" a warning. The volume is named as rbClient's and Zalrovel's lists name it (RBCommon's LocalVolumes:
// under Mono "/" is C:). Reading a volume's sectors under a snapshot is Windows' work and is not done here: the image
// file holds the volume as this machine reports it (drive, label, file system, size, used space) and the options given.
using System;
using System.IO;
using System.Linq;

namespace VolumeImage
{
    static class Program
    {
        static int Main(string[] args)
        {
            string ini = Path.ChangeExtension(typeof(Program).Assembly.Location, ".ini");
            string ftype = args.Length > 2 && args[2].EndsWith("x", StringComparison.OrdinalIgnoreCase) ? "VHDX" : "VHD";
            Report(ini, "Preparing backup container..", "0.00%", ftype);
            try
            {
                if (args.Length < 2) throw new ArgumentException("usage: VolumeImage <volume> <image file> [type partitioning mode badblocks verbose]");
                // the volume as the Full Image lists name it (C:\), back to this machine's drive (under Mono a mount point, /)
                DriveInfo[] drives = LocalVolumes.Drives();
                DriveInfo drive = drives.Where((d, i) => LocalVolumes.Name(drives, i).Equals(args[0].TrimEnd('\\'), StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                if (drive == null) throw new IOException("volume " + args[0] + " not found");
                File.WriteAllText(args[1], "Volume image of " + args[0] + "\r\nOptions=" + string.Join(" ", args.Skip(2)) + "\r\nDrive=" + drive.Name +
                    "\r\nLabel=" + drive.VolumeLabel + "\r\nFormat=" + drive.DriveFormat + "\r\nTotalSize=" + drive.TotalSize +
                    "\r\nUsedSize=" + (drive.TotalSize - drive.TotalFreeSpace) + "\r\n");
                Report(ini, "Backup operation finished successfully!", "100.00%", ftype);
                return 0;
            }
            catch (Exception e)
            {
                Report(ini, "Backup operation failed: " + e.Message, "0.00%", ftype);
                return 1;
            }
        }

        static void Report(string ini, string status, string progress, string ftype) =>
            File.WriteAllText(ini, "[BMR]\r\nStatus=" + status + "\r\nProgress=" + progress + "\r\nFtype=" + ftype + "\r\n");
    }
}
