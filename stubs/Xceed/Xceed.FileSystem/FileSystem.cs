// Stand-in for Xceed.FileSystem (Xceed Zip for .NET): the items, events and filters that 014, 017 and 029 use.
// DiskFile and DiskFolder work on the file system; Xceed.Zip adds the zipped items.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

[assembly: InternalsVisibleTo("Xceed.Zip")]

namespace Xceed.FileSystem
{
    public static class Licenser
    {
        public static string LicenseKey { get; set; }
    }

    public abstract class FileSystemItem
    {
        public abstract string Name { get; }
        public abstract string FullName { get; }
        public virtual string HostedFullName { get { return FullName; } }
        public abstract bool Exists { get; }
        public abstract DateTime LastWriteDateTime { get; }
        public abstract DateTime LastAccessDateTime { get; }
        public abstract DateTime CreationDateTime { get; }
        public abstract FileAttributes Attributes { get; }
        public abstract void Delete();
        public override string ToString() { return FullName; }
    }

    public abstract class AbstractFile : FileSystemItem
    {
        public abstract long Size { get; }

        /// <summary>Writes the file's data to output, reporting (bytes done, bytes in all).</summary>
        internal abstract void WriteTo(Stream output, Action<long, long> progress);

        public void CopyTo(AbstractFolder destinationFolder, bool replaceExistingFiles)
        {
            CopyTo(null, null, destinationFolder, replaceExistingFiles);
        }

        /// <summary>Copies this file into the folder (a disk folder, or a folder in a zip archive). The events get
        /// ItemProgression, then ByteProgression as the data goes; a failure goes to ItemException, which rethrows it
        /// unless a handler sets the action to Skip.</summary>
        public void CopyTo(FileSystemEvents events, object userData, AbstractFolder destinationFolder, bool replaceExistingFiles)
        {
            try
            {
                if (events != null) events.RaiseItemProgression(this, userData);
                destinationFolder.CopyFileIn(this, (done, total) => { if (events != null) events.RaiseByteProgression(this, userData, done, total); }, replaceExistingFiles);
            }
            catch (Exception ex)
            {
                if (events == null || events.RaiseItemException(this, userData, ex) == ItemExceptionAction.Abort) throw;
            }
        }

        internal static void Copy(Stream input, Stream output, long total, Action<long, long> progress)
        {
            var buffer = new byte[81920];
            long done = 0;
            int n;
            progress(0, total);
            while ((n = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, n);
                done += n;
                progress(done, total);
            }
        }
    }

    public abstract class AbstractFolder : FileSystemItem
    {
        /// <summary>Writes source into this folder under its own name.</summary>
        internal abstract void CopyFileIn(AbstractFile source, Action<long, long> progress, bool replaceExistingFiles);
    }

    public class DiskFile : AbstractFile
    {
        private readonly FileInfo info;

        public DiskFile(string fullName) { info = new FileInfo(fullName); }

        private FileInfo Info { get { info.Refresh(); return info; } }
        public override string Name { get { return info.Name; } }
        public override string FullName { get { return info.FullName; } }
        public override bool Exists { get { return Info.Exists; } }
        public override long Size { get { return Info.Length; } }
        public override DateTime LastWriteDateTime { get { return Info.LastWriteTime; } }
        public override DateTime LastAccessDateTime { get { return Info.LastAccessTime; } }
        public override DateTime CreationDateTime { get { return Info.CreationTime; } }
        public override FileAttributes Attributes { get { return Info.Attributes; } }

        /// <summary>Creates the file empty.</summary>
        public void Create() { File.Create(info.FullName).Dispose(); }

        public override void Delete() { info.Delete(); }

