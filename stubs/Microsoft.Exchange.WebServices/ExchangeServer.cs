// Stand-in for the Exchange server behind the EWS client classes: its mailboxes, their contact
// details and their free/busy state now, read from a local XML file (see ExchangeData.xml).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
    /// <summary>
    /// The data file of the stand-in server, read again on every request. Unless DataFile is set,
    /// it is the file the program's App.config names under ExchangeDataFile, in the program's
    /// folder.
    /// </summary>
    public static class ExchangeServer
    {
        private const string DataFileSetting = "ExchangeDataFile";

        private static string _dataFile;

        public static string DataFile
        {
            get { return _dataFile ?? (_dataFile = ConfiguredDataFile()); }
            set { _dataFile = value; }
        }

        /// <summary>
        /// The EWS address the server answers at.
        /// </summary>
        internal static Uri Url
        {
            get { return new Uri((string)Read().Attribute("url")); }
        }

        internal static IEnumerable<XElement> Mailboxes
        {
            get { return Read().Elements("mailbox"); }
        }

        /// <summary>
        /// The mailbox of the address; null when the server has none.
        /// </summary>
        internal static XElement FindMailbox(string address)
        {
            return Mailboxes.FirstOrDefault(m => string.Equals((string)m.Attribute("address"), address, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Takes a request sent to url with the credentials: it must go to the server's address
        /// and sign in as one of its mailboxes with that mailbox's password.
        /// </summary>
        internal static void SignIn(Uri url, ExchangeCredentials credentials)
        {
            if (url == null || url != Url)
                throw new ServiceRequestException("The request failed. Unable to connect to the remote server " + url + ".");
            var mailbox = credentials == null ? null : FindMailbox(credentials.UserName);
            var password = (string)mailbox?.Attribute("password");
            if (password == null || password != credentials.Password)
                throw new ServiceRequestException("The request failed. The remote server returned an error: (401) Unauthorized.");
        }

        private static XElement Read()
        {
            return XDocument.Load(DataFile).Root;
        }

        // Kept apart, so System.Configuration is loaded only when the setting is read.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string ConfiguredDataFile()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings[DataFileSetting]);
        }
    }
}
