// The product's AES-256 file cipher, written from its callers in 017 (FileDecrypt of recovery.dat) and 026
// (FileEncrypt of the recovery and key files): AES-256-CBC with key and IV drawn from the passphrase and a random
// salt (PBKDF2) that leads the output file.
using System;
using System.IO;
using System.Security.Cryptography;

public class aes256encryptdecrypt
{
    private const int SALT_SIZE = 16;

    public bool FileEncrypt(string sInFile, string sOutFile, string sPassword)
    {
        try
        {
            byte[] salt = new byte[SALT_SIZE];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(salt);
            byte[] data = File.ReadAllBytes(sInFile);
            using (Aes aes = Create(sPassword, salt))
            using (var fs = new FileStream(sOutFile, FileMode.Create))
            {
                fs.Write(salt, 0, salt.Length);
                using (var cs = new CryptoStream(fs, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    cs.Write(data, 0, data.Length);
            }
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public bool FileDecrypt(string sInFile, string sOutFile, string sPassword)
    {
        try
        {
            byte[] data = File.ReadAllBytes(sInFile);
            byte[] salt = new byte[SALT_SIZE];
            Buffer.BlockCopy(data, 0, salt, 0, SALT_SIZE);
            using (Aes aes = Create(sPassword, salt))
                File.WriteAllBytes(sOutFile, aes.CreateDecryptor().TransformFinalBlock(data, SALT_SIZE, data.Length - SALT_SIZE));
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    private static Aes Create(string sPassword, byte[] salt)
    {
        Aes aes = Aes.Create();
        aes.KeySize = 256;
        using (var pdb = new Rfc2898DeriveBytes(sPassword, salt, 10000))
        {
            aes.Key = pdb.GetBytes(32);
            aes.IV = pdb.GetBytes(16);
        }
        return aes;
    }
}
