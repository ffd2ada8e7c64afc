// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Documents.Block.
namespace System.Windows.Documents
{
    public abstract partial class Block : TextElement
    {
        public TextAlignment TextAlignment { get; set; }
        public double LineHeight { get; set; }
    }
}
