/*
 * Declares the shapes shared with unmanaged COM code: a sequentially laid-out record of per-file
 * compression and encryption data, and two IDispatch interfaces. The interfaces' void methods
 * carry scan, compression and encryption progress, errors and completion. Late-bound callers reach
 * each method by its DispId number, so those numbers and the GUIDs are the contract. The struct's
 * field order and marshalling types fix its native layout.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ScanLibrary
{
    /// <summary>
    /// Fields are laid out in declaration order, so reordering, adding or removing one shifts the
    /// native offset of every later field. Each string crosses as a separately allocated BSTR
    /// pointer, not as an inline buffer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct StructCompressEncrypt
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string OriginalName;
        [MarshalAs(UnmanagedType.BStr)]
        public string ProcessStage;
        /// <summary>
        /// UnmanagedType.Bool marshals as a 4-byte Win32 BOOL, not a 1-byte value, and this width
        /// sets the offsets of the fields that follow.
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        public bool IsOnlyEncryption;
        [MarshalAs(UnmanagedType.BStr)]
        public string BBOrigName;
        [MarshalAs(UnmanagedType.BStr)]
        public string FilenameForLog;
        [MarshalAs(UnmanagedType.Bool)]
        public bool Split;
        [MarshalAs(UnmanagedType.I8)]
        public Int64 CatID;
        [MarshalAs(UnmanagedType.BStr)]
        public string EncryptedName;
        [MarshalAs(UnmanagedType.BStr)]
        public string CompressedName;
        [MarshalAs(UnmanagedType.I8)]
        public Int64 OriginalSize;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 BackupStatus;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 EncryptMethod;
        [MarshalAs(UnmanagedType.I8)]
        public Int64 FileCount;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 PatchType;
        [MarshalAs(UnmanagedType.Bool)]
        public bool CompressComplete;
        [MarshalAs(UnmanagedType.BStr)]
        public string SubFolder;
        [MarshalAs(UnmanagedType.R8)]
        public Double LongPathID;
        [MarshalAs(UnmanagedType.BStr)]
        public string LongPathName;
        [MarshalAs(UnmanagedType.BStr)]
        public string PluginName;
        [MarshalAs(UnmanagedType.BStr)]
        public string OneDriveDownloadFileID;
        [MarshalAs(UnmanagedType.BStr)]
        public string OneDriveDownloadFile;
    };

    /// <summary>
    /// Bound late through IDispatch, so a client invokes members by DispId. Changing a DispId or
    /// the GUID breaks existing callers even if the method names stay the same.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("50DA4043-45E5-4fed-98F4-182A38609C59")]
    public interface IScanEngine
    {
        /// <summary>
        /// Dates and the file size arrive as strings, so any parsing is left to the implementer.
        /// </summary>
        [DispId(1)]
        void FInfo(string filename, string sourcefilename, string lastmodDate, string lastAccDate, string createdDate, string Filesize);
        [DispId(2)]
        void FScan(string filename, string sourcefilename);
        [DispId(3)]
        void FException(string filename, string sourcefilename, string lastmodDate, string lastAccDate, string createdDate, string excpmessage);

        //For Zip Events
        [DispId(4)]
        void compressprogress(string fname, string processedbytes, string totalbytes);
        [DispId(5)]
        void compressexception(string fname, string compname, string moddate, string excpmessage);
        [DispId(6)]
        void compressfinished(string fname, string processedbytes, string totalbytes);

        [DispId(7)]
        void encProgress(string fname, string totalbytes);
        [DispId(8)]
        void encComplete(string fname, string storename, string totalbytes, string cbytes, string lastmoddate, string bUpdate);
        /// <summary>
        /// bsplit and bretry are optional and default to false when a caller leaves them out.
        /// </summary>
        [DispId(9)]
        void encError(string fname, string compname, string moddate, string excepmessage, bool bsplit = false, bool bretry = false);
    };


    /// <summary>
    /// A separate dispatch contract with its own GUID, whose DispId numbering starts again at 1.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("DC2C5335-6F3C-451f-88BE-220EF802F222")]
    public interface Ixzip
    {
        /// <summary>
        /// Unlike IScanEngine's progress methods, byte counts here are 64-bit integers rather than
        /// strings.
        /// </summary>
        [DispId(1)]
        void zipprogressevent(string filename, Int64 bytesprocessed, Int64 totalbytes);
        [DispId(2)]
        void zipfileexception(string filename, string excp);
        [DispId(3)]
        void zipfinished(string filename, Int64 bytesprocessed, Int64 totalbytes);
    };

}
