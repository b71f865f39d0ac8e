using System;

namespace AXLAPI
{
    /// <summary>
    /// A request to the call manager's AXL service that failed: the service could not be reached,
    /// refused the user, or answered with a fault. The message tells which.
    /// </summary>
    public class AXLException : Exception
    {
        public AXLException(string message)
            : base(message)
        {
        }
    }
}
