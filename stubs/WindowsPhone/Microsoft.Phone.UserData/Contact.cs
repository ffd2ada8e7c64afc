// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.UserData.Contact, one contact of the phone's contact store.
using System.Collections.Generic;

namespace Microsoft.Phone.UserData
{
    public sealed partial class Contact
    {
        internal Contact(string displayName, IEnumerable<ContactPhoneNumber> phoneNumbers)
        {
            DisplayName = displayName;
            PhoneNumbers = phoneNumbers;
        }

        public string DisplayName { get; private set; }
        public IEnumerable<ContactPhoneNumber> PhoneNumbers { get; private set; }
    }
}
