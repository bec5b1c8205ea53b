// The product's own compressor/encryptor rbCompress.xzip (missing from the first commit), written from its callers in
// 029 (ScanEngine.CompressFiles.cs CompressFiles_New and the ScanEngine callbacks) and 014 (the static status fields).
// A store file is a zip (deflate, the caller's level; the entry keeps the source path without its root unless
// PreservePath is off; the archive comment is Comment). EncryptMethod 9 puts WinZip AES-256 on the zip with
// CompPassword; 0/2 DES, 3 Triple-DES, 4 Blowfish, 5/6/7 AES-128/192/256 encrypt the whole zip with the hex key
// StrHexKey through RBCommon's cCryptoSys (method less 2; 0 is the DES of 2); 1 and 10 leave it unencrypted.
// Restore reads it back the other way round: cCryptoSys decrypt with the same method and key, then unzip
// (with the password for 9). A split item is written as a split zip in SplitTemp (DotNetZip segments).
// With a cloud transfer on (S3/Wasabi, Google Drive, Dropbox) each store file is uploaded through velreVelPlugins,
// as ScanEngine's Copy_No_Enc_Comp_Files does for the files it copies.
using System;
using System.Diagnostics;
using System.IO;
using Ionic.Zip;
using RBSysLibNet82;
using velreVelPlugins;

namespace rbCompress
{
    public class xzip
    {
        public delegate void ZipProgess(string fname, long processedbytes, long totalbytes);
        public delegate void ZipFileException(string fname, string compname, DateTime moddate, string ExcepMessage, long fcount);
        public delegate void ZipComplete(string fname, long processedbytes, long totalbytes, long fcount, string logfilename);
        public delegate void EncryptInProgess(string filename, string storename, long size);
        public delegate void EncryptError(string filename, string storename, string excpmessage, DateTime moddate, bool bsplit = false, bool bretry = false);
        public delegate void EncryptComplete(string filename, string storename, long size, long cbytes, DateTime moddate, long fcount, string googledrivefileid, string onedrivefileid, string logfilename, string sOneDriveDownloadFileID, string sOneDriveDownloadFile);

        public event ZipProgess zipprogressevent;
        public event ZipFileException zipfileexception;
        public event ZipComplete zipfinished;
        public event EncryptInProgess encProgress;
        public event EncryptError encError;
        public event EncryptComplete encComplete;

        /// <summary>Split chunk size (bytes): the 1 GiB ScanEngine's BCCompress falls back to.</summary>
        private const int SplitChunkSize = 1073741824;

        // Shared by every instance (set on the type by ScanEngine and read by 014's progress form).
        public static long catid;
        public static bool bSplit;
        public static bool Zipcomplete;
        public static long Lngsplitbytes;
        public static string SplitProgress = "";
        public static string BackupStatus = "";
        public static bool ISVHD;
        public static string ApplicationPath = "";
        public static string Culture = "";
        public static bool LoadCustomLan;
        public static int Nstorenamechars;
        public static string TempDBConnectionString = "";
        public static string MainDBConnectionString = "";
        public static int DBType;
        public static bool IsSQLTempDataBase;
        public static string SqlTempTableName = "";
        public static bool IsDropboxTransfer, IsWasabiTransfer, IsS3Transfer, IsGoogleDriveTransfer, IsOneDriveTransfer;
        public static string Dropbox_AccessKey, Dropbox_SecretKey, Dropbox_RedirectUri, Dropbox_RefreshToken, Dropbox_AccessToken;
        public static int Dropbox_RetryCount, Dropbox_ChunkSize;
        public static string rbAWSAccessKey, rbAWSSecretKey, rbAWSRegionEndpoint, rbAWSBucketName;
        public static string FtpUsernName, GoogleDriveJasonName, GoogleDriveRootFolderID;

        public string Source = "";
        public string Destination = "";
        public string SplitTemp = "";
        public string Comment = "";
        public string CompPassword = "";
        public string StrHexKey = "";
        public int EncryptMethod;
        public int intCompressionLevel;
        public long EncryptBytes;
        public bool PreservePath = true;
        public long FileCount;
        public string SubFolder = "";
        public string TempPath = "";
        public string TempPathLocation = "";
        public string TempPathLocation_C2D = "";
        public string LocalPath = "";
        public string CloudPath = "";
        public bool IsC2DTrans, IsLocalTrans, IsCloudTrans, IsServerTrans;
        public bool IsMultiProcessor, IsOneLocation, IsDrateRel, IsDifferential, IsPluginBackup, IsOnlyEncryption;
        public string OneDriveDownloadFileID = "";
        public string OneDriveDownloadFile = "";
        public string BackupLog = "", SessionLog = "", ClientLogPath = "", ClientVersion = "", NPLog = "";
        public int LogLevel;
        public double LogSize;
        public long LPathId;
        public string LPathName = "";
        public string ProcessStage = "";
        public string BBOrigName = "";
        public string FilenameForLog = "";
        public Stopwatch swCompDB = new Stopwatch();

