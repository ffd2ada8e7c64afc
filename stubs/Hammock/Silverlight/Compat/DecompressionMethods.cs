// Stands in for Hammock's Hammock.Silverlight.Compat.DecompressionMethods, in which 4 is GZip
// (not the framework's System.Net.DecompressionMethods, where 4 is Brotli).
using System;

namespace Hammock.Silverlight.Compat
{
    [Flags]
    public enum DecompressionMethods
    {
        None = 0,
        Deflate = 2,
        GZip = 4
    }
}
