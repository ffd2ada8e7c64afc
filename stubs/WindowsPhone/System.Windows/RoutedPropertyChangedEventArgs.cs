// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.RoutedPropertyChangedEventArgs.
namespace System.Windows
{
    public partial class RoutedPropertyChangedEventArgs<T> : RoutedEventArgs
    {
        public RoutedPropertyChangedEventArgs(T oldValue, T newValue) { OldValue = oldValue; NewValue = newValue; }
        public T OldValue { get; private set; }
        public T NewValue { get; private set; }
    }
}
