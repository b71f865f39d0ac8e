// Stand-in for the EWS Managed API: the directory look-up (ResolveName) and the mailboxes and
// contact details it finds.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
    /// <summary>
    /// Only DirectoryOnly here; the EWS enum also has ContactsOnly, DirectoryThenContacts and
    /// ContactsThenDirectory.
    /// </summary>
    public enum ResolveNameSearchLocation
    {
        DirectoryOnly
    }

    /// <summary>
    /// Three keys only; the EWS enum has many more, such as BusinessFax and Pager.
    /// </summary>
    public enum PhoneNumberKey
    {
        BusinessPhone,
        HomePhone,
        MobilePhone
    }

    public class NameResolutionCollection : IEnumerable<NameResolution>
    {
        private readonly List<NameResolution> _items;

        internal NameResolutionCollection(IEnumerable<NameResolution> items)
        {
            _items = items.ToList();
        }

        public IEnumerator<NameResolution> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class NameResolution
    {
        internal NameResolution(XElement mailbox, bool withContact)
        {
            Mailbox = new EmailAddress((string)mailbox.Attribute("address"));
            Contact = withContact ? new Contact(mailbox) : null;
        }

        public EmailAddress Mailbox { get; }

        /// <summary>
        /// The contact details; null unless they were asked for.
        /// </summary>
        public Contact Contact { get; }
    }

    public class EmailAddress
    {
        internal EmailAddress(string address)
        {
            Address = address;
        }

        public string Address { get; }
    }

    public class Contact
    {
        internal Contact(XElement mailbox)
        {
            GivenName = (string)mailbox.Attribute("givenName");
            Surname = (string)mailbox.Attribute("surname");
            Department = (string)mailbox.Attribute("department");
            JobTitle = (string)mailbox.Attribute("jobTitle");
            PhoneNumbers = new PhoneNumberDictionary(mailbox);
        }

        public string GivenName { get; }

        public string Surname { get; }

        public string Department { get; }

        public string JobTitle { get; }

        public PhoneNumberDictionary PhoneNumbers { get; }
    }

    /// <summary>
    /// Only TryGetValue here; the EWS dictionary also has an indexer by key.
    /// </summary>
    public class PhoneNumberDictionary
    {
        private readonly Dictionary<PhoneNumberKey, string> _numbers = new Dictionary<PhoneNumberKey, string>();

        internal PhoneNumberDictionary(XElement mailbox)
        {
            foreach (PhoneNumberKey key in new[] { PhoneNumberKey.BusinessPhone, PhoneNumberKey.HomePhone, PhoneNumberKey.MobilePhone })
            {
                // The data file names them businessPhone, homePhone and mobilePhone.
                var number = (string)mailbox.Attribute(char.ToLowerInvariant(key.ToString()[0]) + key.ToString().Substring(1));
                if (number != null)
                    _numbers[key] = number;
            }
        }

        public bool TryGetValue(PhoneNumberKey key, out string phoneNumber)
        {
            return _numbers.TryGetValue(key, out phoneNumber);
        }
    }
}