        /// <summary>Compresses (and encrypts) Source into the store file Destination, copies it to the transfer
        /// targets and raises the events. False when the work failed and may be retried.</summary>
        public bool ProcessZip()
        {
            if (BackupStatus == "Cancel") return false;
            string logName = string.IsNullOrEmpty(FilenameForLog) ? Source : FilenameForLog;
            DateTime moddate = DateTime.MinValue;
            string src = Local(Source), dest = Local(Destination);
            if (!File.Exists(src))
            {
                zipfileexception?.Invoke(Source, Destination, moddate, "The file " + Source + " does not exist.", FileCount);
                return true;
            }
            moddate = File.GetLastWriteTime(src);
            long size = new FileInfo(src).Length;
            string dir = Path.GetDirectoryName(dest);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            try
            {
                Zip(src, dest);
            }
            catch (Exception ex)
            {
                zipfileexception?.Invoke(Source, Destination, moddate, ex.Message, FileCount);
                return true;
            }
            zipfinished?.Invoke(Source, size, size, FileCount, logName);

            short hCrypSys = CipherOf(EncryptMethod);
            string[] parts = Parts(dest);
            long cbytes = 0;
            string googleDriveFileId = "";
            try
            {
                foreach (string part in parts)
                {
                    string store = Store(part);
                    if (hCrypSys >= 0)
                    {
                        encProgress?.Invoke(Source, Destination, size);
                        string plain = part + ".tmp", output = store, key = StrHexKey;
                        bool fileOut = true, encrypt = true;
                        File.Delete(plain);
                        File.Move(part, plain);
                        bool ok = new cCryptoSys().EncryptFile(ref hCrypSys, ref plain, ref output, ref fileOut, ref key, ref encrypt);
                        File.Delete(plain);
                        if (!ok) throw new InvalidOperationException("Encryption failed for " + Source);
                    }
                    else if (store != part) { File.Delete(store); File.Move(part, store); }
                    cbytes += new FileInfo(store).Length;
                    CopyToTargets(store);
                    googleDriveFileId = UploadToCloud(store);
                }
            }
            catch (Exception ex)
            {
                foreach (string part in parts) try { File.Delete(part); File.Delete(Store(part)); } catch (Exception) { }
                encError?.Invoke(Source, Destination, ex.Message, moddate, bSplit, false);
                return true;
            }
            encComplete?.Invoke(Source, Destination, size, cbytes, moddate, FileCount, googleDriveFileId, "", logName, OneDriveDownloadFileID, OneDriveDownloadFile);
            return true;
        }

        /// <summary>Where a finished store file goes: for a server transfer the transfer cache TempPathLocation\Cache\SubFolder
        /// (where 014/028 send it from, as ScanEngine's getDestinationPath puts it); else the Destination ScanEngine gave.
        /// Method 10 and split items already have their place in Destination.</summary>
        private string Store(string part)
        {
            if (!IsServerTrans || bSplit || EncryptMethod == 10) return part;
            string dir = Path.Combine(Local(TempPathLocation), "Cache", SubFolder);
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, Path.GetFileName(part));
        }

        /// <summary>The cCryptoSys cipher number of a product method (method less 2, 0 as 2), -1 for none.</summary>
        private static short CipherOf(int method)
        {
            if (method == 0) return 0;
            if (method >= 2 && method <= 7) return (short)(method - 2);
            return -1;
        }

