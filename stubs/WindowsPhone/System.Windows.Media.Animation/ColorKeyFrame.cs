// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.Animation.ColorKeyFrame.
namespace System.Windows.Media.Animation
{
    public abstract partial class ColorKeyFrame : DependencyObject
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(Color), typeof(ColorKeyFrame), new PropertyMetadata(new Color()));
        public static readonly DependencyProperty KeyTimeProperty = DependencyProperty.Register("KeyTime", typeof(KeyTime), typeof(ColorKeyFrame), new PropertyMetadata(new KeyTime()));
        public Color Value { get { return (Color)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        public KeyTime KeyTime { get { return (KeyTime)GetValue(KeyTimeProperty); } set { SetValue(KeyTimeProperty, value); } }
    }
}
