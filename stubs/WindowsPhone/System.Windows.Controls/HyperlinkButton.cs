// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.HyperlinkButton.
namespace System.Windows.Controls
{
    /// <summary>A click also navigates the page's frame to NavigateUri (when set, and TargetName is not an outside one).</summary>
    public partial class HyperlinkButton : System.Windows.Controls.Primitives.ButtonBase
    {
        public static readonly DependencyProperty NavigateUriProperty = DependencyProperty.Register("NavigateUri", typeof(Uri), typeof(HyperlinkButton), new PropertyMetadata(null));
        public static readonly DependencyProperty TargetNameProperty = DependencyProperty.Register("TargetName", typeof(string), typeof(HyperlinkButton), new PropertyMetadata(null));

        public Uri NavigateUri { get { return (Uri)GetValue(NavigateUriProperty); } set { SetValue(NavigateUriProperty, value); } }
        public string TargetName { get { return (string)GetValue(TargetNameProperty); } set { SetValue(TargetNameProperty, value); } }

        protected override void OnClick()
        {
            base.OnClick();
            var uri = NavigateUri;
            if (uri == null || uri.IsAbsoluteUri) return;
            for (var el = VisualParent; el != null; el = el.VisualParent)
            {
                var frame = el as Frame;
                if (frame != null) { frame.Navigate(uri); return; }
            }
        }
    }
}
