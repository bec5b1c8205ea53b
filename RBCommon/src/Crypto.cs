// The product's string crypto for stored credentials, written from its callers in 024 and 026: the newer scheme
// ("DotNet", 026 UpdateDotNetEncryption) is the DESBytes hex that 028 DecryptString, 017 DecryptString, 001 and 014 read;
// the older one the CryptoSys string cipher (RBSysLibNet82.cCryptoSys, as 014 reads the SetNames logins).
public static class Crypto
{
    /// <summary>The newer scheme: DESBytes hex.</summary>
    public static string StringEncrypt_DotNet(string s)
    {
        return new DESBytes.clsDESBytes().EncryptBYTES(ref s);
    }

    /// <summary>The older scheme; with bCheckHex a value that is not hex (never encrypted) comes back as it is.</summary>
    public static string StringDecrypt(string s, bool bCheckHex)
    {
        if (bCheckHex && !RBCommon.RKey.IsValidHex(s)) return s;
        return new RBSysLibNet82.cCryptoSys().stringDecrypt(s, RBCommon.RKey.STRING_KEY);
    }

    /// <summary>Decrypts a value stored under either scheme: the newer one first, else the older one; a value that
    /// neither decrypts (never encrypted) comes back as it is.</summary>
    public static string StringCheckAndDecrypt(string s)
    {
        if (!RBCommon.RKey.IsValidHex(s)) return s;
        try
        {
            return new DESBytes.clsDESBytes().DecryptBYTES(s);
        }
        catch (System.Exception)
        {
        }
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
