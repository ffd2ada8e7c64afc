/*
 * Shared static helpers: byte-array sign conversion, degree/radian conversion used by the map
 * math, an unsigned right shift on int, and reading a JSON stream into a data-contract type.
 */
using System;
using System.IO;
using System.Text;
using System.Runtime.Serialization.Json;

namespace Nokia.Maps
{
    internal class SupportClass
    {
        /// <summary>
        /// A null array gives null; bytes above 127 wrap, so 200 becomes -56.
        /// </summary>
        public static sbyte[] ToSByteArray(byte[] byteArray)
        {
            sbyte[] sbyteArray = null;
            if (byteArray != null)
            {
                sbyteArray = new sbyte[byteArray.Length];
                for (int index = 0; index < byteArray.Length; index++)
                    sbyteArray[index] = (sbyte)byteArray[index];
            }
            return sbyteArray;
        }

        private const double Deg2Rad = (Math.PI * 2.0) / 360.0;
        private const double Rad2Deg = 360.0 / (Math.PI * 2.0);

        public static double DegreesToRadians(double angleInDegrees)
        {
            return angleInDegrees * Deg2Rad;
        }

        public static double RadiansToDegrees(double angleInRadians)
        {
            return angleInRadians * Rad2Deg;
        }

        /// <summary>
        /// Emulates an unsigned right shift. For -8 &gt;&gt; 1: -4, plus 2 &lt;&lt; ~1 (count
        /// masked to 30) = int.MinValue, wraps to 2147483644.
        /// </summary>
        public static int URShift(int number, int bits)
        {
            if (number >= 0)
                return number >> bits;
            else
                return (number >> bits) + (2 << ~bits);
        }

        /// <summary>
        /// Reads the whole stream as text and re-encodes it as UTF-16. It then deserializes with a
        /// serializer built for T's runtime type. T needs a parameterless constructor for
        /// Activator.
        /// </summary>
        public static T DeserialiseJSON<T>(Stream stream)
        {
            var t = Activator.CreateInstance<T>();
            var reader = new StreamReader(stream);

            var sReader = reader.ReadToEnd();

            using (var ms = new MemoryStream(Encoding.Unicode.GetBytes(sReader)))
            {
                var deserialize = new DataContractJsonSerializer(t.GetType());
                t = (T)deserialize.ReadObject(ms);
                return t;
            }
        }        
    }
}
