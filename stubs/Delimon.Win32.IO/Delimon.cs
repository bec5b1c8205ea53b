// Stand-in for Delimon.Win32.IO, the long-path clone of System.IO that 014, 020, 024, 026, 028 and 029 call.
// Mono has no MAX_PATH limit, so every member hands on to the System.IO member of the same name.
using System;
using SIO = System.IO;

namespace Delimon.Win32.IO
{
    /// <summary>Same values as System.IO.FileAttributes.</summary>
    [Flags]
    public enum FileAttributes
    {
        ReadOnly = 1, Hidden = 2, System = 4, Archive = 32, Normal = 128, Temporary = 256, ReparsePoint = 1024
    }

    public static class File
    {
        public static bool Exists(string path) { return SIO.File.Exists(path); }
        public static bool Delete(string path) { SIO.File.Delete(path); return true; }
        public static void Copy(string sourceFileName, string destFileName, bool overwrite) { SIO.File.Copy(sourceFileName, destFileName, overwrite); }
        public static void Move(string sourceFileName, string destFileName) { SIO.File.Move(sourceFileName, destFileName); }
        public static FileAttributes GetAttributes(string path) { return (FileAttributes)SIO.File.GetAttributes(path); }
        public static void SetAttributes(string path, FileAttributes fileAttributes) { SIO.File.SetAttributes(path, (SIO.FileAttributes)fileAttributes); }
    }

    public static class Directory
    {
        public static bool Exists(string path) { return SIO.Directory.Exists(path); }
        public static void CreateDirectory(string path) { SIO.Directory.CreateDirectory(path); }
        public static void Delete(string path) { SIO.Directory.Delete(path); }
        public static string[] GetFiles(string path) { return SIO.Directory.GetFiles(path); }
        public static string[] GetFiles(string path, string searchPattern) { return SIO.Directory.GetFiles(path, searchPattern); }
    }

    public static class Path
    {
        public static string GetFileName(string path) { return SIO.Path.GetFileName(path); }
        public static string GetDirectoryName(string path) { return SIO.Path.GetDirectoryName(path); }
        public static string GetExtension(string path) { return SIO.Path.GetExtension(path); }
    }

    public class FileInfo
    {
        private readonly SIO.FileInfo info;

        public FileInfo(string fileName) { info = new SIO.FileInfo(fileName); }

        private SIO.FileInfo Info { get { info.Refresh(); return info; } }
        public string FullName { get { return info.FullName; } }
        public string Extension { get { return info.Extension; } }
        public string DirectoryName { get { return info.DirectoryName; } }
        public bool Exists { get { return Info.Exists; } }
        public long Length { get { return Info.Length; } }
        public FileAttributes Attributes { get { return (FileAttributes)Info.Attributes; } }
        public DateTime CreationTimeUtc { get { return Info.CreationTimeUtc; } }
        public DateTime LastWriteTimeUtc { get { return Info.LastWriteTimeUtc; } }
    }

    // The parts name these three only in using aliases (024, 029, 014) and call no member of them.
    public class DirectoryInfo { private DirectoryInfo() { } }
    /// <summary>
    /// DriveInfo, like DirectoryInfo above, has only a private constructor and no members, and
    /// DriveType has no values, so, unlike the library's types, none of them can be created or
    /// queried here.
    /// </summary>
    public class DriveInfo { private DriveInfo() { } }
    public enum DriveType { }
}

// The parts import these two namespaces without using a type from them.
namespace Delimon.Win32.IO.Statistics { internal static class NamespaceMarker { } }
namespace Delimon.Win32.IO.Util { internal static class NamespaceMarker { } }
