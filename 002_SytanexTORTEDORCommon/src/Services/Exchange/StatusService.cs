using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Exchange.WebServices.Data;
using Sytanex.Logging;
using Ews = Microsoft.Exchange.WebServices.Data;

namespace Sytanex.TORTEDOR.Services.Exchange
{
    /// <summary>
    /// The connection to the Exchange server whose free/busy states are the contacts' presence:
    /// the server found by Autodiscover, the account tested, and the connected service kept for
    /// the presence queries of ExchangeService.
    /// </summary>
    public static class StatusService
    {
        private static Ews.ExchangeService _service;

        public static bool IsLastConnectionStatusSuccessful { get; private set; }

        /// <summary>
        /// Tests the account and, when it answers, keeps it for the presence queries.
        /// </summary>
        public static void Connect(ExchangeUserInformation exchange)
        {
            if (TryToConnect(exchange))
                InitExchangeService(exchange);
        }

        /// <summary>
        /// Tests the account at its Url; without one, the address Autodiscover finds is tested
        /// and kept in AutodiscoverUrl.
        /// </summary>
        public static bool TryToConnect(ExchangeUserInformation exchange)
        {
            if (string.IsNullOrEmpty(exchange.Url))
            {
                try
                {
                    exchange.AutodiscoverUrl = DiscoverActiveServer(exchange.Version, exchange.EmailAddress, exchange.Password);
                }
                catch (ServiceRequestException ex)
                {
                    Logger.Log("Autodiscover failed for " + exchange.EmailAddress, Logger.LEVEL.ERROR, ex);
                    IsLastConnectionStatusSuccessful = false;
                    return false;
                }
            }
            return TryToConnect(exchange.Version, exchange.EmailAddress, exchange.Password, Address(exchange));
        }

        /// <summary>
        /// Asks the server at url for the free/busy state of the account's own mailbox.
        /// </summary>
        public static bool TryToConnect(ExchangeVersion version, string emailAddress, string password, string url)
        {
            try
            {
                CreateService(version, emailAddress, password, url).GetUserAvailability(new[] { new AttendeeInfo(emailAddress) }, Today(), AvailabilityData.FreeBusy);
                IsLastConnectionStatusSuccessful = true;
            }
            catch (Exception ex) when (ex is ServiceRequestException || ex is UriFormatException)
            {
                Logger.Log("The Exchange server " + url + " could not be reached", Logger.LEVEL.ERROR, ex);
                IsLastConnectionStatusSuccessful = false;
            }
            return IsLastConnectionStatusSuccessful;
        }

        /// <summary>
        /// Keeps the account's service for the presence queries.
        /// </summary>
        public static void InitExchangeService(ExchangeUserInformation exchange)
        {
            _service = CreateService(exchange);
        }

        /// <summary>
        /// The EWS address of the mailbox, as Autodiscover finds it; throws when it cannot.
        /// </summary>
        public static string DiscoverActiveServer(ExchangeVersion version, string emailAddress, string password)
        {
            var service = new Ews.ExchangeService(version) { Credentials = new WebCredentials(emailAddress, password) };
            service.AutodiscoverUrl(emailAddress);
            return service.Url.ToString();
        }

        /// <summary>
        /// The free/busy state now of each address the server has a mailbox of (Free when no
        /// event covers now); empty before a service is kept.
        /// </summary>
        internal static Dictionary<string, string> GetStatuses(IList<string> addresses)
        {
            var statuses = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (_service == null || addresses.Count == 0)
                return statuses;
            var results = _service.GetUserAvailability(addresses.Select(a => new AttendeeInfo(a)), Today(), AvailabilityData.FreeBusy);
            var now = DateTime.Now;
            for (var i = 0; i < addresses.Count; i++)
            {
                var availability = results.AttendeesAvailability[i];
                if (availability.ErrorCode != ServiceError.NoError)
                    continue;
                var current = availability.CalendarEvents.FirstOrDefault(e => e.StartTime <= now && now < e.EndTime);
                statuses[addresses[i]] = (current == null ? LegacyFreeBusyStatus.Free : current.FreeBusyStatus).ToString();
            }
            return statuses;
        }

        internal static Ews.ExchangeService CreateService(ExchangeUserInformation exchange)
        {
            return CreateService(exchange.Version, exchange.EmailAddress, exchange.Password, Address(exchange));
        }

        private static Ews.ExchangeService CreateService(ExchangeVersion version, string emailAddress, string password, string url)
        {
            return new Ews.ExchangeService(version)
            {
                Credentials = new WebCredentials(emailAddress, password),
                Url = new Uri(url)
            };
        }

        private static string Address(ExchangeUserInformation exchange)
        {
            return string.IsNullOrEmpty(exchange.Url) ? exchange.AutodiscoverUrl : exchange.Url;
        }

        private static TimeWindow Today()
        {
            return new TimeWindow(DateTime.Today, DateTime.Today.AddDays(1));
        }
    }
}
