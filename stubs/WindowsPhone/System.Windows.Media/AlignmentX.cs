// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.AlignmentX.
namespace System.Windows.Media
{
    public enum AlignmentX { Left = 0, Center = 1, Right = 2 }
}
