// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Input.ManipulationVelocities.
namespace System.Windows.Input
{
    public sealed partial class ManipulationVelocities
    {
        public Point LinearVelocity { get; set; }
        public Point ExpansionVelocity { get; set; }
    }
}
