// Stand-in for the management server and the licence server of the console, on this machine
// (HttpListener on 127.0.0.1). It answers from the data folder ManagementData beside it (see its
// files); what the consoles change is kept in memory only. Answers are XML.
//
// POST   /api/login            form username, password, tenant -> Login: Token, ApiVersion,
//                              LicenseKey; 401 for a wrong user, password or tenant
// The other /api/ requests need "Authorization: Bearer <token>", else 401:
// GET    /api/configuration    OperatorsConfig: op (Id, Name) and the operator's Profile
// GET    /api/speeddials       SpeedDialTabs: Tab* (Id, Owner, Title) holding SpeedDial*
// DELETE /api/speeddials/<id>  deletes a tab the operator owns (403 another's, 404 none) and sends
//                              SpeedDialsChanged to the connected consoles
// GET    /api/sharednotes      Notes: Note* (Number, Type, the text)
// POST   /api/heartbeat        the console runs; POST /api/logout ends the session
// GET    /api/update           UpdateInfo: Version, Url (of the file under /updates/)
// GET    /updates/<file>       a file of ManagementData/Updates, without sign-in
// /signalr/...                 the consoles' messages (see SignalRHub.cs)
// /license/...                 the licence server: always refused, 403 "FAIL"
// GET    /                     a plain page: the console's internet check (InternetCheckUrl) and its
//                              site link (SiteUrl) reach it
// Any other address answers 404 (the user guide of App.config is not part of these files).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace ManagementServer
{
    public class Server : IDisposable
    {
        private const string ApiVersion = "1";

        private readonly HttpListener _listener = new HttpListener();
        private readonly string _folder = Path.Combine(AppContext.BaseDirectory, "ManagementData");
        private readonly XElement _operators;
        private readonly XElement _speedDials;
        private readonly XElement _sharedNotes;
        private readonly XElement _update;
        private readonly Dictionary<string, XElement> _sessions = new Dictionary<string, XElement>();
        private readonly SignalRHub _hub = new SignalRHub();

        /// <param name="prefix">The address served, e.g. http://127.0.0.1:8090/.</param>
        public Server(string prefix)
        {
            _listener.Prefixes.Add(prefix);
            _operators = Load("Operators.xml");
            _speedDials = Load("SpeedDials.xml");
            _sharedNotes = Load("SharedNotes.xml");
            _update = Load("Update.xml");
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

        private XElement Load(string file)
        {
            return XDocument.Load(Path.Combine(_folder, file)).Root;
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

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath;
            string form;
            using (var reader = new StreamReader(request.InputStream))
            {
                form = reader.ReadToEnd();
            }
            var status = 200;
            byte[] body;
            if (path.StartsWith("/signalr/", StringComparison.OrdinalIgnoreCase))
            {
                Console.WriteLine("{0} {1}", request.HttpMethod, path);
                _hub.Answer(context, path.Substring("/signalr/".Length));
                return;
            }
            if (path.StartsWith("/license/", StringComparison.OrdinalIgnoreCase))
            {
                status = 403;
                body = Encoding.UTF8.GetBytes("FAIL");
            }
            else if (path.StartsWith("/updates/", StringComparison.OrdinalIgnoreCase))
            {
                var file = Path.Combine(_folder, "Updates", Path.GetFileName(path));
                status = File.Exists(file) ? 200 : 404;
                body = status == 200 ? File.ReadAllBytes(file) : new byte[0];
            }
            else if (path.StartsWith("/api/", StringComparison.OrdinalIgnoreCase))
            {
                var answer = Api(request, path.Substring("/api/".Length), form, ref status);
                body = Encoding.UTF8.GetBytes(answer == null ? string.Empty : answer.ToString(SaveOptions.DisableFormatting));
                context.Response.ContentType = "application/xml; charset=utf-8";
            }
            else if (path == "/" && request.HttpMethod == "GET")
            {
                body = Encoding.UTF8.GetBytes("Management server stand-in");
            }
            else
            {
                status = 404;
                body = new byte[0];
            }
            Console.WriteLine("{0} {1} -> {2}", request.HttpMethod, path, status);
            context.Response.StatusCode = status;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        /// <summary>The answer of a request under /api/; null for an empty one.</summary>
        private XElement Api(HttpListenerRequest request, string action, string form, ref int status)
        {
            if (action == "login" && request.HttpMethod == "POST")
            {
                return Login(Form(form), ref status);
            }
            XElement op;
            var authorization = request.Headers["Authorization"] ?? string.Empty;
            if (!authorization.StartsWith("Bearer ", StringComparison.Ordinal) || !_sessions.TryGetValue(authorization.Substring("Bearer ".Length), out op))
            {
                status = 401;
                return null;
            }
            switch (request.HttpMethod + " " + action)
            {
                case "GET configuration":
                    return new XElement("OperatorsConfig",
                        new XElement("op", new XElement("Id", (string)op.Attribute("id")), new XElement("Name", (string)op.Attribute("name"))),
                        Load(Path.Combine("Profiles", (string)op.Attribute("profile"))));
                case "GET speeddials":
                    return _speedDials;
                case "GET sharednotes":
                    return _sharedNotes;
                case "POST heartbeat":
                    Console.WriteLine("Heartbeat of {0} at {1:T}", (string)op.Attribute("user"), DateTime.Now);
                    return null;
                case "POST logout":
                    _sessions.Remove(request.Headers["Authorization"].Substring("Bearer ".Length));
                    return null;
                case "GET update":
                    return new XElement("UpdateInfo",
                        new XElement("Version", (string)_update.Attribute("version")),
                        new XElement("Url", request.Url.GetLeftPart(UriPartial.Authority) + "/updates/" + (string)_update.Attribute("file")));
            }
            if (request.HttpMethod == "DELETE" && action.StartsWith("speeddials/", StringComparison.Ordinal))
            {
                var id = Uri.UnescapeDataString(action.Substring("speeddials/".Length));
                var tab = _speedDials.Elements("Tab").FirstOrDefault(t => (string)t.Attribute("Id") == id);
                status = tab == null ? 404 : (string)tab.Attribute("Owner") != (string)op.Attribute("id") ? 403 : 200;
                if (status == 200)
                {
                    tab.Remove();
                    _hub.Send("SpeedDialsChanged");
                }
                return null;
            }
            status = 404;
            return null;
        }

        private XElement Login(Dictionary<string, string> form, ref int status)
        {
            var op = _operators.Elements("operator").FirstOrDefault(o =>
                (string)o.Attribute("user") == Field(form, "username")
                && (string)o.Attribute("password") == Field(form, "password")
                && ((string)o.Attribute("tenant") ?? string.Empty) == Field(form, "tenant"));
            if (op == null)
            {
                status = 401;
                return null;
            }
            var token = Guid.NewGuid().ToString("N");
            _sessions[token] = op;
            return new XElement("Login",
                new XElement("Token", token),
                new XElement("ApiVersion", ApiVersion),
                new XElement("LicenseKey", (string)op.Attribute("licenseKey")));
        }

        private static Dictionary<string, string> Form(string form)
        {
            return form.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split(new[] { '=' }, 2))
                .ToDictionary(pair => WebUtility.UrlDecode(pair[0]), pair => pair.Length > 1 ? WebUtility.UrlDecode(pair[1]) : string.Empty);
        }

        private static string Field(Dictionary<string, string> form, string name)
        {
            string value;
            return form.TryGetValue(name, out value) ? value : string.Empty;
        }
    }
}
