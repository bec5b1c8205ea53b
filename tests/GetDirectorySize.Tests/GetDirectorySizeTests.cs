/*
 * Checks GetDirectorySize, which measures a folder on a background thread. StartDirectoryThread
 * takes the folder and one subfolder to leave out, and ThreadStatus becomes "Completed" once
 * DirSize is ready. MakeTree creates files of 1000, 500, 70 and 300 bytes.
 */
using System;
using System.IO;
using System.Threading;
using Xunit;

public class GetDirectorySizeTests
{
    static string MakeTree()
    {
        string dir = Path.Combine(Path.GetTempPath(), "dirsize" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(dir, "sub", "Bit"));
        Directory.CreateDirectory(Path.Combine(dir, "Bit"));
        File.WriteAllBytes(Path.Combine(dir, "a.bin"), new byte[1000]);
        File.WriteAllBytes(Path.Combine(dir, "sub", "b.bin"), new byte[500]);
        File.WriteAllBytes(Path.Combine(dir, "sub", "Bit", "c.bin"), new byte[70]);
        File.WriteAllBytes(Path.Combine(dir, "Bit", "d.bin"), new byte[300]);
        return dir;
    }

    static long Size(string parent, string bit)
    {
        var g = new GetDirectorySize.GetDirectorySize();
        g.StartDirectoryThread(parent, bit);
        // Waits at most 100 times 50 ms, about five seconds, before the assertion fails.
        for (int i = 0; i < 100 && g.ThreadStatus != "Completed"; i++)
            Thread.Sleep(50);
        Assert.Equal("Completed", g.ThreadStatus);
        return g.DirSize;
    }

    [Fact]
    public void ReportsTheFolderSizeWithoutTheExcludedSubFolder()
    {
        string dir = MakeTree();
        // Leaving out the top-level Bit folder drops d.bin, so the size is 1000 + 500 + 70 = 1570.
        Assert.Equal(1570, Size(dir, Path.Combine(dir, "Bit")));
        Directory.Delete(dir, true);
    }

    [Fact]
    public void AFolderDeeperDownIsNotSubtracted()
    {
        string dir = MakeTree();
        // sub/Bit is not a direct child of the measured folder, so c.bin still counts and nothing
        // is subtracted: 1000 + 500 + 70 + 300 = 1870.
        Assert.Equal(1870, Size(dir, Path.Combine(dir, "sub", "Bit")));
        Directory.Delete(dir, true);
    }

    [Fact]
    public void AMissingFolderGivesZero()
    {
        string dir = Path.Combine(Path.GetTempPath(), "missing" + Guid.NewGuid().ToString("N"));
        // A folder that does not exist still reaches Completed, with a size of zero.
        Assert.Equal(0, Size(dir, Path.Combine(dir, "Bit")));
    }
}
