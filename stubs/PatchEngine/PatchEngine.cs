// Stand-in for the native binary patch engine: PWCE2G.DLL (class PWCE2G, builds a patch from an original and a
// modified file) and PWCE2A.DLL (class PWCE2A, applies it), with the entry points 014, 017 and 029 declare.
// The patch is this stand-in's own format: "PWCP", the MD5 of the original and of the modified file, then COPY
// (offset, length in the original) and ADD (literal bytes) records found with a rolling hash over the original's blocks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;

public static class PWCE2G
{
    /// <summary>Running status once the work is over (the callers wait for 65535 or more).</summary>
    internal const long Done = 65535;

    private static long status = Done;
    private static bool threadMode;
    private static ThreadPriority priority = ThreadPriority.Normal;

    public static void PwgEnableThreadMode(long bEnable) { threadMode = bEnable != 0; }

    /// <summary>Priority of the generating thread (-15 idle ... 15 time-critical); returns the previous one.</summary>
    public static long PwgSetThreadPriority(long nPriority)
    {
        long previous = FromPriority(priority);
        priority = ToPriority(nPriority);
        return previous;
    }

    /// <summary>Writes to pszPatchFilePath the patch that turns pszOriginalFilePath ("" for none) into
    /// pszModifiedFilePath. Returns 1 on success, 0 on failure; in thread mode it returns 1 at once and the work goes
    /// on in a thread, and PwgGetRunningStatus tells its progress.</summary>
    public static long PwgGeneratePatch(string pszOriginalFilePath, string pszModifiedFilePath, string pszPatchFilePath)
    {
        Interlocked.Exchange(ref status, 0);
        if (!threadMode) return Generate(pszOriginalFilePath, pszModifiedFilePath, pszPatchFilePath) ? 1 : 0;
        var t = new Thread(() => Generate(pszOriginalFilePath, pszModifiedFilePath, pszPatchFilePath)) { IsBackground = true, Priority = priority };
        t.Start();
        return 1;
    }

    /// <summary>Progress of the last generation from 0 to 65535 (65535: finished, whether or not it succeeded).</summary>
    public static long PwgGetRunningStatus() { return Interlocked.Read(ref status); }

    private static bool Generate(string original, string modified, string patch)
    {
        try
        {
            byte[] oldData = string.IsNullOrEmpty(original) ? new byte[0] : File.ReadAllBytes(original);
            byte[] newData = File.ReadAllBytes(modified);
            using (var md5 = MD5.Create())
            using (var w = new BinaryWriter(File.Create(patch)))
            {
                w.Write(PatchFormat.Magic);
                w.Write(md5.ComputeHash(oldData));
                w.Write(md5.ComputeHash(newData));
                w.Write((long)newData.Length);
                PatchFormat.Diff(oldData, newData, w, done => Interlocked.Exchange(ref status, newData.Length == 0 ? 0 : done * (Done - 1) / newData.Length));
            }
            return true;
        }
        catch (Exception)
        {
            try { if (File.Exists(patch)) File.Delete(patch); } catch (Exception) { }
            return false;
        }
        finally
        {
            Interlocked.Exchange(ref status, Done);
        }
    }

    internal static ThreadPriority ToPriority(long n)
    {
        return n <= -15 ? ThreadPriority.Lowest : n < 0 ? ThreadPriority.BelowNormal : n == 0 ? ThreadPriority.Normal : n < 15 ? ThreadPriority.AboveNormal : ThreadPriority.Highest;
    }

    internal static long FromPriority(ThreadPriority p)
    {
        return p == ThreadPriority.Lowest ? -15 : p == ThreadPriority.BelowNormal ? -1 : p == ThreadPriority.Normal ? 0 : p == ThreadPriority.AboveNormal ? 1 : 15;
    }
}

public static class PWCE2A
{
    private static long status = PWCE2G.Done;
    private static bool threadMode;
    private static ThreadPriority priority = ThreadPriority.Normal;

    public static void PwaEnableThreadMode(long bEnable) { threadMode = bEnable != 0; }

    public static long PwaSetThreadPriority(long nPriority)
    {
        long previous = PWCE2G.FromPriority(priority);
        priority = PWCE2G.ToPriority(nPriority);
        return previous;
    }

    /// <summary>Rebuilds pszOutputFilePath from the patch and the original ("" when the patch holds the whole file).
    /// Returns 0 on success, else 2 (no patch file, or it is not a patch), 3 (original missing or not the one the patch
    /// was made from), 5 (output not written or not the expected file). In thread mode it returns 0 at once.</summary>
    public static long PwaApplyPatch(string pszPatchFilePath, string pszOriginalFilePath, string pszOutputFilePath)
    {
        Interlocked.Exchange(ref status, 0);
        if (!threadMode) return Apply(pszPatchFilePath, pszOriginalFilePath, pszOutputFilePath);
        var t = new Thread(() => Apply(pszPatchFilePath, pszOriginalFilePath, pszOutputFilePath)) { IsBackground = true, Priority = priority };
        t.Start();
        return 0;
    }

