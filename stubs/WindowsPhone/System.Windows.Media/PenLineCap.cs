// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.PenLineCap.
namespace System.Windows.Media
{
    public enum PenLineCap { Flat = 0, Square = 1, Round = 2, Triangle = 3 }
}
