// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Shell.ApplicationBar: keeps its buttons, menu items and values; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Media;

namespace Microsoft.Phone.Shell
{
    public partial class ApplicationBar : IApplicationBar
    {
        private readonly ArrayList buttons = new ArrayList();
        private readonly ArrayList menuItems = new ArrayList();

        public ApplicationBar()
        {
            IsVisible = true;
            IsMenuEnabled = true;
            Opacity = 1.0;
        }

        public bool IsVisible { get; set; }
        public bool IsMenuEnabled { get; set; }
        public double Opacity { get; set; }
        public Color BackgroundColor { get; set; }
        public Color ForegroundColor { get; set; }
        public ApplicationBarMode Mode { get; set; }
        public double DefaultSize { get { return 72; } }
        public double MiniSize { get { return 30; } }

        /// <summary>IApplicationBarIconButton items (at most 4 on the phone).</summary>
        public IList Buttons { get { return buttons; } }
        public IList MenuItems { get { return menuItems; } }

        public event EventHandler<ApplicationBarStateChangedEventArgs> StateChanged;

        /// <summary>Host hook (not phone API): the user opened or closed the menu.</summary>
        public void RaiseStateChanged(bool isMenuVisible)
        {
            var h = StateChanged;
            if (h != null) h(this, new ApplicationBarStateChangedEventArgs(isMenuVisible));
        }
    }
}
