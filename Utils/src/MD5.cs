using System;
using System.IO;
using System.Text;

namespace Utils
{
    /// <summary>
    /// MD5 digests as lower-case hex (32 characters). A string is hashed as UTF-8; a stream is hashed
    /// whole, from its start, and left where it was (callers hash a stream just written, then upload it).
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
            long at = stream.Position;
            stream.Position = 0;
            string md5 = Convert.ToHexStringLower(System.Security.Cryptography.MD5.HashData(stream));
            stream.Position = at;
            return md5;
        }
    }
}
