// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.ScrollBarVisibility.
namespace System.Windows.Controls
{
    public enum ScrollBarVisibility { Disabled = 0, Auto = 1, Hidden = 2, Visible = 3 }
}
