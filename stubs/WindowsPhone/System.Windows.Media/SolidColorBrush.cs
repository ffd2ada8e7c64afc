// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.SolidColorBrush.
namespace System.Windows.Media
{
    public sealed partial class SolidColorBrush : Brush
    {
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(SolidColorBrush), new PropertyMetadata(new Color()));
        public SolidColorBrush() { }
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get { return (Color)GetValue(ColorProperty); } set { SetValue(ColorProperty, value); } }
    }
}
