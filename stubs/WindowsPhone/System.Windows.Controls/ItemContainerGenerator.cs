// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.ItemContainerGenerator.
using System.Collections.Generic;

namespace System.Windows.Controls
{
    public sealed partial class ItemContainerGenerator
    {
        readonly ItemsControl owner;
        internal ItemContainerGenerator(ItemsControl owner) { this.owner = owner; }

        public DependencyObject ContainerFromIndex(int index)
        {
            var c = owner.Containers;
            return index >= 0 && index < c.Count ? c[index] : null;
        }

        public DependencyObject ContainerFromItem(object item)
        {
            var i = owner.Items.IndexOf(item);
            return ContainerFromIndex(i);
        }

        public int IndexFromContainer(DependencyObject container)
        {
            return owner.Containers.IndexOf(container);
        }

        public object ItemFromContainer(DependencyObject container)
        {
            var i = IndexFromContainer(container);
            return i >= 0 ? owner.Items[i] : DependencyProperty.UnsetValue;
        }
    }
}
