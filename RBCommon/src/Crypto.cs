// The product's string crypto for stored credentials, written from its callers in 024 and 026: the older scheme is the
// CryptoSys string cipher (RBSysLibNet82.cCryptoSys, as 014 reads these values), the newer one valbeZa's .NET AES.
public static class Crypto
{
    /// <summary>The newer (.NET AES) scheme.</summary>
    public static string StringEncrypt_DotNet(string s)
    {
        return valbeZa.EncryptString.Encrypt(s, RBCommon.RKey.STRING_KEY);
    }

    /// <summary>The older scheme; with bCheckHex a value that is not hex (never encrypted) comes back as it is.</summary>
    public static string StringDecrypt(string s, bool bCheckHex)
    {
        if (bCheckHex && !RBCommon.RKey.IsValidHex(s)) return s;
        return new RBSysLibNet82.cCryptoSys().stringDecrypt(s, RBCommon.RKey.STRING_KEY);
    }

    /// <summary>Decrypts a value stored under either scheme: the newer one first, else the older one.</summary>
    public static string StringCheckAndDecrypt(string s)
    {
        if (string.IsNullOrEmpty(s)) return s;
        string r = valbeZa.EncryptString.Decrypt(s, RBCommon.RKey.STRING_KEY);
        if (r != "error") return r;
        try
        {
            return StringDecrypt(s, true);
        }
        catch (System.Exception)
        {
            return s;
        }
    }
}
