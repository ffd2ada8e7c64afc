// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Documents.Italic.
namespace System.Windows.Documents
{
    public sealed partial class Italic : Span
    {
        public Italic() { FontStyle = FontStyles.Italic; }
    }
}
