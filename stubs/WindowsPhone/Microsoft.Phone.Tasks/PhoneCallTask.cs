// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Tasks.PhoneCallTask: records the number it was asked to call.
namespace Microsoft.Phone.Tasks
{
    public sealed partial class PhoneCallTask
    {
        public string PhoneNumber { get; set; }
        public string DisplayName { get; set; }

        public void Show() { TaskHost.Record(this); }

        public override string ToString() { return "PhoneCallTask " + PhoneNumber + " " + DisplayName; }
    }
}
