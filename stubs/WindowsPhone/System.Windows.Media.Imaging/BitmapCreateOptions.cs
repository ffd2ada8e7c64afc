// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.Imaging.BitmapCreateOptions.
namespace System.Windows.Media.Imaging
{
    [Flags]
    public enum BitmapCreateOptions { None = 0, DelayCreation = 2, IgnoreImageCache = 8, BackgroundCreation = 16 }
}
