// Stands in for the phone toolkit (Windows Phone 7.1 toolkit): Microsoft.Phone.Controls.GestureListener: a host raises its gestures through the public Raise... hooks.
using System;
using System.Windows;

namespace Microsoft.Phone.Controls
{
    public partial class GestureListener : DependencyObject
    {
        public event EventHandler<GestureEventArgs> Tap;
        public event EventHandler<GestureEventArgs> DoubleTap;
        public event EventHandler<GestureEventArgs> Hold;
        public event EventHandler<DragStartedGestureEventArgs> DragStarted;
        public event EventHandler<DragDeltaGestureEventArgs> DragDelta;
        public event EventHandler<DragCompletedGestureEventArgs> DragCompleted;
        public event EventHandler<PinchStartedGestureEventArgs> PinchStarted;
        public event EventHandler<PinchGestureEventArgs> PinchDelta;
        public event EventHandler<PinchGestureEventArgs> PinchCompleted;

        /// <summary>The element the listener is attached to.</summary>
        internal DependencyObject Owner { get; set; }

        private T Prepare<T>(T e) where T : GestureEventArgs { if (e.OriginalSource == null) e.OriginalSource = Owner; return e; }

        /// <summary>Host hooks (not phone API): raise one gesture on the listener.</summary>
        public void RaiseTap(GestureEventArgs e = null) { var h = Tap; if (h != null) h(Owner, Prepare(e ?? new GestureEventArgs())); }
        public void RaiseDoubleTap(GestureEventArgs e = null) { var h = DoubleTap; if (h != null) h(Owner, Prepare(e ?? new GestureEventArgs())); }
        public void RaiseHold(GestureEventArgs e = null) { var h = Hold; if (h != null) h(Owner, Prepare(e ?? new GestureEventArgs())); }
        public void RaiseDragStarted(DragStartedGestureEventArgs e) { var h = DragStarted; if (h != null) h(Owner, Prepare(e)); }
        public void RaiseDragDelta(DragDeltaGestureEventArgs e) { var h = DragDelta; if (h != null) h(Owner, Prepare(e)); }
        public void RaiseDragCompleted(DragCompletedGestureEventArgs e) { var h = DragCompleted; if (h != null) h(Owner, Prepare(e)); }
        public void RaisePinchStarted(PinchStartedGestureEventArgs e) { var h = PinchStarted; if (h != null) h(Owner, Prepare(e)); }
        public void RaisePinchDelta(PinchGestureEventArgs e) { var h = PinchDelta; if (h != null) h(Owner, Prepare(e)); }
        public void RaisePinchCompleted(PinchGestureEventArgs e) { var h = PinchCompleted; if (h != null) h(Owner, Prepare(e)); }
    }
}
