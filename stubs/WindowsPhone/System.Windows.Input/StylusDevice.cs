// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Input.StylusDevice.
namespace System.Windows.Input
{
    public sealed partial class StylusDevice
    {
        internal StylusDevice() { }
        public bool Inverted { get { return false; } }
    }
}
