namespace Unbroken.ValtaLor.Windows
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// Encrypts stored credentials (the EmuMovies password in the settings) with AES-256. The key is derived
    /// (PBKDF2, SHA-1, 10000 rounds) from the pass phrase and salt the callers give, the installation's
    /// settings id; each text gets a fresh random IV, kept before the cipher text in the Base64 result.
    /// </summary>
    public static class Rijndael
    {
        private const int Iterations = 10000;
        private const int IvLength = 16;

        public static string Encrypt(string plainText, Guid passPhrase, Guid salt)
        {
            if (string.IsNullOrEmpty(plainText))
            {
                return string.Empty;
            }

            using (var aes = CreateAes(passPhrase, salt))
            {
                aes.GenerateIV();
                using (var output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        var bytes = Encoding.UTF8.GetBytes(plainText);
                        crypto.Write(bytes, 0, bytes.Length);
                        crypto.FlushFinalBlock();
                        return Convert.ToBase64String(output.ToArray());
                    }
                }
            }
        }

        /// <summary>The text <see cref="Encrypt"/> made; empty when there is none or it can't be read with these keys.</summary>
        public static string Decrypt(string cipherText, Guid passPhrase, Guid salt)
        {
            if (string.IsNullOrEmpty(cipherText))
            {
                return string.Empty;
            }

            try
            {
                var data = Convert.FromBase64String(cipherText);
                if (data.Length <= IvLength)
                {
                    return string.Empty;
                }

                using (var aes = CreateAes(passPhrase, salt))
                {
                    var iv = new byte[IvLength];
                    Array.Copy(data, iv, IvLength);
                    aes.IV = iv;
                    using (var decryptor = aes.CreateDecryptor())
                    {
                        var plain = decryptor.TransformFinalBlock(data, IvLength, data.Length - IvLength);
                        return Encoding.UTF8.GetString(plain);
                    }
                }
            }
            catch (FormatException)
            {
                return string.Empty;
            }
            catch (CryptographicException)
            {
                return string.Empty;
            }
        }

        private static Aes CreateAes(Guid passPhrase, Guid salt)
        {
            var aes = Aes.Create();
            aes.KeySize = 256;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            using (var derive = new Rfc2898DeriveBytes(passPhrase.ToString("D"), salt.ToByteArray(), Iterations))
            {
                aes.Key = derive.GetBytes(32);
            }

            return aes;
        }
    }
}
