// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Input.KeyEventArgs.
namespace System.Windows.Input
{
    public sealed partial class KeyEventArgs : RoutedEventArgs
    {
        public KeyEventArgs() { }
        public KeyEventArgs(Key key) { Key = key; }
        public Key Key { get; set; }
        public int PlatformKeyCode { get; set; }
        public bool Handled { get; set; }
    }
}
