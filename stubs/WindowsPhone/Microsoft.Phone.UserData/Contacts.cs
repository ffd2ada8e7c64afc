// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.UserData.Contacts, the phone's contact store. A search answers the contacts the host put on the phone with Add (none: an empty address book).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Microsoft.Phone.UserData
{
    public sealed partial class Contacts
    {
        private static readonly List<Contact> stored = new List<Contact>();

        public Contacts() { }

        public event EventHandler<ContactsSearchEventArgs> SearchCompleted;

        /// <summary>Host hook (not phone API): puts a contact with one phone number on the phone.</summary>
        public static void Add(string displayName, string phoneNumber)
        {
            lock (stored) stored.Add(new Contact(displayName, new[] { new ContactPhoneNumber(phoneNumber) }));
        }

        /// <summary>Answers on the UI thread, as the phone does; only FilterKind.None (every contact) is asked for.</summary>
        public void SearchAsync(string filter, FilterKind filterKind, object state)
        {
            List<Contact> results;
            lock (stored) results = stored.ToList();
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                var handler = SearchCompleted;
                if (handler != null) handler(this, new ContactsSearchEventArgs(results));
            });
        }
    }
}
