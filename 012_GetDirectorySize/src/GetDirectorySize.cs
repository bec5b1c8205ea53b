/*
 * Computes a directory's size minus the size of one excluded subfolder, on a background thread.
 * StartDirectoryThread sets ThreadStatus to Running and starts a thread that runs
 * GetTempDirectorySize. That method reads folder sizes through the COM Scripting.FileSystemObject
 * and stores the result in DirSize. The excluded folder is subtracted only when it sits directly
 * inside the measured directory. ThreadStatus and DirSize are plain public members written by the
 * worker thread, so a caller reads DirSize once the status shows Completed.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace GetDirectorySize
{
    public class GetDirectorySize
    {
        /// <summary>
        /// Adds the platform separator unless the string already ends with one, so "C:\Temp" and
        /// "C:\Temp\" compare equal after this call.
        /// </summary>
        public static string AppendBS(string s)
        {
            if(!s.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                s += Path.DirectorySeparatorChar;
            }
            return s;
        }

        public string ThreadStatus
        {
            get
            {
                return this.strThreadStatus;
            }
            set
            {
                this.strThreadStatus = value;
            }
        }

        public void StartDirectoryThread(string parentDirectory, string BitDirectory)
        {
            try
            {
                // The status is set before the thread is created, so it already reads Running when
                // the worker begins.
                this.ThreadStatus = "Running";
                this.SR_TransferThread = new Thread(delegate ()
                {
                    this.GetTempDirectorySize(parentDirectory, BitDirectory);
                });
                // A background thread does not keep the process alive, so an unfinished size scan
                // ends with the application.
                this.SR_TransferThread.IsBackground = true;
                this.SR_TransferThread.Start();
            }
            catch (Exception ex)
            {
            }
        }

        public void GetTempDirectorySize(string TempDirectory, string BitDirectory)
        {
            try
            {
                long totalSize = 0L;
                long excludedSize = 0L;
                // The object is created late-bound from its ProgID, and Folder.Size counts files
                // in all subfolders, so both sizes below are recursive totals.
                Scripting.FileSystemObject fileSystemObject = (Scripting.FileSystemObject)Microsoft.VisualBasic.Interaction.CreateObject("Scripting.FileSystemObject");
                try
                {
                    Scripting.Folder folder = fileSystemObject.GetFolder(TempDirectory);
                    totalSize = (long)folder.Size;
                }
                catch (Exception ex)
                {
                    // A missing or unreadable directory yields 0, which later forces DirSize to 0.
                    totalSize = 0L;
                }
                string parentPath = "";
                try
                {
                    string[] segments = BitDirectory.Split(new char[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
                    // A single-segment BitDirectory such as "Bit" gets an empty parent, which
                    // after AppendBS matches only an empty or bare-separator TempDirectory.
                    if(segments.Length == 1)
                    {
                        parentPath = string.Empty;
                    }
                    else
                    {
                        // A rooted path keeps its root, which the split drops as an empty entry.
                        if (BitDirectory.StartsWith(Path.DirectorySeparatorChar.ToString())) parentPath = Path.DirectorySeparatorChar.ToString();
                        for (int i = 0; i < segments.Length - 1; i++)
                        {
                            parentPath = parentPath + segments[i] + Path.DirectorySeparatorChar;
                        }
                    }
                }
                catch (Exception)
                {
                    totalSize = 0L;
                    // Because totalSize is already 0 here, DirSize ends at 0 whatever the
                    // comparison below finds.
                    parentPath = BitDirectory;
                }
                // The excluded folder is subtracted only when its parent path, rebuilt from
                // BitDirectory, matches TempDirectory case-insensitively, ignoring a trailing
                // separator; so "C:\Temp\Bit" under "C:\Temp" is subtracted, while a deeper or
                // unrelated path is not.
                if (AppendBS(parentPath.ToLower()) != AppendBS(TempDirectory.ToLower()))
                {
                    excludedSize = 0L;
                }
                else
                {
                    try
                    {
                        Scripting.Folder folder2 = fileSystemObject.GetFolder(BitDirectory);
                        excludedSize = (long)folder2.Size;
                    }
                    catch (Exception)
                    {
                        excludedSize = 0L;
                    }
                }
                // Worked numbers: a total of 500 with 200 excluded gives 300, while 600 excluded
                // against 500 gives 0 instead of a negative size.
                if (totalSize == 0L)
                {
                    this.DirSize = 0L;
                }
                else if (excludedSize > totalSize)
                {
                    this.DirSize = 0L;
                }
                else
                {
                    this.DirSize = totalSize - excludedSize;
                }
                this.ThreadStatus = "Completed";
            }
            catch (Exception ex2)
            {
                // Any other failure reports a size of 0.
                this.DirSize = 0L;
            }
        }

        private Thread SR_TransferThread = null;
        public string strThreadStatus = "Ready";
        public long DirSize = 0L;
    }
}
