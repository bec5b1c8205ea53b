using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using RBSysLibNet82;
using Xunit;

namespace BackupServer.Tests
{
    // The backup server stand-in on a free loopback port, driven through the Dart stand-ins with the login the
    // client code sends (028 ConnectToServer/Login; 015 FtpSession for the AES login).
    public class BackupServerTests : IDisposable
    {
        readonly string storage = Path.Combine(Path.GetTempPath(), "bs-" + Guid.NewGuid().ToString("N"));
        readonly FtpServer server;

        public BackupServerTests()
        {
            Directory.CreateDirectory(storage);
            SetAccount("Active");
            server = new FtpServer(storage, 0);
            server.Start();
        }

        public void Dispose()
        {
            server.Stop();
            Directory.Delete(storage, true);
        }

        void SetAccount(string status)
        {
            File.WriteAllText(Path.Combine(storage, "accounts.ini"), "[alice]\nPassword=s3cret\nAccount=grp1\nStatus=" + status + "\n");
        }

        // 028 ConnectToServer: the key is the number after the two 0xFF characters of the banner, divided by 13;
        // user and password go through cCryptoSys.stringEncrypt and the user name gets "x$$@$$<key>"; then Login.
        static string Reply(Func<string> send)
        {
            try { return send(); }
            catch (Exception ex) { return ex.Message.Split(':')[2].Trim(); }
        }

        Dart.PowerTCP.Ftp.Ftp Login(string password, out string acctReply)
        {
            Dart.PowerTCP.Ftp.Ftp ftp = new Dart.PowerTCP.Ftp.Ftp();
            string www = ftp.RawConnect("127.0.0.1", server.Port).Text;
            int pos = www.LastIndexOf("\u00ff\u00ff");
            long key = Convert.ToInt64(www.Substring(pos + 2, www.Length - pos - 3)) / 13;
            cCryptoSys lib = new cCryptoSys();
            string user = lib.stringEncrypt("alice$V.14", key.ToString()) + "x$$@$$" + key;
            Assert.StartsWith("220", ftp.SendCommand("REIN"));
            Assert.StartsWith("331", ftp.SendCommand("USER " + user));
            string passReply = Reply(() => ftp.SendCommand("PASS " + lib.stringEncrypt(password, key.ToString())));
            acctReply = passReply.StartsWith("332") ? Reply(() => ftp.SendCommand("ACCT grp1")) : passReply;
            return ftp;
        }

        [Fact]
        public void GoodLoginUploadsFileIntoAccountFolder()
        {
            string local = Path.Combine(storage, "up.bin");
            File.WriteAllBytes(local, new byte[] { 1, 2, 3, 4, 5 });
            Dart.PowerTCP.Ftp.Ftp ftp = Login("s3cret", out string acct);
            Assert.StartsWith("230", acct);
            // 028/017 read the account status from SYST: character 26 after the colon is '0'
            Assert.Equal('0', ftp.SendCommand("SYST").Split(':')[1][25]);
            ftp.Restart = true;
            ftp.Put(local, "/up.bin");
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, File.ReadAllBytes(Path.Combine(storage, "alice", "up.bin")));
            ftp.Close();
        }

        [Fact]
        public void WrongPasswordGets530()
        {
            Login("wrong", out string reply);
            Assert.StartsWith("530", reply);
        }

        [Fact]
        public void TrialExpiredAccountGets334()
        {
            SetAccount("TrialExpired");
            Dart.PowerTCP.Ftp.Ftp ftp = Login("s3cret", out string reply);
            Assert.StartsWith("334", reply);
            Assert.StartsWith("530", Reply(() => ftp.SendCommand("PWD")));
        }

        [Fact]
        public void RestartedUploadCompletesPartialFile()
        {
            byte[] all = new byte[300000];
            new Random(1).NextBytes(all);
            string local = Path.Combine(storage, "big.bin"), remote = Path.Combine(storage, "alice", "big.bin");
            File.WriteAllBytes(local, all);
            Dart.PowerTCP.Ftp.Ftp ftp = Login("s3cret", out string acct);
            byte[] part = new byte[120000];
            Array.Copy(all, part, part.Length);
            File.WriteAllBytes(remote, part);
            ftp.Restart = true;
            long first = -1;
            ftp.Progress += (s, e) => { if (first < 0) first = e.Position; };
            ftp.Put(local, "big.bin");
            Assert.Equal(120000, first);
            Assert.Equal(all, File.ReadAllBytes(remote));
        }

        [Fact]
        public void ListRenameDownloadAndDelete()
        {
            Directory.CreateDirectory(Path.Combine(storage, "alice", "set1"));
            File.WriteAllText(Path.Combine(storage, "alice", "set1", "backup!mdb1.set1"), "catalog");
            Dart.PowerTCP.Ftp.Ftp ftp = Login("s3cret", out string acct);
            Dart.PowerTCP.Ftp.Listing root = ftp.List("*", true);
            Assert.Collection(root, e => { Assert.Equal("set1", e.Name); Assert.Equal(Dart.PowerTCP.Ftp.EntryType.Folder, e.Type); });
            Assert.Single(ftp.List("set1/backup!mdb*.*", true));
            ftp.Rename("/set1/backup!mdb1.set1", "/set1/old.set1");
            string local = Path.Combine(storage, "dl.txt");
            ftp.Get("/set1/old.set1", local);
            Assert.Equal("catalog", File.ReadAllText(local));
            ftp.Delete("/set1/old.set1");
            Assert.Empty(ftp.List("set1/*", false));
            Assert.Contains("550 File does not exist", Assert.ThrowsAny<Exception>(() => ftp.GetSize("/set1/old.set1")).Message);
        }

        // 015 FtpSession.Encrypt: AES with a PBKDF2 key of the 5-digit login key
        static string Encrypt(string plainText, string password)
        {
            using (Aes aes = Aes.Create())
            using (Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(password, Encoding.UTF8.GetBytes("mysalt123456789"), 10000))
            {
                aes.Key = pbkdf2.GetBytes(32);
                aes.IV = pbkdf2.GetBytes(16);
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    using (StreamWriter sw = new StreamWriter(cs))
                        sw.Write(plainText);
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        [Fact]
        public void AesLoginOfferedByBannerDeletesFile()
        {
            Directory.CreateDirectory(Path.Combine(storage, "alice"));
            File.WriteAllText(Path.Combine(storage, "alice", "f1.dat"), "x");
            Dart.Ftp.Ftp ftp = new Dart.Ftp.Ftp();
            ftp.Session.RemoteEndPoint = new Dart.Ftp.IPEndPoint("127.0.0.1", server.Port);
            Dart.Ftp.Response banner = ftp.Connect(ftp.Session.RemoteEndPoint.HostNameOrAddress);
            Assert.Contains("$v15", banner.Text);
            ftp.Send("USER " + Encrypt("SER1$$$alice$V.15[7]", "4711") + "x$$@$$4711");
            Assert.StartsWith("332", ftp.Send("PASS " + Encrypt("s3cret", "4711") + "$$@$$4711").ToString());
            Assert.Equal(230, ftp.Send("ACCT grp1").Code);
            ftp.Delete("/f1.dat");
            Assert.False(File.Exists(Path.Combine(storage, "alice", "f1.dat")));
        }
    }
}
