// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.Control.
// Added by the app-vm branch: the delta handler the
// picture viewer hands to its ManipulationHook.
namespace System.Windows.Controls
{
    public partial class Control
    {
        protected virtual void OnManipulationDelta(System.Windows.Input.ManipulationDeltaEventArgs e) { }
    }
}
