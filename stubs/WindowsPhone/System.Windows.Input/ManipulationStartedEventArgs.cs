// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Input.ManipulationStartedEventArgs.
namespace System.Windows.Input
{
    public sealed partial class ManipulationStartedEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
        public UIElement ManipulationContainer { get; set; }
        public Point ManipulationOrigin { get; set; }
        public void Complete() { }
    }
}
