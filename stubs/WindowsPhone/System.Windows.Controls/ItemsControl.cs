// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.ItemsControl.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Markup;

namespace System.Windows.Controls
{
    /// <summary>One container per item, in the items panel; the container shows the item through
    /// ItemTemplate with the item as DataContext (or is the item when it is an element).</summary>
    [ContentProperty("Items")]
    public partial class ItemsControl : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ItemsControl), new PropertyMetadata(null, OnItemsSourceChanged));
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(ItemsControl), new PropertyMetadata(null, OnItemTemplateChanged));
        public static readonly DependencyProperty ItemsPanelProperty = DependencyProperty.Register("ItemsPanel", typeof(ItemsPanelTemplate), typeof(ItemsControl), new PropertyMetadata(null));
        public static readonly DependencyProperty DisplayMemberPathProperty = DependencyProperty.Register("DisplayMemberPath", typeof(string), typeof(ItemsControl), new PropertyMetadata(null));

        readonly ItemCollection items = new ItemCollection();
        internal readonly List<DependencyObject> Containers = new List<DependencyObject>();
        bool syncing;
        INotifyCollectionChanged observed;
        Panel itemsHost;
        UIElement defaultRoot;

        public ItemsControl()
        {
            items.CollectionChanged += OnItemCollectionChanged;
            ItemContainerGenerator = new ItemContainerGenerator(this);
        }

        public ItemCollection Items { get { return items; } }
        public ItemContainerGenerator ItemContainerGenerator { get; private set; }
        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public DataTemplate ItemTemplate { get { return (DataTemplate)GetValue(ItemTemplateProperty); } set { SetValue(ItemTemplateProperty, value); } }
        public ItemsPanelTemplate ItemsPanel { get { return (ItemsPanelTemplate)GetValue(ItemsPanelProperty); } set { SetValue(ItemsPanelProperty, value); } }
        public string DisplayMemberPath { get { return (string)GetValue(DisplayMemberPathProperty); } set { SetValue(DisplayMemberPathProperty, value); } }

        /// <summary>The panel that holds the containers (made from ItemsPanel, else a StackPanel).</summary>
        internal Panel ItemsHost
        {
            get
            {
                if (itemsHost == null)
                {
                    var panel = ItemsPanel != null && ItemsPanel.ContentFactory != null ? ItemsPanel.ContentFactory() as Panel : null;
                    itemsHost = panel ?? DefaultItemsHost();
                    itemsHost.IsItemsHost = true;
                    foreach (var c in Containers.OfType<UIElement>()) itemsHost.Children.Add(c);
                }
                return itemsHost;
            }
        }

        internal virtual Panel DefaultItemsHost() { return new StackPanel(); }

        /// <summary>The tree shown when no template is set: an ItemsPresenter (a ListBox wraps it in a ScrollViewer).</summary>
        internal virtual UIElement MakeDefaultRoot() { return new ItemsPresenter { Owner = this }; }

        internal override IEnumerable<UIElement> UntemplatedChildren
        {
            get
            {
                if (defaultRoot == null)
                {
                    defaultRoot = MakeDefaultRoot();
                    AttachChild(defaultRoot);
                }
                return new[] { defaultRoot };
            }
        }

        internal override void ReleaseUntemplatedChildren()
        {
            if (defaultRoot != null) DetachChild(defaultRoot);
            defaultRoot = null;
        }

        static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ItemsControl)d).ResetFromSource();
        }

        static void OnItemTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ic = (ItemsControl)d;
            for (int i = 0; i < ic.Containers.Count; i++)
                if (!ic.IsItemItsOwnContainerOverride(ic.items[i])) ic.PrepareContainerForItemOverride(ic.Containers[i], ic.items[i]);
        }

        void ResetFromSource()
        {
            if (observed != null) observed.CollectionChanged -= OnSourceChanged;
            observed = ItemsSource as INotifyCollectionChanged;
            if (observed != null) observed.CollectionChanged += OnSourceChanged;
            syncing = true;
            try
            {
                items.Clear();
                if (ItemsSource != null)
                    foreach (var o in ItemsSource.Cast<object>().ToList()) items.Add(o);
            }
            finally { syncing = false; }
        }

        void OnSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Changes raised off the UI thread are queued to the dispatcher here. The phone
            // runtime throws an invalid cross-thread access instead.
            if (!CheckAccess()) { Dispatcher.BeginInvoke(() => OnSourceChanged(sender, e)); return; }
            syncing = true;
            try
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        {
                            var at = e.NewStartingIndex >= 0 ? e.NewStartingIndex : items.Count;
                            foreach (var o in e.NewItems) items.Insert(Math.Min(at++, items.Count), o);
                            break;
                        }
                    case NotifyCollectionChangedAction.Remove:
                        foreach (var o in e.OldItems)
                        {
                            if (e.OldStartingIndex >= 0 && e.OldStartingIndex < items.Count && Equals(items[e.OldStartingIndex], o)) items.RemoveAt(e.OldStartingIndex);
                            else items.Remove(o);
                        }
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        for (int i = 0; i < e.NewItems.Count; i++) items[e.NewStartingIndex + i] = e.NewItems[i];
                        break;
                    default:
                        syncing = false;
                        ResetFromSource();
                        break;
                }
            }
            finally { syncing = false; }
        }

        void OnItemCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!syncing && ItemsSource != null) throw new InvalidOperationException("Operation not supported on read-only collection.");
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    InsertContainer(e.NewStartingIndex, e.NewItems[0]);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    RemoveContainer(e.OldStartingIndex, e.OldItems[0]);
                    break;
                default:
                    while (Containers.Count > 0) RemoveContainer(Containers.Count - 1, null);
                    for (int i = 0; i < items.Count; i++) InsertContainer(i, items[i]);
                    break;
            }
            OnItemsChanged(e);
        }

        void InsertContainer(int index, object item)
        {
            DependencyObject container = IsItemItsOwnContainerOverride(item) ? (DependencyObject)item : GetContainerForItemOverride();
            Containers.Insert(index, container);
            var el = container as UIElement;
            if (el != null && itemsHost != null) itemsHost.Children.Insert(Math.Min(index, itemsHost.Children.Count), el);
            PrepareContainerForItemOverride(container, item);
        }

        void RemoveContainer(int index, object item)
        {
            var container = Containers[index];
            Containers.RemoveAt(index);
            var el = container as UIElement;
            if (el != null && itemsHost != null) itemsHost.Children.Remove(el);
            ClearContainerForItemOverride(container, item);
        }

        protected virtual DependencyObject GetContainerForItemOverride() { return new ContentPresenter(); }

        protected virtual bool IsItemItsOwnContainerOverride(object item) { return item is UIElement; }

        protected virtual void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            if (ReferenceEquals(element, item)) return;
            var template = ItemTemplate;
            var cp = element as ContentPresenter;
            if (cp != null)
            {
                if (!(item is UIElement)) cp.DataContext = item;
                cp.ContentTemplate = template;
                cp.Content = DisplayValue(item, template);
                return;
            }
            var cc = element as ContentControl;
            if (cc != null)
            {
                if (!(item is UIElement)) cc.DataContext = item;
                cc.ContentTemplate = template;
                cc.Content = DisplayValue(item, template);
            }
        }

        object DisplayValue(object item, DataTemplate template)
        {
            var path = DisplayMemberPath;
            if (template != null || string.IsNullOrEmpty(path) || item == null) return item;
            // Only one top-level public property is read, by name. The phone runtime takes a
            // binding path, so dotted paths such as "A.B" work there but not in this stub.
            var p = item.GetType().GetProperty(path);
            return p != null ? p.GetValue(item, null) : item;
        }

        protected virtual void ClearContainerForItemOverride(DependencyObject element, object item) { }

        protected virtual void OnItemsChanged(NotifyCollectionChangedEventArgs e) { }

        public static ItemsControl GetItemsOwner(DependencyObject element)
        {
            var panel = element as Panel;
            if (panel == null || !panel.IsItemsHost) return null;
            for (var el = panel.VisualParent; el != null; el = el.VisualParent)
            {
                var ic = el as ItemsControl;
                if (ic != null && ic.itemsHost == panel) return ic;
            }
            return null;
        }

        public static ItemsControl ItemsControlFromItemContainer(DependencyObject container)
        {
            var el = container as UIElement;
            if (el == null) return null;
            return GetItemsOwner(el.VisualParent);
        }

        internal override void DetachChildFromTree(UIElement child)
        {
            if (items.Contains(child) && ItemsSource == null) items.Remove(child);
            else DetachChild(child);
        }
    }
}
