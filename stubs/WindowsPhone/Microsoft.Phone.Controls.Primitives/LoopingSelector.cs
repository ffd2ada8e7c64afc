// Stands in for the phone toolkit (Windows Phone 7.1 toolkit): Microsoft.Phone.Controls.Primitives.LoopingSelector: keeps its data source and expanded state, shows the source's items (GetNext from the first, the item selected when the source was set, round to it again) through ItemTemplate as ContentPresenters in a StackPanel, and a tap on an item selects it.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls.Primitives
{
    public partial class LoopingSelector : Control
    {
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(ILoopingSelectorDataSource), typeof(LoopingSelector), new PropertyMetadata(null, OnShownChanged));
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(LoopingSelector), new PropertyMetadata(null, OnShownChanged));
        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(LoopingSelector), new PropertyMetadata(false));

        private const int MaxItems = 1000;
        private readonly StackPanel panel = new StackPanel();
        private bool attached;

        public ILoopingSelectorDataSource DataSource { get { return (ILoopingSelectorDataSource)GetValue(DataSourceProperty); } set { SetValue(DataSourceProperty, value); } }
        public DataTemplate ItemTemplate { get { return (DataTemplate)GetValue(ItemTemplateProperty); } set { SetValue(ItemTemplateProperty, value); } }
        public bool IsExpanded { get { return (bool)GetValue(IsExpandedProperty); } set { SetValue(IsExpandedProperty, value); } }
        public Size ItemSize { get; set; }
        public Thickness ItemMargin { get; set; }

        internal override IEnumerable<UIElement> UntemplatedChildren
        {
            get
            {
                if (!attached)
                {
                    attached = true;
                    AttachChild(panel);
                }
                return new UIElement[] { panel };
            }
        }

        internal override void ReleaseUntemplatedChildren()
        {
            if (attached) DetachChild(panel);
            attached = false;
        }

        /// <summary>A tap on an item selects it (and leaves the selector expanded).</summary>
        protected override void OnTap(System.Windows.Input.GestureEventArgs e)
        {
            base.OnTap(e);
            var source = DataSource;
            var presenter = e.OriginalSource as UIElement;
            while (presenter != null && !panel.Children.Contains(presenter)) presenter = System.Windows.Media.VisualTreeHelper.GetParent(presenter) as UIElement;
            if (source == null || presenter == null) return;
            IsExpanded = true;
            source.SelectedItem = ((ContentPresenter)presenter).Content;
        }

        private static void OnShownChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LoopingSelector)d).Rebuild();
        }

        private void Rebuild()
        {
            panel.Children.Clear();
            var source = DataSource;
            if (source == null || source.SelectedItem == null) return;
            // the source's own instance of the selected item, where a looping source has one
            object first = source.GetNext(source.GetPrevious(source.SelectedItem)) ?? source.SelectedItem;
            var items = new List<object>();
            for (object item = first; item != null && items.Count < MaxItems && !items.Contains(item); item = source.GetNext(item)) items.Add(item);
            foreach (var item in items) panel.Children.Add(new ContentPresenter { DataContext = item, ContentTemplate = ItemTemplate, Content = item });
        }
    }
}
