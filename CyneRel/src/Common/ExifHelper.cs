using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using Utils;

namespace CyneRel.Common
{
    /// <summary>
    /// Reads and writes the few EXIF tags the client needs in a JPEG's APP1 segment: the
    /// orientation of a photo, and the GPS position of an uploaded picture.
    /// </summary>
    public static class ExifHelper
    {
        private const int TagOrientation = 0x0112;
        private const int TagGpsIfd = 0x8825;

        /// <summary>
        /// Writes the position (decimal degrees) into the EXIF of the JPEG at picPath in isolated
        /// storage. An EXIF segment already there is replaced; its orientation is kept.
        /// </summary>
        public static void WriteGPS(string picPath, string latitude, string longitude)
        {
            double lat, lon;
            if (!double.TryParse(latitude, NumberStyles.Float, CultureInfo.InvariantCulture, out lat)
                || !double.TryParse(longitude, NumberStyles.Float, CultureInfo.InvariantCulture, out lon))
                return;
            try
            {
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (!store.FileExists(picPath))
                        return;
                    byte[] jpeg;
                    using (var file = store.OpenFile(picPath, FileMode.Open, FileAccess.Read))
                    {
                        jpeg = new byte[file.Length];
                        file.ReadExactly(jpeg, 0, jpeg.Length);
                    }
                    byte[] result = InsertExif(jpeg, lat, lon);
                    if (result == null)
                        return;
                    using (var file = store.OpenFile(picPath, FileMode.Create, FileAccess.Write))
                    {
                        file.Write(result, 0, result.Length);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Warn("WriteGPS failed: " + ex.Message);
            }
        }

        /// <summary>The EXIF orientation (1 to 8) of the JPEG in the stream; 1 when it has none.</summary>
        internal static int ReadOrientation(byte[] jpeg)
        {
            int start, length;
            if (!FindExif(jpeg, out start, out length))
                return 1;
            int tiff = start + 10;
            bool little = jpeg[tiff] == 'I';
            int ifd = tiff + (int)Read32(jpeg, tiff + 4, little);
            int count = Read16(jpeg, ifd, little);
            for (int i = 0; i < count; i++)
            {
                int entry = ifd + 2 + i * 12;
                if (entry + 12 > jpeg.Length)
                    break;
                if (Read16(jpeg, entry, little) == TagOrientation)
                    return Read16(jpeg, entry + 8, little);
            }
            return 1;
        }

        /// <summary>
        /// Finds the APP1 "Exif" segment before the image data: start is its FF E1 marker, length
        /// the whole segment's.
        /// </summary>
        private static bool FindExif(byte[] jpeg, out int start, out int length)
        {
            start = length = 0;
            if (jpeg.Length < 4 || jpeg[0] != 0xFF || jpeg[1] != 0xD8)
                return false;
            int pos = 2;
            while (pos + 4 <= jpeg.Length && jpeg[pos] == 0xFF)
            {
                int marker = jpeg[pos + 1];
                if (marker == 0xDA || marker == 0xD9)
                    break;
                int size = (jpeg[pos + 2] << 8) | jpeg[pos + 3];
                if (marker == 0xE1 && size >= 16 && pos + 2 + size <= jpeg.Length
                    && jpeg[pos + 4] == 'E' && jpeg[pos + 5] == 'x' && jpeg[pos + 6] == 'i' && jpeg[pos + 7] == 'f')
                {
                    start = pos;
                    length = size + 2;
                    return true;
                }
                pos += 2 + size;
            }
            return false;
        }

        private static byte[] InsertExif(byte[] jpeg, double lat, double lon)
        {
            if (jpeg.Length < 4 || jpeg[0] != 0xFF || jpeg[1] != 0xD8)
                return null;
            int orientation = ReadOrientation(jpeg);
            int oldStart, oldLength;
            bool hasOld = FindExif(jpeg, out oldStart, out oldLength);

            // The new segment goes after SOI and a JFIF APP0, where readers look for it.
            int insertAt = 2;
            if (jpeg.Length > 6 && jpeg[2] == 0xFF && jpeg[3] == 0xE0)
                insertAt = 4 + ((jpeg[4] << 8) | jpeg[5]);

            byte[] segment = BuildSegment(orientation, lat, lon);
            var output = new MemoryStream(jpeg.Length + segment.Length);
            output.Write(jpeg, 0, insertAt);
            output.Write(segment, 0, segment.Length);
            if (hasOld && oldStart >= insertAt)
            {
                output.Write(jpeg, insertAt, oldStart - insertAt);
                output.Write(jpeg, oldStart + oldLength, jpeg.Length - oldStart - oldLength);
            }
            else
            {
                output.Write(jpeg, insertAt, jpeg.Length - insertAt);
            }
            return output.ToArray();
        }

        /// <summary>
        /// APP1 segment, big-endian TIFF: IFD0 with the orientation and the GPS pointer, then the
        /// GPS IFD (version, latitude and longitude with their references).
        /// </summary>
        private static byte[] BuildSegment(int orientation, double lat, double lon)
        {
            var tiff = new List<byte>();
            tiff.AddRange(new byte[] { (byte)'M', (byte)'M', 0, 42, 0, 0, 0, 8 });
            const int ifd0Count = 2;
            int gpsOffset = 8 + 2 + ifd0Count * 12 + 4;
            const int gpsCount = 5;
            int latOffset = gpsOffset + 2 + gpsCount * 12 + 4;
            int lonOffset = latOffset + 24;

            Add16(tiff, ifd0Count);
            AddEntry(tiff, TagOrientation, 3, 1, (uint)orientation << 16);
            AddEntry(tiff, TagGpsIfd, 4, 1, (uint)gpsOffset);
            Add32(tiff, 0);

            Add16(tiff, gpsCount);
            AddEntry(tiff, 0x0000, 1, 4, 0x02020000);
            AddEntry(tiff, 0x0001, 2, 2, (uint)(lat < 0 ? 'S' : 'N') << 24);
            AddEntry(tiff, 0x0002, 5, 3, (uint)latOffset);
            AddEntry(tiff, 0x0003, 2, 2, (uint)(lon < 0 ? 'W' : 'E') << 24);
            AddEntry(tiff, 0x0004, 5, 3, (uint)lonOffset);
            Add32(tiff, 0);
            AddDegrees(tiff, Math.Abs(lat));
            AddDegrees(tiff, Math.Abs(lon));

            int size = 2 + 6 + tiff.Count;
            var segment = new List<byte> { 0xFF, 0xE1, (byte)(size >> 8), (byte)size, (byte)'E', (byte)'x', (byte)'i', (byte)'f', 0, 0 };
            segment.AddRange(tiff);
            return segment.ToArray();
        }

        private static void AddDegrees(List<byte> data, double value)
        {
            int degrees = (int)value;
            double rest = (value - degrees) * 60;
            int minutes = (int)rest;
            uint milliSeconds = (uint)Math.Round((rest - minutes) * 60 * 1000);
            Add32(data, (uint)degrees); Add32(data, 1);
            Add32(data, (uint)minutes); Add32(data, 1);
            Add32(data, milliSeconds); Add32(data, 1000);
        }

        private static void AddEntry(List<byte> data, int tag, int type, uint count, uint value)
        {
            Add16(data, tag);
            Add16(data, type);
            Add32(data, count);
            Add32(data, value);
        }

        private static void Add16(List<byte> data, int value)
        {
            data.Add((byte)(value >> 8));
            data.Add((byte)value);
        }

        private static void Add32(List<byte> data, uint value)
        {
            data.Add((byte)(value >> 24));
            data.Add((byte)(value >> 16));
            data.Add((byte)(value >> 8));
            data.Add((byte)value);
        }

        private static int Read16(byte[] data, int pos, bool little)
        {
            if (pos + 2 > data.Length)
                return 0;
            return little ? data[pos] | (data[pos + 1] << 8) : (data[pos] << 8) | data[pos + 1];
        }

        private static uint Read32(byte[] data, int pos, bool little)
        {
            if (pos + 4 > data.Length)
                return 0;
            return little
                ? (uint)(data[pos] | (data[pos + 1] << 8) | (data[pos + 2] << 16) | (data[pos + 3] << 24))
                : (uint)((data[pos] << 24) | (data[pos + 1] << 16) | (data[pos + 2] << 8) | data[pos + 3]);
        }
    }
}
