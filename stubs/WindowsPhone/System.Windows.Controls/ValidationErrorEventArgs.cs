// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.ValidationErrorEventArgs.
namespace System.Windows.Controls
{
    public partial class ValidationErrorEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
    }
}
