// Stand-in for the EWS Managed API: the client of an Exchange server, here of the stand-in server
// of ExchangeServer.cs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
    public class ExchangeService
    {
        private const string SmtpPrefix = "SMTP:";

        public ExchangeService(ExchangeVersion requestedServerVersion)
        {
        }

        public ExchangeCredentials Credentials { get; set; }

        /// <summary>
        /// The EWS address requests go to.
        /// </summary>
        public Uri Url { get; set; }

        /// <summary>
        /// Sets Url to the EWS address of the mailbox; throws when the server has no such mailbox
        /// or refuses the credentials.
        /// </summary>
        public void AutodiscoverUrl(string emailAddress)
        {
            if (ExchangeServer.FindMailbox(emailAddress) == null)
                throw new ServiceRequestException("Autodiscover could not find the mailbox " + emailAddress + ".");
            ExchangeServer.SignIn(ExchangeServer.Url, Credentials);
            Url = ExchangeServer.Url;
        }

        /// <summary>
        /// The free/busy state of each attendee, in their order: an event over the whole window
        /// unless the mailbox is free, and an error for an address the server has no mailbox of.
        /// </summary>
        public GetUserAvailabilityResults GetUserAvailability(IEnumerable<AttendeeInfo> attendees, TimeWindow timeWindow, AvailabilityData requestedData)
        {
            ExchangeServer.SignIn(Url, Credentials);
            var results = new GetUserAvailabilityResults();
            foreach (var attendee in attendees)
            {
                var mailbox = ExchangeServer.FindMailbox(attendee.SmtpAddress);
                var availability = new AttendeeAvailability(mailbox == null ? ServiceError.ErrorMailRecipientNotFound : ServiceError.NoError);
                if (mailbox != null)
                {
                    var status = (LegacyFreeBusyStatus)Enum.Parse(typeof(LegacyFreeBusyStatus), (string)mailbox.Attribute("freeBusy"));
                    if (status != LegacyFreeBusyStatus.Free)
                        availability.CalendarEvents.Add(new CalendarEvent(timeWindow.StartTime, timeWindow.EndTime, status));
                }
                results.AttendeesAvailability.Add(availability);
            }
            return results;
        }

        /// <summary>
        /// The mailboxes whose address, given name or surname starts with the name ("SMTP:" alone
        /// finds every one), with their contact details when asked for.
        /// </summary>
        public NameResolutionCollection ResolveName(string nameToResolve, ResolveNameSearchLocation searchScope, bool returnContactDetails)
        {
            ExchangeServer.SignIn(Url, Credentials);
            var name = nameToResolve.StartsWith(SmtpPrefix, StringComparison.OrdinalIgnoreCase) ? nameToResolve.Substring(SmtpPrefix.Length) : nameToResolve;
            var found = ExchangeServer.Mailboxes.Where(m => new[] { "address", "givenName", "surname" }
                .Any(a => ((string)m.Attribute(a) ?? string.Empty).StartsWith(name, StringComparison.OrdinalIgnoreCase)));
            return new NameResolutionCollection(found.Select(m => new NameResolution(m, returnContactDetails)));
        }
    }
}
