// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.ListBoxItem.
namespace System.Windows.Controls
{
    public partial class ListBoxItem : ContentControl
    {
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(ListBoxItem), new PropertyMetadata(false, OnIsSelectedChanged));

        bool internalSet;
        internal ListBox Owner { get; set; }

        public bool IsSelected { get { return (bool)GetValue(IsSelectedProperty); } set { SetValue(IsSelectedProperty, value); } }

        internal void SetSelectedInternal(bool selected)
        {
            internalSet = true;
            try { IsSelected = selected; }
            finally { internalSet = false; }
        }

        static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = (ListBoxItem)d;
            if (item.internalSet) return;
            var owner = item.Owner ?? ItemsControl.ItemsControlFromItemContainer(item) as ListBox;
            if (owner == null) return;
            if ((bool)e.NewValue) owner.SelectContainer(item);
            else if (owner.SelectedIndex == owner.ItemContainerGenerator.IndexFromContainer(item)) owner.SelectedIndex = -1;
        }

        /// <summary>A finger on the item selects it.</summary>
        internal void SelectFromInput()
        {
            var owner = Owner ?? ItemsControl.ItemsControlFromItemContainer(this) as ListBox;
            if (owner != null && IsEnabled) owner.SelectContainer(this);
        }
    }
}
