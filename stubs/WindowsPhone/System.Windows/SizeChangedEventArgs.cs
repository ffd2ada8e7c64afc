// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.SizeChangedEventArgs.
namespace System.Windows
{
    public partial class SizeChangedEventArgs : RoutedEventArgs
    {
        public SizeChangedEventArgs(Size previousSize, Size newSize) { PreviousSize = previousSize; NewSize = newSize; }
        public Size PreviousSize { get; private set; }
        public Size NewSize { get; private set; }
    }
}
