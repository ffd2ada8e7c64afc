// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.VirtualizationMode.
namespace System.Windows.Controls
{
    public enum VirtualizationMode { Standard = 0, Recycling = 1 }
}
