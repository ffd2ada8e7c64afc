using System;
using System.Windows;
using System.Windows.Input;

namespace CyneRel.UserControls
{
    /// <summary>
    /// Listens to the manipulation deltas of one element (the panel under the finger) and hands
    /// each on to the tracker of the drag in progress and to a handler.
    /// </summary>
    public class ManipulationHook
    {
        private UIElement element;
        private Action<ManipulationDeltaEventArgs> deltaHandler;

        public ManipulationHook()
        {
        }

        /// <summary>
        /// Follows element from now on, and no longer the element hooked before.
        /// </summary>
        public void Hook(UIElement element)
        {
            if (this.element == element)
            {
                return;
            }
            if (this.element != null)
            {
                this.element.ManipulationDelta -= OnElementManipulationDelta;
            }
            this.element = element;
            if (element != null)
            {
                element.ManipulationDelta += OnElementManipulationDelta;
            }
        }

        public void HookDeltaHandler(Action<ManipulationDeltaEventArgs> handler)
        {
            deltaHandler = handler;
        }

        private void OnElementManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            ManipulationTracker tracker = ManipulationTracker.Active;
            if (tracker != null)
            {
                tracker.Track(e);
            }
            if (deltaHandler != null)
            {
                deltaHandler(e);
            }
        }
    }
}
