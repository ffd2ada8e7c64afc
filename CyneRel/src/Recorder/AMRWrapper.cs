using System.IO;
using System.Text;
using CyneRel.Audio.Amr;

namespace CyneRel.Recorder
{
    /// <summary>
    /// Wrapper class around encoder.
    /// </summary>
    public class AMRWrapper
    {
        /// <summary>
        /// Writes the "#!AMR\n" magic that starts an AMR file; it must precede any encoded frames.
        /// </summary>
        public static void WriteAmrHeader(Stream stream)
        {
            // AMR header
            string header = "#!AMR\n";
            byte[] header_data = Encoding.UTF8.GetBytes(header);
            // write header
            stream.Write(header_data, 0, header_data.Length);
        }
    }
}
