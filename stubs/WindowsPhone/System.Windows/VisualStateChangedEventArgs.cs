// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.VisualStateChangedEventArgs.
using System.Windows.Controls;

namespace System.Windows
{
    public sealed partial class VisualStateChangedEventArgs : EventArgs
    {
        internal VisualStateChangedEventArgs(VisualState oldState, VisualState newState, Control control) { OldState = oldState; NewState = newState; Control = control; }
        public VisualState OldState { get; private set; }
        public VisualState NewState { get; private set; }
        public Control Control { get; private set; }
    }
}
