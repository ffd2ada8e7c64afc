using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Security.Cryptography;
using System.Text;
using Utils;
using Xunit;

namespace CyneRel.Tests
{
    public class BaseToolTests
    {
        /// <summary>
        /// Each file holds only these eight header bytes, from which CheckImageType must tell the
        /// type.
        /// </summary>
        [Theory]
        [InlineData(new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 0x00, 0x10, 0x4A, 0x46 }, FileExtension.JPG)]
        [InlineData(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, FileExtension.PNG)]
        [InlineData(new byte[] { 0x47, 0x49, 0x46, 0x38, 0x39, 0x61, 0x01, 0x00 }, FileExtension.GIF)]
        public void CheckImageTypeReadsTheFileHeader(byte[] header, FileExtension expected)
        {
            // A new name per case, so cases never share a file in the store.
            string name = "header-" + Guid.NewGuid().ToString("N");
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (IsolatedStorageFileStream stream = store.CreateFile(name))
                {
                    stream.Write(header, 0, header.Length);
                }
                Assert.Equal(expected, BaseTool.CheckImageType(name));
                store.DeleteFile(name);
            }
        }

        [Fact]
        public void RSAEncryptUsesTheDecimalPublicKeySoThePrivateHalfDecrypts()
        {
            using (RSA rsa = RSA.Create(1024))
            {
                RSAParameters key = rsa.ExportParameters(false);
                // The key's bytes are unsigned and big-endian. They become the decimal strings
                // that RSAEncrypt takes.
                string n = new System.Numerics.BigInteger(key.Modulus, true, true).ToString();
                string e = new System.Numerics.BigInteger(key.Exponent, true, true).ToString();

                byte[] cipher = BaseTool.RSAEncrypt(Encoding.UTF8.GetBytes("pass word"), n, e, false);

                // Decrypting with PKCS#1 v1.5 padding and the private half must give back the
                // text.
                Assert.Equal("pass word", Encoding.UTF8.GetString(rsa.Decrypt(cipher, RSAEncryptionPadding.Pkcs1)));
            }
        }
    }
}
