/*
 * Internal codes 1 to 7, one for each named cipher and key size.
 */
namespace RBSyncPurge
{
    internal enum EncryptionMethod
    {
        BLOWFISH = 1,
        DESI = 2,
        DESII = 3,
        TDES = 4,
        AES128 = 5,
        AES192 = 6,
        AES256 = 7
    }
}
