// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.StackPanel.
namespace System.Windows.Controls
{
    public partial class StackPanel : Panel
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(StackPanel), new PropertyMetadata(Orientation.Vertical));
        public Orientation Orientation { get { return (Orientation)GetValue(OrientationProperty); } set { SetValue(OrientationProperty, value); } }
    }
}
