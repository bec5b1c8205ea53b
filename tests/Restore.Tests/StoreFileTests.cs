/*
 * Writes 5000 random bytes through rbCompress.xzip as a store file, then reads them back with
 * Manager.DecryptFile and Manager.DecompressFile and compares the result, covering whole-file
 * ciphers, the zip password of method 9 and a wrong password. A last test checks how
 * NGRestoreUI.TargetPath maps a source path under a redirected restore folder. Each instance gets
 * its own temp folder, made by the constructor and removed with everything in it by Dispose, so
 * the fixed names S1.x01, S1.zip and out never clash between tests.
 */
using System;
using System.IO;
using Restore.UIControls;
using Xunit;

// the tests share Manager's static state and the client settings in the registry
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Restore.Tests
{
    /// <summary>Manager reads store files the way rbCompress.xzip writes them (whole-file cipher, or zip AES for method 9).</summary>
    public class StoreFileTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "sf-" + Guid.NewGuid().ToString("N"));

        public StoreFileTests() { Directory.CreateDirectory(dir); }

        public void Dispose() { Directory.Delete(dir, true); }

        /// <summary>
        /// The generator is seeded with the method number, so each method always sees the same
        /// data. The store is deciphered to S1.zip with the hex key first and only then unzipped
        /// with the password, and the bytes returned are the extracted data.bin.
        /// </summary>
        byte[] RoundTrip(int method, string hexKey, string password)
        {
            string src = Path.Combine(dir, "in", "data.bin"), store = Path.Combine(dir, "S1.x01"), zip = Path.Combine(dir, "S1.zip");
            Directory.CreateDirectory(Path.GetDirectoryName(src));
            var data = new byte[5000];
            new Random(method).NextBytes(data);
            File.WriteAllBytes(src, data);
            Assert.True(new rbCompress.xzip { Source = src, Destination = store, EncryptMethod = method, StrHexKey = hexKey, CompPassword = password, intCompressionLevel = 6 }.ProcessZip());
            string name = null, comment = null, error = null;
            Assert.True(Manager.DecryptFile(store, zip, hexKey, method, false, false));
            // The error text doubles as the assertion message, so a failed unzip reports Manager's
            // reason.
            Assert.True(Manager.DecompressFile(zip, Path.Combine(dir, "out"), password, ref name, ref comment, ref error), error);
            Assert.EndsWith("data.bin", name);
            return File.ReadAllBytes(Path.Combine(dir, "out", "data.bin"));
        }

        [Theory]
        [InlineData(0, "0123456789ABCDEF")]           // 0 is DES, as 2
        [InlineData(7, "00112233445566778899AABBCCDDEEFF00112233445566778899AABBCCDDEEFF")]   // AES-256
        public void A_ciphered_store_file_decrypts_and_unzips_to_the_backed_up_bytes(int method, string hexKey)
        {
            byte[] back = RoundTrip(method, hexKey, "");
            Assert.Equal(File.ReadAllBytes(Path.Combine(dir, "in", "data.bin")), back);
        }

        [Fact]
        public void Method_9_is_zip_AES_opened_with_the_password_and_a_wrong_one_fails()
        {
            byte[] back = RoundTrip(9, "", "pass-9");
            Assert.Equal(File.ReadAllBytes(Path.Combine(dir, "in", "data.bin")), back);
            string name = null, comment = null, error = null;
            // Reuses the S1.zip that RoundTrip left behind, with a fresh out2 folder, so nothing
            // from the good extraction can satisfy this one.
            Assert.False(Manager.DecompressFile(Path.Combine(dir, "S1.zip"), Path.Combine(dir, "out2"), "wrong", ref name, ref comment, ref error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void A_redirected_target_keeps_the_path_below_the_drive_or_root()
        {
            try
            {
                var ui = new NGRestoreUI(true, dir);
                Assert.Equal(Path.Combine(dir, "Data", "a.txt"), ui.TargetPath(@"C:\Data\a.txt"));
                Assert.Equal(Path.Combine(dir, "srv", "b.txt"), ui.TargetPath("/srv/b.txt"));
                // Clearing sDPathNew switches the redirection off for the same ui object, so the
                // path comes back as given. The finally clears it again, because a failed
                // assertion would otherwise leave the static set for later tests.
                Manager.sDPathNew = "";
                Assert.Equal("/srv/b.txt", ui.TargetPath("/srv/b.txt"));
            }
            finally { Manager.sDPathNew = ""; }
        }
    }
}
