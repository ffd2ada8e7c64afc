// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.PropertyChangedCallback.
namespace System.Windows
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);
}
