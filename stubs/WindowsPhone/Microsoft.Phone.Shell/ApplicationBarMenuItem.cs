// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Shell.ApplicationBarMenuItem.
using System;

namespace Microsoft.Phone.Shell
{
    public partial class ApplicationBarMenuItem : IApplicationBarMenuItem
    {
        public ApplicationBarMenuItem() { IsEnabled = true; }

        public ApplicationBarMenuItem(string text) : this() { Text = text; }

        public bool IsEnabled { get; set; }
        public string Text { get; set; }

        public event EventHandler Click;

        /// <summary>Host hook (not phone API): the user taps the item; nothing happens when it is disabled.</summary>
        public void RaiseClick()
        {
            if (!IsEnabled) return;
            var h = Click;
            if (h != null) h(this, EventArgs.Empty);
        }
    }
}
