// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Shell.ApplicationBarIconButton.
using System;

namespace Microsoft.Phone.Shell
{
    public partial class ApplicationBarIconButton : IApplicationBarIconButton
    {
        public ApplicationBarIconButton() { IsEnabled = true; }

        public ApplicationBarIconButton(Uri iconUri) : this() { IconUri = iconUri; }

        public Uri IconUri { get; set; }
        public bool IsEnabled { get; set; }
        public string Text { get; set; }

        public event EventHandler Click;

        /// <summary>Host hook (not phone API): the user taps the button; nothing happens when it is disabled.</summary>
        public void RaiseClick()
        {
            if (!IsEnabled) return;
            var h = Click;
            if (h != null) h(this, EventArgs.Empty);
        }
    }
}
