// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Input.ManipulationDeltaEventArgs.
namespace System.Windows.Input
{
    public sealed partial class ManipulationDeltaEventArgs : RoutedEventArgs
    {
        public ManipulationDeltaEventArgs() { DeltaManipulation = new ManipulationDelta(); CumulativeManipulation = new ManipulationDelta(); Velocities = new ManipulationVelocities(); }
        public bool Handled { get; set; }
        public bool IsInertial { get; set; }
        public UIElement ManipulationContainer { get; set; }
        public Point ManipulationOrigin { get; set; }
        public ManipulationDelta DeltaManipulation { get; set; }
        public ManipulationDelta CumulativeManipulation { get; set; }
        public ManipulationVelocities Velocities { get; set; }
        /// <summary>
        /// This does nothing here; on the phone it ends the manipulation.
        /// </summary>
        public void Complete() { }
    }
}
