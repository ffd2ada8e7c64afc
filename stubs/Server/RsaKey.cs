// Stands in for the service's servers: the key pair that protects the sign-in password.
// The app's Constants hands out PublicN/PublicE (base-10, as BaseTool.RSAEncrypt reads them);
// the server keeps the private exponent and decrypts the password the client sends.
using System;
using System.Globalization;
using System.Numerics;
using System.Text;

namespace StubServer
{
    public static class RsaKey
    {
        public const string PublicN = "119589982907062724013620290018598213769266763677025441117472488314109758593282203993533326972335243979087316764622287585911182820597882257528147993308118673293725298477066932275752779959507544322741353001431018115604787381934234331433862329951464004064118849921454158960405169251450927483975214465647303760799";
        public const string PublicE = "65537";
        const string PrivateD = "91711139523110082033058305324392749528199006296345906054946820729951666343283493149075964421664052781557737663810542926595818200107251848285810915905102999854769189059528063379966785950336919469331854752646876099086014512872776947863697559304964877574965231293802566812584047712650037584457737446341833965521";

        /// <summary>Decrypts base64 RSA PKCS#1 v1.5 ciphertext; null when it is not a valid block.</summary>
        public static string Decrypt(string base64)
        {
            if (string.IsNullOrEmpty(base64)) return null;
            byte[] cipher;
            try { cipher = Convert.FromBase64String(base64.Replace(' ', '+')); }
            catch (FormatException) { return null; }
            BigInteger n = BigInteger.Parse(PublicN, CultureInfo.InvariantCulture);
            BigInteger d = BigInteger.Parse(PrivateD, CultureInfo.InvariantCulture);
            int k = n.GetByteCount(isUnsigned: true);
            BigInteger c = new BigInteger(cipher, isUnsigned: true, isBigEndian: true);
            if (c >= n) return null;
            byte[] m = BigInteger.ModPow(c, d, n).ToByteArray(isUnsigned: true, isBigEndian: true);
            byte[] block = new byte[k];
            Buffer.BlockCopy(m, 0, block, k - m.Length, m.Length);
            // 00 02 PS(non-zero, >= 8 bytes) 00 M
            if (block[0] != 0 || block[1] != 2) return null;
            int sep = Array.IndexOf(block, (byte)0, 2);
            if (sep < 10) return null;
            try { return new UTF8Encoding(false, true).GetString(block, sep + 1, k - sep - 1); }
            catch (DecoderFallbackException) { return null; }
        }
    }
}
