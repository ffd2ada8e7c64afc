using System;

namespace Utils
{
    /// <summary>
    /// A non-negative integer parsed from digits in a radix; the arithmetic is System.Numerics'.
    /// </summary>
    public class BigInteger
    {
        private readonly System.Numerics.BigInteger value;

        public BigInteger(string value, int radix)
        {
            System.Numerics.BigInteger result = System.Numerics.BigInteger.Zero;
            foreach (char c in value)
            {
                int digit = char.IsDigit(c) ? c - '0' : char.ToLowerInvariant(c) - 'a' + 10;
                if (digit < 0 || digit >= radix)
                {
                    throw new FormatException("Invalid digit '" + c + "' for radix " + radix);
                }
                result = result * radix + digit;
            }
            this.value = result;
        }

        /// <summary>
        /// The magnitude as big-endian bytes without a sign byte, as RSAParameters takes it.
        /// </summary>
        public byte[] getBytes()
        {
            return value.ToByteArray(true, true);
        }
    }
}
