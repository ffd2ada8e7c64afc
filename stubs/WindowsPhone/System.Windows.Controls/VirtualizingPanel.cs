// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.VirtualizingPanel.
namespace System.Windows.Controls
{
    public abstract partial class VirtualizingPanel : Panel
    {
    }
}
