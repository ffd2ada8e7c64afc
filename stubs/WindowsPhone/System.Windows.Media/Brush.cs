// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.Brush.
namespace System.Windows.Media
{
    public partial class Brush : DependencyObject
    {
        public static readonly DependencyProperty OpacityProperty = DependencyProperty.Register("Opacity", typeof(double), typeof(Brush), new PropertyMetadata(1.0));
        public double Opacity { get { return (double)GetValue(OpacityProperty); } set { SetValue(OpacityProperty, value); } }
        public Transform Transform { get; set; }
        public Transform RelativeTransform { get; set; }
    }
}
