// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Documents.Bold.
namespace System.Windows.Documents
{
    public sealed partial class Bold : Span
    {
        public Bold() { FontWeight = FontWeights.Bold; }
    }
}
