// Stand-in for Shell32.Shell / Folder / FolderItem: a folder's items and whether one is a shell link (.lnk header).
using System;
using System.IO;

namespace Shell32
{
    public class Shell
    {
        /// <summary>The folder, or null when it does not exist.</summary>
        public Folder NameSpace(object vDir) => Directory.Exists(Convert.ToString(vDir)) ? new Folder(Convert.ToString(vDir)) : null;
    }

    public class Folder
    {
        private readonly string sPath;
        internal Folder(string path) { sPath = path; }

        /// <summary>The item of that name, or null when there is none.</summary>
        public FolderItem ParseName(string bName)
        {
            string f = Path.Combine(sPath, bName);
            return File.Exists(f) || Directory.Exists(f) ? new FolderItem(f) : null;
        }
    }

    public class FolderItem
    {
        private static readonly byte[] LinkHeader = { 0x4C, 0, 0, 0, 0x01, 0x14, 0x02, 0 };
        public string Path { get; }
        internal FolderItem(string path) { Path = path; }

        /// <summary>A shell link: a file starting with the ShellLinkHeader size and CLSID.</summary>
        public bool IsLink
        {
            get
            {
                try
                {
                    if (!File.Exists(Path)) return false;
                    byte[] b = new byte[8];
                    using (FileStream fs = File.OpenRead(Path))
                        if (fs.Read(b, 0, 8) < 8) return false;
                    for (int i = 0; i < 8; i++) if (b[i] != LinkHeader[i]) return false;
                    return true;
                }
                catch (IOException) { return false; }
            }
        }
    }
}
