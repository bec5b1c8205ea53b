using valbeZa;
using Xunit;

public class EncryptStringTests
{
    [Fact]
    public void EncryptThenDecryptGivesTheTextBack()
    {
        // AES-256-CBC over UTF-16LE, key and IV from PBKDF2-SHA1 (1000 rounds, 13 zero bytes of salt);
        // the expected text was worked out with Python's hashlib and openssl enc.
        string cipher = EncryptString.Encrypt("backup", "secret");
        Assert.Equal("kk7JCxBKvfqiCefJUVKp+Q==", cipher);
        Assert.Equal("backup", EncryptString.Decrypt(cipher, "secret"));
    }

    [Fact]
    public void WrongKeyGivesError()
    {
        string cipher = EncryptString.Encrypt("Remote Backup", "right key");
        Assert.Equal("error", EncryptString.Decrypt(cipher, "wrong key"));
        Assert.NotEqual("", EncryptString.ERR_MESSAGE);
    }

    [Fact]
    public void EmptyKeyGivesError()
    {
        Assert.Equal("error", EncryptString.Encrypt("text", ""));
        Assert.Equal("Key is empty", EncryptString.ERR_MESSAGE);
    }
}
