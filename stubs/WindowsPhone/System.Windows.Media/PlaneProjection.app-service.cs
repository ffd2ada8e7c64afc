// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.PlaneProjection,
// the member the app's PuzzleCell sets (added by app-service).
namespace System.Windows.Media
{
    public sealed partial class PlaneProjection
    {
        public static readonly DependencyProperty CenterOfRotationZProperty = DependencyProperty.Register("CenterOfRotationZ", typeof(double), typeof(PlaneProjection), new PropertyMetadata(0.0));
        public double CenterOfRotationZ { get { return (double)GetValue(CenterOfRotationZProperty); } set { SetValue(CenterOfRotationZProperty, value); } }
    }
}
