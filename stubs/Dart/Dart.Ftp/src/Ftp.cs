// Stand-in for Dart PowerTCP FTP for .NET, the newer API (namespace Dart.Ftp; not served by NuGet), with the
// members that 015 FtpSession and 025 TransferLibrary.SessionTransfer use. The FTP work is done by FtpEngine.
using System;
using System.IO;

namespace Dart.Ftp
{
    public class IPEndPoint
    {
        public IPEndPoint(string hostNameOrAddress, int port)
        {
            HostNameOrAddress = hostNameOrAddress;
            Port = port;
        }

        public string HostNameOrAddress { get; private set; }
        public int Port { get; private set; }
    }

    /// <summary>The login settings; the product sends its own USER/PASS/ACCT, so only the end point and MaxRate
    /// (bytes a second) are used by the engine.</summary>
    public class Session
    {
        internal FtpEngine engine;
        public IPEndPoint RemoteEndPoint { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Account { get; set; }
        public int MaxRate { get { return engine.MaxRate; } set { engine.MaxRate = value; } }
    }

    /// <summary>Socket timeouts in milliseconds (both set the engine's timeout).</summary>
    public class SocketOption
    {
        internal FtpEngine engine;
        public int SendTimeout { get { return engine.Timeout; } set { engine.Timeout = value; } }
        public int ReceiveTimeout { get { return engine.Timeout; } set { engine.Timeout = value; } }
    }

    public class DataEventArgs : EventArgs
    {
        public byte[] Buffer { get; internal set; }
        public bool Sent { get; internal set; }
    }

    /// <summary>The control connection: Log gets every segment sent and received, StateChanged each connect and close.</summary>
    public class Connection
    {
        internal FtpEngine engine;
        public SocketOption SocketOption { get; internal set; }
        public event EventHandler<DataEventArgs> Log;
        public event EventHandler StateChanged { add { engine.StateChanged += value; } remove { engine.StateChanged -= value; } }
        internal void OnSegment(byte[] b, bool sent) { if (Log != null) Log(this, new DataEventArgs { Buffer = b, Sent = sent }); }
    }

    /// <summary>What the server's FEAT reply offers.</summary>
    public class Features
    {
        public bool Size { get; internal set; }
        public bool Restart { get; internal set; }
    }

    /// <summary>A server reply (025 names it FtpReply); ToString() is the whole reply, code first.</summary>
    public class FtpReply
    {
        public int Code { get; internal set; }
        public string Text { get; internal set; }
        public override string ToString() { return Code.ToString("000") + " " + Text; }
    }

    public class Response : FtpReply
    {
        internal Response(Reply r) { Code = r.Code; Text = r.Text; }
    }

    public enum Synchronize { Off }

    public enum CopyStatus { Success, Skipped, Failed, Active }

    public class CopyResult
    {
        public CopyStatus Status { get; internal set; }
        /// <summary>Bytes sent.</summary>
        public long Length { get; internal set; }
    }

    public class ProgressEventArgs : EventArgs
    {
        public string LocalFile { get; internal set; }
        public string RemoteFile { get; internal set; }
        public long Position { get; internal set; }
        public long Length { get; internal set; }
    }

    /// <summary>Raised by asynchronous operations only; every operation here is synchronous and throws instead.</summary>
    public class ErrorEventArgs : EventArgs
    {
        public Exception Exception { get; internal set; }
    }

    /// <summary>Listing entries (015 only declares a list of them).</summary>
    public class ListEntry
    {
    }

    public class Ftp
    {
        internal readonly FtpEngine engine = new FtpEngine();

        public Ftp()
        {
            Session = new Session { engine = engine };
            Connection = new Connection { engine = engine, SocketOption = new SocketOption { engine = engine } };
            engine.Trace = Connection.OnSegment;
        }

        public Session Session { get; private set; }
        public Connection Connection { get; private set; }
        public bool Connected { get { return engine.Connected; } }
        /// <summary>Milliseconds to wait for the server.</summary>
        public int Timeout { get { return engine.Timeout; } set { engine.Timeout = value; } }
        public event EventHandler<ProgressEventArgs> Progress;
        public event EventHandler<ErrorEventArgs> Error;

        /// <summary>Opens the control connection to host at Session.RemoteEndPoint's port (21 without one) and returns
        /// the welcome banner; no login is sent.</summary>
        public Response Connect(string host)
        {
            return new Response(engine.Connect(host, Session.RemoteEndPoint != null ? Session.RemoteEndPoint.Port : 21));
        }

        /// <summary>Sends a command; a 4xx/5xx reply throws.</summary>
        public Response Send(string command)
        {
            return new Response(engine.Command(command));
        }

        public Features Features
        {
            get
            {
                Features f = new Features();
                foreach (string line in engine.Send("FEAT").Raw.Split('\n'))
                {
                    string s = line.Trim().ToUpperInvariant();
                    if (s == "SIZE") f.Size = true;
                    if (s.StartsWith("REST")) f.Restart = true;
                }
                return f;
            }
        }

        public CopyResult Put(string localPath, string remotePath, Synchronize synchronize)
        {
            using (FileStream fs = File.OpenRead(localPath))
            {
                long length = fs.Length;
                long sent = engine.Transfer("STOR " + remotePath, fs, true, 0, pos =>
                {
                    if (Progress != null) Progress(this, new ProgressEventArgs { LocalFile = localPath, RemoteFile = remotePath, Position = pos, Length = length });
                });
                return new CopyResult { Status = CopyStatus.Success, Length = sent };
            }
        }

        /// <summary>Sends the rest of stream to remotePath from remoteOffset on (REST + STOR), as a resumed upload.</summary>
        public CopyResult Put(Stream stream, string remotePath, long remoteOffset)
        {
            long sent = engine.Transfer("STOR " + remotePath, stream, true, remoteOffset, pos =>
            {
                if (Progress != null) Progress(this, new ProgressEventArgs { RemoteFile = remotePath, Position = pos, Length = stream.Length });
            });
            return new CopyResult { Status = CopyStatus.Success, Length = sent };
        }

        public Response Delete(string remotePath)
        {
            return new Response(engine.Command("DELE " + remotePath));
        }

        public long GetSize(string remotePath)
        {
            return engine.Size(remotePath);
        }

        /// <summary>Sends QUIT and closes the connection.</summary>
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
        public void AbortData()
        {
            engine.AbortData();
        }
    }
}
