// Stand-in for Dart PowerTCP FTP, the older API (namespace Dart.PowerTCP.Ftp; not served by NuGet), with the
// members that 002, 016, 017, 025 and 028 use. The FTP work is done by Dart.Ftp's FtpEngine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Dart.Ftp;

namespace Dart.PowerTCP.Ftp
{
    /// <summary>A server reply: Code, and Text = all after "NNN " with its line ends (028 cuts its login key out of it).</summary>
    public class Response
    {
        internal Response(Reply r) { Code = r.Code; Text = r.Text; }
        public int Code { get; private set; }
        public string Text { get; private set; }
        public override string ToString() { return Code.ToString("000") + " " + Text; }
    }

    /// <summary>The connection type of the newer API under the name 025's StartTransferNew gives it.</summary>
    public class FtpConnection : Dart.Ftp.Ftp
    {
    }

    // Folder is 028's name and file/directory 017's (frmEncryptionKey.DoDisaster.cs) for the same values.
    public enum EntryType { File, Directory, Folder = Directory, file = File, directory = Directory }

    public class ListEntry
    {
        public string Name { get; internal set; }
        public EntryType Type { get; internal set; }
        public long Size { get; internal set; }
        public ListTime TimeStamp { get; internal set; }
    }

    /// <summary>A listing entry's time: a DateTime (028) that reads as text (017) the way the listing's date column
    /// shows it: "Dec 13 18:00" within half a year, else "Dec 13 2025".</summary>
    public struct ListTime
    {
        readonly DateTime value;
        public ListTime(DateTime d) { value = d; }
        public static implicit operator DateTime(ListTime t) { return t.value; }
        public static implicit operator ListTime(DateTime d) { return new ListTime(d); }
        public static implicit operator string(ListTime t) { return t.ToString(); }
        public override string ToString()
        {
            return value == DateTime.MinValue ? "" : value.ToString(Math.Abs((DateTime.Now - value).TotalDays) < 180 ? "MMM dd HH:mm" : "MMM dd yyyy", System.Globalization.CultureInfo.InvariantCulture);
        }
        public int IndexOf(string s) { return ToString().IndexOf(s); }
        public string[] Split(params char[] separator) { return ToString().Split(separator); }
    }

    public class Listing : IEnumerable<ListEntry>
    {
        internal readonly List<ListEntry> entries = new List<ListEntry>();
        public int Count { get { return entries.Count; } }
        public IEnumerator<ListEntry> GetEnumerator() { return entries.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return entries.GetEnumerator(); }
    }

    /// <summary>What Get and Put return (the callers read nothing from it).</summary>
    public class FtpFile
    {
    }

    public enum FileType { Image, Ascii }

    public enum StoreType { FtpPut, FtpAppend }

    public enum FtpCommand { MKD, REST }

    public enum FtpFileStatus { Waiting, Starting, Required, Replaced, Skipped, Redirected, Failed, Denied, Success }

    public class FtpProgressEventArgs : EventArgs
    {
        public string FileName { get; internal set; }
        public FtpFileStatus Status { get; internal set; }
        public long Position { get; internal set; }
    }

    public delegate void FtpProgressEventHandler(object sender, FtpProgressEventArgs e);

    /// <summary>Bytes sent (Sent) or received on the control connection.</summary>
    public class Segment
    {
        public byte[] Buffer { get; internal set; }
        public int Offset { get; internal set; }
        public int Count { get; internal set; }
        public bool Sent { get; internal set; }
    }

    public class SegmentEventArgs : EventArgs
    {
        public Segment Segment { get; internal set; }
    }

    public delegate void SegmentEventHandler(object sender, SegmentEventArgs e);

    public class Ftp
    {
        readonly FtpEngine engine = new FtpEngine();

        public Ftp()
        {
            ServerPort = 21;
            Timeout = 60;
            engine.Trace = (b, sent) => { if (Trace != null) Trace(this, new SegmentEventArgs { Segment = new Segment { Buffer = b, Count = b.Length, Sent = sent } }); };
            engine.StateChanged += (s, e) => { if (ConnectedChanged != null) ConnectedChanged(this, EventArgs.Empty); };
        }

