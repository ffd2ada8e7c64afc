// Stands in for the phone toolkit (Windows Phone 7.1 toolkit): Microsoft.Phone.Controls.ContextMenu: opens on its owner's Hold (or IsOpen); while open it is live, so Loaded fires, and Unloaded when it closes, and it takes the back key: it closes and the page stays. Nothing is drawn.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls
{
    public partial class ContextMenu : ItemsControl
    {
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(bool), typeof(ContextMenu), new PropertyMetadata(false, OnIsOpenChanged));
        public static readonly DependencyProperty IsFadeEnabledProperty = DependencyProperty.Register("IsFadeEnabled", typeof(bool), typeof(ContextMenu), new PropertyMetadata(true));
        public static readonly DependencyProperty IsZoomEnabledProperty = DependencyProperty.Register("IsZoomEnabled", typeof(bool), typeof(ContextMenu), new PropertyMetadata(true));

        public bool IsOpen { get { return (bool)GetValue(IsOpenProperty); } set { SetValue(IsOpenProperty, value); } }
        public bool IsFadeEnabled { get { return (bool)GetValue(IsFadeEnabledProperty); } set { SetValue(IsFadeEnabledProperty, value); } }
        public bool IsZoomEnabled { get { return (bool)GetValue(IsZoomEnabledProperty); } set { SetValue(IsZoomEnabledProperty, value); } }

        /// <summary>The element the menu is attached to (ContextMenuService).</summary>
        public DependencyObject Owner { get; internal set; }

        public event RoutedEventHandler Opened;
        public event RoutedEventHandler Closed;

        protected override DependencyObject GetContainerForItemOverride() { return new MenuItem(); }

        protected override bool IsItemItsOwnContainerOverride(object item) { return item is MenuItem; }

        private static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var menu = (ContextMenu)d;
            bool open = (bool)e.NewValue;
            if (open && menu.DataContext == null && menu.Owner is FrameworkElement)
                menu.DataContext = ((FrameworkElement)menu.Owner).DataContext;
            menu.SetLive(open);
            var frame = Application.Current == null ? null : Application.Current.RootVisual as PhoneApplicationFrame;
            if (frame != null && open) frame.BackKeyPress += menu.OnBackKeyPress;
            else if (frame != null) frame.BackKeyPress -= menu.OnBackKeyPress;
            var h = open ? menu.Opened : menu.Closed;
            if (h != null) h(menu, new RoutedEventArgs());
        }

        private void OnBackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            IsOpen = false;
        }

        internal void OnOwnerHold(object sender, System.Windows.Input.GestureEventArgs e)
        {
            IsOpen = true;
        }
    }
}
