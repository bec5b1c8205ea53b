/*
 * Tests the downloader's HTTP resume and retry against an in-process FileServer on loopback. Each
 * test seeds a temp file and calls DownloadFileHTTP2 with the URL, the path, the full length and
 * the offset it should start from. It then checks the Range headers the server recorded, the
 * downloader's events and the bytes left on disk. FileServer can refuse ranges or cut each body
 * short, which covers resume, retry after a break, a full restart and a caller's stop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using lorlanix;
using Xunit;

public class DownloaderTests
{
    // A small HTTP server on loopback serving one file, answering "Range: bytes=N-" with 206 when asked to.
    sealed class FileServer : IDisposable
    {
        /// <summary>
        /// Only one request is served at a time, on the single background thread started in the
        /// constructor.
        /// </summary>
        readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Holds the Range header of each request in arrival order, or null when a request sent
        /// none; the server thread appends under a lock on the list.
        /// </summary>
        public readonly List<string> Ranges = new List<string>();
        public readonly string Url;

        /// <summary>
        /// dropAfter caps the body bytes sent per request; the default int.MaxValue means every
        /// body is sent whole.
        /// </summary>
        public FileServer(byte[] data, bool supportRange, int dropAfter = int.MaxValue)
        {
            // Binding port 0 lets the system pick a free port; the probe listener is stopped so
            // HttpListener can take that port.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            Url = "http://127.0.0.1:" + port + "/file.bin";
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = listener.GetContext(); } catch { return; }
                    string range = ctx.Request.Headers["Range"];
                    lock (Ranges) Ranges.Add(range);
                    int from = 0;
                    if (supportRange && range != null && range.StartsWith("bytes="))
                    {
                        // "bytes=30000-" becomes "30000-" after the six-character prefix, then
                        // 30000 once the trailing dash is trimmed.
                        from = int.Parse(range.Substring(6).TrimEnd('-'));
                        ctx.Response.StatusCode = 206;
                        ctx.Response.AddHeader("Content-Range", "bytes " + from + "-" + (data.Length - 1) + "/" + data.Length);
                    }
                    // The full remaining length is declared even when the body will be cut short,
                    // so the client sees a body that ends early.
                    ctx.Response.ContentLength64 = data.Length - from;
                    try
                    {
                        // a connection that stalls after dropAfter bytes of a body, then breaks
                        ctx.Response.OutputStream.Write(data, from, Math.Min(dropAfter, data.Length - from));
                        // With 100000 bytes and dropAfter 30000, a request from 60000 gets 30000
                        // bytes and is aborted, while one from 90000 has only 10000 left and
                        // closes normally.
                        if (dropAfter < data.Length - from)
                        {
                            ctx.Response.OutputStream.Flush();
                            Thread.Sleep(1000);
                            ctx.Response.Abort();
                        }
                        else ctx.Response.Close();
                    }
                    catch
                    {
                        // the client stopped reading
                    }
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Closing the listener makes the pending GetContext throw, which ends the server thread.
        /// </summary>
        public void Dispose() { listener.Close(); }
    }

    /// <summary>
    /// The fixed seed gives the same bytes on every call, so a server and an expected-content check
    /// built from separate calls still agree.
    /// </summary>
    static byte[] Data(int n)
    {
        var data = new byte[n];
        new Random(7).NextBytes(data);
        return data;
    }

    [Fact]
    public void ResumesAPartialDownload()
    {
        byte[] data = Data(100000);
        string path = Path.GetTempFileName();
        // The first 30000 bytes are already on disk and 30000 is passed as the offset, so only the
        // rest should be requested.
        File.WriteAllBytes(path, data.Take(30000).ToArray());
        using (var server = new FileServer(data, true))
        {
            var d = new Downloader();
            bool? resumed = null;
            bool completed = false;
            d.ResumablityChanged += (s, e) => resumed = e.ResumeSupported;
            d.Completed += (s, e) => completed = true;

            d.DownloadFileHTTP2(server.Url, path, data.Length, 30000);

            Assert.Equal(new[] { "bytes=30000-" }, server.Ranges);
            Assert.True(resumed);
            Assert.True(completed);
            Assert.Equal(data, File.ReadAllBytes(path));
        }
        File.Delete(path);
    }

    [Fact]
    public void ARetryAfterABrokenConnectionResumesWhereItBroke()
    {
        byte[] data = Data(100000);
        string path = Path.GetTempFileName();
        // The temp file is removed so the download starts with no file present.
        File.Delete(path);
        using (var server = new FileServer(data, true, 30000))
        {
            var d = new Downloader();
            bool completed = false;
            d.Completed += (s, e) => completed = true;
            // the stalled read times out, which is what a broken connection gives
            int timeout = lorlanix.lorlanix.HttpReadWriteTimeout;
            // The timeout is a static shared by every download, so it is restored in finally even
            // when the call throws.
            lorlanix.lorlanix.HttpReadWriteTimeout = 300;
            try { d.DownloadFileHTTP2(server.Url, path, data.Length, 0); }
            finally { lorlanix.lorlanix.HttpReadWriteTimeout = timeout; }

            // Each attempt stalls after 30000 bytes and times out, and the next one asks from the
            // new end of the file: 0, 30000, 60000, then 90000, which finishes.
            Assert.Equal(new[] { "bytes=0-", "bytes=30000-", "bytes=60000-", "bytes=90000-" }, server.Ranges);
            Assert.True(completed);
            Assert.Equal(data, File.ReadAllBytes(path));
        }
        File.Delete(path);
    }

    [Fact]
    public void ServerWithoutRangesGetsTheWholeFileAgain()
    {
        byte[] data = Data(50000);
        string path = Path.GetTempFileName();
        // The 20000 bytes on disk are zeros, so the final content check only passes if the
        // downloader rewrites the file from the start.
        File.WriteAllBytes(path, new byte[20000]);
        using (var server = new FileServer(data, false))
        {
            var d = new Downloader();
            bool? resumed = null;
            d.ResumablityChanged += (s, e) => resumed = e.ResumeSupported;

            d.DownloadFileHTTP2(server.Url, path, data.Length, 20000);

            // A 200 answer to a Range request must be reported as no resume support.
            Assert.False(resumed);
            Assert.Equal(data, File.ReadAllBytes(path));
        }
        File.Delete(path);
    }

    [Fact]
    public void StopDownloadStopsIt()
    {
        // At 4000000 bytes, stopping after 8192 bytes leaves the transfer well short of the
        // half-size bound checked below.
        byte[] data = Data(4000000);
        string path = Path.GetTempFileName();
        File.Delete(path);
        using (var server = new FileServer(data, true))
        {
            var d = new Downloader();
            bool completed = false;
            // a caller cancelling once, when 8 KB are on disk
            bool stopped = false;
            d.ProgressChanged += (s, e) => { if (e.BytesReceived >= 8192 && !stopped) { stopped = true; d.StopDownload(); } };
            d.Completed += (s, e) => completed = true;

            d.DownloadFileHTTP2(server.Url, path, data.Length, 0);

            Assert.False(completed);
            byte[] got = File.ReadAllBytes(path);
            // Whatever was written before the stop must be an exact prefix of the source.
            Assert.InRange(got.Length, 8192, data.Length / 2);
            Assert.Equal(data.Take(got.Length), got);
            // the short file is not retried: a retry would resume the download the caller stopped
            Assert.Equal(new[] { "bytes=0-" }, server.Ranges);
        }
        File.Delete(path);
    }
}
