using System;
using JalrotorEncryptionLibV2.JalrotorEncryption;
using PsrApi.Data;
using PsrApi.Internals;

namespace PsrApi.Managers
{
    /// <summary>
    /// Wraps the encryption library for the managers.
    /// </summary>
    public class EncryptionManager : BaseManager
    {
        public JalrotorEncryptionVersion EncryptionVersion { get; private set; } = JalrotorEncryptionVersion.V1;

        internal EncryptionManager(PsrApi psrApi) : base(psrApi)
        {
        }

        public void SetEncryptionVersion(JalrotorEncryptionVersion version)
        {
            EncryptionVersion = version;
        }

        public byte[] CalculateUserAuthenticationHash(byte[] password, ref byte[] salt)
        {
            return JalrotorEncryption.CalculateUserAuthenticationHash(password, ref salt);
        }

        public byte[] EncryptWithPublicKey(byte[] publicKey, byte[] data)
        {
            return JalrotorEncryption.EncryptWithPublicKey(publicKey, data);
        }

        /// <summary>
        /// Opens data sealed with a password or data key, or sealed to the public key whose private
        /// key is given.
        /// </summary>
        public byte[] Decrypt(byte[] key, byte[] data)
        {
            return JalrotorEncryption.Decrypt(key, data);
        }

        public byte[] SignData(byte[] privateKey, byte[] data)
        {
            return JalrotorEncryption.SignData(privateKey, data);
        }

        /// <summary>
        /// Seals the value into the item with its data key, a new one where the item has none yet,
        /// and returns that key.
        /// </summary>
        internal byte[] EncryptContainerItem(PsrContainerItem containerItem, byte[] value, Func<byte[]> getRightKey)
        {
            var rightKey = getRightKey() ?? System.Security.Cryptography.RandomNumberGenerator.GetBytes(32);
            containerItem.Value = value == null ? null : Convert.ToBase64String(JalrotorEncryption.Encrypt(rightKey, value));
            containerItem.Encrypted = true;
            return rightKey;
        }

        /// <summary>
        /// Opens the private key with the old password and gives salt, user hash and private key
        /// sealed with the new password, each as Base64, as the server keeps them for a password.
        /// </summary>
        internal string[] ResealUserKeyWithPassword(string oldPassword, byte[] userRightKey, string password)
        {
            var privateKey = Decrypt(oldPassword.GetBytes(), userRightKey);
            byte[] salt = null;
            var userHash = CalculateUserAuthenticationHash(password.GetBytes(), ref salt);
            return new[]
            {
                Convert.ToBase64String(salt), Convert.ToBase64String(userHash),
                Convert.ToBase64String(JalrotorEncryption.Encrypt(password.GetBytes(), privateKey))
            };
        }
    }
}