        public string Server { get; set; }
        public int ServerPort { get; set; }
        /// <summary>Kept for the caller; the product sends its own USER/PASS/ACCT through SendCommand.</summary>
        public string Username { get; set; }
        public string Password { get; set; }
        public string Account { get; set; }
        public bool Passive { get { return engine.Passive; } set { engine.Passive = value; } }
        /// <summary>Seconds to wait for the server.</summary>
        public int Timeout { get { return engine.Timeout / 1000; } set { engine.Timeout = value * 1000; } }
        /// <summary>Bytes a second, 0 = no limit.</summary>
        public int MaxTransferRate { get { return engine.MaxRate; } set { engine.MaxRate = value; } }
        /// <summary>When true, Put continues after the remote file's size and Get after the local file's.</summary>
        public bool Restart { get; set; }
        public StoreType StoreType { get; set; }
        public FileType FileType { get; set; }
        public bool Connected { get { return engine.Connected; } }
        public event EventHandler ConnectedChanged;
        public event FtpProgressEventHandler Progress;
        public event SegmentEventHandler Trace;

        /// <summary>Opens the control connection without logging in and returns the welcome banner.</summary>
        public Response RawConnect(string server, int serverPort)
        {
            Server = server;
            ServerPort = serverPort;
            return new Response(engine.Connect(server, serverPort));
        }

        // A command while not connected first opens the connection to Server:ServerPort.
        FtpEngine Open()
        {
            if (!engine.Connected) engine.Connect(Server, ServerPort);
            return engine;
        }

        /// <summary>Sends a command and returns the whole reply, code first; a 4xx/5xx reply throws.</summary>
        public string SendCommand(string command)
        {
            return Open().Command(command).Raw;
        }

        public Response Invoke(FtpCommand command, string arguments)
        {
            return new Response(Open().Command(command + " " + arguments));
        }

        public Listing List(string listSpec, bool full)
        {
            Listing l = new Listing();
            foreach (Entry e in Open().List(listSpec, full))
                l.entries.Add(new ListEntry { Name = e.Name, Type = e.Directory ? EntryType.Directory : EntryType.File, Size = e.Size, TimeStamp = e.TimeStamp });
            return l;
        }

        public long GetSize(string remoteFile)
        {
            return Open().Size(remoteFile);
        }

        public void Delete(string remoteFile)
        {
            Open().Command("DELE " + remoteFile);
        }

        public void Rename(string remoteFile, string newName)
        {
            Open().Command("RNFR " + remoteFile);
            engine.Command("RNTO " + newName);
        }

        public FtpFile Put(string localFile, string remoteFile)
        {
            Open().Command(FileType == FileType.Ascii ? "TYPE A" : "TYPE I");
            using (FileStream fs = File.OpenRead(localFile))
            {
                long offset = 0;
                if (Restart)
                {
                    try { offset = engine.Size(remoteFile); }
                    catch (Exception) when (engine.Connected) { offset = 0; }
                    if (offset > fs.Length) offset = 0;
                }
                fs.Seek(offset, SeekOrigin.Begin);
                Transfer((StoreType == StoreType.FtpAppend ? "APPE " : "STOR ") + remoteFile, fs, true, StoreType == StoreType.FtpAppend ? 0 : offset, offset, remoteFile);
            }
            return new FtpFile();
        }

        public FtpFile Get(string remoteFile, string localFile)
        {
            Open().Command(FileType == FileType.Ascii ? "TYPE A" : "TYPE I");
            long offset = Restart && File.Exists(localFile) ? new FileInfo(localFile).Length : 0;
            using (FileStream fs = new FileStream(localFile, offset > 0 ? FileMode.Append : FileMode.Create, FileAccess.Write))
                Transfer("RETR " + remoteFile, fs, false, offset, offset, remoteFile);
            return new FtpFile();
        }

        void Transfer(string command, Stream local, bool upload, long rest, long offset, string name)
        {
            OnProgress(name, FtpFileStatus.Starting, offset);
            try
            {
                engine.Transfer(command, local, upload, rest, pos => OnProgress(name, FtpFileStatus.Waiting, (rest > 0 ? 0 : offset) + pos));
            }
            catch (Exception)
            {
                OnProgress(name, FtpFileStatus.Failed, offset);
                throw;
            }
            OnProgress(name, FtpFileStatus.Success, upload ? local.Length : local.Position);
        }

        void OnProgress(string name, FtpFileStatus status, long position)
        {
            if (Progress != null) Progress(this, new FtpProgressEventArgs { FileName = Path.GetFileName(name), Status = status, Position = position });
        }

        public void Close()
        {
            engine.Close();
        }

        /// <summary>Drops the control and data connections at once.</summary>
        public void Abort()
        {
            engine.Drop();
        }

        /// <summary>Drops the data connection of a transfer in progress.</summary>
        public void AbortTransfer()
        {
            engine.AbortData();
        }
    }
}
