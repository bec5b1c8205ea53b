// Stand-in for scrrun.dll's Scripting.FileSystemObject and Scripting.Folder (COM), with only the members
// the code calls (GetFolder, Folder.Size), done over System.IO. Interaction.CreateObject("Scripting.FileSystemObject")
// finds this class under Mono.
using System.IO;

namespace Scripting
{
    public class FileSystemObject
    {
        /// <summary>The folder at the path; throws DirectoryNotFoundException when it does not exist.</summary>
        public Folder GetFolder(string FolderPath)
        {
            DirectoryInfo dir = new DirectoryInfo(FolderPath);
            if (!dir.Exists)
                throw new DirectoryNotFoundException("Path not found: " + FolderPath);
            return new Folder(dir);
        }
    }

    public class Folder
    {
        private readonly DirectoryInfo m_Dir;

        internal Folder(DirectoryInfo dir)
        {
            m_Dir = dir;
        }

        /// <summary>Bytes of all files in the folder and its sub-folders (a VARIANT in the type library).</summary>
        public object Size
        {
            get
            {
                long size = 0;
                foreach (FileInfo file in m_Dir.EnumerateFiles("*", SearchOption.AllDirectories))
                    size += file.Length;
                return size;
            }
        }
    }
}
