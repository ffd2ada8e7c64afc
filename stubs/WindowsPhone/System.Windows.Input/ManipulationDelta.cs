// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Input.ManipulationDelta.
namespace System.Windows.Input
{
    public sealed partial class ManipulationDelta
    {
        public ManipulationDelta() { Scale = new Point(1, 1); }
        public Point Translation { get; set; }
        public Point Scale { get; set; }
    }
}
