/*
 * Runs clsTelsaNia.SendEmail1 against a real SMTP server on loopback, and against a port where
 * nothing listens. The server is a Python aiosmtpd process that stores each received message as a
 * file in a maildir. FreePort picks the port, WaitForPort polls until the server accepts
 * connections, and the test then reads the one stored message to check its subject, body,
 * attachment name and Base64 content. The finally block always kills the server and deletes the
 * temp folder, even when an assertion fails.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TelsaNia;
using Xunit;

public class SendEmailTests
{
    /// <summary>
    /// Binding to port 0 lets the operating system choose an unused port. The listener is stopped
    /// at once, so the port can be passed to the server or left with no listener.
    /// </summary>
    static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    [Fact]
    public void SendEmail1DeliversAMailWithAnAttachment()
    {
        string dir = Path.Combine(Path.GetTempPath(), "smtp" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string attachment = Path.Combine(dir, "report.bin");
        File.WriteAllBytes(attachment, new byte[] { 1, 2, 3, 250, 251, 252 });
        int port = FreePort();
        // Debian's aiosmtpd, saving every message it receives into a maildir.
        Process server = Process.Start(new ProcessStartInfo("/usr/bin/python3",
            "-m aiosmtpd -n -l 127.0.0.1:" + port + " -c aiosmtpd.handlers.Mailbox " + Path.Combine(dir, "mail")) { UseShellExecute = false });
        try
        {
            // The server process starts asynchronously, so sending before it listens would end in
            // a connection failure instead of a delivery.
            WaitForPort(port);
            string result = new clsTelsaNia().SendEmail1("admin@example.com", "backup@example.com", "Backup report",
                "The backup finished.", "user", "pass", "127.0.0.1", port.ToString(), false,
                Attachments: new List<string> { attachment });

            Assert.Equal("Email sent to: admin@example.com, from: backup@example.com", result);
            // The Mailbox handler puts received messages in the maildir's new subfolder. Exactly
            // one file there means exactly one delivery.
            string[] mails = Directory.GetFiles(Path.Combine(dir, "mail", "new"));
            Assert.Single(mails);
            string mail = File.ReadAllText(mails[0]);
            Assert.Contains("Subject: Backup report", mail);
            Assert.Contains("The backup finished.", mail);
            Assert.Contains("report.bin", mail);
            // The attachment is binary, so it must appear Base64 encoded. Its six bytes encode to
            // one 8-character string that a plain Contains can find.
            Assert.Contains(Convert.ToBase64String(File.ReadAllBytes(attachment)), mail);
        }
        finally
        {
            server.Kill();
            // Waiting for exit before deleting keeps the server from writing into the folder while
            // it is removed.
            server.WaitForExit();
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void NoServerGivesFailedText()
    {
        // A new free port has no listener, so the connection fails. SendEmail1 must report this as
        // returned text with the SmtpException prefix instead of throwing.
        string result = new clsTelsaNia().SendEmail1("admin@example.com", "backup@example.com", "s", "b",
            "user", "pass", "127.0.0.1", FreePort().ToString(), false);
        Assert.StartsWith("Sending Email Failed. SmtpException Error: ", result);
    }

    static void WaitForPort(int port)
    {
        // Tries up to 100 times, 100 ms apart (about 10 seconds). It returns on the first
        // connection that succeeds and throws TimeoutException after the last failure.
        for (int i = 0; i < 100; i++)
        {
            try
            {
                using (var c = new TcpClient("127.0.0.1", port)) return;
            }
            catch (SocketException)
            {
                Thread.Sleep(100);
            }
        }
        throw new TimeoutException("SMTP server did not start on port " + port);
    }
}
