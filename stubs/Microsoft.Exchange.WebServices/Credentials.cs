// Stand-in for the EWS Managed API: the credentials a request signs in with.
namespace Microsoft.Exchange.WebServices.Data
{
    public abstract class ExchangeCredentials
    {
        internal abstract string UserName { get; }

        internal abstract string Password { get; }
    }

    public class WebCredentials : ExchangeCredentials
    {
        private readonly string _userName;
        private readonly string _password;

        public WebCredentials(string username, string password)
        {
            _userName = username;
            _password = password;
        }

        internal override string UserName => _userName;

        internal override string Password => _password;
    }
}
