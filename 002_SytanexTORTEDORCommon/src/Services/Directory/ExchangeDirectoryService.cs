/*
 * Resolves the prefix "SMTP:" against the Exchange server's directory only and maps each resolved
 * mailbox and its contact to a DirectoryEntity. The CachedDirectoryService base calls
 * ReadEntities.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Exchange.WebServices.Data;
using Sytanex.TORTEDOR.Models.Entities.Directories;
using Sytanex.TORTEDOR.Models.States;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.Exchange;

namespace Sytanex.TORTEDOR.Services.Directory
{
    /// <summary>
    /// The mailboxes of the Exchange server of the profile's Exchange account, as its directory
    /// finds them (every SMTP address), with their contact details; none without an account.
    /// </summary>
    public class ExchangeDirectoryService : CachedDirectoryService
    {
        public override DirectorySourceTypes GetServiceType()
        {
            return DirectorySourceTypes.ExchangeDirectory;
        }

        protected override List<DirectoryEntity> ReadEntities()
        {
            var account = ProfileConfigurationService.Current.Profile.Exchange;
            // A profile without an Exchange account gives an empty list rather than an error.
            if (account == null)
                return new List<DirectoryEntity>();
            // The true argument asks for contact details, which the mapping below reads; the
            // service comes from StatusService.CreateService for the account.
            return StatusService.CreateService(account).ResolveName("SMTP:", ResolveNameSearchLocation.DirectoryOnly, true).Select(found => new DirectoryEntity
            {
                FirstName = found.Contact.GivenName,
                LastName = found.Contact.Surname,
                Title = found.Contact.JobTitle,
                Department = found.Contact.Department,
                Mail = found.Mailbox.Address,
                PhoneNBR = Phone(found.Contact, PhoneNumberKey.BusinessPhone),
                MobileNBR = Phone(found.Contact, PhoneNumberKey.MobilePhone),
                HomeNBR = Phone(found.Contact, PhoneNumberKey.HomePhone)
            }).ToList();
        }

        private static string Phone(Contact contact, PhoneNumberKey key)
        {
            string number;
            // Gives null for a number the contact does not have.
            return contact.PhoneNumbers.TryGetValue(key, out number) ? number : null;
        }
    }
}
