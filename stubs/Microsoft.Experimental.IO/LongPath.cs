// Stand-in for Microsoft.Experimental.IO (LongPathFile, LongPathDirectory), the members that 002, 011 and 014 call (017 imports it only).
// Mono has no MAX_PATH limit, so each call hands on to System.IO.
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Experimental.IO
{
    public static class LongPathFile
    {
        public static bool Exists(string path) { return File.Exists(path); }
        public static void Copy(string sourcePath, string destinationPath, bool overwrite) { File.Copy(sourcePath, destinationPath, overwrite); }
        public static void Delete(string path) { File.Delete(path); }
    }

    public static class LongPathDirectory
    {
        public static bool Exists(string path) { return Directory.Exists(path); }
        public static void Create(string path) { Directory.CreateDirectory(path); }
        public static IEnumerable<string> EnumerateDirectories(string path, string searchPattern) { return Directory.EnumerateDirectories(path, searchPattern); }
        public static IEnumerable<string> EnumerateFiles(string path, string searchPattern) { return Directory.EnumerateFiles(path, searchPattern); }
    }
}
