/*
 * Encrypts byte arrays and UTF-8 strings with AES-GCM under a 32-byte key. Each result is a
 * self-contained blob laid out as a 12-byte nonce, then the ciphertext, then a 16-byte tag.
 * KeyProvider supplies the key, which it keeps on disk wrapped by Windows DPAPI for the current
 * user. ClipItem uses whatever Cipher is assigned to Shared.
 */
using System.Security.Cryptography;
using System.Text;

namespace OtterClip.Core.Crypto
{
    public sealed class Cipher
    {
        private const int NonceSize = 12;
        private const int TagSize = 16;
        private readonly byte[] _key;

        public static Cipher? Shared { get; set; }

        public Cipher(byte[] key)
        {
            if (key.Length != 32)
                throw new ArgumentException("AES-256 key must be 32 bytes", nameof(key));
            _key = key;
        }

        public byte[] Seal(byte[] data)
        {
            // Each call draws a fresh random nonce, so sealing the same input twice gives
            // different blobs. A 5-byte input yields a 33-byte blob.
            var nonce = RandomNumberGenerator.GetBytes(NonceSize);
            var ciphertext = new byte[data.Length];
            var tag = new byte[TagSize];

            using var aes = new AesGcm(_key, TagSize);
            aes.Encrypt(nonce, data, ciphertext, tag);

            var blob = new byte[NonceSize + ciphertext.Length + TagSize];
            Buffer.BlockCopy(nonce, 0, blob, 0, NonceSize);
            Buffer.BlockCopy(ciphertext, 0, blob, NonceSize, ciphertext.Length);
            Buffer.BlockCopy(tag, 0, blob, NonceSize + ciphertext.Length, TagSize);

            return blob;
        }

        public byte[]? Open(byte[] blob)
        {
            // A blob under 28 bytes cannot hold a nonce and a tag, so it returns null without
            // decrypting. Empty plaintext seals to exactly 28 bytes and opens to an empty array.
            if (blob.Length < NonceSize + TagSize)
                return null;

            try
            {
                var nonce = new byte[NonceSize];
                var tag = new byte[TagSize];
                var ctLen = blob.Length - NonceSize - TagSize;
                var ciphertext = new byte[ctLen];

                Buffer.BlockCopy(blob, 0, nonce, 0, NonceSize);
                Buffer.BlockCopy(blob, NonceSize, ciphertext, 0, ctLen);
                Buffer.BlockCopy(blob, NonceSize + ctLen, tag, 0, TagSize);

                var plain = new byte[ctLen];
                using var aes = new AesGcm(_key, TagSize);
                // Decrypt throws CryptographicException when the tag fails to verify, as with a
                // wrong key or altered bytes. The handlers below turn that into null, so callers
                // see null for every failure.
                aes.Decrypt(nonce, ciphertext, tag, plain);
                return plain;
            }
            catch (CryptographicException)
            {
                return null;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        public byte[] SealString(string s)
        {
            return Seal(Encoding.UTF8.GetBytes(s));
        }

        public string? OpenString(byte[] blob)
        {
            var bytes = Open(blob);
            return bytes is null ? null : Encoding.UTF8.GetString(bytes);
        }
    }

    public static class KeyProvider
    {
        private static readonly byte[] Entropy = Encoding.UTF8.GetBytes("com.example.OtterClip");

        /// <summary>
        /// Returns the unwrapped key if the file exists and DPAPI can unwrap it. Otherwise it
        /// generates a new key and overwrites the file, after which blobs sealed under the earlier
        /// key no longer open.
        /// </summary>
        public static byte[] LoadOrCreate(string keyFilePath)
        {
            if (File.Exists(keyFilePath))
            {
                try
                {
                    var protectedKey = File.ReadAllBytes(keyFilePath);
                    return ProtectedData.Unprotect(protectedKey, Entropy, DataProtectionScope.CurrentUser);
                }
                catch (CryptographicException)
                {
                    // Key file corrupt, regenerate
                }
            }

            var newKey = RandomNumberGenerator.GetBytes(32);
            var protectedNewKey = ProtectedData.Protect(newKey, Entropy, DataProtectionScope.CurrentUser);
            // Creates the parent folder so the first write does not fail.
            Directory.CreateDirectory(Path.GetDirectoryName(keyFilePath)!);
            File.WriteAllBytes(keyFilePath, protectedNewKey);
            return newKey;
        }
    }
}
