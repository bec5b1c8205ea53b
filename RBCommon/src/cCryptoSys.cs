// The product's own crypto wrapper RBSysLibNet82.cCryptoSys (no part holds it), written from its callers in
// 014, 015, 017, 025, 026 and 028. Blowfish comes from BouncyCastle, the other ciphers too.
using System;
using System.IO;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace RBSysLibNet82
{
    public class cCryptoSys
    {
        /// <summary>Blowfish (ECB, PKCS#7) of the UTF-8 text under the key's text; the result is upper-case hex.</summary>
        public string stringEncrypt(string sText, string sKey)
        {
            return ToHex(Run(new BlowfishEngine(), Encoding.UTF8.GetBytes(sKey), Encoding.UTF8.GetBytes(sText), true));
        }

        /// <summary>Undoes stringEncrypt with the same key.</summary>
        public string stringDecrypt(string sHex, string sKey)
        {
            return Encoding.UTF8.GetString(Run(new BlowfishEngine(), Encoding.UTF8.GetBytes(sKey), FromHex(sHex), false));
        }

        /// <summary>The Stamin32 DxXCrypted cipher at offset 0: each character XOR the key's characters in turn
        /// (its own inverse).</summary>
        public string DxxDecrypt(string strInput, string strKey)
        {
            if (string.IsNullOrEmpty(strKey)) return strInput;
            var sb = new StringBuilder(strInput.Length);
            for (int i = 0; i < strInput.Length; i++)
                sb.Append((char)(strInput[i] ^ strKey[i % strKey.Length]));
            return sb.ToString();
        }

        /// <summary>Encrypts (bEncrypt) or decrypts the file sIn into sOut with the hex key sKeyHex. hCrypSys is the
        /// product's method number less 2: 0 DES, 1 Triple-DES, 2 Blowfish, 3 AES-128, 4 AES-192, 5 AES-256 (ECB, PKCS#7).
        /// Returns false when the method is unknown or the work fails.</summary>
        public bool EncryptFile(ref short hCrypSys, ref string sIn, ref string sOut, ref bool bFileOut, ref string sKeyHex, ref bool bEncrypt)
        {
            IBlockCipher engine;
            switch (hCrypSys)
            {
                case 0: engine = new DesEngine(); break;
                case 1: engine = new DesEdeEngine(); break;
                case 2: engine = new BlowfishEngine(); break;
                case 3:
                case 4:
                case 5: engine = new AesEngine(); break;
                default: return false;
            }
            try
            {
                File.WriteAllBytes(sOut, Run(engine, FromHex(sKeyHex), File.ReadAllBytes(sIn), bEncrypt));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static byte[] Run(IBlockCipher engine, byte[] key, byte[] data, bool encrypt)
        {
            // Blowfish takes 1 to 56 key bytes; its key schedule cycles the key, so whole repeats of a key shorter than
            // the engine's 4-byte floor give the same cipher.
            if (engine is BlowfishEngine && key.Length > 0 && key.Length < 4)
            {
                var k = key;
                while (key.Length < 4) key = Concat(key, k);
            }
            var cipher = new PaddedBufferedBlockCipher(engine, new Pkcs7Padding());
            cipher.Init(encrypt, new KeyParameter(key));
            return cipher.DoFinal(data);
        }

        private static byte[] Concat(byte[] a, byte[] b)
        {
            var r = new byte[a.Length + b.Length];
            Buffer.BlockCopy(a, 0, r, 0, a.Length);
            Buffer.BlockCopy(b, 0, r, a.Length, b.Length);
            return r;
        }

        private static string ToHex(byte[] data)
        {
            return BitConverter.ToString(data).Replace("-", "");
        }

        private static byte[] FromHex(string hex)
        {
            var data = new byte[hex.Length / 2];
            for (int i = 0; i < data.Length; i++)
                data[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            return data;
        }
    }
}
