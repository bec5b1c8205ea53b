// Stand-in for the product's backup server, which is not in the first commit: an FTP server on loopback that
// takes the login the client code sends (015 FtpSession, 025 Reconnect_FTP/StartTransferNew, 028 ConnectToServer
// and Login, 017 Login) and keeps each account's files in a folder of its own under the storage folder.
// The accounts are the sections of <storage>/accounts.ini; the server makes none itself.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using RBSysLibNet82;

namespace BackupServer
{
    /// <summary>One section of accounts.ini: [name] Password=, Account= (group), Status=, Flags=.</summary>
    public class Account
    {
        public string Name, Password = "", Group = "", Status = "Active", Flags = new string('0', 26);

        public static Account Find(string storage, string name)
        {
            string file = Path.Combine(storage, "accounts.ini");
            Account acc = null;
            if (name == null || !File.Exists(file)) return null;
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    if (acc != null) break;
                    string n = line.Substring(1, line.Length - 2).Trim();
                    if (string.Equals(n, name.Trim(), StringComparison.OrdinalIgnoreCase)) acc = new Account { Name = n };
                }
                else if (acc != null && eq > 0)
                {
                    string v = line.Substring(eq + 1).Trim();
                    switch (line.Substring(0, eq).Trim().ToLowerInvariant())
                    {
                        case "password": acc.Password = v; break;
                        case "account": acc.Group = v; break;
                        case "status": acc.Status = v; break;
                        case "flags": acc.Flags = v; break;
                    }
                }
            }
            return acc;
        }

        /// <summary>The reply to ACCT for the account's state, as the client code reads it.</summary>
        public string AcctReply()
        {
            switch (Status.ToLowerInvariant())
            {
                case "active": return "230 Endpoint logged in.";
                case "trialexpired": return "334 Trial Expired.";
                case "suspended": return "531 Account Suspended.";
                case "quotaexceeded": return "536 Quota Exceeded.";
                case "userquotaexceeded": return "538 User Quota Exceeded.";
                default: return "530 Login incorrect.";
            }
        }
    }

    public class FtpServer
    {
        readonly string storage;
        readonly TcpListener listener;
        readonly List<TcpClient> clients = new List<TcpClient>();

        public FtpServer(string storage, int port)
        {
            this.storage = Path.GetFullPath(storage);
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        public void Start()
        {
            Directory.CreateDirectory(storage);
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient c = listener.AcceptTcpClient();
                        lock (clients) clients.Add(c);
                        new Thread(() => new Session(storage, c).Run()) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException) { }
                catch (InvalidOperationException) { } // Stop() ends the accept loop
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
            lock (clients) foreach (TcpClient c in clients) c.Close();
        }
    }

    class ReplyException : Exception
    {
        public ReplyException(string reply) : base(reply) { }
    }

    class Session
    {
        static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        readonly string storage;
        readonly TcpClient control;
        readonly int key = new Random().Next(10000, 99999);
        Stream stream;
        string userArg, cwd = "/", root, renameFrom;
        Account account;
        bool passed, loggedIn;
        long restart;
        TcpListener pasv;
        IPEndPoint active;

        public Session(string storage, TcpClient control)
        {
            this.storage = storage;
            this.control = control;
        }

        public void Run()
        {
            try
            {
                stream = control.GetStream();
                StreamReader reader = new StreamReader(stream, Latin1);
                // $v15 offers the AES login (015, 025); the key times 13 after two 0xFF characters is the one 028 reads.
                Reply("220 Backup Server ready $v15 \u00ff\u00ff" + (key * 13));
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    int sp = line.IndexOf(' ');
                    string verb = (sp < 0 ? line : line.Substring(0, sp)).ToUpperInvariant(), arg = sp < 0 ? "" : line.Substring(sp + 1);
                    long rest = restart;
                    if (verb != "PASV" && verb != "PORT" && verb != "TYPE") restart = 0;
                    if (!Handle(verb, arg, rest)) break;
                }
            }
            catch (IOException) { }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
            finally
            {
                if (pasv != null) pasv.Stop();
                control.Close();
            }
        }

        void Reply(string text)
        {
            byte[] b = Latin1.GetBytes(text + "\r\n");
            stream.Write(b, 0, b.Length);
        }

        void LogOut()
        {
            userArg = null;
            account = null;
            passed = loggedIn = false;
            cwd = "/";
        }

        bool Handle(string verb, string arg, long rest)
        {
            switch (verb)
            {
                case "QUIT": Reply("221 Goodbye."); return false;
                case "NOOP": Reply("200 NOOP command successful."); return true;
                case "REIN": LogOut(); Reply("220 Service ready for new user."); return true;
                case "FEAT": Reply("211-Features:\r\n SIZE\r\n REST STREAM\r\n211 End"); return true;
                case "OPTS": Reply("200 OPTS command successful."); return true;
                case "USER": LogOut(); userArg = arg; Reply("331 Password required."); return true;
                case "PASS": Pass(arg); return true;
                case "ACCT": Acct(arg); return true;
                case "SYST": Reply(loggedIn ? "215 Welcome to Backup Server:" + account.Flags : "215 UNIX Type: L8"); return true;
            }
            if (!loggedIn)
            {
                Reply("530 Please login with Endpoint and PASS.");
                return true;
            }
            try
            {
                Command(verb, arg, rest);
            }
            catch (ReplyException ex) { Reply(ex.Message); }
            catch (Exception ex) when (!(ex is SocketException))
            {
                Reply((ex is IOException && ex.InnerException is SocketException ? "426 " : "550 ") + ex.Message.Replace(root, ""));
            }
            return true;
        }

        // USER is "<encrypted [AltSerial$$$]user$V.<version>[rcdid]>x[ÿ<token>]$$@$$<key>" (028 without bWKey leaves out
        // all after the encrypted name and uses the banner key). PASS ends in "$$@$$<key>" when it is AES-encrypted,
        // else both are cCryptoSys.stringEncrypt. A plain USER/PASS of an account is taken too (028/017 Login without ACCT).
        void Pass(string arg)
        {
            string name = userArg, pass = arg, k = key.ToString();
            bool product = false;
            Account acc = null;
            passed = loggedIn = false;
            account = null;
            if (name == null) { Reply("503 Login with USER first."); return; }
            int m = name.LastIndexOf("$$@$$");
            if (m >= 0)
            {
                k = name.Substring(m + 5);
                name = name.Substring(0, m);
                int t = name.LastIndexOf("x\u00ff");
                name = t >= 0 ? name.Substring(0, t) : name.Substring(0, name.Length - 1);
                product = true;
            }
            else
                acc = Account.Find(storage, name);
            if (acc == null)
            {
                try
                {
                    int pm = pass.LastIndexOf("$$@$$");
                    cCryptoSys crypto = new cCryptoSys();
                    name = pm >= 0 ? AesDecrypt(name, k) : crypto.stringDecrypt(name, k);
                    pass = pm >= 0 ? AesDecrypt(pass.Substring(0, pm), pass.Substring(pm + 5)) : crypto.stringDecrypt(pass, k);
                    int v = name.LastIndexOf("$V.");
                    name = v < 0 ? null : name.Substring(0, v);
                    if (name != null && name.Contains("$$$")) name = name.Substring(name.IndexOf("$$$") + 3);
                    acc = Account.Find(storage, name);
                    product = true;
                }
                catch (Exception) { acc = null; }
            }
            if (acc == null || acc.Password != pass) { Reply("530 Login incorrect."); return; }
            account = acc;
            root = Path.Combine(storage, acc.Name);
            if (product) { passed = true; Reply("332 Requires ACCT for login."); }
            else { Directory.CreateDirectory(root); loggedIn = true; Reply("230 User logged in."); }
        }

        void Acct(string arg)
        {
            if (!passed) { Reply("503 Login with USER and PASS first."); return; }
            passed = false;
            // rbRegWizard's registration knows no group (its form asks none): an empty ACCT takes the account
            if (account.Group != "" && arg.Trim() != "" && !string.Equals(account.Group, arg.Trim(), StringComparison.OrdinalIgnoreCase)) { Reply("530 Login incorrect."); return; }
            string r = account.AcctReply();
            loggedIn = r.StartsWith("230");
            if (loggedIn) Directory.CreateDirectory(root);
            Reply(r);
        }

        static string AesDecrypt(string cipher, string password)
        {
            using (Aes aes = Aes.Create())
            using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(password, Encoding.UTF8.GetBytes("mysalt123456789"), 10000))
            {
                aes.Key = kdf.GetBytes(32);
                aes.IV = kdf.GetBytes(16);
                using (StreamReader sr = new StreamReader(new CryptoStream(new MemoryStream(Convert.FromBase64String(cipher)), aes.CreateDecryptor(), CryptoStreamMode.Read)))
                    return sr.ReadToEnd();
            }
        }

        static readonly object recordLock = new object();

        // The server keeps a record of each session: a session info that comes without its record ID (none, or 0 as the
        // client writes it when it knows none) gets the one of its session (SetID and Ext), which the client reads back
        // (014 RCDProcess, 028 StartTransfer/StartBatchTransfer) and logs in with ("...$V.<version>[rcdid]"). The record
        // ID is the session's line in <storage>/<name>.sessions, out of the client's sight: a new session gets the next.
        void GiveRecordID(string stored)
        {
            INIFile info = new INIFile(stored);
            string given = info.IniReadValue("Session", "RcdID"), session = info.IniReadValue("Session", "SetID") + " " + info.IniReadValue("Session", "Ext");
            if (given != "" && given != "0") return;
            lock (recordLock)
            {
                string records = Path.Combine(storage, account.Name + ".sessions");
                List<string> known = File.Exists(records) ? File.ReadAllLines(records).ToList() : new List<string>();
                int id = known.IndexOf(session) + 1;
                if (id == 0) { File.AppendAllText(records, session + "\n"); id = known.Count + 1; }
                info.IniWriteValue("Session", "RcdID", id.ToString());
            }
        }

        // A session's copy in its folder comes at its end (014 Send_SessionInfo, or the next session's recovery of one that did not
        // reach it): the account's root copy, which stands for a session not ended, goes.
        void EndSession(string stored)
        {
            string open = Path.Combine(root, "%session$info.ini");
            if (stored != open) File.Delete(open);
        }

        string Virt(string a)
        {
            List<string> parts = new List<string>();
            a = a.Replace('\\', '/');
            foreach (string s in ((a.StartsWith("/") ? "" : cwd) + "/" + a).Split('/'))
            {
                if (s == "..") { if (parts.Count > 0) parts.RemoveAt(parts.Count - 1); }
                else if (s != "" && s != ".") parts.Add(s);
            }
            return "/" + string.Join("/", parts);
        }

        string Real(string a)
        {
            return Path.Combine(root, Virt(a).Substring(1).Replace('/', Path.DirectorySeparatorChar));
        }

        string Existing(string a)
        {
            string f = Real(a);
            if (!File.Exists(f)) throw new ReplyException("550 File does not exist");
            return f;
        }

        TcpClient OpenData()
        {
            TcpClient c;
            if (pasv != null)
            {
                IAsyncResult ar = pasv.BeginAcceptTcpClient(null, null);
                if (!ar.AsyncWaitHandle.WaitOne(30000)) throw new ReplyException("425 Can't build data connection");
                c = pasv.EndAcceptTcpClient(ar);
                pasv.Stop();
                pasv = null;
            }
            else if (active != null)
            {
                c = new TcpClient();
                c.Connect(active);
                active = null;
            }
            else throw new ReplyException("425 No data port configured, use PORT or PASV");
            return c;
        }

        // The entries LIST and NLST send: a folder's contents, one file, or the names matching a * ? pattern
        // in the last part (Windows rules: "*.*" matches every name, "a*.*" also names without a dot).
        List<FileSystemInfo> Entries(string a)
        {
            string real = Real(a), pattern = null;
            if (File.Exists(real)) return new List<FileSystemInfo> { new FileInfo(real) };
            if (!Directory.Exists(real))
            {
                pattern = Path.GetFileName(real);
                real = Path.GetDirectoryName(real);
                if (pattern.IndexOfAny(new[] { '*', '?' }) < 0 || !Directory.Exists(real)) throw new ReplyException("550 No such file or directory");
            }
            Regex re = null;
            if (pattern != null)
            {
                string p = "^" + Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".") + "$";
                if (pattern.EndsWith(".*")) p = p.Substring(0, p.Length - 5) + "(\\..*)?$";
                re = new Regex(p, RegexOptions.IgnoreCase);
            }
            return new DirectoryInfo(real).GetFileSystemInfos().Where(i => re == null || re.IsMatch(i.Name)).OrderBy(i => i.Name).ToList();
        }

        static string ListLine(FileSystemInfo i)
        {
            bool d = i is DirectoryInfo;
            DateTime t = i.LastWriteTime;
            return (d ? "drwxr-xr-x" : "-rw-r--r--") + " 1 owner group " + (d ? 0 : ((FileInfo)i).Length).ToString().PadLeft(12) + " "
                + t.ToString(t > DateTime.Now.AddMonths(-6) ? "MMM dd HH:mm" : "MMM dd  yyyy", CultureInfo.InvariantCulture) + " " + i.Name;
        }

        void Command(string verb, string arg, long rest)
        {
            switch (verb)
            {
                case "PWD": case "XPWD": Reply("257 \"" + cwd + "\" is current directory."); break;
                case "CWD": case "XCWD": case "CDUP":
                    string v = Virt(verb == "CDUP" ? ".." : arg);
                    if (!Directory.Exists(Real(v))) throw new ReplyException("550 Could not find a part of the path '" + v + "'.");
                    cwd = v;
                    Reply("250 CWD command successful.");
                    break;
                case "TYPE": Reply(arg.Trim().ToUpperInvariant().StartsWith("I") ? "200 Switching to BINARY mode." : "200 Switching to ASCII mode."); break;
                case "MODE": case "STRU": Reply("200 Command okay."); break;
                case "ALLO": Reply("202 No storage allocation necessary."); break;
                case "ABOR": Reply("226 ABOR command successful."); break;
                case "PASV":
                    if (pasv != null) pasv.Stop();
                    IPAddress ip = ((IPEndPoint)control.Client.LocalEndPoint).Address;
                    pasv = new TcpListener(ip, 0);
                    pasv.Start();
                    int p = ((IPEndPoint)pasv.LocalEndpoint).Port;
                    active = null;
                    Reply("227 Entering Passive Mode (" + ip.ToString().Replace('.', ',') + "," + (p >> 8) + "," + (p & 255) + ").");
                    break;
                case "PORT":
                    string[] n = arg.Split(',');
                    active = new IPEndPoint(IPAddress.Parse(string.Join(".", n, 0, 4)), int.Parse(n[4]) * 256 + int.Parse(n[5]));
                    if (pasv != null) pasv.Stop();
                    pasv = null;
                    Reply("200 PORT command successful.");
                    break;
                case "LIST": case "NLST":
                    string a = arg.Trim();
                    while (a.StartsWith("-")) a = a.IndexOf(' ') < 0 ? "" : a.Substring(a.IndexOf(' ') + 1).TrimStart();
                    List<FileSystemInfo> entries = Entries(a);
                    Reply("150 Opening ASCII mode data connection for file list.");
                    using (TcpClient c = OpenData())
                    {
                        byte[] b = Latin1.GetBytes(string.Concat(entries.Select(i => (verb == "NLST" ? i.Name : ListLine(i)) + "\r\n")));
                        c.GetStream().Write(b, 0, b.Length);
                    }
                    Reply("226 Transfer complete.");
                    break;
                case "SIZE": Reply("213 " + new FileInfo(Existing(arg)).Length); break;
                case "MDTM": Reply("213 " + File.GetLastWriteTimeUtc(Existing(arg)).ToString("yyyyMMddHHmmss")); break;
                case "REST":
                    restart = long.Parse(arg.Trim());
                    Reply("350 Restarting at " + restart + ". Send STORE or RETRIEVE to initiate transfer.");
                    break;
                case "RETR":
                    using (FileStream fs = File.OpenRead(Existing(arg)))
                    {
                        fs.Seek(rest, SeekOrigin.Begin);
                        Reply("150 Opening Binary mode data connection for " + Path.GetFileName(arg) + ".");
                        using (TcpClient c = OpenData()) fs.CopyTo(c.GetStream());
                    }
                    Reply("226 Transfer complete.");
                    break;
                case "STOR": case "APPE":
                    string stored = Real(arg);
                    using (FileStream fs = new FileStream(stored, verb == "APPE" ? FileMode.Append : rest > 0 ? FileMode.OpenOrCreate : FileMode.Create, FileAccess.Write))
                    {
                        if (verb == "STOR" && rest > 0) { fs.SetLength(rest); fs.Seek(rest, SeekOrigin.Begin); }
                        Reply("150 Opening Binary mode data connection for " + Path.GetFileName(arg) + ".");
                        using (TcpClient c = OpenData()) c.GetStream().CopyTo(fs);
                    }
                    // the client sends store files under their new-extension name (store name + "1", 028 sFileExt);
                    // the server keeps them under the store name, which the client verifies, syncs and restores
                    if (Regex.IsMatch(stored, @"\.rb[a-z]*1$", RegexOptions.IgnoreCase)) { File.Delete(stored.Remove(stored.Length - 1)); File.Move(stored, stored.Remove(stored.Length - 1)); }
                    if (string.Equals(Path.GetFileName(stored), "%session$info.ini", StringComparison.OrdinalIgnoreCase)) { GiveRecordID(stored); EndSession(stored); }
                    Reply("226 Transfer complete.");
                    break;
                case "DELE": File.Delete(Existing(arg)); Reply("250 DELE command successful."); break;
                case "RNFR":
                    renameFrom = Real(arg);
                    if (!File.Exists(renameFrom) && !Directory.Exists(renameFrom)) { renameFrom = null; throw new ReplyException("550 File does not exist"); }
                    Reply("350 File exists, ready for destination name.");
                    break;
                case "RNTO":
                    if (renameFrom == null) throw new ReplyException("503 Bad sequence of commands.");
                    string from = renameFrom;
                    renameFrom = null;
                    if (Directory.Exists(from)) Directory.Move(from, Real(arg)); else File.Move(from, Real(arg));
                    Reply("250 Rename successful.");
                    break;
                case "MKD": case "XMKD":
                    if (Directory.Exists(Real(arg))) throw new ReplyException("550 Directory already exists");
                    Directory.CreateDirectory(Real(arg));
                    Reply("257 \"" + Virt(arg) + "\" directory created.");
                    break;
                case "RMD": case "XRMD": case "RMDF":
                    // RMDF (028) removes a folder with all it holds
                    Directory.Delete(Real(arg), verb == "RMDF");
                    Reply("250 RMD command successful.");
                    break;
                default: Reply("502 Command not implemented."); break;
            }
        }
    }
}
