// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Tasks.WebBrowserTask: records the page it was asked to open.
using System;

namespace Microsoft.Phone.Tasks
{
    public sealed partial class WebBrowserTask
    {
        public Uri Uri { get; set; }

        public string URL
        {
            get { return Uri == null ? null : Uri.OriginalString; }
            set { Uri = value == null ? null : new Uri(value, UriKind.RelativeOrAbsolute); }
        }

        public void Show()
        {
            if (Uri == null) throw new InvalidOperationException("Uri is not set.");
            TaskHost.Record(this);
        }

        public override string ToString() { return "WebBrowserTask " + Uri; }
    }
}
