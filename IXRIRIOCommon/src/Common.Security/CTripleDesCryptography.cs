using System;
using System.Security.Cryptography;
using System.Text;

namespace IXRIRIO.Common.Security
{
    /// <summary>
    /// Decrypts texts stored encrypted (Base64 of Triple-DES, ECB, PKCS7, UTF-8 text), e.g. bootloader
    /// passwords kept in the settings.
    /// </summary>
    public static class CTripleDesCryptography
    {
        private const string KEY_PHRASE = "IXRIRIO.Common.Security";

        public static string decryptString(string a_strEncrypted)
        {
            if (String.IsNullOrEmpty(a_strEncrypted))
            {
                return a_strEncrypted;
            }

            byte[] encryptedBytes = Convert.FromBase64String(a_strEncrypted);
            using (MD5 md5 = MD5.Create())
            using (TripleDES tripleDes = TripleDES.Create())
            {
                // The 16-byte hash is a two-key Triple-DES key.
                tripleDes.Key = md5.ComputeHash(Encoding.UTF8.GetBytes(KEY_PHRASE));
                tripleDes.Mode = CipherMode.ECB;
                tripleDes.Padding = PaddingMode.PKCS7;
                using (ICryptoTransform decryptor = tripleDes.CreateDecryptor())
                {
                    byte[] plainBytes = decryptor.TransformFinalBlock(encryptedBytes, 0, encryptedBytes.Length);
                    return Encoding.UTF8.GetString(plainBytes);
                }
            }
        }
    }
}
