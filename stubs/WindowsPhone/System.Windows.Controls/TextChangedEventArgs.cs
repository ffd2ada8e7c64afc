// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.TextChangedEventArgs.
namespace System.Windows.Controls
{
    public sealed partial class TextChangedEventArgs : RoutedEventArgs
    {
    }
}
