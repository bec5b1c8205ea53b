// Stand-in for the FTP engine inside Dart PowerTCP FTP (not served by NuGet), shared by both of its APIs:
// an FTP client over sockets with one control connection and a passive (PASV) or active (PORT) data
// connection for each transfer. FluentFTP 55.1.0 does not fit here: its Connect logs in by itself (and sends
// FEAT/SYST/PWD), while the product reads the welcome banner first and then logs in with raw REIN, USER,
// PASS and ACCT commands of its own on the same connection.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

[assembly: InternalsVisibleTo("Dart.PowerTCP.Ftp")]

namespace Dart.Ftp
{
    /// <summary>A server reply: Code, and Text = all after "NNN " with its line ends (028 cuts a key out of it).</summary>
    internal class Reply
    {
        public int Code;
        public string Raw;
        public string Text { get { return Raw.Length > 4 ? Raw.Substring(4) : ""; } }
    }

    internal class ProtocolException : Exception
    {
        public ProtocolException(string message) : base(message) { }
    }

    /// <summary>One entry of a LIST (Unix lines) or NLST (names only) listing.</summary>
    internal class Entry
    {
        public string Name;
        public bool Directory;
        public long Size;
        public DateTime TimeStamp;

        public static Entry Parse(string line, bool full)
        {
            line = line.Trim();
            if (!full) return new Entry { Name = line };
            string[] f = Regex.Split(line, "\\s+");
            if (f.Length < 9) return new Entry { Name = line };
            long size;
            long.TryParse(f[4], out size);
            return new Entry { Name = line.Substring(Regex.Match(line, "^(\\S+\\s+){8}").Length), Directory = f[0].StartsWith("d"), Size = size, TimeStamp = ListTime(f[5], f[6], f[7]) };
        }

        // "MMM dd HH:mm" (this year) or "MMM dd yyyy" of a Unix LIST line; MinValue when it does not parse.
        static DateTime ListTime(string month, string day, string timeOrYear)
        {
            DateTime t;
            string s = month + " " + day + " " + (timeOrYear.Contains(":") ? DateTime.Now.Year + " " + timeOrYear : timeOrYear + " 00:00");
            return DateTime.TryParseExact(s, "MMM d yyyy HH:mm", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out t) ? t : DateTime.MinValue;
        }
    }

    internal class FtpEngine
    {
        internal static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        TcpClient control, data;
        StreamReader reader;
        internal bool Passive = true;
        int timeout = 60000;
        internal int MaxRate;           // bytes a second, 0 = no limit
        internal Action<byte[], bool> Trace;
        internal event EventHandler StateChanged;

        /// <summary>Milliseconds, 0 = none; also set on the open control connection.</summary>
        internal int Timeout
        {
            get { return timeout; }
            set { timeout = value; if (control != null) control.SendTimeout = control.ReceiveTimeout = value; }
        }

        internal bool Connected { get { return control != null && control.Connected; } }

        internal Reply Connect(string host, int port)
        {
            Drop();
            control = new TcpClient { SendTimeout = Timeout, ReceiveTimeout = Timeout };
            control.Connect(host, port);
            reader = new StreamReader(control.GetStream(), Latin1);
            if (StateChanged != null) StateChanged(this, EventArgs.Empty);
            return Read();
        }

        Reply Read()
        {
            string line = ReadLine();
            StringBuilder sb = new StringBuilder(line).Append("\r\n");
            // a reply of several lines ends with the line that starts "NNN "
            if (line.Length > 3 && line[3] == '-')
                do sb.Append(line = ReadLine()).Append("\r\n"); while (!line.StartsWith(sb.ToString(0, 3) + " "));
            Reply r = new Reply { Raw = sb.ToString() };
            int.TryParse(r.Raw.Substring(0, Math.Min(3, r.Raw.Length)), out r.Code);
            if (Trace != null) Trace(Latin1.GetBytes(r.Raw), false);
            return r;
        }

        string ReadLine()
        {
            string line = reader.ReadLine();
            if (line != null) return line;
            Drop();
            throw new ProtocolException("Control connection unexpectedly closed");
        }

        internal Reply Send(string command)
        {
            if (!Connected) throw new ProtocolException("Not connected");
            byte[] b = Latin1.GetBytes(command + "\r\n");
            control.GetStream().Write(b, 0, b.Length);
            if (Trace != null) Trace(b, true);
            return Read();
        }

