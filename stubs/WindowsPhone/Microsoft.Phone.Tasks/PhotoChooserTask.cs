// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Tasks.PhotoChooserTask.
namespace Microsoft.Phone.Tasks
{
    public partial class PhotoChooserTask : ChooserBase<PhotoResult>
    {
        public bool ShowCamera { get; set; }
        public int PixelHeight { get; set; }
        public int PixelWidth { get; set; }

        public override string ToString() { return "PhotoChooserTask ShowCamera=" + ShowCamera + " PixelWidth=" + PixelWidth + " PixelHeight=" + PixelHeight; }
    }
}
