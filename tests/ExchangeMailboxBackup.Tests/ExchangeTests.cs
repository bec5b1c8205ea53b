/*
 * Tests the Exchange mailbox paths against a mailbox store kept in a temp folder that
 * EXCHANGE_STORE points to. ExchangeServer connects and lists mailboxes, RBExch2010.session
 * exports a mailbox to a PST, and RemoteExec imports a PST back. The constructor seeds two
 * mailboxes with one Inbox message each, an accounts file with the only valid login, and the share
 * folder. Export follows the caller's order: connect, check the share, start, then poll. Results
 * are read from the store folders, from the INI files written next to the test binaries, and from
 * the share.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Exchange.Mailbox.Backup;
using ExchangeServer = rClient.ExchangeServer;
using Xunit;

namespace ExchangeMailboxBackup.Tests
{
    // Through rbClient's ExchangeServer, RBExch2010.session as Zalrovel calls it, and RemoteExec, against the PowerShell
    // stand-in's Exchange organisation in a folder (EXCHANGE_STORE). The server is "tmp", so its share \\tmp\ExchTemp
    // is /tmp/ExchTemp under MONO_IOMAP.
    public class ExchangeTests : IDisposable
    {
        /// <summary>
        /// Share is the local path that \\tmp\ExchTemp maps to, so tests can put files on the share
        /// and check it directly.
        /// </summary>
        const string User = @"corp.local\admin", Password = "Secret1", Share = "/tmp/ExchTemp";
        private readonly string root = Path.Combine(Path.GetTempPath(), "ex" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Each mailbox is a folder under Servers/tmp/DB01 in the store, so reading or deleting
        /// files there shows what an export or import did.
        /// </summary>
        private string Mailbox(string name) { return Path.Combine(root, "store", "Servers", "tmp", "DB01", name); }

        public ExchangeTests()
        {
            Environment.SetEnvironmentVariable("EXCHANGE_STORE", Path.Combine(root, "store"));
            foreach (string m in new[] { "Alice", "Bob" })
            {
                Directory.CreateDirectory(Path.Combine(Mailbox(m), "Inbox"));
                File.WriteAllText(Path.Combine(Mailbox(m), "Inbox", "1.eml"), "mail of " + m);
            }
            // Accounts.txt holds user=password lines, and only this pair logs in, which
            // WrongPasswordIsReported relies on.
            File.WriteAllText(Path.Combine(root, "store", "Accounts.txt"), User + "=" + Password + "\n");
            Directory.CreateDirectory(Share);
            // statistics are read without the two-second wait
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BackupSetUp.ini"), "[NGClient]\r\ntmrExchBackupStatus=0\r\n");
        }

        /// <summary>
        /// Only root is removed; the fixed Share folder stays, so each test deletes any file it
        /// copied there.
        /// </summary>
        public void Dispose() { Directory.Delete(root, true); }

        // as Process_ExchangeServer_Mailboxes: check the share, start the export, poll while it runs
        private RBExch2010.session Export(string mailbox, string folder)
        {
            RBExch2010.session s = new RBExch2010.session();
            Assert.True(s.Connect("tmp", User, Password));
            // Either call must succeed; the || skips CheckTempShare when OverrideTempShare already
            // returned true.
            Assert.True(s.OverrideTempShare() || s.CheckTempShare());
            Assert.True(s.isShareExist(@"\\" + s.ExchServerName + @"\ExchTemp"));
            return Export(s, mailbox, folder);
        }

        private static RBExch2010.session Export(RBExch2010.session s, string mailbox, string folder)
        {
            s.StartBackup(mailbox, folder);
            // The loop body is empty: it calls isBackupRunning at most ten times with no wait
            // between calls, and stops early once the export is no longer running or reports
            // errors.
            for (int i = 0; i < 10 && s.isBackupRunning() && !s.hasBackupErrors; i++) { }
            return s;
        }

        [Fact]
        public void LoginThenListsMailboxes()
        {
            Assert.True(ExchangeServer.Exch2010Connect("tmp", User, Password, true));
            // With Exch2010Connected cleared, the second connect gets an empty server and empty
            // credentials, so it succeeds only from the parameters LoadExchParams read back after
            // the first connect.
            ExchangeServer.Exch2010Connected = false;
            Assert.True(ExchangeServer.LoadExchParams());
            Assert.True(ExchangeServer.Exch2010Connect("", "", "", false));
            Assert.Equal(new[] { "Alice", "Bob" }, ExchangeServer.GetMailboxes("MailBoxes", ""));
            // Passing a mailbox name as the second argument returns an empty list here, while the
            // first call listed both mailboxes.
            Assert.Empty(ExchangeServer.GetMailboxes("MailBoxes", "Alice"));
            string ini = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PSMailboxes.ini"));
            // The INI lists the mailboxes in reverse of the returned order, one bare name per CRLF
            // line, with no key=value form.
            Assert.Equal("[Mailboxes]\r\nBob\r\nAlice\r\n", ini);
        }

        [Fact]
        public void ExportsMailboxIntoTheBackupFolder()
        {
            RBExch2010.session s = Export("Alice", Path.Combine(root, "temp", "Alice"));
            Assert.True(s.isBackupSuccess());
            Assert.Equal("100", new INIFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PSMailboxStatus.ini")).IniReadValue("Mailbox", "PercentComplete"));
            using (ZipArchive pst = ZipFile.OpenRead(Path.Combine(root, "temp", "Alice", "Alice.pst")))
                Assert.Equal("Inbox/1.eml", pst.Entries.Single(e => e.Name != "").FullName.Replace('\\', '/'));
            // A successful export leaves no copy on the share and no pending request on the
            // server.
            Assert.False(File.Exists(Path.Combine(Share, "Alice.pst")));
            Assert.Empty(new RemoteExec("tmp", User, Password).GetAllBackupRequest());
        }

        [Fact]
        public void FailedExportIsReportedWhileRunning()
        {
            // No mailbox of this name exists in the store, so the export fails and the poll loop
            // stops on hasBackupErrors.
            RBExch2010.session s = Export("Nobody", Path.Combine(root, "temp", "Nobody"));
            Assert.True(s.hasBackupErrors);
            Assert.Contains("Nobody", s.sessionerror());
            Assert.False(s.isBackupRunning());
            Assert.False(s.isBackupSuccess());
        }

        [Fact]
        public void ExportAfterAFailedOneSucceeds()
        {
            RBExch2010.session s = Export("Nobody", Path.Combine(root, "temp", "Nobody"));
            Assert.True(s.hasBackupErrors);
            // The session that failed is reused, so the earlier error state must not block the
            // next export.
            Assert.True(Export(s, "Alice", Path.Combine(root, "temp", "Alice")).isBackupSuccess());
        }

        [Fact]
        public void ImportRequestRestoresMailbox()
        {
            Assert.True(Export("Bob", Path.Combine(root, "temp", "Bob")).isBackupSuccess());
            File.Delete(Path.Combine(Mailbox("Bob"), "Inbox", "1.eml"));
            // A GUID in the PST name keeps the file unique on the fixed share.
            string pst = "Bob" + Guid.NewGuid().ToString("N") + ".pst";
            File.Copy(Path.Combine(root, "temp", "Bob", "Bob.pst"), Path.Combine(Share, pst));

            RemoteExec exec = new RemoteExec("tmp", User, Password);
            string command = "";
            // The path is passed in UNC form. command is passed by ref so the call can set it; its
            // value is not used here.
            Guid id = exec.CreateImportBackupRequest("Bob", @"\\tmp\ExchTemp\" + pst, ref command).Single().RequestGuid;
            // Polls at most ten times for the single restore request to reach Completed.
            for (int i = 0; i < 10 && exec.GetAllRestoreRequest().Single().Status != "Completed"; i++) { }
            Assert.Equal("mail of Bob", File.ReadAllText(Path.Combine(Mailbox("Bob"), "Inbox", "1.eml")));
            // Removing the import request by its GUID leaves no restore requests behind for later
            // tests.
            exec.RemoveAllImportRequest(id.ToString());
            Assert.Empty(exec.GetAllRestoreRequest());
            File.Delete(Path.Combine(Share, pst));
        }

        [Fact]
        public void WrongPasswordIsReported()
        {
            // A wrong password returns false and sets Exch2010ConnectFailed, and the access-denied
            // text is kept in objExch2010's messages.
            Assert.False(ExchangeServer.Exch2010Connect("tmp", User, "wrong", false, false));
            Assert.True(ExchangeServer.Exch2010ConnectFailed);
            Assert.Contains("Access is denied", ExchangeServer.objExch2010.Messages());
        }
    }
}
