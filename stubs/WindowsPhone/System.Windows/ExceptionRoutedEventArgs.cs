// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.ExceptionRoutedEventArgs.
namespace System.Windows
{
    public partial class ExceptionRoutedEventArgs : RoutedEventArgs
    {
        public ExceptionRoutedEventArgs() { }
        public ExceptionRoutedEventArgs(Exception errorException) { ErrorException = errorException; }
        public Exception ErrorException { get; internal set; }
    }
}
