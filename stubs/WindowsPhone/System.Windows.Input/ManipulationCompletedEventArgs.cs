// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Input.ManipulationCompletedEventArgs.
namespace System.Windows.Input
{
    public sealed partial class ManipulationCompletedEventArgs : RoutedEventArgs
    {
        public ManipulationCompletedEventArgs() { TotalManipulation = new ManipulationDelta(); FinalVelocities = new ManipulationVelocities(); }
        public bool Handled { get; set; }
        public bool IsInertial { get; set; }
        public UIElement ManipulationContainer { get; set; }
        public Point ManipulationOrigin { get; set; }
        public ManipulationDelta TotalManipulation { get; set; }
        public ManipulationVelocities FinalVelocities { get; set; }
    }
}
