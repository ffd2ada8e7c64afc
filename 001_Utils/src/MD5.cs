using System;
using System.IO;
using System.Text;

namespace Utils
{
    /// <summary>
    /// MD5 digests as lower-case hex (32 characters). A string is hashed as UTF-8; a stream is read
    /// from its current position to its end and is not rewound.
    /// </summary>
    public static class MD5
    {
        public static string GetMd5String(string source)
        {
            return GetMd5String(Encoding.UTF8.GetBytes(source));
        }

        public static string GetMd5String(byte[] data)
        {
            return Convert.ToHexStringLower(System.Security.Cryptography.MD5.HashData(data));
        }

        public static string GetMd5String(Stream stream)
        {
            return Convert.ToHexStringLower(System.Security.Cryptography.MD5.HashData(stream));
        }
    }
}
