// The product's shared INI file class (also called IniFile in 002 and 017), written from its callers in 006, 008, 009,
// 010, 014, 017, 024-028: managed code in the Windows INI format, with the semantics of the kernel32
// GetPrivateProfileString / WritePrivateProfileString / WritePrivateProfileSection calls (029's IniReadWrite shape).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

public class INIFile
{
    public string path;

    private static readonly object oLock = new object();

    public INIFile(string INIPath)
    {
        path = INIPath;
    }

    /// <summary>Writes Key=Value in [Section]; the file and the section are made when missing. A write that fails (the file
    /// open elsewhere) is left undone without an exception, as WritePrivateProfileString returns 0.</summary>
    public void IniWriteValue(string Section, string Key, string Value)
    {
        lock (oLock)
        try
        {
            Encoding enc;
            var lines = Load(out enc);
            int start, end;
            if (!FindSection(lines, Section, out start, out end))
            {
                lines.Add("[" + Section + "]");
                start = end = lines.Count;
            }
            string entry = Key + "=" + Value;
            for (int i = start; i < end; i++)
            {
                if (KeyOf(lines[i]) != null && string.Equals(KeyOf(lines[i]), Key.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    lines[i] = KeyOf(lines[i]) + "=" + Value;
                    Save(lines, enc);
                    return;
                }
            }
            while (end > start && lines[end - 1].Trim().Length == 0) end--;
            lines.Insert(end, entry);
            Save(lines, enc);
        }
        catch (IOException)
        {
        }
    }

    /// <summary>The value of Key in [Section] (names ignore case, surrounding blanks and one pair of quotes
    /// go); sDefault when the file, the section or the key is missing.</summary>
    public string IniReadValue(string Section, string Key, string sDefault = "")
    {
        lock (oLock)
        {
            Encoding enc;
            var lines = Load(out enc);
            int start, end;
            if (FindSection(lines, Section, out start, out end))
            {
                for (int i = start; i < end; i++)
                {
                    if (string.Equals(KeyOf(lines[i]), Key.Trim(), StringComparison.OrdinalIgnoreCase))
                    {
                        string v = lines[i].Substring(lines[i].IndexOf('=') + 1).Trim();
                        if (v.Length > 1 && (v[0] == '"' || v[0] == '\'') && v[v.Length - 1] == v[0])
                            v = v.Substring(1, v.Length - 2);
                        return v;
                    }
                }
            }
            return sDefault;
        }
    }

    /// <summary>Replaces the whole of [section] with the lines in value (separated by NUL characters), as
    /// WritePrivateProfileSection does; returns 0 when the write fails.</summary>
    public int WriteSection(string section, string value)
    {
        lock (oLock)
        {
            try
            {
                Encoding enc;
                var lines = Load(out enc);
                int start, end;
                if (!FindSection(lines, section, out start, out end))
                {
                    lines.Add("[" + section + "]");
                    start = end = lines.Count;
                }
                lines.RemoveRange(start, end - start);
                lines.InsertRange(start, value.TrimEnd('\0').Split('\0'));
                Save(lines, enc);
                return 1;
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }

    /// <summary>Reads HKLM\SOFTWARE\Path (then its Wow6432Node twin) value Key; sDefault when missing.</summary>
    public string GetRegKeyValue(string Path, string Key, string sDefault)
    {
        return RBCommon.RKey.ReadSoftwareValue(Path, Key, sDefault);
    }

    private List<string> Load(out Encoding enc)
    {
        enc = new UTF8Encoding(false);
        var lines = new List<string>();
        if (string.IsNullOrEmpty(path) || (!File.Exists(path) && !File.Exists(path.Replace('\\', '/')))) return lines;   // Mono: Exists takes no \ as a separator, the reader does
        using (var sr = new StreamReader(path, enc, true))
        {
            string line;
            while ((line = sr.ReadLine()) != null) lines.Add(line);
            enc = sr.CurrentEncoding;
        }
        return lines;
    }

    private void Save(List<string> lines, Encoding enc)
    {
        File.WriteAllText(path, string.Join("\r\n", lines) + "\r\n", enc);
    }

    // start: first line after the [Section] header; end: the next header or the end of the file.
    private static bool FindSection(List<string> lines, string section, out int start, out int end)
    {
        start = end = -1;
        for (int i = 0; i < lines.Count; i++)
        {
            string t = lines[i].Trim();
            if (t.StartsWith("[") && t.EndsWith("]"))
            {
                if (start >= 0) { end = i; return true; }
                if (string.Equals(t.Substring(1, t.Length - 2).Trim(), section.Trim(), StringComparison.OrdinalIgnoreCase))
                    start = i + 1;
            }
        }
        end = lines.Count;
        return start >= 0;
    }

    private static string KeyOf(string line)
    {
        int eq = line.IndexOf('=');
        string t = line.TrimStart();
        if (eq < 0 || t.StartsWith(";") || t.StartsWith("[")) return null;
        return line.Substring(0, eq).Trim();
    }
}
