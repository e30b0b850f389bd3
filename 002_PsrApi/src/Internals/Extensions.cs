/*
 * Converts between strings and bytes as UTF-8, checks an int version number against the encryption
 * library's enum, and writes bytes as Base32 text using OtpNet.
 */
using System;
using System.Text;
using JalrotorEncryptionLibV2.JalrotorEncryption;

namespace PsrApi.Internals
{
    internal static class Extensions
    {
        public static byte[] GetBytes(this string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }

        public static string GetText(this byte[] data)
        {
            return Encoding.UTF8.GetString(data);
        }

        /// <summary>
        /// Throws for a version that the encryption library does not know.
        /// </summary>
        public static JalrotorEncryptionVersion ToMtoEncryptionVersion(this int eccVersion)
        {
            // Enum.IsDefined accepts only named members. A number without a member throws here
            // rather than being cast to an unnamed enum value.
            if (!Enum.IsDefined(typeof(JalrotorEncryptionVersion), eccVersion))
            {
                throw new NotSupportedException("Encryption version " + eccVersion);
            }

            return (JalrotorEncryptionVersion)eccVersion;
        }
    }

    internal static class Base32Encoding
    {
        public static string ToBase32String(byte[] data)
        {
            return OtpNet.Base32Encoding.ToString(data);
        }
    }
}
