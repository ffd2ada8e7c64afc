// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.UserData.ContactsSearchEventArgs, the contacts a search found.
using System;
using System.Collections.Generic;

namespace Microsoft.Phone.UserData
{
    public sealed partial class ContactsSearchEventArgs : EventArgs
    {
        internal ContactsSearchEventArgs(IEnumerable<Contact> results) { Results = results; }

        public IEnumerable<Contact> Results { get; private set; }
    }
}
