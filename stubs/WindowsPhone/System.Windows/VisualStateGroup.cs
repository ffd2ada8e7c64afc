// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.VisualStateGroup.
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Markup;

namespace System.Windows
{
    [ContentProperty("States")]
    public sealed partial class VisualStateGroup : DependencyObject
    {
        readonly List<VisualState> states = new List<VisualState>();
        readonly List<object> transitions = new List<object>();

        public string Name { get; set; }
        public IList States { get { return states; } }
        public IList Transitions { get { return transitions; } }
        public VisualState CurrentState { get; private set; }

        public event EventHandler<VisualStateChangedEventArgs> CurrentStateChanging;
        public event EventHandler<VisualStateChangedEventArgs> CurrentStateChanged;

        internal void GoTo(VisualState state, Control control)
        {
            var old = CurrentState;
            if (old == state) return;
            var e = new VisualStateChangedEventArgs(old, state, control);
            var h = CurrentStateChanging;
            if (h != null) h(this, e);
            CurrentState = state;
            // Unlike Silverlight, the previous state's storyboard is never stopped here; only the
            // new one begins.
            if (state.Storyboard != null) state.Storyboard.Begin();
            var c = CurrentStateChanged;
            if (c != null) c(this, e);
        }
    }
}
