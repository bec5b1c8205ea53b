/*
 * Drives OneDriveCorporateApi's sign-in and downloads against a drive kept as plain folders under
 * a temp root, which the GRAPH_DRIVE_ROOT variable points the API at. Each test gets a fresh root,
 * an app registration file and a user folder from the constructor, then builds an API through
 * Api(). Results are checked through ERROR_MESSAGE, FILE_INTEGRITY_VERIFIED, the saved file and
 * the debug log the API writes. Chunked downloads are followed through the lines they leave in
 * that log.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using BelraRix;
using Xunit;

// Zalrovel's OneDrive jobs through OneDriveCorporateApi, set up as frmBackupProgress does, against the Graph
// stand-in: a tenant folder with one registered application and the user's drive (stubs/Graph/Store.cs).
public class OneDriveCorporateApiTests : IDisposable
{
    /// <summary>
    /// A new GUID per test instance, so tests never share or inherit a drive folder; Dispose
    /// deletes the whole tree.
    /// </summary>
    readonly string root = Path.Combine(Path.GetTempPath(), "graph-" + Guid.NewGuid().ToString("N"));
    readonly string docs;
    readonly string log;

    public OneDriveCorporateApiTests()
    {
        docs = Path.Combine(root, "users", "alice@contoso.com", "Docs");
        log = Path.Combine(root, "rbScan.log");
        Directory.CreateDirectory(docs);
        // One line registering tenant, client ID and secret; Api()'s defaults match it, so only
        // the secret argument decides whether sign-in succeeds.
        File.WriteAllText(Path.Combine(root, "apps.txt"), "contoso app-1 s3cret\n");
        // The variable is process-wide, so every constructor sets it again before its test builds
        // an API.
        Environment.SetEnvironmentVariable("GRAPH_DRIVE_ROOT", root);
    }

    public void Dispose() => Directory.Delete(root, true);

    OneDriveCorporateApi Api(string secret = "s3cret") => new OneDriveCorporateApi
    {
        ClientID = "app-1", ClientSecret = secret, TenantID = "contoso", ONEDRIVE_USER_ID = "alice@contoso.com",
        DEBUG_LOG_PATH = log, OneDriveDownloadChunckSize = 5, ONEDRIVE_WRITE_FILE_OVERRIDE = true,
    };

    /// <summary>
    /// Writes size bytes into the user's Docs folder and returns the same bytes for later
    /// comparison.
    /// </summary>
    byte[] PutFile(string name, int size)
    {
        var data = new byte[size];
        // Bytes cycle through 0 to 250, so a chunk written at the wrong offset or left out changes
        // the content the tests compare.
        for (var i = 0; i < size; i++) data[i] = (byte)(i % 251);
        File.WriteAllBytes(Path.Combine(docs, name), data);
        return data;
    }

    static string Sha1(byte[] data) => Convert.ToBase64String(SHA1.Create().ComputeHash(data));

    [Fact]
    public void ValidateAccountSignsInToTheUsersDrive()
    {
        var api = Api();
        // ERROR_MESSAGE is the assertion message, so a failed sign-in reports the API's own
        // reason.
        Assert.True(api.Validate_Account(), api.ERROR_MESSAGE);
        Assert.NotEmpty(api.AccessToken);
    }

    [Fact]
    public void WrongClientSecretFailsValidateAccount()
    {
        var api = Api("not-the-secret");
        Assert.False(api.Validate_Account());
        Assert.StartsWith("AADSTS7000215: Invalid client secret", api.ERROR_MESSAGE);
    }

    [Fact]
    public void DownloadSavesTheFileAndItsId()
    {
        var data = PutFile("Report.docx", 70000);
        var dest = Path.Combine(root, "Report.docx");
        var api = Api();

        // .Result blocks until the download task ends.
        Assert.True(api.DownloadItemAndSaveAs("Docs", "Report.docx", data.Length, dest).Result, api.ERROR_MESSAGE);
        Assert.Equal(data, File.ReadAllBytes(dest));
        // A successful download both sets the integrity flag and records the drive's ID for the
        // file.
        Assert.True(api.FILE_INTEGRITY_VERIFIED);
        Assert.NotEmpty(api.ONEDRIVE_FILE_ID);
    }

    [Fact]
    public void FileOver100MBIsDownloadedInChunks()
    {
        var data = PutFile("big.bin", 104857600 + 4321);
        var dest = Path.Combine(root, "big.bin");

        // 104861921 bytes in 32768000-byte chunks: three full chunks cover 98304000 bytes, and the
        // remaining 6557921 make the fourth.
        Assert.True(Api().DownloadItemAndSaveAs("Docs", "big.bin", data.Length, dest).Result);
        Assert.Contains("Total chunks: 4", File.ReadAllText(log));      // 32768000-byte chunks with ONEDRIVE_WRITE_FILE_OVERRIDE
        Assert.Equal(Sha1(data), Sha1(File.ReadAllBytes(dest)));
    }

    [Fact]
    public void MissingFileIsReportedNotFound()
    {
        var api = Api();
        Assert.False(api.DownloadItemAndSaveAs("Docs", "missing.txt", 10, Path.Combine(root, "missing.txt")).Result);
        // The message names the file as folder and name joined by a slash.
        Assert.Equal("File not found - Filename: Docs/missing.txt", api.ERROR_MESSAGE);
    }

    [Fact]
    public void FileCutShortDuringTheDownloadFailsTheIntegrityCheck()
    {
        var data = PutFile("big.bin", 104857600 + 4321);
        var dest = Path.Combine(root, "big.bin");
        var api = Api();
        api.ONEDRIVE_WRITE_FILE_OVERRIDE = false;      // 5 MB chunks: 21 of them

        // Started without waiting; the loop below polls the log until the first of the 21 chunks
        // is reported, or the task has already ended, before the source is cut short.
        var download = api.DownloadItemAndSaveAs("Docs", "big.bin", data.Length, dest);
        while (!download.IsCompleted && !File.ReadAllText(log).Contains("Current chunk: 1(of)21")) Thread.Sleep(20);
        // Truncating the drive's file to zero bytes mid-download; the test then expects a false
        // result, an unverified file and a log line naming the failed path.
        new FileStream(Path.Combine(docs, "big.bin"), FileMode.Truncate).Dispose();

        Assert.False(download.Result);
        Assert.False(api.FILE_INTEGRITY_VERIFIED);
        Assert.Contains("FILE INTEGRITY VERIFY - FAILED => Docs/big.bin", File.ReadAllText(log));
    }
}