        internal override void WriteTo(Stream output, Action<long, long> progress)
        {
            using (var input = new FileStream(info.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                Copy(input, output, input.Length, progress);
        }
    }

    public class DiskFolder : AbstractFolder
    {
        private readonly DirectoryInfo info;

        public DiskFolder(string fullName) { info = new DirectoryInfo(fullName); }

        private DirectoryInfo Info { get { info.Refresh(); return info; } }
        public override string Name { get { return info.Name; } }
        public override string FullName { get { return info.FullName; } }
        public override bool Exists { get { return Info.Exists; } }
        public override DateTime LastWriteDateTime { get { return Info.LastWriteTime; } }
        public override DateTime LastAccessDateTime { get { return Info.LastAccessTime; } }
        public override DateTime CreationDateTime { get { return Info.CreationTime; } }
        public override FileAttributes Attributes { get { return Info.Attributes; } }
        public override void Delete() { info.Delete(true); }

        internal override void CopyFileIn(AbstractFile source, Action<long, long> progress, bool replaceExistingFiles)
        {
            Directory.CreateDirectory(info.FullName);
            string target = Path.Combine(info.FullName, source.Name);
            using (var output = new FileStream(target, replaceExistingFiles ? FileMode.Create : FileMode.CreateNew, FileAccess.Write))
                source.WriteTo(output, progress);
            File.SetLastWriteTime(target, source.LastWriteDateTime);
        }
    }

    public enum ItemExceptionAction { Abort, Skip }

    public class ByteProgression
    {
        internal ByteProgression(long processed, long total) { Processed = processed; Total = total; }
        public long Processed { get; private set; }
        public long Total { get; private set; }
        public int Percent { get { return Total <= 0 ? 100 : (int)(Processed * 100 / Total); } }
    }

    public class ItemProgressionEventArgs : EventArgs
    {
        internal ItemProgressionEventArgs(FileSystemItem item, object userData) { CurrentItem = item; UserData = userData; }
        public FileSystemItem CurrentItem { get; private set; }
        public object UserData { get; private set; }
    }

    public class ByteProgressionEventArgs : EventArgs
    {
        internal ByteProgressionEventArgs(FileSystemItem item, object userData, ByteProgression bytes) { CurrentItem = item; UserData = userData; CurrentFileBytes = bytes; }
        public FileSystemItem CurrentItem { get; private set; }
        public object UserData { get; private set; }
        public ByteProgression CurrentFileBytes { get; private set; }
    }

    public class ItemExceptionEventArgs : EventArgs
    {
        internal ItemExceptionEventArgs(FileSystemItem item, object userData, Exception exception) { CurrentItem = item; UserData = userData; Exception = exception; }
        public FileSystemItem CurrentItem { get; private set; }
        public object UserData { get; private set; }
        public Exception Exception { get; private set; }
        public ItemExceptionAction Action { get; set; }
    }

    public class ScanningFolderEventArgs : EventArgs
    {
        public FileSystemItem CurrentItem { get; internal set; }
    }

    public class PathExceptionEventArgs : EventArgs
    {
        public string Path { get; internal set; }
        public Exception Exception { get; internal set; }
        public ItemExceptionAction Action { get; set; }
    }

    public delegate void ItemProgressionEventHandler(object sender, ItemProgressionEventArgs e);
    public delegate void ByteProgressionEventHandler(object sender, ByteProgressionEventArgs e);
    public delegate void ItemExceptionEventHandler(object sender, ItemExceptionEventArgs e);
    public delegate void ScanningFolderEventHandler(object sender, ScanningFolderEventArgs e);
    public delegate void PathExceptionEventHandler(object sender, PathExceptionEventArgs e);

    /// <summary>The events of a copy. ScanningFolder and PathException belong to folder scans, which no caller
    /// makes (only single files are copied), so they are never raised here.</summary>
    public class FileSystemEvents
    {
        public event ItemProgressionEventHandler ItemProgression;
        public event ByteProgressionEventHandler ByteProgression;
        public event ItemExceptionEventHandler ItemException;
#pragma warning disable CS0067
        public event ScanningFolderEventHandler ScanningFolder;
        public event PathExceptionEventHandler PathException;
#pragma warning restore CS0067

        internal void RaiseItemProgression(FileSystemItem item, object userData)
        {
            if (ItemProgression != null) ItemProgression(this, new ItemProgressionEventArgs(item, userData));
        }

        internal void RaiseByteProgression(FileSystemItem item, object userData, long done, long total)
        {
            if (ByteProgression != null) ByteProgression(this, new ByteProgressionEventArgs(item, userData, new ByteProgression(done, total)));
        }

        internal ItemExceptionAction RaiseItemException(FileSystemItem item, object userData, Exception exception)
        {
            var e = new ItemExceptionEventArgs(item, userData, exception);
            if (ItemException != null) ItemException(this, e);
            return e.Action;
        }
    }

    public enum FilterScope { Files, Folder, AllFolders }

    public enum FilterResult { Excluded, Included }

    public abstract class Filter
    {
        internal FilterScope scope;

        internal abstract bool IsMatching(FileSystemItem item);

        /// <summary>Included when the item matches at least one of the filters that apply to the scope; a file
        /// (scope Files) is tested against every filter.</summary>
        public static FilterResult IsItemMatchingOne(FileSystemItem item, FilterScope scope, Filter[] filters)
        {
            foreach (var f in filters)
                if (f != null && (scope == FilterScope.Files || f.scope == scope) && f.IsMatching(item))
                    return FilterResult.Included;
            return FilterResult.Excluded;
        }

        public static Filter[] GetFiltersFromParams(Filter[] filters)
        {
            return Array.FindAll(filters, f => f != null);
        }
    }

    /// <summary>Matches the item's name against '|'-separated masks with * and ?, ignoring case.</summary>
    public class NameFilter : Filter
    {
        private readonly Regex regex;

        public NameFilter(string mask, FilterScope scope)
        {
            this.scope = scope;
            var parts = Array.ConvertAll(mask.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries),
                m => Regex.Escape(m.Trim()).Replace(@"\*", ".*").Replace(@"\?", "."));
            regex = new Regex("^(" + string.Join("|", parts) + ")$", RegexOptions.IgnoreCase);
        }

        internal override bool IsMatching(FileSystemItem item) { return regex.IsMatch(item.Name); }
    }

