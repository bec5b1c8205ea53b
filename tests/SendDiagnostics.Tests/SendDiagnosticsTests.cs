/*
 * Runs the SendDiagnostics form in this process against a temp client folder. The constructor
 * points the ClientDB setting at it, writes a backup log and a catalog with a preferences row, and
 * shows the form. Dispose closes the form, restores the setting and deletes the files the form
 * leaves beside its executable. Tests reach private handlers and fields through reflection, and
 * the send test adds an FTP server and an SMTP process on loopback.
 */
using System;
using System.Data.OleDb;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BackupServer;
using Microsoft.Win32;
using Xunit;

// SendDiagnostics.exe's form in-process under Xvfb: the client settings in HKLM (saved and put back), the catalog in a temp
// folder, the backup server stand-in and Debian's aiosmtpd (STARTTLS with a throwaway certificate) on loopback.
public class SendDiagnosticsTests : IDisposable
{
    const string Settings = @"SOFTWARE\Quantum Tech, Inc.\Remote Backup\Settings";
    readonly string work = Path.Combine(Path.GetTempPath(), "senddiag-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// The form writes its mail settings, pack, registration text and log beside its own assembly,
    /// so Dispose cleans this folder too.
    /// </summary>
    readonly string exeDir = Path.GetDirectoryName(typeof(SendDiagnostics.SendDiagnostics).Assembly.Location);
    /// <summary>
    /// Held so Dispose can put the machine's own ClientDB back, or delete the value when there was
    /// none.
    /// </summary>
    readonly object oldClientDB;
    readonly SendDiagnostics.SendDiagnostics form;

    public SendDiagnosticsTests()
    {
        Directory.CreateDirectory(Path.Combine(work, "client"));
        using (RegistryKey k = Registry.LocalMachine.CreateSubKey(Settings))
        {
            oldClientDB = k.GetValue("ClientDB");
            k.SetValue("ClientDB", Path.Combine(work, "client"));
        }
        File.WriteAllText(Path.Combine(work, "client", "BackupLog.log"), "backup finished");
        string mdb = ClientCatalog.Create(Path.Combine(work, "client"));
        using (var cn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + mdb))
        {
            cn.Open();
            string login = "alice";
            // FtpLogin is stored enciphered with clsDESBytes, while the send test later expects
            // the plain login in the upload's file name.
            new OleDbCommand("UPDATE Preferences SET FirstName = 'Ann', FtpLogin = '" + new DESBytes.clsDESBytes().EncryptBYTES(ref login) + "'", cn).ExecuteNonQuery();
        }
        form = new SendDiagnostics.SendDiagnostics();
        form.Show();
    }

    public void Dispose()
    {
        form.Close();
        using (RegistryKey k = Registry.LocalMachine.CreateSubKey(Settings))
            if (oldClientDB == null) k.DeleteValue("ClientDB", false); else k.SetValue("ClientDB", oldClientDB);
        foreach (string f in new[] { "mailsettings.ini", "SupportPack.zip", "RegInfo.txt", "SendDiagnostics.log" })
            File.Delete(Path.Combine(exeDir, f));
        Directory.Delete(work, true);
    }

