// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.TileBrush.
namespace System.Windows.Media
{
    public abstract partial class TileBrush : Brush
    {
        public Stretch Stretch { get; set; }
        public AlignmentX AlignmentX { get; set; }
        public AlignmentY AlignmentY { get; set; }
    }
}
