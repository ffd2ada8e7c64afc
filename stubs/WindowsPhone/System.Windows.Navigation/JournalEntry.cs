// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Navigation.JournalEntry.
namespace System.Windows.Navigation
{
    /// <summary>A back-stack entry; it keeps the page, as the phone keeps pages alive on the back stack.</summary>
    public sealed partial class JournalEntry : DependencyObject
    {
        internal JournalEntry(Uri source, object content) { Source = source; Content = content; }
        public Uri Source { get; private set; }
        internal object Content { get; private set; }
    }
}
