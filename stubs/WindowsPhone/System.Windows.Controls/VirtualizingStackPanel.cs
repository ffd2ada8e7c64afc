// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.VirtualizingStackPanel.
namespace System.Windows.Controls
{
    public partial class VirtualizingStackPanel : VirtualizingPanel
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(VirtualizingStackPanel), new PropertyMetadata(Orientation.Vertical));
        public static readonly DependencyProperty VirtualizationModeProperty = DependencyProperty.RegisterAttached("VirtualizationMode", typeof(VirtualizationMode), typeof(VirtualizingStackPanel), new PropertyMetadata(VirtualizationMode.Standard));
        public static readonly DependencyProperty IsVirtualizingProperty = DependencyProperty.RegisterAttached("IsVirtualizing", typeof(bool), typeof(VirtualizingStackPanel), new PropertyMetadata(true));
        public Orientation Orientation { get { return (Orientation)GetValue(OrientationProperty); } set { SetValue(OrientationProperty, value); } }
        public static VirtualizationMode GetVirtualizationMode(DependencyObject element) { return (VirtualizationMode)element.GetValue(VirtualizationModeProperty); }
        public static void SetVirtualizationMode(DependencyObject element, VirtualizationMode value) { element.SetValue(VirtualizationModeProperty, value); }
        public static bool GetIsVirtualizing(DependencyObject o) { return (bool)o.GetValue(IsVirtualizingProperty); }
        public static void SetIsVirtualizing(DependencyObject o, bool value) { o.SetValue(IsVirtualizingProperty, value); }
    }
}
