// Stand-in plumbing shared by the call manager's HTTP services (AxlServer, RealTimeServer): an
// HttpListener on 127.0.0.1:<port> that answers each request in turn, and the users of
// AxlData.xml that sign in to them.
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace PhoneSystem
{
    public abstract class HttpStandIn : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        /// <param name="data">The root of AxlData.xml.</param>
        protected HttpStandIn(int port, XElement data)
        {
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            Data = data;
        }

        /// <summary>The root of AxlData.xml.</summary>
        protected XElement Data { get; }

        public void Start()
        {
            _listener.Start();
            Task.Run(Listen);
        }

        public void Dispose()
        {
            _listener.Close();
        }

        /// <summary>
        /// Whether the data file has the user with that password: the accounts the HTTP services
        /// and the JTAPI provider accept.
        /// </summary>
        internal static bool IsUser(XElement data, string user, string password)
        {
            return data.Elements("user").Any(u => (string)u.Attribute("id") == user && (string)u.Attribute("password") == password);
        }

        /// <summary>
        /// Whether a basic Authorization header names a user of the data file with its password.
        /// </summary>
        protected bool SignedIn(string authorization)
        {
            const string Basic = "Basic ";
            if (authorization == null || !authorization.StartsWith(Basic, StringComparison.Ordinal))
                return false;
            var pair = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(Basic.Length)));
            var colon = pair.IndexOf(':');
            return colon > 0 && IsUser(Data, pair.Substring(0, colon), pair.Substring(colon + 1));
        }

        protected abstract void Answer(HttpListenerContext context);

        private async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException)
                {
                    return;
                }
                Answer(context);
            }
        }
    }
}
