// Stand-in for the management server and the licence server of the console, on this machine
// (HttpListener on 127.0.0.1). The licence server always refuses: every request under /license/
// is answered 403 "FAIL". Any other address answers 200, which the console's internet check reads
// as a reached network.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace ManagementServer
{
    public class Server : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        /// <param name="prefix">The address served, e.g. http://127.0.0.1:8090/.</param>
        public Server(string prefix)
        {
            _listener.Prefixes.Add(prefix);
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(Listen);
        }

        public void Dispose()
        {
            _listener.Close();
        }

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

        private static void Answer(HttpListenerContext context)
        {
            using (var reader = new StreamReader(context.Request.InputStream))
            {
                reader.ReadToEnd();
            }
            var refused = context.Request.Url.AbsolutePath.StartsWith("/license/", StringComparison.OrdinalIgnoreCase);
            Console.WriteLine("{0} {1} -> {2}", context.Request.HttpMethod, context.Request.Url.AbsolutePath, refused ? 403 : 200);
            var body = Encoding.UTF8.GetBytes(refused ? "FAIL" : "OK");
            context.Response.StatusCode = refused ? 403 : 200;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
