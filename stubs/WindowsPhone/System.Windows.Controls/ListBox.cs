// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.ListBox.
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls.Primitives;

namespace System.Windows.Controls
{
    public partial class ListBox : Selector
    {
        public static readonly DependencyProperty ItemContainerStyleProperty = DependencyProperty.Register("ItemContainerStyle", typeof(Style), typeof(ListBox), new PropertyMetadata(null));
        public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register("SelectionMode", typeof(SelectionMode), typeof(ListBox), new PropertyMetadata(SelectionMode.Single));

        readonly List<object> selectedItems = new List<object>();

        public Style ItemContainerStyle { get { return (Style)GetValue(ItemContainerStyleProperty); } set { SetValue(ItemContainerStyleProperty, value); } }
        public SelectionMode SelectionMode { get { return (SelectionMode)GetValue(SelectionModeProperty); } set { SetValue(SelectionModeProperty, value); } }
        public IList SelectedItems { get { return selectedItems; } }

        internal override Panel DefaultItemsHost() { return new VirtualizingStackPanel(); }

        internal override UIElement MakeDefaultRoot()
        {
            return new ScrollViewer { Content = new ItemsPresenter { Owner = this } };
        }

        protected override DependencyObject GetContainerForItemOverride() { return new ListBoxItem(); }

        protected override bool IsItemItsOwnContainerOverride(object item) { return item is ListBoxItem; }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var lbi = element as ListBoxItem;
            if (lbi == null) return;
            lbi.Owner = this;
            if (ItemContainerStyle != null && lbi.Style == null) lbi.Style = ItemContainerStyle;
            if (ReferenceEquals(SelectedItem, item)) lbi.SetSelectedInternal(true);
        }

        internal void SelectContainer(ListBoxItem item)
        {
            var index = ItemContainerGenerator.IndexFromContainer(item);
            if (index >= 0) SelectedIndex = index;
        }

        internal override void OnSelectionChangedInternal(object oldItem, object newItem)
        {
            selectedItems.Clear();
            if (newItem != null) selectedItems.Add(newItem);
        }

        /// <summary>
        /// Does nothing here; the phone runtime scrolls the item into view.
        /// </summary>
        public void ScrollIntoView(object item) { }

        /// <summary>
        /// Does nothing here; the phone runtime selects all items unless SelectionMode is Single.
        /// </summary>
        public void SelectAll() { }
    }
}
