using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using AXLAPI;
using Sytanex.Logging;
using Sytanex.TORTEDOR.Services.Config;

namespace Sytanex.TORTEDOR.Services
{
    /// <summary>
    /// The client of the call manager's AXL service: SOAP requests posted to
    /// {AxlScheme}://address/axl/ with basic authentication. An address is "host" or "host:port";
    /// without a port, AxlPort of the application settings is used. The data requests of the other
    /// services go to the AXL address and account of the profile in use.
    /// </summary>
    public class AxlService
    {
        private const string AxlVersion = "12.5";
        private const string AxlPath = "/axl/";
        // Bounds the wait on an address that does not answer, so the fail-over moves on.
        private const int RequestTimeout = 10000;

        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Axl = "http://www.cisco.com/AXL/API/" + AxlVersion;

        private AxlService()
        {
        }

        public static AxlService Instance { get; } = new AxlService();

        /// <summary>
        /// Raised with the failure of a data request before it is thrown on.
        /// </summary>
        public static event EventHandler<ErrorEventArgs> ExceptionEventHandler;

        /// <summary>
        /// The call manager the JTAPI library and helper come from: the profile's primary CUCM
        /// address, which the start-up check makes the one that answers.
        /// </summary>
        public string CucmIp => ProfileConfigurationService.Current.Profile.CUCMPrimaryIP;

        /// <summary>
        /// Asks the AXL service at the address for its version: true when it answers, false when it
        /// refuses the user or password. Throws AXLException when it cannot be reached or answers
        /// otherwise, UriFormatException when the address is no address.
        /// </summary>
        public bool SendAxlTestReq(string address, string user, string password)
        {
            return Post(address, user, password, NewRequest("getCCMVersion")) != null;
        }

        public string GetValidCucm(string ip1, string ip2, string ip3, string user, string password)
        {
            return GetValidCucm(ip1, ip2, ip3, false, user, password);
        }

        public string GetValidAxl(string ip1, string ip2, string ip3, string user, string password)
        {
            return GetValidCucm(ip1, ip2, ip3, true, user, password);
        }

        /// <summary>
        /// The first of the addresses, in order and leaving out empty ones, whose AXL service takes
        /// the user and password. Throws AXLException, telling what each address answered, when
        /// none does; its first line says whether they were call manager or AXL addresses (axl).
        /// </summary>
        public string GetValidCucm(string ip1, string ip2, string ip3, bool axl, string user, string password)
        {
            var failures = new List<string>();
            foreach (var address in new[] { ip1, ip2, ip3 }.Where(a => !string.IsNullOrWhiteSpace(a)))
            {
                try
                {
                    if (SendAxlTestReq(address, user, password))
                        return address;
                    failures.Add(address + ": the user name or password was refused.");
                }
                catch (AXLException ex)
                {
                    failures.Add(ex.Message);
                }
                catch (UriFormatException ex)
                {
                    failures.Add(address + ": " + ex.Message);
                }
            }
            var message = axl ? LanguageService.Current.AXLServiceUnableToConnectAxl : LanguageService.Current.AXLServiceUnableToConnect;
            throw new AXLException(message + Environment.NewLine + string.Join(Environment.NewLine, failures));
        }

        /// <summary>
        /// A request of the AXL namespace; its content is unqualified, as AXL has it.
        /// </summary>
        internal static XElement NewRequest(string operation, params object[] content)
        {
            return new XElement(Axl + operation, content);
        }

        /// <summary>
        /// Sends a request to the profile's AXL address with its AXL account and gives the answer's
        /// return element.
        /// </summary>
        internal XElement Request(XElement request)
        {
            var profile = ProfileConfigurationService.Current.Profile;
            return Request(profile.AxlPrimaryUrl, profile.AxlUserName, profile.AxlPassword, request);
        }

        /// <summary>
        /// Sends a request and gives the answer's return element. A failure, a refused user
        /// included, is logged and raised as ExceptionEventHandler, then thrown as AXLException.
        /// </summary>
        internal XElement Request(string address, string user, string password, XElement request)
        {
            try
            {
                var result = Post(address, user, password, request);
                if (result == null)
                    throw new AXLException("The AXL service at " + address + " refused the user " + user + ".");
                return result;
            }
            catch (AXLException ex)
            {
                Logger.Log("AXL " + request.Name.LocalName + " failed: " + ex.Message, Logger.LEVEL.ERROR);
                ExceptionEventHandler?.Invoke(this, new ErrorEventArgs(ex));
                throw;
            }
        }

        /// <summary>
        /// The address of a path on the call manager at address ("host" or "host:port").
        /// </summary>
        internal static Uri GetUri(string address, string path)
        {
            var settings = ApplicationConfigurationService.Current;
            var uri = new UriBuilder(new Uri(settings.AxlScheme + "://" + address + path));
            if (address.IndexOf(':') < 0)
                uri.Port = settings.AxlPort;
            return uri.Uri;
        }

        /// <summary>
        /// Posts the request in a SOAP envelope; the answer's return element, or null when the
        /// service refuses the user or password.
        /// </summary>
        private static XElement Post(string address, string user, string password, XElement request)
        {
            var uri = GetUri(address, AxlPath);
            var http = (HttpWebRequest)WebRequest.Create(uri);
            http.Method = "POST";
            http.ContentType = "text/xml; charset=utf-8";
            http.Timeout = RequestTimeout;
            http.Headers["SOAPAction"] = "\"CUCM:DB ver=" + AxlVersion + " " + request.Name.LocalName + "\"";
            http.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
            var envelope = new XElement(Soap + "Envelope",
                new XAttribute(XNamespace.Xmlns + "soapenv", Soap),
                new XAttribute(XNamespace.Xmlns + "ns", Axl),
                new XElement(Soap + "Body", request));
            try
            {
                using (var stream = http.GetRequestStream())
                    envelope.Save(stream);
                using (var response = http.GetResponse())
                    return Answer(uri, response);
            }
            catch (WebException ex)
            {
                var response = ex.Response as HttpWebResponse;
                if (response == null)
                    throw new AXLException("The AXL service at " + uri.Authority + " cannot be reached: " + ex.Message);
                using (response)
                {
                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                        return null;
                    return Answer(uri, response);
                }
            }
        }

        /// <summary>
        /// The return element of a SOAP answer; a fault is thrown as AXLException with its text.
        /// </summary>
        private static XElement Answer(Uri uri, WebResponse response)
        {
            XElement answer = null;
            try
            {
                using (var stream = response.GetResponseStream())
                    answer = XDocument.Load(stream).Root?.Element(Soap + "Body")?.Elements().FirstOrDefault();
            }
            catch (XmlException ex)
            {
                Logger.Log("The AXL answer of " + uri.Authority + " is no XML: " + ex.Message, Logger.LEVEL.ERROR);
            }
            if (answer == null)
                throw new AXLException("The AXL service at " + uri.Authority + " gave no SOAP answer.");
            if (answer.Name == Soap + "Fault")
                throw new AXLException("The AXL service at " + uri.Authority + " answered: " + (string)answer.Element("faultstring"));
            return answer.Element("return") ?? new XElement("return");
        }
    }
}
