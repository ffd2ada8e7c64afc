// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.ClickMode.
namespace System.Windows.Controls
{
    public enum ClickMode { Release = 0, Press = 1, Hover = 2 }
}
