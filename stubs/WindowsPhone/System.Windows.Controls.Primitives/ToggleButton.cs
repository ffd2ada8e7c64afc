// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.Primitives.ToggleButton.
namespace System.Windows.Controls.Primitives
{
    public partial class ToggleButton : ButtonBase
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool?), typeof(ToggleButton), new PropertyMetadata(false, OnIsCheckedChanged));
        public static readonly DependencyProperty IsThreeStateProperty = DependencyProperty.Register("IsThreeState", typeof(bool), typeof(ToggleButton), new PropertyMetadata(false));

        public bool? IsChecked { get { return (bool?)GetValue(IsCheckedProperty); } set { SetValue(IsCheckedProperty, value); } }
        public bool IsThreeState { get { return (bool)GetValue(IsThreeStateProperty); } set { SetValue(IsThreeStateProperty, value); } }

        public event RoutedEventHandler Checked;
        public event RoutedEventHandler Unchecked;
        public event RoutedEventHandler Indeterminate;

        static void OnIsCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var t = (ToggleButton)d;
            var v = (bool?)e.NewValue;
            var args = new RoutedEventArgs { OriginalSource = t };
            if (v == true) t.OnChecked(args);
            else if (v == false) t.OnUnchecked(args);
            else t.OnIndeterminate(args);
        }

        protected virtual void OnChecked(RoutedEventArgs e) { var h = Checked; if (h != null) h(this, e); }
        protected virtual void OnUnchecked(RoutedEventArgs e) { var h = Unchecked; if (h != null) h(this, e); }
        protected virtual void OnIndeterminate(RoutedEventArgs e) { var h = Indeterminate; if (h != null) h(this, e); }

        protected override void OnClick()
        {
            OnToggle();
            base.OnClick();
        }

        protected internal virtual void OnToggle()
        {
            if (IsChecked == true) IsChecked = IsThreeState ? (bool?)null : false;
            else IsChecked = IsChecked.HasValue;
        }
    }
}
