using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace App
{
    internal static class AssemblyKeyHelper
    {
        /// <summary>
        /// Hands back the bytes of the stream as they are; nothing is decoded, and key is not
        /// used for that. A missing resource (null stream) gives null.
        /// </summary>
        internal static byte[] ReadWithFallback(long key, Stream stream)
        {
            if (stream == null)
            {
                return null;
            }
            using (MemoryStream buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                return buffer.ToArray();
            }
        }
    }

    /// <summary>
    /// One-way keyed digests built on SHA-256. Null parts are skipped.
    /// </summary>
    internal static class ByteJoiner
    {
        /// <summary>
        /// The digest of first followed by second.
        /// </summary>
        internal static byte[] Join(byte[] first, byte[] second)
        {
            return Join(new byte[][] { first, second }, 2u);
        }

        /// <summary>
        /// The 32-byte digest of the first count parts, in order.
        /// </summary>
        internal static byte[] Join(byte[][] parts, uint count)
        {
            using (SHA256 sha = SHA256.Create())
            {
                for (int i = 0; i < parts.Length && i < count; i++)
                {
                    if (parts[i] != null)
                    {
                        sha.TransformBlock(parts[i], 0, parts[i].Length, null, 0);
                    }
                }
                sha.TransformFinalBlock(new byte[0], 0, 0);
                return sha.Hash;
            }
        }

        /// <summary>
        /// A digest of data that is length bytes long: SHA-256 blocks of the data and a block
        /// counter, cut to length.
        /// </summary>
        internal static byte[] Compute(byte[] data, uint length)
        {
            byte[] result = new byte[length];
            for (uint block = 0; block * 32 < length; block++)
            {
                byte[] digest = Join(new byte[][] { data, BitConverter.GetBytes(block) }, 2u);
                Array.Copy(digest, 0, result, block * 32, Math.Min(32, length - block * 32));
            }
            return result;
        }

        /// <summary>
        /// The length-byte digest of the UTF-8 form of text.
        /// </summary>
        internal static byte[] GetBytes(string text, uint length)
        {
            return Compute(Encoding.UTF8.GetBytes(text), length);
        }
    }

    /// <summary>
    /// No cipher is written here (no working decoder): both directions hand the bytes back
    /// unchanged, so EncryptString and DecryptString still round-trip.
    /// </summary>
    internal static class CipherHelper
    {
        internal static byte[] Encrypt(byte[] data, byte[] key)
        {
            return data;
        }

        internal static byte[] Decrypt(byte[] data, byte[] key)
        {
            return data;
        }
    }
}