    /// <summary>
    /// Finds the method by name, public or private, and invokes it with the given arguments.
    /// </summary>
    static object Call(object o, string name, params object[] args) =>
        o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, args);

    /// <summary>
    /// Sets a private instance field by name; used for the values the licence server would normally
    /// supply.
    /// </summary>
    static void Set(object o, string name, object value) =>
        o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value);

    string SessionLog => File.ReadAllText(Path.Combine(exeDir, "SendDiagnostics.log"));

    [Fact]
    public void WrongSupportPasswordIsRefusedAndSendFramesStayHidden()
    {
        form.txtPassword.Text = "not-the-password";
        string message = null;
        // The password check shows a modal message box, which blocks the handler call below. This
        // Forms timer still ticks inside that modal loop: it reads the private msgbox_text of
        // Mono's MessageBoxForm and closes the box, so the call returns.
        var timer = new System.Windows.Forms.Timer { Interval = 200 };
        timer.Tick += (s, e) =>
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
            {
                message = Convert.ToString(f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(f));
                f.Close();
            }
        };
        timer.Start();
        Call(form, "txtPassword_KeyDown", form.txtPassword, new KeyEventArgs(Keys.Return));
        timer.Stop();

        Assert.Equal("Incorrect password.", message);
        // A refused password is cleared, and only the password frame stays visible.
        Assert.Equal("", form.txtPassword.Text);
        Assert.True(form.frPassword.Visible);
        Assert.False(form.frTicketID.Visible);
        Assert.False(form.frSendDiagnostics.Visible);
    }

    [Fact]
    public void AfterThePasswordTheSendButtonLiesInsideTheForm()
    {
        form.txtPassword.Text = "<SUPPORT_PASSWORD_1>";
        Call(form, "cmdOK_Click", form.cmdOK, EventArgs.Empty);
        // Maps the button's client rectangle to the screen and back into the form's client
        // coordinates, so containment is tested in one coordinate space.
        var send = form.RectangleToClient(form.Command1.RectangleToScreen(form.Command1.ClientRectangle));
        Assert.True(form.ClientRectangle.Contains(send), send + " outside " + form.ClientRectangle);
    }

    [Fact]
    public void AdditionalInformationShowsTheFileFrame()
    {
        form.vbAdditonalInformation.CheckState = CheckState.Checked;
        Assert.False(form.frPassword.Visible);
        // Both frames share one parent, and ticking the box shows the file frame without the
        // password frame.
        Assert.Equal(form.frTicketID.Parent, form.frSendFile.Parent);
        Assert.True(form.frSendFile.Visible);
    }

    // Behind the password gate: the licence server is not here, so the settings it would give the FTP upload are set on
    // the form as getLicenseFile would; the mail goes through mailsettings.ini.
    [Fact]
    public void SendUploadsTheSupportPackAndMailsSupport()
    {
        string storage = Path.Combine(work, "server");
        Directory.CreateDirectory(storage);
        // One active account, support with password pw, matching the fields set on the form below;
        // the assertions expect its uploads under storage/support.
        File.WriteAllText(Path.Combine(storage, "accounts.ini"), "[support]\nPassword=pw\nStatus=Active\n");
        // Port 0 lets the server choose; server.Port gives the one in use.
        var server = new FtpServer(storage, 0);
        server.Start();
        Process smtp = null;
        try
        {
            int port = FreePort();
            smtp = StartSmtp(port);
            File.WriteAllText(Path.Combine(exeDir, "mailsettings.ini"), "[MailSettings]\nFromAddress=diag@client.example\nHost=127.0.0.1\nPort=" + port + "\n");
            // The SMTP certificate is self-signed, so every certificate is accepted here. The
            // callback is process-wide, so the finally clears it again.
            ServicePointManager.ServerCertificateValidationCallback = (s, c, ch, e) => true;
            // mailsettings.ini is written first, so ReadMailCredentialFromINI picks up the
            // loopback host and the chosen port.
            Call(form, "ReadMailCredentialFromINI");
            Set(form, "strftpServerIP", "ftp://127.0.0.1:" + server.Port);
            Set(form, "strftpUserName", "support");
            Set(form, "strftpPassword", "pw");
            form.txtTicketNumber.Text = "ADE-1";

            Call(form, "Command1_Click", form.Command1, EventArgs.Empty);

            Assert.Contains("getLicenseFile():", SessionLog);
            Assert.True(Directory.Exists(Path.Combine(storage, "support")), SessionLog);
            // Exactly one zip must have arrived in the support folder.
            string upload = Directory.GetFiles(Path.Combine(storage, "support"), "*.zip").Single();
            Assert.Contains("alice", Path.GetFileName(upload));
            using (ZipArchive zip = ZipFile.OpenRead(upload))
                Assert.Subset(zip.Entries.Select(x => x.Name).ToHashSet(), new[] { "RegInfo.txt", "backup.mdb", "BackupLog.log" }.ToHashSet());
            // Mailbox keeps each message as a maildir file, so the one mail is the single file
            // under mail/new.
            string mail = File.ReadAllText(Directory.GetFiles(Path.Combine(work, "mail", "new")).Single());
            Assert.Contains("Subject: [#ADE-1]:DIAG:CLIENT", mail);
            Assert.Contains("/" + Path.GetFileName(upload), mail);
        }
        finally
        {
            ServicePointManager.ServerCertificateValidationCallback = null;
            server.Stop();
            if (smtp != null) { smtp.Kill(); smtp.WaitForExit(); }
        }
    }

    [Fact]
    public void WithoutTheLicenceFileTheUploadFailsAndNoMailIsSent()
    {
        // No FTP fields are set and nothing listens on the free port, so the upload fails before
        // any mail is tried.
        File.WriteAllText(Path.Combine(exeDir, "mailsettings.ini"), "[MailSettings]\nHost=127.0.0.1\nPort=" + FreePort() + "\n");
        Call(form, "ReadMailCredentialFromINI");

        Call(form, "Command1_Click", form.Command1, EventArgs.Empty);

        // The pack is still built locally even though its upload fails.
        Assert.True(File.Exists(Path.Combine(exeDir, "SupportPack.zip")));
        Assert.Contains("getLicenseFile():", SessionLog);
        Assert.Contains("Error on UploadFileToFTP", SessionLog);
        Assert.DoesNotContain("Email to", SessionLog);
    }

    /// <summary>
    /// Binds to port 0 to learn a port the system considers free, then releases it for the SMTP
    /// process.
    /// </summary>
    static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    Process StartSmtp(int port)
    {
        string cert = Path.Combine(work, "smtp.crt"), key = Path.Combine(work, "smtp.key");
        Process.Start(new ProcessStartInfo("openssl", "req -x509 -newkey rsa:2048 -nodes -days 1 -subj /CN=127.0.0.1 -keyout " + key + " -out " + cert)
            { UseShellExecute = false, RedirectStandardError = true }).WaitForExit();
        // Mono's SmtpClient asks for TLS 1.0 in STARTTLS, which aiosmtpd's command line no longer takes: its own context
        string script = "import ssl,sys,time\nfrom aiosmtpd.controller import Controller\nfrom aiosmtpd.handlers import Mailbox\n" +
            "x=ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER);x.minimum_version=ssl.TLSVersion.TLSv1;x.set_ciphers('DEFAULT:@SECLEVEL=0');x.load_cert_chain(sys.argv[2],sys.argv[3])\n" +
            "Controller(Mailbox(sys.argv[4]),hostname='127.0.0.1',port=int(sys.argv[1]),tls_context=x,require_starttls=True).start()\nwhile True: time.sleep(60)\n";
        File.WriteAllText(Path.Combine(work, "smtp.py"), script);
        // The script reads its arguments as argv 1 to 4: port, certificate, key and the maildir
        // folder.
        Process p = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-W ignore " + Path.Combine(work, "smtp.py") + " " + port + " " + cert + " " + key + " " + Path.Combine(work, "mail"))
            { UseShellExecute = false });
        // Tries up to 100 times at 100 ms intervals and returns the process as soon as a
        // connection succeeds.
        for (int i = 0; i < 100; i++)
        {
            try { using (new TcpClient("127.0.0.1", port)) return p; }
            catch (SocketException) { Thread.Sleep(100); }
        }
        // After about ten seconds without a listener the test stops here, before the form is asked
        // to send.
        throw new TimeoutException("SMTP server did not start");
    }
}
