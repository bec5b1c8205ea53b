/*
 * Checks three libraries through the calls the backup client makes. An Xceed zip archive written
 * with WinZip AES-256, maximum compression and a comment is read back with DotNetZip. A binary
 * patch built from two files is applied to the older file and must reproduce the newer one.
 * Blowfish hex encryption is checked against a fixed vector and by a round trip. Each test gets
 * its own temp folder, which the constructor creates and Dispose deletes recursively; xUnit builds
 * a new instance for every test.
 */
using System;
using System.IO;
using System.Linq;
using Ionic.Zip;
using Xceed.FileSystem;
using Xceed.Zip;
using Xunit;

public class StubsTests : IDisposable
{
    /// <summary>
    /// A new GUID for each instance keeps tests and repeated runs from sharing files.
    /// </summary>
    private readonly string dir = Path.Combine(Path.GetTempPath(), "stubs-" + Guid.NewGuid().ToString("N"));

    public StubsTests() { Directory.CreateDirectory(dir); }

    public void Dispose() { Directory.Delete(dir, true); }

    [Fact]
    public void XceedZipWithAesPasswordAndCommentReadsBackWithDotNetZip()
    {
        // as ScanEngine.BCCompress / Encrypt_Xceed_Aes (029) write an archive
        string source = Path.Combine(dir, "data.txt"), zipName = Path.Combine(dir, "data.zip");
        // 14 characters repeated 500 times gives 7000 bytes of very compressible text; the byte
        // count reported while copying must match this length.
        File.WriteAllText(source, string.Concat(Enumerable.Repeat("remote backup ", 500)));
        var zipFile = new DiskFile(zipName);
        // The empty zip file is created on disk first, and ZipArchive is then opened over it.
        zipFile.Create();
        var zipArchive = new ZipArchive(zipFile);
        zipArchive.DefaultCompressionLevel = Xceed.Compression.CompressionLevel.Highest;
        zipArchive.DefaultEncryptionMethod = EncryptionMethod.WinZipAes;
        zipArchive.DefaultEncryptionPassword = "s3cret";
        zipArchive.DefaultEncryptionStrength = 256;
        zipArchive.Comment = @"ext\mapping.txt";
        long bytes = 0;
        var events = new ZipEvents();
        // The handler keeps only the latest Processed value. After the copy it therefore holds the
        // bytes processed for the single file, which is compared with the source length.
        events.ByteProgression += (s, e) => bytes = e.CurrentFileBytes.Processed;
        // Copying into the archive folder \Data\Sub with replace set to true produces an entry
        // that DotNetZip names Data/Sub/data.txt, with forward slashes.
        new DiskFile(source).CopyTo(events, null, zipArchive.GetFolder(@"\Data\Sub"), true);

        Assert.Equal(new FileInfo(source).Length, bytes);
        using (var zip = ZipFile.Read(zipName))
        {
            Assert.Equal(@"ext\mapping.txt", zip.Comment);
            var entry = zip["Data/Sub/data.txt"];
            Assert.Equal(EncryptionAlgorithm.WinZipAes256, entry.Encryption);
            // A wrong password must raise BadPasswordException, which shows the entry is encrypted
            // and not only marked as encrypted.
            Assert.Throws<BadPasswordException>(() => entry.ExtractWithPassword(new MemoryStream(), "wrong"));
            var output = new MemoryStream();
            entry.ExtractWithPassword(output, "s3cret");
            Assert.Equal(File.ReadAllBytes(source), output.ToArray());
        }
    }

    [Fact]
    public void PatchFromTwoFilesAppliedToTheOldGivesTheNew()
    {
        string oldFile = Path.Combine(dir, "base.mdb"), newFile = Path.Combine(dir, "now.mdb");
        string patch = Path.Combine(dir, "now.pat"), output = Path.Combine(dir, "out.mdb");
        // The fixed seed makes the base data the same on every run.
        var rnd = new Random(5);
        var oldData = new byte[200000];
        rnd.NextBytes(oldData);
        // The new data keeps bytes 0..49999, puts 3 new bytes in place of the 10 bytes at
        // 50000..50009, then continues with the rest. That gives 199993 bytes, with everything
        // after the edit shifted back by 7.
        var newData = oldData.Take(50000).Concat(new byte[] { 1, 2, 3 }).Concat(oldData.Skip(50010)).ToArray();
        // Flipping one byte at index 150000 adds a second difference, well after the shifted edit.
        newData[150000] ^= 0xff;
        File.WriteAllBytes(oldFile, oldData);
        File.WriteAllBytes(newFile, newData);

        // 014 generates the patch and waits for 65535; 017 applies it and accepts a status of 100 or more
        Assert.Equal(1, PWCE2G.PwgGeneratePatch(oldFile, newFile, patch));
        Assert.True(PWCE2G.PwgGetRunningStatus() >= 65535);
        // Two small edits in 200000 random bytes must give a patch under 2000 bytes, so the patch
        // holds the differences and not the whole new file.
        Assert.True(new FileInfo(patch).Length < 2000);
        // Thread mode is given 0 before applying, and the checks that follow read the status and
        // the output file as soon as the call returns.
        PWCE2A.PwaEnableThreadMode(0);
        Assert.Equal(0, PWCE2A.PwaApplyPatch(patch, oldFile, output));
        Assert.True(PWCE2A.PwaGetRunningStatus() >= 100);
        Assert.Equal(newData, File.ReadAllBytes(output));

        // a patch applied to a base it was not made from fails with a negative status
        File.WriteAllBytes(oldFile, newData);
        Assert.Equal(3, PWCE2A.PwaApplyPatch(patch, oldFile, output));
        Assert.True(PWCE2A.PwaGetRunningStatus() < 0);
    }

    [Fact]
    public void BlowfishHexRoundTrip()
    {
        // Schneier's test vector: key and plaintext all zero bytes
        string output = "", input = "0000000000000000", key = "0000000000000000";
        // BLF_Hex takes hex strings by ref, writes its result into the first argument and returns
        // 0 on success. The last argument picks encryption (true) or decryption (false).
        Assert.Equal(0, CryptoCryptoSys.BLF_Hex(ref output, ref input, ref key, true));
        Assert.Equal("4EF997456198DD78", output);

        // 16 ASCII characters become 32 hex digits, exactly two 8-byte Blowfish blocks, so the
        // round trip needs no padding.
        string text = CryptoSysAPI.Cnv.ToHex("Remote Backup 16"), cipher = "", plain = "";
        // The same key is used in both directions, so decrypting the cipher hex must give back the
        // original text.
        key = "FEDCBA9876543210";
        Assert.Equal(0, CryptoCryptoSys.BLF_Hex(ref cipher, ref text, ref key, true));
        Assert.Equal(0, CryptoCryptoSys.BLF_Hex(ref plain, ref cipher, ref key, false));
        Assert.Equal("Remote Backup 16", CryptoSysAPI.Cnv.StringFromHex(plain));
    }
}
