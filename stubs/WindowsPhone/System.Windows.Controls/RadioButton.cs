// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.RadioButton.
using System.Linq;

namespace System.Windows.Controls
{
    /// <summary>Checking one unchecks the others of its GroupName (or, with no group, under the same parent).</summary>
    public partial class RadioButton : System.Windows.Controls.Primitives.ToggleButton
    {
        public static readonly DependencyProperty GroupNameProperty = DependencyProperty.Register("GroupName", typeof(string), typeof(RadioButton), new PropertyMetadata(null));
        public string GroupName { get { return (string)GetValue(GroupNameProperty); } set { SetValue(GroupNameProperty, value); } }

        protected internal override void OnToggle()
        {
            IsChecked = true;
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            UncheckOthers();
            base.OnChecked(e);
        }

        void UncheckOthers()
        {
            var group = GroupName;
            UIElement scope = VisualParent;
            if (!string.IsNullOrEmpty(group)) { while (scope != null && scope.VisualParent != null) scope = scope.VisualParent; }
            if (scope == null) return;
            foreach (var rb in Descendants(scope, !string.IsNullOrEmpty(group)).OfType<RadioButton>())
                if (rb != this && rb.GroupName == group && rb.IsChecked == true) rb.IsChecked = false;
        }

        static System.Collections.Generic.IEnumerable<UIElement> Descendants(UIElement root, bool deep)
        {
            foreach (var c in root.VisualChildren)
            {
                yield return c;
                if (deep) foreach (var x in Descendants(c, true)) yield return x;
            }
        }
    }
}
