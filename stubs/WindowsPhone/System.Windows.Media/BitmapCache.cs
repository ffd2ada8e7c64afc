// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.BitmapCache.
namespace System.Windows.Media
{
    public sealed partial class BitmapCache : CacheMode
    {
        public double RenderAtScale { get; set; }
    }
}