    /// <summary>65535 once the last apply succeeded, minus its error code when it failed, below 65535 while it runs.</summary>
    public static long PwaGetRunningStatus() { return Interlocked.Read(ref status); }

    private static long Apply(string patch, string original, string output)
    {
        long code = 2;
        try
        {
            if (!File.Exists(patch)) return code;
            using (var md5 = MD5.Create())
            using (var r = new BinaryReader(File.OpenRead(patch)))
            {
                if (!r.ReadBytes(4).SequenceEqual(PatchFormat.Magic)) return code;
                byte[] oldHash = r.ReadBytes(16), newHash = r.ReadBytes(16);
                long length = r.ReadInt64();
                code = 3;
                byte[] oldData = string.IsNullOrEmpty(original) ? new byte[0] : File.ReadAllBytes(original);
                if (!md5.ComputeHash(oldData).SequenceEqual(oldHash)) return code;
                code = 5;
                using (var w = File.Create(output))
                    PatchFormat.Patch(oldData, r, w, done => Interlocked.Exchange(ref status, length == 0 ? 0 : done * (PWCE2G.Done - 1) / length));
                using (var f = File.OpenRead(output))
                    if (!md5.ComputeHash(f).SequenceEqual(newHash)) return code;
                code = 0;
                return code;
            }
        }
        catch (Exception)
        {
            return code;
        }
        finally
        {
            Interlocked.Exchange(ref status, code == 0 ? PWCE2G.Done : -code);
        }
    }
}

internal static class PatchFormat
{
    internal static readonly byte[] Magic = { (byte)'P', (byte)'W', (byte)'C', (byte)'P' };
    private const byte Copy = 1, Add = 2, End = 0;

    /// <summary>rsync's weak checksum of data[start, start + n).</summary>
    private static uint Sum(byte[] data, int start, int n, out uint a, out uint b)
    {
        a = 0; b = 0;
        for (int i = 0; i < n; i++) { a += data[start + i]; b += (uint)(n - i) * data[start + i]; }
        return (a & 0xffff) | (b << 16);
    }

    /// <summary>Indexes the original's blocks by weak checksum, walks the modified data with a rolling checksum, and
    /// writes COPY for each verified match (grown forward byte by byte) and ADD for the bytes between.</summary>
    internal static void Diff(byte[] oldData, byte[] newData, BinaryWriter w, Action<long> progress)
    {
        int block = Math.Max(16, oldData.Length >> 20);
        var index = new Dictionary<uint, int>();
        uint a = 0, b = 0;
        for (int off = 0; off + block <= oldData.Length; off += block)
        {
            uint h = Sum(oldData, off, block, out a, out b);
            if (!index.ContainsKey(h)) index[h] = off;
        }
        int pos = 0, literal = 0;
        bool rolling = false;
        while (pos + block <= newData.Length)
        {
            if (!rolling) { Sum(newData, pos, block, out a, out b); rolling = true; }
            int off;
            if (index.TryGetValue((a & 0xffff) | (b << 16), out off) && Same(oldData, off, newData, pos, block))
            {
                int len = block;
                while (off + len < oldData.Length && pos + len < newData.Length && oldData[off + len] == newData[pos + len]) len++;
                WriteAdd(w, newData, literal, pos - literal);
                w.Write(Copy); w.Write((long)off); w.Write((long)len);
                pos += len; literal = pos; rolling = false;
                progress(pos);
                continue;
            }
            if (pos + block < newData.Length)
            {
                // roll the window one byte on
                byte outByte = newData[pos], inByte = newData[pos + block];
                a = a - outByte + inByte;
                b = b - (uint)block * outByte + a;
            }
            pos++;
            if ((pos & 0xfffff) == 0) progress(pos);
        }
        WriteAdd(w, newData, literal, newData.Length - literal);
        w.Write(End);
        progress(newData.Length);
    }

    private static bool Same(byte[] x, int xi, byte[] y, int yi, int n)
    {
        for (int i = 0; i < n; i++) if (x[xi + i] != y[yi + i]) return false;
        return true;
    }

    private static void WriteAdd(BinaryWriter w, byte[] data, int start, int n)
    {
        if (n == 0) return;
        w.Write(Add); w.Write(n); w.Write(data, start, n);
    }

    internal static void Patch(byte[] oldData, BinaryReader r, Stream output, Action<long> progress)
    {
        long done = 0;
        for (byte op = r.ReadByte(); op != End; op = r.ReadByte())
        {
            if (op == Copy)
            {
                long off = r.ReadInt64(), len = r.ReadInt64();
                output.Write(oldData, checked((int)off), checked((int)len));
                done += len;
            }
            else
            {
                int n = r.ReadInt32();
                output.Write(r.ReadBytes(n), 0, n);
                done += n;
            }
            progress(done);
        }
    }
}
