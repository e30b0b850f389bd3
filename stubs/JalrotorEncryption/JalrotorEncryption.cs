// Stand-in for the maker's encryption library, which cannot be had: real cryptography with .NET's
// own classes (PBKDF2, ECDH and ECDSA on P-256, AES-GCM), in a format of its own.
using System;
using System.Linq;
using System.Security.Cryptography;

namespace JalrotorEncryptionLibV2.JalrotorEncryption
{
    /// <summary>
    /// The formats this library writes; the server names the one its data uses.
    /// </summary>
    public enum JalrotorEncryptionVersion
    {
        V1 = 1
    }

    public static class JalrotorEncryption
    {
        private const byte SealedWithSecret = 1;
        private const byte SealedToPublicKey = 2;
        private const int Iterations = 10000;

        /// <summary>
        /// PBKDF2 of the password; a salt that is null or empty is replaced by a new random one.
        /// </summary>
        public static byte[] CalculateUserAuthenticationHash(byte[] password, ref byte[] salt)
        {
            if (salt == null || salt.Length == 0)
            {
                salt = RandomNumberGenerator.GetBytes(32);
            }

            return Rfc2898DeriveBytes.Pbkdf2(password, salt, Iterations, HashAlgorithmName.SHA256, 32);
        }

        public static void GenerateKeyPair(out byte[] publicKey, out byte[] privateKey)
        {
            using var key = ECDiffieHellman.Create(ECCurve.NamedCurves.nistP256);
            publicKey = key.ExportSubjectPublicKeyInfo();
            privateKey = key.ExportPkcs8PrivateKey();
        }

        /// <summary>
        /// Seals data with a password or a symmetric key (any bytes).
        /// </summary>
        public static byte[] Encrypt(byte[] secret, byte[] data)
        {
            var salt = RandomNumberGenerator.GetBytes(16);
            var key = Rfc2898DeriveBytes.Pbkdf2(secret, salt, Iterations, HashAlgorithmName.SHA256, 32);
            return Concat(new[] { SealedWithSecret }, salt, AesSeal(key, data));
        }

        /// <summary>
        /// Seals data to a public key: an ephemeral ECDH key agrees an AES key with it.
        /// </summary>
        public static byte[] EncryptWithPublicKey(byte[] publicKey, byte[] data)
        {
            using var recipient = ECDiffieHellman.Create();
            recipient.ImportSubjectPublicKeyInfo(publicKey, out _);
            using var ephemeral = ECDiffieHellman.Create(recipient.ExportParameters(false).Curve);
            var key = ephemeral.DeriveKeyFromHash(recipient.PublicKey, HashAlgorithmName.SHA256);
            var ephemeralPublicKey = ephemeral.ExportSubjectPublicKeyInfo();
            return Concat(new[] { SealedToPublicKey, (byte)ephemeralPublicKey.Length }, ephemeralPublicKey, AesSeal(key, data));
        }

        /// <summary>
        /// Opens what Encrypt sealed with the same secret, or what EncryptWithPublicKey sealed, given
        /// the private key.
        /// </summary>
        public static byte[] Decrypt(byte[] key, byte[] data)
        {
            if (data[0] == SealedWithSecret)
            {
                var aesKey = Rfc2898DeriveBytes.Pbkdf2(key, data.AsSpan(1, 16), Iterations, HashAlgorithmName.SHA256, 32);
                return AesOpen(aesKey, data.AsSpan(17));
            }

            if (data[0] != SealedToPublicKey) throw new CryptographicException("Unknown encryption format");

            using var own = ECDiffieHellman.Create();
            own.ImportPkcs8PrivateKey(key, out _);
            using var ephemeral = ECDiffieHellman.Create();
            ephemeral.ImportSubjectPublicKeyInfo(data.AsSpan(2, data[1]), out _);
            return AesOpen(own.DeriveKeyFromHash(ephemeral.PublicKey, HashAlgorithmName.SHA256), data.AsSpan(2 + data[1]));
        }

        public static byte[] SignData(byte[] privateKey, byte[] data)
        {
            using var key = ECDsa.Create();
            key.ImportPkcs8PrivateKey(privateKey, out _);
            return key.SignData(data, HashAlgorithmName.SHA256);
        }

        public static bool VerifyData(byte[] publicKey, byte[] data, byte[] signature)
        {
            using var key = ECDsa.Create();
            key.ImportSubjectPublicKeyInfo(publicKey, out _);
            return key.VerifyData(data, signature, HashAlgorithmName.SHA256);
        }

        private static byte[] AesSeal(byte[] key, byte[] data)
        {
            var nonce = RandomNumberGenerator.GetBytes(12);
            var tag = new byte[16];
            var cipher = new byte[data.Length];
            using var aes = new AesGcm(key, tag.Length);
            aes.Encrypt(nonce, data, cipher, tag);
            return Concat(nonce, tag, cipher);
        }

        private static byte[] AesOpen(byte[] key, ReadOnlySpan<byte> sealedData)
        {
            var plain = new byte[sealedData.Length - 28];
            using var aes = new AesGcm(key, 16);
            aes.Decrypt(sealedData.Slice(0, 12), sealedData.Slice(28), sealedData.Slice(12, 16), plain);
            return plain;
        }

        private static byte[] Concat(params byte[][] parts)
        {
            return parts.SelectMany(part => part).ToArray();
        }
    }
}
