// Stands in for the phone toolkit (Windows Phone 7.1 toolkit): Microsoft.Phone.Controls.LongListSelector: shows the list header, each group's header and items (or the flat items) and the footer as ContentPresenters in a ScrollViewer; the group view (jump list) opens and closes with events. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls
{
    public partial class LongListSelector : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(LongListSelector), new PropertyMetadata(null, OnListChanged));
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(LongListSelector), new PropertyMetadata(null, OnListChanged));
        public static readonly DependencyProperty GroupHeaderTemplateProperty = DependencyProperty.Register("GroupHeaderTemplate", typeof(DataTemplate), typeof(LongListSelector), new PropertyMetadata(null, OnListChanged));
        public static readonly DependencyProperty GroupFooterTemplateProperty = DependencyProperty.Register("GroupFooterTemplate", typeof(DataTemplate), typeof(LongListSelector), new PropertyMetadata(null, OnListChanged));
        public static readonly DependencyProperty GroupItemTemplateProperty = DependencyProperty.Register("GroupItemTemplate", typeof(DataTemplate), typeof(LongListSelector), new PropertyMetadata(null));
        public static readonly DependencyProperty ListHeaderProperty = DependencyProperty.Register("ListHeader", typeof(object), typeof(LongListSelector), new PropertyMetadata(null, OnListChanged));
        public static readonly DependencyProperty ListHeaderTemplateProperty = DependencyProperty.Register("ListHeaderTemplate", typeof(DataTemplate), typeof(LongListSelector), new PropertyMetadata(null, OnListChanged));
        public static readonly DependencyProperty ListFooterProperty = DependencyProperty.Register("ListFooter", typeof(object), typeof(LongListSelector), new PropertyMetadata(null, OnListChanged));
        public static readonly DependencyProperty ListFooterTemplateProperty = DependencyProperty.Register("ListFooterTemplate", typeof(DataTemplate), typeof(LongListSelector), new PropertyMetadata(null, OnListChanged));
        public static readonly DependencyProperty IsFlatListProperty = DependencyProperty.Register("IsFlatList", typeof(bool), typeof(LongListSelector), new PropertyMetadata(false, OnListChanged));
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(LongListSelector), new PropertyMetadata(null, OnSelectedItemChanged));

        private readonly StackPanel panel = new StackPanel();
        private readonly List<INotifyCollectionChanged> observed = new List<INotifyCollectionChanged>();
        private ScrollViewer root;
        private ItemsControl groupView;

        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public DataTemplate ItemTemplate { get { return (DataTemplate)GetValue(ItemTemplateProperty); } set { SetValue(ItemTemplateProperty, value); } }
        public DataTemplate GroupHeaderTemplate { get { return (DataTemplate)GetValue(GroupHeaderTemplateProperty); } set { SetValue(GroupHeaderTemplateProperty, value); } }
        public DataTemplate GroupFooterTemplate { get { return (DataTemplate)GetValue(GroupFooterTemplateProperty); } set { SetValue(GroupFooterTemplateProperty, value); } }
        public DataTemplate GroupItemTemplate { get { return (DataTemplate)GetValue(GroupItemTemplateProperty); } set { SetValue(GroupItemTemplateProperty, value); } }
        public object ListHeader { get { return GetValue(ListHeaderProperty); } set { SetValue(ListHeaderProperty, value); } }
        public DataTemplate ListHeaderTemplate { get { return (DataTemplate)GetValue(ListHeaderTemplateProperty); } set { SetValue(ListHeaderTemplateProperty, value); } }
        public object ListFooter { get { return GetValue(ListFooterProperty); } set { SetValue(ListFooterProperty, value); } }
        public DataTemplate ListFooterTemplate { get { return (DataTemplate)GetValue(ListFooterTemplateProperty); } set { SetValue(ListFooterTemplateProperty, value); } }
        public bool IsFlatList { get { return (bool)GetValue(IsFlatListProperty); } set { SetValue(IsFlatListProperty, value); } }
        public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }

        public event SelectionChangedEventHandler SelectionChanged;
        public event EventHandler<GroupViewOpenedEventArgs> GroupViewOpened;
        public event EventHandler<GroupViewClosingEventArgs> GroupViewClosing;

        /// <summary>The item or header last scrolled to.</summary>
        public object ScrolledTo { get; private set; }

        internal override IEnumerable<UIElement> UntemplatedChildren
        {
            get
            {
                if (root == null)
                {
                    root = new ScrollViewer { Content = panel };
                    AttachChild(root);
                    Rebuild();
                }
                return new UIElement[] { root };
            }
        }

        internal override void ReleaseUntemplatedChildren()
        {
            if (root != null)
            {
                root.Content = null;
                DetachChild(root);
            }
            root = null;
        }

        /// <summary>
        /// This only records the target, whereas the toolkit LongListSelector scrolls the list to
        /// it.
        /// </summary>
        public void ScrollTo(object item) { ScrolledTo = item; }

        /// <summary>Opens the group view (jump list) of the groups.</summary>
        public void DisplayGroupView()
        {
            if (groupView != null) return;
            groupView = new ItemsControl { ItemsSource = ItemsSource, ItemTemplate = GroupItemTemplate };
            var h = GroupViewOpened;
            if (h != null) h(this, new GroupViewOpenedEventArgs(groupView));
        }

        public void CloseGroupView()
        {
            if (groupView == null) return;
            var e = new GroupViewClosingEventArgs(groupView, null);
            var h = GroupViewClosing;
            if (h != null) h(this, e);
            if (!e.Cancel) groupView = null;
        }

        private static void OnListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var l = (LongListSelector)d;
            if (e.Property == ItemsSourceProperty) l.ScrolledTo = null;
            l.Rebuild();
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var l = (LongListSelector)d;
            var h = l.SelectionChanged;
            if (h != null) h(l, new SelectionChangedEventArgs(e.OldValue == null ? new object[0] : new[] { e.OldValue }, e.NewValue == null ? new object[0] : new[] { e.NewValue }));
        }

        private void OnSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!CheckAccess()) { Dispatcher.BeginInvoke(Rebuild); return; }
            Rebuild();
        }

        private void Rebuild()
        {
            foreach (var o in observed) o.CollectionChanged -= OnSourceChanged;
            observed.Clear();
            panel.Children.Clear();
            if (ListHeader != null) Add(ListHeader, ListHeaderTemplate);
            var source = ItemsSource;
            Observe(source);
            if (source != null)
            {
                foreach (object entry in source)
                {
                    var group = entry as IEnumerable;
                    if (IsFlatList || group == null || entry is string)
                    {
                        Add(entry, ItemTemplate);
                        continue;
                    }
                    Observe(group);
                    Add(entry, GroupHeaderTemplate);
                    foreach (object item in group) Add(item, ItemTemplate);
                    if (GroupFooterTemplate != null) Add(entry, GroupFooterTemplate);
                }
            }
            if (ListFooter != null) Add(ListFooter, ListFooterTemplate);
        }

        private void Observe(IEnumerable source)
        {
            var n = source as INotifyCollectionChanged;
            if (n == null) return;
            n.CollectionChanged += OnSourceChanged;
            observed.Add(n);
        }

        private void Add(object item, DataTemplate template)
        {
            var element = item as UIElement;
            if (element != null)
            {
                if (element is FrameworkElement && ((FrameworkElement)element).Parent != null) return;
                panel.Children.Add(element);
                return;
            }
            var presenter = new ContentPresenter { DataContext = item, ContentTemplate = template, Content = item };
            panel.Children.Add(presenter);
        }
    }
}
