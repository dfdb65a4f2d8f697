namespace Unbroken.ValtaLor.Windows
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// Keeps a saved password (the EmuMovies one) encrypted in the settings: AES (Rijndael) with a key derived from a
    /// pass phrase and a salt, written as Base64.
    /// </summary>
    public static class Rijndael
    {
        private const int Iterations = 1000;

        public static string Encrypt(string plainText, Guid passPhrase, Guid salt)
        {
            if (string.IsNullOrEmpty(plainText))
                return string.Empty;

            using (var aes = CreateAes(passPhrase, salt))
            using (var output = new MemoryStream())
            {
                using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    var bytes = Encoding.UTF8.GetBytes(plainText);
                    crypto.Write(bytes, 0, bytes.Length);
                }

                return Convert.ToBase64String(output.ToArray());
            }
        }

        /// <summary>The text that <see cref="Encrypt"/> wrote; empty when there is none or it cannot be read with these keys.</summary>
        public static string Decrypt(string cipherText, Guid passPhrase, Guid salt)
        {
            if (string.IsNullOrEmpty(cipherText))
                return string.Empty;

            try
            {
                using (var aes = CreateAes(passPhrase, salt))
                using (var input = new MemoryStream(Convert.FromBase64String(cipherText)))
                using (var crypto = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read))
                using (var reader = new StreamReader(crypto, Encoding.UTF8))
                    return reader.ReadToEnd();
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
            using (var derive = new Rfc2898DeriveBytes(passPhrase.ToString("N"), salt.ToByteArray(), Iterations))
            {
                aes.Key = derive.GetBytes(32);
                aes.IV = derive.GetBytes(16);
            }

            return aes;
        }
    }
}
