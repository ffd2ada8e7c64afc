// Stands in for the phone runtime (Windows Phone 7.1): the phone toolkit's Microsoft.Phone.Controls.TransitionFrame (transitions complete at once).
namespace Microsoft.Phone.Controls
{
    public partial class TransitionFrame : PhoneApplicationFrame
    {
    }
}
