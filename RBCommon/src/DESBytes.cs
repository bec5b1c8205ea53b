// The product's DES string cipher (the DESBytes COM library: clsDESBytes / clsDESBytesClass), written from its callers
// in 014, 017, 025, 026 and 028: DES (ECB, PKCS#7) under the library's hidden key, the cipher text as upper-case hex.
using System;
using System.Security.Cryptography;
using System.Text;

namespace DESBytes
{
    public class clsDESBytes
    {
        // The library's hidden key (the placeholder 028 names for it).
        private const string DES_KEY = "<DESKEY>";

        /// <summary>Decrypts the hex cipher text sHex; "" for an empty input.</summary>
        public string DecryptBYTES(ref string sHex)
        {
            if (string.IsNullOrEmpty(sHex)) return "";
            byte[] data = new byte[sHex.Length / 2];
            for (int i = 0; i < data.Length; i++) data[i] = Convert.ToByte(sHex.Substring(i * 2, 2), 16);
            using (var des = Create())
                return Encoding.UTF8.GetString(des.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
        }

        public string DecryptBYTES(string sHex)
        {
            return DecryptBYTES(ref sHex);
        }

        /// <summary>Encrypts sText into the hex that DecryptBYTES reads (026 stores the FTP login this way).</summary>
        public string EncryptBYTES(ref string sText)
        {
            byte[] data = Encoding.UTF8.GetBytes(sText ?? "");
            using (var des = Create())
                return BitConverter.ToString(des.CreateEncryptor().TransformFinalBlock(data, 0, data.Length)).Replace("-", "");
        }

        private static DES Create()
        {
            DES des = DES.Create();
            des.Mode = CipherMode.ECB;
            des.Padding = PaddingMode.PKCS7;
            des.Key = Encoding.ASCII.GetBytes(DES_KEY);
            return des;
        }
    }

    public class clsDESBytesClass : clsDESBytes
    {
    }
}
