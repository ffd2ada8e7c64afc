// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.ProgressBar.
namespace System.Windows.Controls
{
    public partial class ProgressBar : System.Windows.Controls.Primitives.RangeBase
    {
        public static readonly DependencyProperty IsIndeterminateProperty = DependencyProperty.Register("IsIndeterminate", typeof(bool), typeof(ProgressBar), new PropertyMetadata(false));
        public bool IsIndeterminate { get { return (bool)GetValue(IsIndeterminateProperty); } set { SetValue(IsIndeterminateProperty, value); } }
    }
}
