// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Tasks.SmsComposeTask: records the message it was asked to compose.
namespace Microsoft.Phone.Tasks
{
    public sealed partial class SmsComposeTask
    {
        public string To { get; set; }
        public string Body { get; set; }

        public void Show() { TaskHost.Record(this); }

        public override string ToString() { return "SmsComposeTask To=" + To + " Body=" + Body; }
    }
}
