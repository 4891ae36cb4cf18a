using System.Security.Cryptography;
using System.Text;

namespace NetworkStellarManager.Classes
{
    /// <summary>
    /// Payload encryption of the credentials protocol: AES-256-CBC with a random IV, sent as
    /// Base64 of IV followed by the cipher text. The AES key is the SHA-256 of the key text.
    /// </summary>
    public static class DataEncryption
    {
        private const string Key = "DATA_ENCRYPTION_KEY_PLACEHOLDER";

        public static string getKey()
        {
            return Key;
        }

        public static string EncryptTextADV(string text, string key)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
                aes.GenerateIV();
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV);
                return Convert.ToBase64String(aes.IV.Concat(cipher).ToArray());
            }
        }

        public static string DecryptTextADV(string text, string key)
        {
            byte[] data = Convert.FromBase64String(text);
            using (var aes = Aes.Create())
            {
                aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
                return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16)));
            }
        }
    }
}
