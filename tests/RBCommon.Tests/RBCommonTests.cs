/*
 * Covers the RBCommon helpers one at a time: reading and writing INIFile, round trips through DES,
 * AES-256 and cCryptoSys, Crypto's reading of both encryption schemes, RKey registry access, and
 * LogWriter's level filtering. Each test instance gets a fresh temp folder that Dispose removes,
 * and the file-based tests write only inside it. Static settings such as the LogWriter paths and
 * RKey.LOG_LEVEL are changed in place and are not restored.
 */
using System;
using System.IO;
using Microsoft.Win32;
using RBCommon;
using Xunit;

public class RBCommonTests : IDisposable
{
    private readonly string dir = Path.Combine(Path.GetTempPath(), "rbcommon-" + Guid.NewGuid().ToString("N"));

    public RBCommonTests() { Directory.CreateDirectory(dir); }

    public void Dispose() { Directory.Delete(dir, true); }

    [Fact]
    public void Ini_WriteThenRead_SectionsDefaultsAndMissingFile()
    {
        var ini = new INIFile(Path.Combine(dir, "BackupSetUp.ini"));
        ini.IniWriteValue("NGClient", "Token", "abc");
        ini.IniWriteValue("NGRestore", "LogLevel", "3");
        // Section and key names match without regard to case, so this write replaces the
        // NGClient/Token value. The stored names keep their first spelling, as the file check
        // below shows.
        ini.IniWriteValue("ngclient", "TOKEN", "xyz");

        Assert.Equal("xyz", ini.IniReadValue("NGClient", "Token"));
        Assert.Equal("3", ini.IniReadValue("NGRestore", "LogLevel", "0"));
        // A missing key, or a file that does not exist, returns the default that was passed in.
        Assert.Equal("0", ini.IniReadValue("NGRestore", "Missing", "0"));
        Assert.Equal("def", new INIFile(Path.Combine(dir, "none.ini")).IniReadValue("A", "B", "def"));
        // Sections are written in the order of their first write, with CRLF line ends.
        Assert.Contains("[NGClient]\r\nToken=xyz\r\n[NGRestore]", File.ReadAllText(ini.path));
    }

    [Fact]
    public void Ini_WriteSection_ReplacesTheSection()
    {
        var ini = new INIFile(Path.Combine(dir, "PSMailboxBackupStatus.ini"));
        ini.IniWriteValue("Mailboxes", "Old", "1");
        // WriteSection returns 1 here and drops every key already in the section before writing
        // the new body.
        Assert.Equal(1, ini.WriteSection("Mailboxes", "Box=2"));
        Assert.Equal("", ini.IniReadValue("Mailboxes", "Old"));
        Assert.Equal("2", ini.IniReadValue("Mailboxes", "Box"));
    }

    [Fact]
    public void Des_RoundTrip_AsThePartsCallIt()
    {
        string login = "user01";
        // EncryptBYTES takes the plain text by ref and returns hex. Decryption works both through
        // clsDESBytesClass by ref and through clsDESBytes by value.
        string hex = new DESBytes.clsDESBytes().EncryptBYTES(ref login);
        Assert.True(RKey.IsValidHex(hex));
        Assert.Equal("user01", new DESBytes.clsDESBytesClass().DecryptBYTES(ref hex));
        Assert.Equal("user01", new DESBytes.clsDESBytes().DecryptBYTES(hex));
    }

    [Fact]
    public void Aes256_FileRoundTrip_AndWrongPassphraseFails()
    {
        string plain = Path.Combine(dir, "Recover.clr"), enc = Path.Combine(dir, "recovery.dat"), back = Path.Combine(dir, "Recover.ini");
        File.WriteAllText(plain, "ServerURL=127.0.0.1\r\nFTPPort=2121\r\n");
        var aes = new aes256encryptdecrypt();

        Assert.True(aes.FileEncrypt(plain, enc, "pass phrase"));
        Assert.NotEqual(File.ReadAllBytes(plain), File.ReadAllBytes(enc));
        Assert.True(aes.FileDecrypt(enc, back, "pass phrase"));
        Assert.Equal(File.ReadAllText(plain), File.ReadAllText(back));
        // A wrong passphrase makes FileDecrypt return false rather than throw.
        Assert.False(aes.FileDecrypt(enc, back + "2", "other"));
    }