        private void Zip(string src, string dest)
        {
            if (File.Exists(dest)) File.Delete(dest);
            using (var zip = new ZipFile())
            {
                zip.Comment = Comment ?? "";
                zip.UseZip64WhenSaving = Zip64Option.AsNecessary;
                zip.CompressionLevel = intCompressionLevel <= 0 ? Ionic.Zlib.CompressionLevel.None
                    : (Ionic.Zlib.CompressionLevel)Math.Min(intCompressionLevel, 9);
                if (EncryptMethod == 9)
                {
                    zip.Password = CompPassword;
                    zip.Encryption = EncryptionAlgorithm.WinZipAes256;
                }
                if (bSplit) zip.MaxOutputSegmentSize = SplitChunkSize;
                zip.SaveProgress += (s, e) =>
                {
                    if (e.EventType == ZipProgressEventType.Saving_EntryBytesRead)
                        zipprogressevent?.Invoke(Source, e.BytesTransferred, e.TotalBytesToTransfer);
                };
                string entryDir = "";
                if (PreservePath)
                {
                    string full = Path.GetFullPath(src);
                    entryDir = Path.GetDirectoryName(full).Substring(Path.GetPathRoot(full).Length);
                }
                FileStream fs;
                // a file another program holds gets the message ScanEngine's ZipFileException sends to the VSS pass
                try { fs = new FileStream(src, FileMode.Open, FileAccess.Read, FileShare.ReadWrite); }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    throw new IOException("The file " + src + " could not be opened for reading. " + ex.Message, ex);
                }
                using (fs)
                {
                    zip.AddEntry(Path.Combine(entryDir, Path.GetFileName(src)).Replace('\\', '/'), fs);
                    zip.Save(dest);
                }
            }
        }

        /// <summary>The files the store is made of: Destination, and for a split item the .zNN segments beside it.</summary>
        private string[] Parts(string dest)
        {
            if (!bSplit) return new[] { dest };
            string dir = Path.GetDirectoryName(dest), stem = Path.GetFileNameWithoutExtension(dest);
            var parts = new System.Collections.Generic.List<string>();
            for (int i = 1; File.Exists(Path.Combine(dir, stem + ".z" + i.ToString("00"))); i++)
                parts.Add(Path.Combine(dir, stem + ".z" + i.ToString("00")));
            parts.Add(dest);
            SplitProgress = parts.Count > 1 ? "Split " + parts.Count + " chunks" : "";
            return parts.ToArray();
        }

        /// <summary>Uploads the store file to the cloud targets that are on; the Google Drive file ID ("" without one).
        /// A failed upload throws, so the item ends in encError.</summary>
        private string UploadToCloud(string file)
        {
            if (!(IsS3Transfer || IsGoogleDriveTransfer || IsDropboxTransfer)) return "";
            string storeName = Path.GetFileName(file), googleDriveFileId = "";
            velreVelPlugin.ClientVersion = ClientVersion;
            velreVelPlugin.BackupLog = BackupLog;
            velreVelPlugin.SessionLog = SessionLog;
            velreVelPlugin.LogLevel = LogLevel;
            velreVelPlugin.LogSize = LogSize;
            if (IsS3Transfer)
            {
                velreVelPlugin.rbAWSAccessKey = rbAWSAccessKey;
                velreVelPlugin.rbAWSSecretKey = rbAWSSecretKey;
                velreVelPlugin.rbAWSRegionEndpoint = rbAWSRegionEndpoint;
                velreVelPlugin.rbAWSBucketName = rbAWSBucketName;
                velreVelPlugin.FtpUsernName = FtpUsernName;
                if (!new velreVelPlugin().TransferUtilityUploadFileToAwsS3(storeName, file, SubFolder, Source))
                    throw new IOException("Upload to S3 failed for " + storeName);
            }
            if (IsGoogleDriveTransfer)
            {
                velreVelPlugin.GoogleDriveJasonName = GoogleDriveJasonName;
                var plugin = new velreVelPlugin();
                string parent = plugin.GoogleDriveCheckFileOrFolderExists(SubFolder, true, GoogleDriveRootFolderID);
                if (string.IsNullOrEmpty(parent)) parent = plugin.GoogleDriveCreateFolder(SubFolder, GoogleDriveRootFolderID);
                googleDriveFileId = plugin.UploadFileToGoogleDrive(parent, storeName, file, Source);
                if (string.IsNullOrEmpty(googleDriveFileId)) throw new IOException("Upload to Google Drive failed for " + storeName);
            }
            if (IsDropboxTransfer)
            {
                velreVelPlugin.Dropbox_AccessKey = Dropbox_AccessKey;
                velreVelPlugin.Dropbox_SecretKey = Dropbox_SecretKey;
                velreVelPlugin.Dropbox_RedirectUri = Dropbox_RedirectUri;
                velreVelPlugin.Dropbox_RefreshToken = Dropbox_RefreshToken;
                velreVelPlugin.Dropbox_AccessToken = Dropbox_AccessToken;
                velreVelPlugin.Dropbox_RetryCount = Dropbox_RetryCount;
                velreVelPlugin.Dropbox_ChunkSize = Dropbox_ChunkSize;
                if (!new velreVelPlugin().UploadFileToDropboxAsync(SubFolder, file, Source).Result)
                    throw new IOException("Upload to Dropbox failed for " + storeName);
            }
            return googleDriveFileId;
        }

        /// <summary>A path as the callers build it (Windows separators) on this system.</summary>
        private static string Local(string p)
        {
            return Path.DirectorySeparatorChar == '\\' ? p : p.Replace('\\', Path.DirectorySeparatorChar);
        }

        private void CopyToTargets(string file)
        {
            foreach (var target in new[] { IsC2DTrans ? TempPathLocation_C2D : null, IsLocalTrans ? LocalPath : null, IsCloudTrans ? CloudPath : null })
            {
                if (string.IsNullOrEmpty(target)) continue;
                string t = Local(target);
                string copy = Path.Combine(t, Path.GetFileName(file));
                if (string.Equals(Path.GetFullPath(copy), Path.GetFullPath(file), StringComparison.OrdinalIgnoreCase)) continue;
                Directory.CreateDirectory(t);
                File.Copy(file, copy, true);
            }
        }
    }
}
