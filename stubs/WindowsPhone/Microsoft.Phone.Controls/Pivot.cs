// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Controls.Pivot: items in PivotItem containers, one selected; the selected item is loaded (LoadingPivotItem/LoadedPivotItem) when the pivot is shown and on each change.
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls
{
    public partial class Pivot : ItemsControl
    {
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(Pivot), new PropertyMetadata(-1, OnSelectedIndexChanged));
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(Pivot), new PropertyMetadata(null, OnSelectedItemChanged));
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(object), typeof(Pivot), new PropertyMetadata(null));
        public static readonly DependencyProperty TitleTemplateProperty = DependencyProperty.Register("TitleTemplate", typeof(DataTemplate), typeof(Pivot), new PropertyMetadata(null));
        public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(Pivot), new PropertyMetadata(null));

        private bool syncing;
        private int pendingIndex = -1;
        private bool loaded;
        private PivotItem loadedItem;

        public Pivot()
        {
            Loaded += (s, e) => { loaded = true; LoadSelected(); };
            Unloaded += (s, e) => { loaded = false; };
        }

        public int SelectedIndex { get { return (int)GetValue(SelectedIndexProperty); } set { SetValue(SelectedIndexProperty, value); } }
        public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }
        public object Title { get { return GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
        public DataTemplate TitleTemplate { get { return (DataTemplate)GetValue(TitleTemplateProperty); } set { SetValue(TitleTemplateProperty, value); } }
        public DataTemplate HeaderTemplate { get { return (DataTemplate)GetValue(HeaderTemplateProperty); } set { SetValue(HeaderTemplateProperty, value); } }

        public event SelectionChangedEventHandler SelectionChanged;
        public event EventHandler<PivotItemEventArgs> LoadingPivotItem;
        public event EventHandler<PivotItemEventArgs> LoadedPivotItem;
        public event EventHandler<PivotItemEventArgs> UnloadingPivotItem;
        public event EventHandler<PivotItemEventArgs> UnloadedPivotItem;

        protected override DependencyObject GetContainerForItemOverride() { return new PivotItem(); }

        protected override bool IsItemItsOwnContainerOverride(object item) { return item is PivotItem; }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var pi = element as PivotItem;
            if (pi != null && !ReferenceEquals(pi, item) && pi.Header == null && HeaderTemplate == null) pi.Header = item;
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (Items.Count == 0) { Select(-1); return; }
            int index = SelectedItem != null ? Items.IndexOf(SelectedItem) : -1;
            if (pendingIndex >= 0 && pendingIndex < Items.Count)
            {
                index = pendingIndex;
                pendingIndex = -1;
            }
            if (index < 0) index = Math.Min(Math.Max(SelectedIndex, 0), Items.Count - 1);
            Select(index);
        }

        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var p = (Pivot)d;
            if (p.syncing) return;
            int index = (int)e.NewValue;
            if (index < -1 || index >= p.Items.Count)
            {
                if (index >= 0)
                {
                    // set before the items arrive (XAML, a restored tab): taken once there are enough items
                    p.pendingIndex = index;
                    return;
                }
                p.syncing = true;
                p.SelectedIndex = (int)e.OldValue;
                p.syncing = false;
                throw new ArgumentOutOfRangeException("SelectedIndex");
            }
            p.Select(index, (int)e.OldValue);
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var p = (Pivot)d;
            if (p.syncing) return;
            int index = e.NewValue == null ? -1 : p.Items.IndexOf(e.NewValue);
            p.Select(index);
        }

        private void Select(int index) { Select(index, -2); }

        private void Select(int index, int oldIndexHint)
        {
            if (index >= 0 && oldIndexHint != -2) pendingIndex = -1;
            SelectCore(index);
        }

        private void SelectCore(int index)
        {
            object oldItem = SelectedItem;
            object newItem = index >= 0 && index < Items.Count ? Items[index] : null;
            bool changed = !ReferenceEquals(oldItem, newItem);
            syncing = true;
            try
            {
                SelectedIndex = index;
                SelectedItem = newItem;
            }
            finally { syncing = false; }
            if (!changed) return;
            var h = SelectionChanged;
            if (h != null) h(this, new SelectionChangedEventArgs(oldItem == null ? new object[0] : new[] { oldItem }, newItem == null ? new object[0] : new[] { newItem }));
            if (loaded) LoadSelected();
        }

        private PivotItem ContainerAt(int index)
        {
            if (index < 0 || index >= Items.Count) return null;
            return ItemContainerGenerator.ContainerFromIndex(index) as PivotItem ?? Items[index] as PivotItem;
        }

        private void LoadSelected()
        {
            var item = ContainerAt(SelectedIndex);
            if (ReferenceEquals(item, loadedItem)) return;
            var old = loadedItem;
            loadedItem = item;
            // All four events fire at once here, with no slide animation between loading and
            // loaded as on a phone.
            if (old != null)
            {
                var u = UnloadingPivotItem;
                if (u != null) u(this, new PivotItemEventArgs(old));
            }
            if (item != null)
            {
                var l = LoadingPivotItem;
                if (l != null) l(this, new PivotItemEventArgs(item));
            }
            if (old != null)
            {
                var u = UnloadedPivotItem;
                if (u != null) u(this, new PivotItemEventArgs(old));
            }
            if (item != null)
            {
                var l = LoadedPivotItem;
                if (l != null) l(this, new PivotItemEventArgs(item));
            }
        }
    }
}
