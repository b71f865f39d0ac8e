// Stand-in for the EWS Managed API: a request the server did not answer (wrong address, refused
// sign-in, unknown mailbox).
using System;

namespace Microsoft.Exchange.WebServices.Data
{
    public class ServiceRequestException : Exception
    {
        public ServiceRequestException(string message)
            : base(message)
        {
        }
    }
}
