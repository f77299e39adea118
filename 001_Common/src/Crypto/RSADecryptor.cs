using System.IO;
using System.Security.Cryptography;

namespace Common.Crypto
{
    /// <summary>
    /// Decrypts a licence key file. This build holds no key to decrypt a licence with, so every
    /// key file is refused.
    /// </summary>
    public class RSADecryptor
    {
        /// <exception cref="CryptographicException">Always: there is no key to decrypt with.</exception>
        public string GetLicenseData(string keyFilePath)
        {
            if (!File.Exists(keyFilePath))
                throw new FileNotFoundException("No licence key file.", keyFilePath);
            throw new CryptographicException("No key is available to decrypt the licence with.");
        }
    }
}
