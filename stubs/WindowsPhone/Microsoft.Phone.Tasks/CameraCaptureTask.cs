// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Tasks.CameraCaptureTask.
namespace Microsoft.Phone.Tasks
{
    public partial class CameraCaptureTask : ChooserBase<PhotoResult>
    {
        public override string ToString() { return "CameraCaptureTask"; }
    }
}
