// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.Animation.ColorAnimationUsingKeyFrames.
using System.Linq;
using System.Windows.Markup;

namespace System.Windows.Media.Animation
{
    [ContentProperty("KeyFrames")]
    public sealed partial class ColorAnimationUsingKeyFrames : Timeline
    {
        public ColorAnimationUsingKeyFrames() { KeyFrames = new ColorKeyFrameCollection(); }
        public ColorKeyFrameCollection KeyFrames { get; private set; }

        internal override object FinalValue(object current)
        {
            var last = KeyFrames.OrderBy(k => k.KeyTime.TimeSpan).LastOrDefault();
            return last == null || AutoReverse ? DependencyProperty.UnsetValue : (object)last.Value;
        }
    }
}
