// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.UserData.ContactPhoneNumber, one phone number of a contact.
namespace Microsoft.Phone.UserData
{
    public sealed partial class ContactPhoneNumber
    {
        internal ContactPhoneNumber(string phoneNumber) { PhoneNumber = phoneNumber; }

        public string PhoneNumber { get; private set; }
    }
}
