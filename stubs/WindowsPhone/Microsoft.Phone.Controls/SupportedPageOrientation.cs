// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Controls.SupportedPageOrientation.
namespace Microsoft.Phone.Controls
{
    public enum SupportedPageOrientation
    {
        Portrait = 1,
        Landscape = 2,
        PortraitOrLandscape = 3,
    }
}
