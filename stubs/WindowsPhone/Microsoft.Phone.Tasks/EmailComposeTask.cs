// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Tasks.EmailComposeTask: records the mail it was asked to compose.
namespace Microsoft.Phone.Tasks
{
    public sealed partial class EmailComposeTask
    {
        public string To { get; set; }
        public string Cc { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        public void Show() { TaskHost.Record(this); }

        public override string ToString() { return "EmailComposeTask To=" + To + " Cc=" + Cc + " Subject=" + Subject + " Body=" + Body; }
    }
}
