// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.Animation.DoubleAnimationUsingKeyFrames.
using System.Linq;
using System.Windows.Markup;

namespace System.Windows.Media.Animation
{
    [ContentProperty("KeyFrames")]
    public sealed partial class DoubleAnimationUsingKeyFrames : Timeline
    {
        public DoubleAnimationUsingKeyFrames() { KeyFrames = new DoubleKeyFrameCollection(); }
        public DoubleKeyFrameCollection KeyFrames { get; private set; }

        internal override object FinalValue(object current)
        {
            var last = KeyFrames.OrderBy(k => k.KeyTime.TimeSpan).LastOrDefault();
            return last == null || AutoReverse ? DependencyProperty.UnsetValue : (object)last.Value;
        }
    }
}
