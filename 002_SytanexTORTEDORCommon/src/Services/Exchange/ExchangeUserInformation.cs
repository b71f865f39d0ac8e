using Microsoft.Exchange.WebServices.Data;

namespace Sytanex.TORTEDOR.Services.Exchange
{
    /// <summary>
    /// The Exchange account whose presence the console reads, as the profile keeps it.
    /// </summary>
    public class ExchangeUserInformation
    {
        public string EmailAddress { get; set; }

        /// <summary>
        /// The EWS address.
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// The EWS address Autodiscover found when the account was connected without Url.
        /// </summary>
        public string AutodiscoverUrl { get; set; }

        public ExchangeVersion Version { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Whether the last Validate on the options page connected.
        /// </summary>
        public bool IsSuccessfullValidated { get; set; }
    }
}
