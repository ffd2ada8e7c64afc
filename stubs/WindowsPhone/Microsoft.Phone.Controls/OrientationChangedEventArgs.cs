// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Controls.OrientationChangedEventArgs.
using System;

namespace Microsoft.Phone.Controls
{
    public partial class OrientationChangedEventArgs : EventArgs
    {
        public OrientationChangedEventArgs(PageOrientation orientation) { Orientation = orientation; }
        public PageOrientation Orientation { get; private set; }
    }
}
