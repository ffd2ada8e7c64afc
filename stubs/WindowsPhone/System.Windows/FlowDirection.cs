// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.FlowDirection.
namespace System.Windows
{
    public enum FlowDirection { LeftToRight = 0, RightToLeft = 1 }
}
