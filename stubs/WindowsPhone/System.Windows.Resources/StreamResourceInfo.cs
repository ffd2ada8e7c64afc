// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Resources.StreamResourceInfo.
using System.IO;

namespace System.Windows.Resources
{
    public partial class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream, string contentType) { Stream = stream; ContentType = contentType; }
        public Stream Stream { get; private set; }
        public string ContentType { get; private set; }
    }
}
