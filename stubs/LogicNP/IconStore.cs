// Part of the stand-ins for LogicNP FolderView/FileView (compiled into both): the views' image lists (built-in
// folder/file/drive images, custom icons, icons with an overlay drawn on them) and the file system as the views list it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

namespace LogicNP
{
    internal class IconStore
    {
        // the path the views give the "Computer" root, whose children are the drives
        public const string ComputerPath = "::{20D04FE0-3AEA-1069-A2D8-08002B30309D}";
        public const int Folder = 0, File = 1, Drive = 2, Computer = 3;

        readonly ImageList[] lists;
        readonly List<Image> images = new List<Image>();
        readonly List<Image> overlays = new List<Image> { null };
        readonly Dictionary<long, int> composites = new Dictionary<long, int>();

        public IconStore(params ImageList[] lists)
        {
            this.lists = lists;
            foreach (var c in new[] { Color.Khaki, Color.White, Color.Silver, Color.LightSteelBlue })
            {
                var bmp = new Bitmap(32, 32);
                using (var g = Graphics.FromImage(bmp))
                using (var b = new SolidBrush(c))
                {
                    g.FillRectangle(b, 3, 6, 26, 22);
                    g.DrawRectangle(Pens.DimGray, 3, 6, 26, 22);
                }
                Add(bmp);
            }
        }

        public int Add(Icon icon) => Add(icon.ToBitmap());

        int Add(Image image)
        {
            images.Add(image);
            foreach (var l in lists) l.Images.Add(image);
            return images.Count - 1;
        }

        public int AddOverlay(Icon icon)
        {
            overlays.Add(icon.ToBitmap());
            return overlays.Count - 1;
        }

        // index of the image showing image 'index' with overlay 'overlay' (0 = none) drawn over it
        public int Index(int index, int overlay)
        {
            if (overlay <= 0 || overlay >= overlays.Count || index < 0 || index >= images.Count) return index;
            long key = ((long)index << 32) | (uint)overlay;
            if (!composites.TryGetValue(key, out int ix))
            {
                var bmp = new Bitmap(32, 32);
                using (var g = Graphics.FromImage(bmp))
                {
                    g.DrawImage(images[index], 0, 0, 32, 32);
                    g.DrawImage(overlays[overlay], 0, 0, 32, 32);
                }
                composites[key] = ix = Add(bmp);
            }
            return ix;
        }

        public static ImageList NewList(int size) => new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(size, size) };
    }

    // the file system as the views show it: drives (root "/" and the mounts Mono reports) and sub-folders, every path
    // spelt with "\" as the real control spells it (C:\...), which opens files under MONO_IOMAP=all
    internal static class Shell
    {
        public static string[] Drives()
        {
            var drives = DriveInfo.GetDrives().Where(d =>
            {
                try { return d.IsReady && (d.DriveType == DriveType.Fixed || d.DriveType == DriveType.Removable || d.DriveType == DriveType.Network || d.DriveType == DriveType.CDRom); }
                catch { return false; }
            }).Select(d => Norm(d.Name)).ToArray();
            return drives.Length > 0 ? drives : new[] { Norm(System.IO.Path.GetPathRoot(System.IO.Path.GetTempPath())) };
        }

        public static string[] Folders(string path)
        {
            try { return Sorted(Directory.GetDirectories(path)); }
            catch (Exception) { return new string[0]; }
        }

        public static bool HasFolders(string path)
        {
            if (path == IconStore.ComputerPath) return true;
            try { return Directory.EnumerateDirectories(path).Any(); }
            catch (Exception) { return false; }
        }

        public static string[] Files(string path)
        {
            try { return Sorted(Directory.GetFiles(path)); }
            catch (Exception) { return new string[0]; }
        }

        static string[] Sorted(string[] a) => a.Select(Norm).OrderBy(Name, StringComparer.OrdinalIgnoreCase).ToArray();

        // a path as the real control spells it: single "\" separators, trailing separator dropped (not from a root: "\", "C:\")
        public static string Norm(string p)
        {
            if (string.IsNullOrEmpty(p) || p.StartsWith("::{")) return p ?? "";
            string t = System.Text.RegularExpressions.Regex.Replace(p, @"[\\/]+", "\\").TrimEnd('\\'); // Mono lists "\" as "\/etc"
            return t.Length == 0 || t.EndsWith(":") ? t + "\\" : t;
        }

        public static bool Same(string a, string b) => string.Equals(Norm(a), Norm(b), StringComparison.OrdinalIgnoreCase);

        // whether 'path' lies inside folder 'folder'
        public static bool Under(string path, string folder)
        {
            string p = Norm(path), f = Norm(folder);
            if (string.IsNullOrEmpty(f) || f.StartsWith("::{") || p.Length <= f.Length || !p.StartsWith(f, StringComparison.OrdinalIgnoreCase)) return false;
            return f[f.Length - 1] == '\\' || p[f.Length] == '\\';
        }

        public static string Name(string path)
        {
            string n = Norm(path);
            n = n.Substring(n.LastIndexOf('\\') + 1);
            return string.IsNullOrEmpty(n) ? path : n;
        }
    }
}
