// Stand-in for the XceedZip ActiveX control (type library XceedZipLib), the members that 014 calls: Zip() gathers
// the files that FilesToProcess names under BasePath and writes them to ZipFilename through DotNetZip (Ionic.Zip).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Ionic.Zip;

namespace XceedZipLib
{
    /// <summary>Result codes. 014 names success three ways (xerSuccess, xerNoError, xcdNoError): all are 0.</summary>
    public enum xcdError
    {
        xerSuccess = 0,
        xerNoError = 0,
        xcdNoError = 0,
        xerNothingToDo = 526,
        xerWriteZipFile = 505
    }

    public enum xcdValueType { xvtError }

    public enum xcdCompressionLevel { xclMedium = 6 }

    public enum xcdSfxExistingFileBehavior { xseOverwrite }

    public class XceedZip
    {
        private string license;
        private Exception lastError;

        public XceedZip()
        {
            PreservePaths = true;
            CompressionLevel = xcdCompressionLevel.xclMedium;
            FilesToProcess = "";
            FilesToExclude = "";
            BasePath = "";
        }

        /// <summary>Keeps the licence key as given; the stand-in checks none.</summary>
        public void License(string sLicense) { license = sLicense; }

        public string ZipFilename { get; set; }
        public string BasePath { get; set; }
        /// <summary>File specs, one a line (or '|'-separated): a file, a folder, or a mask such as "*" or "C:\Data\*.mdf".
        /// A relative spec is taken under BasePath.</summary>
        public string FilesToProcess { get; set; }
        public string FilesToExclude { get; set; }
        public bool ProcessSubfolders { get; set; }
        /// <summary>Entries keep their path below BasePath (or their full path without the root); otherwise the name only.</summary>
        public bool PreservePaths { get; set; }
        public xcdCompressionLevel CompressionLevel { get; set; }
        public string EncryptionPassword { get; set; }
        public string TempFolder { get; set; }
        public bool UseTempFile { get; set; }
        public bool BackgroundProcessing { get; set; }
        public bool ZipOpenedFiles { get; set; }
        public xcdSfxExistingFileBehavior SfxExistingFileBehavior { get; set; }

        /// <summary>The self-extractor's messages and buttons; no self-extractor is made, so there is nothing to clear.</summary>
        public void SfxClearMessages() { }
        public void SfxClearButtons() { }

        public void AddFilesToProcess(string sFileMask)
        {
            FilesToProcess = string.IsNullOrEmpty(FilesToProcess) ? sFileMask : FilesToProcess + "\r\n" + sFileMask;
        }

        private static string[] Specs(string list)
        {
            return (list ?? "").Split(new[] { '\r', '\n', '|' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();
        }

        private static Regex Mask(string mask)
        {
            return new Regex("^" + Regex.Escape(mask).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase);
        }

        /// <summary>Adds the gathered files to ZipFilename (made or updated). xerNothingToDo when no file matches.</summary>
        public xcdError Zip()
        {
            try
            {
                string zipPath = Path.GetFullPath(ZipFilename);
                var option = ProcessSubfolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
                var files = new List<string>();
                foreach (string spec in Specs(FilesToProcess))
                {
                    string full = Path.IsPathRooted(spec) || BasePath == "" ? spec : Path.Combine(BasePath, spec);
                    if (Directory.Exists(full)) files.AddRange(Directory.GetFiles(full, "*", option));
                    else if (File.Exists(full)) files.Add(full);
                    else if (Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(full))))
                        files.AddRange(Directory.GetFiles(Path.GetDirectoryName(Path.GetFullPath(full)), Path.GetFileName(full), option));
                }
                var excludes = Specs(FilesToExclude).Select(Mask).ToArray();
                files = files.Select(Path.GetFullPath).Distinct()
                    .Where(f => f != zipPath && !excludes.Any(x => x.IsMatch(Path.GetFileName(f)))).ToList();
                if (files.Count == 0) { lastError = null; return xcdError.xerNothingToDo; }

                string basePath = BasePath == "" ? null : Path.GetFullPath(BasePath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                using (var zip = File.Exists(zipPath) && new FileInfo(zipPath).Length > 0 ? ZipFile.Read(zipPath) : new ZipFile())
                {
                    zip.AlternateEncoding = Encoding.UTF8;
                    zip.AlternateEncodingUsage = ZipOption.AsNecessary;
                    zip.UseZip64WhenSaving = Zip64Option.AsNecessary;
                    zip.CompressionLevel = (Ionic.Zlib.CompressionLevel)(int)CompressionLevel;
                    if (!string.IsNullOrEmpty(EncryptionPassword)) { zip.Password = EncryptionPassword; zip.Encryption = EncryptionAlgorithm.PkzipWeak; }
                    if (!string.IsNullOrEmpty(TempFolder) && Directory.Exists(TempFolder)) zip.TempFileFolder = TempFolder;
                    foreach (string f in files)
                    {
                        string dir = "";
                        if (PreservePaths)
                            dir = Path.GetDirectoryName(basePath != null && f.StartsWith(basePath) ? f.Substring(basePath.Length) : f.Substring(Path.GetPathRoot(f).Length));
                        zip.UpdateFile(f, dir);
                    }
                    zip.Save(zipPath);
                }
                lastError = null;
                return xcdError.xerSuccess;
            }
            catch (Exception ex)
            {
                lastError = ex;
                return xcdError.xerWriteZipFile;
            }
        }

        public string GetErrorDescription(xcdValueType xType, int lValue)
        {
            switch ((xcdError)lValue)
            {
                case xcdError.xerSuccess: return "Success.";
                case xcdError.xerNothingToDo: return "No file matched the files to process.";
                default: return "The zip file could not be written." + (lastError != null ? " " + lastError.Message : "");
            }
        }
    }
}
