/*
 * Tests the velreVelPlugin cloud uploads and deletes against local endpoints: an S3-compatible
 * server run by Node on a loopback port, and folders named by the GOOGLE_DRIVE_ROOT and
 * DROPBOX_ROOT environment variables. S3Server is a class fixture, started once for all CloudTests
 * and killed afterwards, while each test gets its own temp folder for logs and for the store files
 * StoreFile builds. The plugin is configured through static fields, so every test sets the ones it
 * uses before creating a plugin. Dispose clears the Google token folder and name so the next test
 * starts without them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Amazon.S3;
using velreVelPlugins;
using Xunit;

// Starts the S3 server (s3server.js) on a free loopback port for the tests, and stops it after them.
public sealed class S3Server : IDisposable
{
    /// <summary>
    /// The bucket and credentials the server is started with. The S3 tests pass Secret, or a
    /// different value to cause a signature failure.
    /// </summary>
    public const string Bucket = "rb-bucket", Key = "S3RVER", Secret = "S3RVER";
    public readonly string Url;
    private readonly Process node;
    private readonly string dir = Path.Combine(Path.GetTempPath(), "s3rver-" + Guid.NewGuid().ToString("N"));

    public S3Server()
    {
        Directory.CreateDirectory(dir);
        // The script gets the data folder and the bucket name and reports its port on standard
        // output, which has to be redirected to be read.
        node = Process.Start(new ProcessStartInfo("node", "s3server.js \"" + dir + "\" " + Bucket)
        {
            WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory, UseShellExecute = false, RedirectStandardOutput = true,
        });
        // Blocks until the first line arrives; null means the process ended without printing. The
        // last space-separated word of the line is taken as the port.
        var line = node.StandardOutput.ReadLine() ?? throw new InvalidOperationException("s3rver did not start (npm install -g @20minutes/s3rver@4.0.4)");
        Url = "http://127.0.0.1:" + line.Split(' ').Last();
    }

    /// <summary>
    /// Path-style addressing keeps the bucket in the URL path, so requests go to the loopback URL
    /// and not to a host named after the bucket.
    /// </summary>
    public AmazonS3Client Client() =>
        new AmazonS3Client(Key, Secret, new AmazonS3Config { ServiceURL = Url, ForcePathStyle = true });

    public void Dispose()
    {
        // Kills the server only if it is still running, then waits up to five seconds for it to
        // exit before its data folder is deleted.
        if (!node.HasExited) node.Kill();
        node.WaitForExit(5000);
        Directory.Delete(dir, true);
    }
}

public class CloudTests : IClassFixture<S3Server>, IDisposable
{
    private readonly S3Server s3;
    private readonly string dir = Path.Combine(Path.GetTempPath(), "rbcloud-" + Guid.NewGuid().ToString("N"));

    public CloudTests(S3Server server)
    {
        s3 = server;
        Directory.CreateDirectory(dir);
        velreVelPlugin.LogLevel = 3;
        // The logs go into this test's folder, so assertions that read BackupLog and DebugLog see
        // only this test's lines.
        velreVelPlugin.BackupLog = Path.Combine(dir, "BackupLog.log");
        velreVelPlugin.DebugLog = Path.Combine(dir, "rbPrep.log");
        velreVelPlugin.SessionLog = Path.Combine(dir, "SessionLog.txt");
    }

    public void Dispose()
    {
        Directory.Delete(dir, true);
        // The token folder is removed only when a Google test set a name. With an empty name,
        // Tokens() would point at the Json folder itself.
        if (velreVelPlugin.GoogleDriveJasonName != "" && Directory.Exists(Tokens())) Directory.Delete(Tokens(), true);
        velreVelPlugin.GoogleDriveJasonName = "";
    }

    private static string Tokens() => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Json", velreVelPlugin.GoogleDriveJasonName);

    // A store file in the prepare cache, as 029 leaves it: <temp>\Cache\<subfolder>\<store name>.
    private string StoreFile(string name, int size)
    {
        var path = Path.Combine(dir, "Cache", "001", name);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        // Each byte is i*7 truncated to a byte, so the content varies and a wrong offset or order
        // fails the byte comparisons.
        File.WriteAllBytes(path, Enumerable.Range(0, size).Select(i => (byte)(i * 7)).ToArray());
        return path;
    }

    private void SetS3(string secret)
    {
        velreVelPlugin.rbAWSAccessKey = S3Server.Key;
        velreVelPlugin.rbAWSSecretKey = secret;
        velreVelPlugin.rbAWSRegionEndpoint = s3.Url;
        velreVelPlugin.rbAWSBucketName = S3Server.Bucket;
        // The user name becomes the first segment of the object key, followed by the subfolder and
        // the store name.
        velreVelPlugin.FtpUsernName = "jdoe";
    }

    private bool ObjectExists(string key)
    {
        using (var client = s3.Client())
        {
            // GetObjectMetadata is a HEAD request. A 404 means there is no object, and any other
            // error still propagates.
            try { client.GetObjectMetadata(S3Server.Bucket, key); return true; }
            catch (AmazonS3Exception ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound) { return false; }
        }
    }

    [Fact]
    public void S3_and_Wasabi_upload_puts_the_store_file_in_the_bucket_under_user_and_subfolder()
    {
        var file = StoreFile("A1B2.001", 3000);
        SetS3(S3Server.Secret);

        // The arguments are the store name, the local path, the subfolder and the original file
        // name. The object key is built from the user name, the subfolder and the store name.
        Assert.True(new velreVelPlugin().TransferUtilityUploadFileToAwsS3("A1B2.001", file, "001", @"C:\Data\report.doc"));

        using (var client = s3.Client())
        using (var obj = client.GetObject(S3Server.Bucket, "jdoe/001/A1B2.001"))
        using (var copy = new MemoryStream())
        {
            obj.ResponseStream.CopyTo(copy);
            Assert.Equal(File.ReadAllBytes(file), copy.ToArray());
        }
        // An empty upload status after the call means the upload succeeded.
        Assert.Equal("", velreVelPlugin.rbAWSUploadStatus);
    }

    [Fact]
    public void Purge_deletes_the_expired_store_file_from_the_bucket()
    {
        SetS3(S3Server.Secret);
        Assert.True(new velreVelPlugin().TransferUtilityUploadFileToAwsS3("OLD1.001", StoreFile("OLD1.001", 10), "001", "old.txt"));
        Assert.True(ObjectExists("jdoe/001/OLD1.001"));

        // 024 passes the subfolder as the catalog stores it.
        Assert.True(new velreVelPlugin().DeleteFileFromAwsS3("OLD1.001", "/001", "old.txt"));

        // The object under the plain subfolder is gone even though the subfolder was passed as
        // /001.
        Assert.False(ObjectExists("jdoe/001/OLD1.001"));
    }

    [Fact]
    public void Wrong_S3_secret_fails_the_upload_and_logs_the_service_error()
    {
        SetS3("not-the-secret");

        // The server rejects the request signature, so the upload returns false, the service's
        // error code goes to BackupLog, and no object is left behind.
        Assert.False(new velreVelPlugin().TransferUtilityUploadFileToAwsS3("BAD1.001", StoreFile("BAD1.001", 10), "001", "bad.txt"));

        Assert.Contains("SignatureDoesNotMatch", File.ReadAllText(velreVelPlugin.BackupLog));
        Assert.False(ObjectExists("jdoe/001/BAD1.001"));
    }

    private string GoogleDrive()
    {
        var drive = Path.Combine(dir, "gdrive");
        Directory.CreateDirectory(Path.Combine(drive, "RB"));
        Environment.SetEnvironmentVariable("GOOGLE_DRIVE_ROOT", drive);
        // rbClient keeps the signed-in token in <program>\Json\<CloudID>_token.json\ (a FileDataStore folder).
        velreVelPlugin.GoogleDriveJasonName = Guid.NewGuid().ToString("N") + "_token.json";
        Directory.CreateDirectory(Tokens());
        // The token response is saved under the file name FileDataStore uses for the "user" key,
        // so the plugin loads a stored token instead of signing in.
        File.WriteAllText(Path.Combine(Tokens(), "Google.Apis.Auth.OAuth2.Responses.TokenResponse-user"), "{\"access_token\":\"ya29.test\"}");
        return drive;
    }

    [Fact]
    public void Google_Drive_creates_the_subfolder_once_and_uploads_into_it()
    {
        var drive = GoogleDrive();
        var file = StoreFile("G1.001", 500);
        var plugin = new velreVelPlugin();

        // As 029 does: look the subfolder up under the root folder, create it when missing, upload into it.
        Assert.Equal("", plugin.GoogleDriveCheckFileOrFolderExists("001", true, "RB"));
        // The returned folder id is passed as the parent of the upload.
        var folder = plugin.GoogleDriveCreateFolder("001", "RB");
        var id = plugin.UploadFileToGoogleDrive(folder, "G1.001", file, "report.doc");

        // A second lookup now returns the created folder's id, so the folder is found and not
        // created again.
        Assert.Equal(folder, plugin.GoogleDriveCheckFileOrFolderExists("001", true, "RB"));
        Assert.NotEqual("", id);
        Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(drive, "RB", "001", "G1.001")));
    }

    [Fact]
    public void Google_Drive_purge_deletes_the_file_by_its_id()
    {
        var drive = GoogleDrive();
        var plugin = new velreVelPlugin();
        var id = plugin.UploadFileToGoogleDrive("RB", "G2.001", StoreFile("G2.001", 5), "a.txt");

        // Deleting by the id the upload returned succeeds once. A second call on the same id
        // returns false because the file is already gone.
        Assert.True(plugin.DeleteFileFromGoogleDrive(id, "", "G2.001", "a.txt"));
        Assert.False(File.Exists(Path.Combine(drive, "RB", "G2.001")));
        Assert.False(plugin.DeleteFileFromGoogleDrive(id, "", "G2.001", "a.txt"));
    }

    private string Dropbox(int chunkSize)
    {
        var root = Path.Combine(dir, "dropbox");
        Environment.SetEnvironmentVariable("DROPBOX_ROOT", root);
        velreVelPlugin.Dropbox_AccessKey = "appkey";
        velreVelPlugin.Dropbox_SecretKey = "appsecret";
        velreVelPlugin.Dropbox_RedirectUri = "http://127.0.0.1/";
        velreVelPlugin.Dropbox_RefreshToken = "refresh";
        velreVelPlugin.Dropbox_AccessToken = "access";
        velreVelPlugin.Dropbox_RetryCount = 5;
        // The chunk size is a static field, so it is set again for each test that uses Dropbox.
        velreVelPlugin.Dropbox_ChunkSize = chunkSize;
        return root;
    }

    [Fact]
    public void Dropbox_uploads_in_chunks_of_the_chunk_size()
    {
        var root = Dropbox(1000);
        var file = StoreFile("D1.001", 2500);

        // 029 reads IsCompleted at once, without waiting.
        Task<bool> task = new velreVelPlugin().UploadFileToDropboxAsync("001", file, "report.doc");

        // The task has already completed when it is returned, so checking IsCompleted at once does
        // not race the upload.
        Assert.True(task.IsCompleted && task.Result);
        Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(root, "001", "D1.001")));
        var chunks = File.ReadAllLines(velreVelPlugin.DebugLog).Where(l => l.Contains("/001/D1.001 chunk")).ToArray();
        // 2500 bytes in 1000-byte chunks gives three chunks, at offsets 0, 1000 and 2000, the last
        // holding 500 bytes. Each chunk is logged once to DebugLog.
        Assert.Equal(3, chunks.Length);
        Assert.EndsWith("chunk 3 at 2000 (500 bytes)", chunks[2]);
    }

    [Fact]
    public void Dropbox_purge_deletes_the_store_file()
    {
        var root = Dropbox(1000);
        // Result blocks until the upload finishes, so the file exists before the delete.
        Assert.True(new velreVelPlugin().UploadFileToDropboxAsync("001", StoreFile("D2.001", 10), "a.txt").Result);

        Assert.True(new velreVelPlugin().DeleteFileFromDropbox("D2.001", "001", "a.txt"));
        Assert.False(File.Exists(Path.Combine(root, "001", "D2.001")));
    }
}
