// Stands in for the phone toolkit (Windows Phone 7.1 toolkit): Microsoft.Phone.Controls.ContextMenuService: attaches a ContextMenu to an element; Hold on the element opens it.
using System;
using System.Windows;

namespace Microsoft.Phone.Controls
{
    public static partial class ContextMenuService
    {
        public static readonly DependencyProperty ContextMenuProperty = DependencyProperty.RegisterAttached("ContextMenu", typeof(ContextMenu), typeof(ContextMenuService), new PropertyMetadata(null, OnContextMenuChanged));

        public static ContextMenu GetContextMenu(DependencyObject element)
        {
            if (element == null) throw new ArgumentNullException("element");
            return (ContextMenu)element.GetValue(ContextMenuProperty);
        }

        public static void SetContextMenu(DependencyObject element, ContextMenu value)
        {
            if (element == null) throw new ArgumentNullException("element");
            element.SetValue(ContextMenuProperty, value);
        }

        private static void OnContextMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var owner = d as UIElement;
            var old = e.OldValue as ContextMenu;
            if (old != null)
            {
                if (owner != null) owner.Hold -= old.OnOwnerHold;
                old.IsOpen = false;
                old.Owner = null;
            }
            var menu = e.NewValue as ContextMenu;
            if (menu != null)
            {
                menu.Owner = d;
                if (owner != null) owner.Hold += menu.OnOwnerHold;
            }
        }
    }
}
