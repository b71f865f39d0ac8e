using System.Net;

namespace Sytanex.TORTEDOR.Services.Server
{
    /// <summary>
    /// How a sign-in on the management server ended.
    /// </summary>
    public class RequestStatus
    {
        /// <summary>Signed in and the configuration downloaded.</summary>
        public bool Result { get; set; }

        /// <summary>The server's answer; 0 when none came.</summary>
        public HttpStatusCode HttpStatusCode { get; set; }

        /// <summary>False when the server that answered speaks another version of the interface.</summary>
        public bool IsServerCompatible { get; set; } = true;

        /// <summary>The licence key the server hands the console; empty when it hands none.</summary>
        public string LicenseKey { get; set; }

        public override string ToString()
        {
            return string.Format("Result={0}, HttpStatusCode={1}, IsServerCompatible={2}", Result, HttpStatusCode, IsServerCompatible);
        }
    }
}