        /// <summary>Send, and throw for a 4xx/5xx reply. The message ends "Request: X Response: NNN text", which the
        /// callers split at ':' and search for reply texts.</summary>
        internal Reply Command(string command)
        {
            Reply r = Send(command);
            if (r.Code >= 400)
                throw new ProtocolException("Server returned an error. Request: " + (command.StartsWith("PASS ") ? "PASS ****" : command) + " Response: " + r.Raw.Trim());
            return r;
        }

        TcpClient OpenData(string command, long restart)
        {
            TcpListener listener = null;
            TcpClient c = null;
            try
            {
                if (Passive)
                {
                    Match m = Regex.Match(Command("PASV").Raw, "(\\d+),(\\d+),(\\d+),(\\d+),(\\d+),(\\d+)");
                    c = new TcpClient { SendTimeout = Timeout, ReceiveTimeout = Timeout };
                    c.Connect(string.Join(".", m.Groups[1], m.Groups[2], m.Groups[3], m.Groups[4]), int.Parse(m.Groups[5].Value) * 256 + int.Parse(m.Groups[6].Value));
                }
                else
                {
                    IPAddress ip = ((System.Net.IPEndPoint)control.Client.LocalEndPoint).Address;
                    listener = new TcpListener(ip, 0);
                    listener.Start();
                    int p = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
                    Command("PORT " + ip.ToString().Replace('.', ',') + "," + (p >> 8) + "," + (p & 255));
                }
                if (restart > 0) Command("REST " + restart);
                Command(command);
                if (listener != null)
                {
                    IAsyncResult ar = listener.BeginAcceptTcpClient(null, null);
                    if (!ar.AsyncWaitHandle.WaitOne(Timeout > 0 ? Timeout : -1)) throw new ProtocolException("425 Can't build data connection");
                    c = listener.EndAcceptTcpClient(ar);
                    c.SendTimeout = c.ReceiveTimeout = Timeout;
                }
                data = c;
                return c;
            }
            catch
            {
                if (c != null) c.Close();
                throw;
            }
            finally
            {
                if (listener != null) listener.Stop();
            }
        }

        /// <summary>RETR/LIST/NLST into local, or STOR/APPE from local, starting at restart (REST); progress gets the
        /// position. Returns the bytes moved.</summary>
        internal long Transfer(string command, Stream local, bool upload, long restart, Action<long> progress)
        {
            long done = 0;
            using (TcpClient c = OpenData(command, restart))
            {
                Stream net = c.GetStream(), from = upload ? local : net, to = upload ? net : local;
                byte[] buf = new byte[MaxRate > 0 ? Math.Min(65536, Math.Max(512, MaxRate)) : 65536];
                Stopwatch sw = Stopwatch.StartNew();
                int n;
                while ((n = from.Read(buf, 0, buf.Length)) > 0)
                {
                    to.Write(buf, 0, n);
                    done += n;
                    if (progress != null) progress(restart + done);
                    if (MaxRate > 0)
                    {
                        long wait = done * 1000 / MaxRate - sw.ElapsedMilliseconds;
                        if (wait > 0) Thread.Sleep((int)wait);
                    }
                }
            }
            data = null;
            Reply r = Read();
            if (r.Code >= 400) throw new ProtocolException("Server returned an error. Request: " + command + " Response: " + r.Raw.Trim());
            return done;
        }

        internal List<Entry> List(string path, bool full)
        {
            MemoryStream ms = new MemoryStream();
            Transfer((full ? "LIST" : "NLST") + (string.IsNullOrEmpty(path) ? "" : " " + path), ms, false, 0, null);
            List<Entry> list = new List<Entry>();
            foreach (string line in Latin1.GetString(ms.ToArray()).Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
                list.Add(Entry.Parse(line, full));
            return list;
        }

        internal long Size(string path)
        {
            return long.Parse(Command("SIZE " + path).Text.Trim());
        }

        internal void Close()
        {
            try { if (Connected) Send("QUIT"); }
            catch (Exception) { }
            Drop();
        }

        internal void AbortData()
        {
            TcpClient c = data;
            data = null;
            if (c != null) c.Close();
        }

        internal void Drop()
        {
            AbortData();
            if (control == null) return;
            control.Close();
            control = null;
            if (StateChanged != null) StateChanged(this, EventArgs.Empty);
        }
    }
}
