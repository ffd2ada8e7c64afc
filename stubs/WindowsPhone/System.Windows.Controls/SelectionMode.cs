// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.SelectionMode.
namespace System.Windows.Controls
{
    public enum SelectionMode { Single = 0, Multiple = 1, Extended = 2 }
}
