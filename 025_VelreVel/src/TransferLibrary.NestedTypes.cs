/*
 * Declares callback signatures for reporting progress, completion and errors while zipping or
 * encrypting files, and a private value type grouping the fields of one file transfer record.
 */
using System;

namespace VelreVel
{
    public partial class TransferLibrary
    {
        /// <summary>
        /// Byte counts are long, so files larger than int.MaxValue bytes report correctly.
        /// </summary>
        public delegate void ZipProgess(string filename, long bytesprocessed, long totalbytes);

        /// <summary>
        /// Passes the error as message text, not an Exception object, with modification time and
        /// file count.
        /// </summary>
        public delegate void ZipFileException(string filename, string compname, DateTime lastmoddate, string excp, long fcount);
        public delegate void ZipComplete(string filename, long bytesprocessed, long totalbytes, long fcount);
        public delegate void EncryptComplete(string filename, string storename, long totalbytes, long cbytes,
            DateTime lastmoddate, long fcount);
        public delegate void EncryptInProgess(string filename, string storename, long totalbytes);
        public delegate void EncryptError(string filename, string storename, string excpmessage, DateTime lastmoddate);

        /// <summary>
        /// As a struct, each assignment copies the record, so changing a copy's field leaves the
        /// original unchanged.
        /// </summary>
        private struct FtpTransfer
        {
            public int dtID;
            public long CatID;
            public bool Split;
            public string LocalPath;
            public string RemoteFileName;
            public long LocalFileSize;
            public string SubFolder, StoreName;
            public int ID;
            public long OrigSize, PrepSize;
            public string Filename, BBOrigName;
            public long BBCatID;
            public string OneDriveDownloadFileID;
            public string ProcessStage;
            public string Extension;
            public string BasePatchName;
            public int PatchCount, PatchStatus;
            public string LastBaseName;
            public string Plugin;
            public long LPathID;
            public int SetNameID;
        }
    }
}
