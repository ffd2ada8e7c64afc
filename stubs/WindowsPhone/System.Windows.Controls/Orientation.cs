// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.Orientation.
namespace System.Windows.Controls
{
    public enum Orientation { Vertical = 0, Horizontal = 1 }
}
