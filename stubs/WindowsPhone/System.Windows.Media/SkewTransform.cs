// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.SkewTransform.
namespace System.Windows.Media
{
    public sealed partial class SkewTransform : Transform
    {
        public static readonly DependencyProperty AngleXProperty = DependencyProperty.Register("AngleX", typeof(double), typeof(SkewTransform), new PropertyMetadata(0.0));
        public static readonly DependencyProperty AngleYProperty = DependencyProperty.Register("AngleY", typeof(double), typeof(SkewTransform), new PropertyMetadata(0.0));
        public double AngleX { get { return (double)GetValue(AngleXProperty); } set { SetValue(AngleXProperty, value); } }
        public double AngleY { get { return (double)GetValue(AngleYProperty); } set { SetValue(AngleYProperty, value); } }
        /// <summary>
        /// Plain properties here; Silverlight makes them dependency properties.
        /// </summary>
        public double CenterX { get; set; }
        public double CenterY { get; set; }
    }
}