    [Fact]
    public void CryptoSys_LoginRoundTrip_WithAShortServerKey()
    {
        var c = new RBSysLibNet82.cCryptoSys();
        // A one-character key still gives valid hex output that decrypts back to the input.
        string sent = c.stringEncrypt("user$V.11.16", "7");
        Assert.True(RKey.IsValidHex(sent));
        Assert.Equal("user$V.11.16", c.stringDecrypt(sent, "7"));
        // Applying DxxDecrypt twice with the same key returns the input, so the operation undoes
        // itself.
        Assert.Equal("secret", c.DxxDecrypt(c.DxxDecrypt("secret", "k1"), "k1"));
    }

    [Fact]
    public void CryptoSys_EncryptFile_RoundTrip_AndUnknownMethod()
    {
        var c = new RBSysLibNet82.cCryptoSys();
        string src = Path.Combine(dir, "Recover.clr"), dst = Path.Combine(dir, "Escrow.dat"), back = Path.Combine(dir, "back.txt");
        File.WriteAllText(src, "--- Escrow Information ---");
        short method = 5;
        // The 32-character text becomes a hex key of 64 digits.
        string key = RKey.String2Hex("0123456789abcdef0123456789abcdef");
        bool fileOut = true, encrypt = true, decrypt = false;

        Assert.True(c.EncryptFile(ref method, ref src, ref dst, ref fileOut, ref key, ref encrypt));
        // The same call decrypts when the last flag is false; here it reads dst and writes back.
        Assert.True(c.EncryptFile(ref method, ref dst, ref back, ref fileOut, ref key, ref decrypt));
        Assert.Equal("--- Escrow Information ---", File.ReadAllText(back));
        method = 9;
        // Method 9 makes EncryptFile return false instead of throwing.
        Assert.False(c.EncryptFile(ref method, ref src, ref dst, ref fileOut, ref key, ref encrypt));
    }

    [Fact]
    public void Crypto_CheckAndDecrypt_ReadsBothSchemes()
    {
        string older = RKey.StringEncrypt("AKIA123");
        // StringCheckAndDecrypt reads both the .NET scheme and RKey.StringEncrypt's output,
        // telling the two apart from the input alone.
        Assert.Equal("AKIA123", Crypto.StringCheckAndDecrypt(Crypto.StringEncrypt_DotNet("AKIA123")));
        Assert.Equal("AKIA123", Crypto.StringCheckAndDecrypt(older));
        Assert.Equal("AKIA123", new RBSysLibNet82.cCryptoSys().stringDecrypt(older, "DECRYPTION_KEY_PLACEHOLDER"));
        // Plain text passed with true comes back unchanged.
        Assert.Equal("plain text", Crypto.StringDecrypt("plain text", true));
    }

    [Fact]
    public void RKey_RegistrySettings_ReadBack()
    {
        string name = "RBCommonTest_" + Guid.NewGuid().ToString("N");
        var r = new RKey();
        try
        {
            r.SetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, name, "C:\\RB\\");
            // A value written under REMOTE_BACKUP_SETTINGS also reads back under QUADAVIO_SETTINGS
            // and through INIFile.GetRegKeyValue, so all three reach the same registry key.
            Assert.Equal("C:\\RB\\", r.GetRegKeyValue(RKey.QUADAVIO_SETTINGS, name, ""));
            Assert.Equal("C:\\RB\\", new INIFile("x").GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, name, ""));
            Assert.Equal("none", r.GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, name + "x", "none"));
        }
        finally
        {
            // The value is removed in finally, so a failed assertion leaves nothing behind under
            // HKLM; k is null when the key is missing.
            using (var k = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\" + RKey.REMOTE_BACKUP_SETTINGS, true))
                k?.DeleteValue(name, false);
        }
    }

    [Fact]
    public void LogWriter_WritesByLevelAndLog()
    {
        LogWriter.SESSION_LOG_PATH = Path.Combine(dir, "SessionLog.txt");
        LogWriter.BACKUP_LOG_PATH = Path.Combine(dir, "Backup.log");
        // With LOG_LEVEL at 0, only level-0 messages reach the session log.
        RKey.LOG_LEVEL = 0;
        var log = new LogWriter();
        log.WriteLog("shown", 0, 0, "S");
        log.WriteLog("verbose", 3, 0, "S");
        // The tag passed last appears in brackets before the text, as in [T] both in Backup.log.
        log.WriteLog("both", 0, 3, "T");

        string session = File.ReadAllText(LogWriter.SESSION_LOG_PATH);
        Assert.Contains("[S] shown", session);
        Assert.DoesNotContain("verbose", session);
        Assert.Contains("[T] both", File.ReadAllText(LogWriter.BACKUP_LOG_PATH));
    }
}
