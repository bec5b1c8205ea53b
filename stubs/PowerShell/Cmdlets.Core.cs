// Stands in for the PowerShell core cmdlets that the product's scripts use: Join-Path, Copy-Item, Get-ChildItem,
// Sort-Object (sort) and Select-Object (select). They work on the local file system.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management.Automation
{
    internal static partial class Cmdlets
    {
        private static void RegisterCore()
        {
            Add("Join-Path", "Path ChildPath|", c =>
                c.Output.Add(c.Need("Path").ToString().TrimEnd('\\', '/') + "\\" + c.Need("ChildPath").ToString().TrimStart('\\', '/')));

            Add("Copy-Item", "Path Destination|Recurse! Force!", c =>
            {
                string src = c.Need("Path").ToString(), dst = c.Str("Destination");
                if (Directory.Exists(src))
                {
                    // a folder copied onto an existing folder goes inside it, else it becomes the destination
                    if (Directory.Exists(dst)) dst = Path.Combine(dst, Path.GetFileName(src.TrimEnd('\\', '/')));
                    if (c.Has("Recurse")) CopyFolder(src, dst); else Directory.CreateDirectory(dst);
                }
                else if (File.Exists(src))
                    File.Copy(src, Directory.Exists(dst) ? Path.Combine(dst, Path.GetFileName(src)) : dst, true);
                else
                    c.WriteError("Cannot find path '" + src + "' because it does not exist.");
            });

            Add("Get-ChildItem", "Path|Recurse! Include", c =>
            {
                string path = c.Str("Path") ?? Directory.GetCurrentDirectory();
                if (!Directory.Exists(path)) { c.WriteError("Cannot find path '" + path + "' because it does not exist."); return; }
                // The Include pattern is always applied to the listed names, while PowerShell's
                // -Include only takes effect with -Recurse or a path ending in a wildcard.
                c.Output.AddRange(new DirectoryInfo(path).GetFileSystemInfos(c.Str("Include") ?? "*", c.Has("Recurse") ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly));
            }, "dir", "ls");

            Add("Sort-Object", "Property|", c =>
            {
                // the key of each object is its first property whose name matches the (wildcard) name given
                Regex name = Wildcard(c.Str("Property") ?? "*");
                // With no -Property this keys each object by its first member, while PowerShell's
                // Sort-Object then sorts by the type's default sort properties or by the objects
                // themselves.
                Func<object, object> key = o => Engine.Member(o, (o as PSObject ?? new PSObject(o)).MemberNames.FirstOrDefault(n => name.IsMatch(n)) ?? "");
                c.Output.AddRange(c.Input.OrderBy(key, Comparer<object>.Create((a, b) =>
                    a is IComparable && a.GetType() == (b == null ? null : b.GetType()) ? ((IComparable)a).CompareTo(b) : string.Compare(Convert.ToString(a), Convert.ToString(b), StringComparison.CurrentCultureIgnoreCase))));
            }, "sort");

            Add("Select-Object", "|First", c => c.Output.AddRange(c.Input.Take(Convert.ToInt32(c.Need("First")))), "select");
        }

        internal static Regex Wildcard(string pattern)
        {
            return new Regex("^" + Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".") + "$", RegexOptions.IgnoreCase);
        }

        internal static void CopyFolder(string src, string dst)
        {
            Directory.CreateDirectory(dst);
            foreach (string f in Directory.GetFiles(src)) File.Copy(f, Path.Combine(dst, Path.GetFileName(f)), true);
            foreach (string d in Directory.GetDirectories(src)) CopyFolder(d, Path.Combine(dst, Path.GetFileName(d)));
        }
    }
}
