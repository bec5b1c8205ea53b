// Stand-in for the CryptoSys API (DI Management): CryptoSysAPI.Cnv and CryptoSysAPI.Des as 028 and 001 call them,
// and the VB declarations module's BLF_Hex (class CryptoCryptoSys) that 001 calls. DES and Blowfish come from
// BouncyCastle, in ECB mode on whole blocks given in hex, as the CryptoSys hex functions take them.
using System;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace CryptoSysAPI
{
    public enum Mode { ECB }

    /// <summary>Conversions; a string is taken as one byte a character (ISO-8859-1, the ANSI range).</summary>
    public static class Cnv
    {
        private static readonly Encoding Ansi = Encoding.GetEncoding(28591);

        public static byte[] FromHex(string s)
        {
            var b = new byte[s.Length / 2];
            for (int i = 0; i < b.Length; i++) b[i] = Convert.ToByte(s.Substring(2 * i, 2), 16);
            return b;
        }

        internal static string ToHex(byte[] b) { return BitConverter.ToString(b).Replace("-", ""); }

        public static string ToHex(string s) { return ToHex(Ansi.GetBytes(s)); }

        public static string StringFromHex(string s) { return Ansi.GetString(FromHex(s)); }

        /// <summary>Runs the block cipher over whole blocks in ECB mode; null when the data is no whole number of blocks.</summary>
        internal static byte[] Ecb(IBlockCipher engine, byte[] key, byte[] data, bool encrypt)
        {
            int size = engine.GetBlockSize();
            if (data.Length % size != 0) return null;
            engine.Init(encrypt, new KeyParameter(key));
            var output = new byte[data.Length];
            for (int i = 0; i < data.Length; i += size) engine.ProcessBlock(data, i, output, i);
            return output;
        }
    }

    public static class Des
    {
        /// <summary>DES-decrypts the hex input with the 8-byte hex key; "" when the input or key is wrong.</summary>
        public static string Decrypt(string inputHex, string keyHex, Mode mode, string ivHex)
        {
            try
            {
                var key = Cnv.FromHex(keyHex);
                if (key.Length != 8) return "";
                var output = Cnv.Ecb(new DesEngine(), key, Cnv.FromHex(inputHex), false);
                return output == null ? "" : Cnv.ToHex(output);
            }
            catch (FormatException)
            {
                return "";
            }
        }
    }
}

/// <summary>The CryptoSys VB declarations (diCryptoSys.dll) as the converted code names them.</summary>
public static class CryptoCryptoSys
{
    /// <summary>Blowfish in ECB mode: sOutput gets the hex result of sInput (hex, whole 8-byte blocks) under the hex
    /// key sHexKey (1 to 56 bytes). Returns 0 on success; 1 for a key or data that is no valid hex, 2 for a wrong key
    /// length, 3 for data that is no whole number of blocks (sOutput is then left as it was).</summary>
    public static long BLF_Hex(ref string sOutput, ref string sInput, ref string sHexKey, bool bEncrypt)
    {
        byte[] key, data;
        try
        {
            key = CryptoSysAPI.Cnv.FromHex(sHexKey);
            data = CryptoSysAPI.Cnv.FromHex(sInput);
        }
        catch (FormatException)
        {
            return 1;
        }
        if (sHexKey.Length % 2 != 0 || sInput.Length % 2 != 0) return 1;
        if (key.Length < 1 || key.Length > 56) return 2;
        // BouncyCastle takes 4 to 56 key bytes; Blowfish's key schedule cycles the key, so a shorter key repeated
        // to 4 bytes or more gives the same cipher.
        var k = key;
        while (k.Length < 4) k = Concat(k, key);
        var output = CryptoSysAPI.Cnv.Ecb(new BlowfishEngine(), k, data, bEncrypt);
        if (output == null) return 3;
        sOutput = CryptoSysAPI.Cnv.ToHex(output);
        return 0;
    }

    private static byte[] Concat(byte[] a, byte[] b)
    {
        var r = new byte[a.Length + b.Length];
        Buffer.BlockCopy(a, 0, r, 0, a.Length);
        Buffer.BlockCopy(b, 0, r, a.Length, b.Length);
        return r;
    }
}

// 017, 026 and 028 import this namespace without using a type from it.
namespace diCrSysAPINet { internal static class NamespaceMarker { } }