    public class AttributeFilter : Filter
    {
        private readonly FileAttributes attributes;
        public AttributeFilter(FileAttributes attributes, FilterScope scope) { this.attributes = attributes; this.scope = scope; }
        internal override bool IsMatching(FileSystemItem item) { return (item.Attributes & attributes) != 0; }
    }

    /// <summary>Matches files whose size lies between the two bounds, both included.</summary>
    public class SizeFilter : Filter
    {
        private readonly long minSize, maxSize;
        public SizeFilter(long minSize, long maxSize) { this.minSize = minSize; this.maxSize = maxSize; scope = FilterScope.AllFolders; }
        internal override bool IsMatching(FileSystemItem item)
        {
            var file = item as AbstractFile;
            return file != null && file.Size >= minSize && file.Size <= maxSize;
        }
    }

    public class DateTimeFilter : Filter
    {
        public enum ApplicableDateTime { AnyOfTheDates }

        private readonly DateTime minDate, maxDate;

        public DateTimeFilter(DateTime minDate, DateTime maxDate, ApplicableDateTime applicableDateTime, FilterScope scope)
        {
            this.minDate = minDate; this.maxDate = maxDate; this.scope = scope;
        }

        internal override bool IsMatching(FileSystemItem item)
        {
            return In(item.LastWriteDateTime) || In(item.LastAccessDateTime) || In(item.CreationDateTime);
        }

        private bool In(DateTime d) { return d >= minDate && d <= maxDate; }
    }

    public class NotFilter : Filter
    {
        private readonly Filter filter;
        public NotFilter(Filter filter) { this.filter = filter; scope = filter.scope; }
        internal override bool IsMatching(FileSystemItem item) { return !filter.IsMatching(item); }
    }

    /// <summary>Groups changes to a folder or archive into one update. This stand-in writes every change as it is
    /// made, so ending the batch has nothing left to write.</summary>
    public sealed class AutoBatchUpdate : IDisposable
    {
        public AutoBatchUpdate(AbstractFolder folder) { }
        public void Dispose() { }
    }
}
