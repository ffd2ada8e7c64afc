// Stands in for the engine's modified Hammock.FileProgressEventArgs: upload progress of a request body,
// with TemBytes = bytes written since the previous event.
using System;

namespace Hammock
{
    public class FileProgressEventArgs : EventArgs
    {
        public long BytesWritten { get; internal set; }
        public long TotalBytes { get; internal set; }
        public long TemBytes { get; internal set; }
    }
}
