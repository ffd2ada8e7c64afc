// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.Primitives.Selector.
using System.Collections.Specialized;

namespace System.Windows.Controls.Primitives
{
    /// <summary>SelectedItem and SelectedIndex kept in step; SelectionChanged fires on each change.</summary>
    public abstract partial class Selector : ItemsControl
    {
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(Selector), new PropertyMetadata(null, OnSelectedItemChanged));
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(Selector), new PropertyMetadata(-1, OnSelectedIndexChanged));

        bool updating;

        public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }
        public int SelectedIndex { get { return (int)GetValue(SelectedIndexProperty); } set { SetValue(SelectedIndexProperty, value); } }

        public event SelectionChangedEventHandler SelectionChanged;

        static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var s = (Selector)d;
            if (s.updating) return;
            var index = e.NewValue == null ? -1 : s.Items.IndexOf(e.NewValue);
            if (e.NewValue != null && index < 0) { s.updating = true; s.SelectedItem = e.OldValue; s.updating = false; return; }
            s.Select(index, e.OldValue);
        }

        static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var s = (Selector)d;
            if (s.updating) return;
            var index = (int)e.NewValue;
            if (index < -1 || index >= s.Items.Count) { s.updating = true; s.SelectedIndex = (int)e.OldValue; s.updating = false; return; }
            s.Select(index, s.SelectedItem);
        }

        void Select(int index, object oldItem)
        {
            var newItem = index >= 0 ? Items[index] : null;
            updating = true;
            try
            {
                SelectedIndex = index;
                SelectedItem = newItem;
            }
            finally { updating = false; }
            for (int i = 0; i < Containers.Count; i++)
            {
                var item = Containers[i] as ListBoxItem;
                if (item != null) item.SetSelectedInternal(i == index);
            }
            if (ReferenceEquals(oldItem, newItem)) return;
            OnSelectionChangedInternal(oldItem, newItem);
            var e = new SelectionChangedEventArgs(oldItem != null ? new[] { oldItem } : new object[0], newItem != null ? new[] { newItem } : new object[0]) { OriginalSource = this };
            var h = SelectionChanged;
            if (h != null) h(this, e);
        }

        internal virtual void OnSelectionChangedInternal(object oldItem, object newItem) { }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            var selected = SelectedItem;
            if (selected == null) return;
            var index = Items.IndexOf(selected);
            if (index < 0) Select(-1, selected);
            else if (index != SelectedIndex) { updating = true; SelectedIndex = index; updating = false; }
        }
    }
}
