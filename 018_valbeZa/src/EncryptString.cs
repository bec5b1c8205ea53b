/*
 * Encrypts a string with AES under a passphrase and returns Base64 text, and decrypts such text
 * back to the original string. Both methods derive the key and IV from the passphrase in the same
 * way, so Decrypt reverses only what Encrypt produced with the same passphrase. Neither method
 * throws: on empty input or any exception it returns the literal "error" and leaves the reason in
 * the static ERR_MESSAGE, which each call clears first.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace valbeZa
{
    public enum EncType { DotNetAES = 0, CyptoSys = 1 };
    public class EncryptString
    {
        /// <summary>
        /// One value shared by all callers and overwritten by every call, so it must be read right
        /// after the call it describes.
        /// </summary>
        public static string ERR_MESSAGE = "";

        public static string Encrypt(string inputString, string sKey)
        {
            try
            {
                ERR_MESSAGE = "";
                if (!string.IsNullOrEmpty(inputString) && !string.IsNullOrEmpty(sKey))
                {
                    // Encoding.Unicode gives UTF-16 bytes, and Decrypt decodes with the same
                    // encoding to get the text back.
                    byte[] inputData = Encoding.Unicode.GetBytes(inputString);

                    using (Aes aes = Aes.Create())
                    {
                        Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(sKey, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
                        // The derived byte stream continues between GetBytes calls, so the key is
                        // the first 32 bytes (AES-256) and the IV the next 16; both methods must
                        // keep this order.
                        aes.Key = pdb.GetBytes(32);
                        aes.IV = pdb.GetBytes(16);
                        using (MemoryStream ms = new MemoryStream())
                        {
                            using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                            {
                                cs.Write(inputData, 0, inputData.Length);
                                // Closing the CryptoStream writes the final padded block into ms;
                                // without it, ToArray would miss that block.
                                cs.Close();
                            }
                            inputString = Convert.ToBase64String(ms.ToArray());
                        }
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(inputString)) ERR_MESSAGE = "Inuput string is empty";
                    // When both arguments are empty, this message wins because it is assigned
                    // last.
                    if (string.IsNullOrEmpty(sKey)) ERR_MESSAGE = "Key is empty";
                    inputString = "error";
                }
            }

            catch (Exception ex)
            {
                inputString = "error";
                if (ex != null)
                {
                    // The inner exception's message is reported when there is one, otherwise the
                    // outer one.
                    if (ex.InnerException != null)
                    {
                        ERR_MESSAGE = ex.InnerException.Message.ToString();
                    }
                    else
                    {
                        ERR_MESSAGE = ex.Message.ToString();
                    }
                }
            }

            return inputString;
        }

        public static string Decrypt(string inputString, string sKey)
        {
            try
            {
                ERR_MESSAGE = "";
                if (!string.IsNullOrEmpty(inputString) && !string.IsNullOrEmpty(sKey))
                {
                    // Puts back '+' characters that turned into spaces, as happens when Base64
                    // passes through URL form encoding.
                    inputString = inputString.Replace(" ", "+");
                    // Malformed Base64 throws here, and the catch below turns that into "error".
                    byte[] inputData = Convert.FromBase64String(inputString);

                    using (Aes aes = Aes.Create())
                    {
                        Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(sKey, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
                        aes.Key = pdb.GetBytes(32);
                        aes.IV = pdb.GetBytes(16);
                        using (MemoryStream ms = new MemoryStream())
                        {
                            using (CryptoStream cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write))
                            {
                                cs.Write(inputData, 0, inputData.Length);
                                // Closing processes the final block and checks its padding, so a
                                // wrong passphrase usually fails here and is caught below.
                                cs.Close();
                            }
                            inputString = Encoding.Unicode.GetString(ms.ToArray());
                        }
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(inputString)) ERR_MESSAGE = "Inuput string is empty";
                    if (string.IsNullOrEmpty(sKey)) ERR_MESSAGE = "Key is empty";
                    inputString = "error";
                }
            }

            catch (Exception ex)
            {
                inputString = "error";
                if (ex != null)
                {
                    if (ex.InnerException != null)
                    {
                        ERR_MESSAGE = ex.InnerException.Message.ToString();
                    }
                    else
                    {
                        ERR_MESSAGE = ex.Message.ToString();
                    }
                }
            }

            return inputString;
        }
    }
}
