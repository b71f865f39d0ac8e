// Stand-in for the call manager's AXL service (SOAP 1.1 over HTTP) and its plugin download, on
// 127.0.0.1:<port> ("PhoneSystem --axl-port <port>"), answering from AxlData.xml beside it.
//
// POST /axl/   Basic authentication with a user and password of the data file; any other is
//   answered 401. The SOAP Body holds one request element, in the AXL namespace; the answer is
//   <request>Response in the same namespace holding <return>, or a SOAP Fault (500) whose
//   faultstring tells why. Requests and what <return> holds (child elements unqualified):
//   getCCMVersion                   componentVersion/version
//   getPhone name                   phone: name, description, lines/line*: index, label, usage,
//                                   e164Number, dirn/pattern, dirn/routePartitionName
//   listLine searchCriteria/pattern line* with that exact pattern: pattern, routePartitionName,
//                                   associatedDevices/device* (the phones carrying it)
//   getUser userid                  user: userid, lines/line*: pattern, routePartitionName,
//                                   e164Number (the user's line appearances, in order)
//   doAuthenticateUser userid, password
//                                   userAuthenticated: whether the data file's user has that password
//   listApplicationDialRules, listDirectoryLookupDialRules
//                                   dialRule*: name, numberBeginsWith, numberOfDigits,
//                                   digitsToBeRemoved, prefixPattern
//   An unknown phone, user or request is answered with a Fault.
//   listUser, the directory of end users: see AxlServer.Directory.cs.
// GET /plugins/jtapi.jar   the JTAPI library (the file jtapi.jar beside it), without sign-in.
// GET /cucm-uds/users      the User Data Service's user search: see AxlServer.Directory.cs.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace PhoneSystem
{
    public partial class AxlServer : HttpStandIn
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";

        private readonly string _folder;

        /// <param name="folder">Holds jtapi.jar.</param>
        /// <param name="data">The root of AxlData.xml.</param>
        public AxlServer(int port, string folder, XElement data)
            : base(port, data)
        {
            _folder = folder;
        }

        protected override void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var what = request.HttpMethod + " " + request.Url.AbsolutePath;
            int status;
            byte[] body;
            if (request.HttpMethod == "GET" && request.Url.AbsolutePath == "/plugins/jtapi.jar")
            {
                status = 200;
                body = File.ReadAllBytes(Path.Combine(_folder, "jtapi.jar"));
            }
            else if (request.HttpMethod == "GET" && request.Url.AbsolutePath == UdsUsersPath)
            {
                status = 200;
                body = UdsUsers();
                context.Response.ContentType = "application/xml; charset=utf-8";
            }
            else if (request.HttpMethod != "POST" || request.Url.AbsolutePath != "/axl/")
            {
                status = 404;
                body = Encoding.UTF8.GetBytes("Not found");
            }
            else if (!SignedIn(request.Headers["Authorization"]))
            {
                status = 401;
                body = Encoding.UTF8.GetBytes("Unauthorized");
                context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"AXL\"");
            }
            else
            {
                XElement call;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    call = XDocument.Load(reader).Root.Element(Soap + "Body").Elements().First();
                what += " " + call.Name.LocalName;
                XElement answer;
                try
                {
                    answer = new XElement(call.Name + "Response",
                        new XAttribute(XNamespace.Xmlns + "ns", call.Name.Namespace),
                        new XElement("return", Result(call)));
                    status = 200;
                }
                catch (InvalidOperationException ex)
                {
                    answer = new XElement(Soap + "Fault", new XElement("faultcode", "soapenv:Server"), new XElement("faultstring", ex.Message));
                    status = 500;
                }
                var envelope = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soapenv", Soap), new XElement(Soap + "Body", answer));
                body = Encoding.UTF8.GetBytes(envelope.ToString(SaveOptions.DisableFormatting));
                context.Response.ContentType = "text/xml; charset=utf-8";
            }
            Console.WriteLine("{0} -> {1}", what, status);
            context.Response.StatusCode = status;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        /// <summary>
        /// What the answer's return element holds; a request that cannot be answered throws
        /// InvalidOperationException, which becomes a Fault.
        /// </summary>
        private object Result(XElement call)
        {
            switch (call.Name.LocalName)
            {
                case "getCCMVersion":
                    return new XElement("componentVersion", new XElement("version", (string)Data.Attribute("version")));
                case "getPhone":
                    var name = (string)call.Element("name");
                    var phone = Data.Elements("device").FirstOrDefault(d => (string)d.Attribute("name") == name);
                    if (phone == null)
                        throw new InvalidOperationException("Item not valid: the phone " + name + " was not found.");
                    return new XElement("phone",
                        new XElement("name", name),
                        new XElement("description", (string)phone.Attribute("description")),
                        new XElement("lines", phone.Elements("line").Select(l => new XElement("line",
                            new XElement("index", (string)l.Attribute("index")),
                            new XElement("label", (string)l.Attribute("label")),
                            new XElement("usage", (string)l.Attribute("usage")),
                            new XElement("e164Number", E164(l)),
                            new XElement("dirn", Dirn(l))))));
                case "listLine":
                    var pattern = (string)call.Element("searchCriteria")?.Element("pattern");
                    return Data.Elements("line").Where(l => (string)l.Attribute("pattern") == pattern).Select(l => new XElement("line",
                        Dirn(l),
                        new XElement("associatedDevices", Data.Elements("device")
                            .Where(d => d.Elements("line").Any(dl => IsSameLine(dl, l)))
                            .Select(d => new XElement("device", (string)d.Attribute("name"))))));
                case "getUser":
                    var userId = (string)call.Element("userid");
                    var user = Data.Elements("user").FirstOrDefault(u => (string)u.Attribute("id") == userId);
                    if (user == null)
                        throw new InvalidOperationException("Item not valid: the user " + userId + " was not found.");
                    return new XElement("user",
                        new XElement("userid", userId),
                        new XElement("lines", user.Elements("line").Select(l => new XElement("line", Dirn(l), new XElement("e164Number", E164(l))))));
                case "doAuthenticateUser":
                    var signingIn = Data.Elements("user").FirstOrDefault(u => (string)u.Attribute("id") == (string)call.Element("userid"));
                    return new XElement("userAuthenticated", signingIn != null && (string)signingIn.Attribute("password") == (string)call.Element("password"));
                case "listApplicationDialRules":
                    return DialRules("application");
                case "listDirectoryLookupDialRules":
                    return DialRules("directoryLookup");
                case "listUser":
                    return ListUser(call);
                default:
                    throw new InvalidOperationException("The request " + call.Name.LocalName + " is not served here.");
            }
        }

        private object DialRules(string kind)
        {
            return Data.Elements("dialRule").Where(r => (string)r.Attribute("kind") == kind).Select(r => new XElement("dialRule",
                new[] { "name", "numberBeginsWith", "numberOfDigits", "digitsToBeRemoved", "prefixPattern" }
                    .Select(field => new XElement(field, (string)r.Attribute(field)))));
        }

        /// <summary>
        /// A reference to a line (an element with pattern and partition) as AXL names it.
        /// </summary>
        private static object[] Dirn(XElement line)
        {
            return new object[]
            {
                new XElement("pattern", (string)line.Attribute("pattern")),
                new XElement("routePartitionName", (string)line.Attribute("partition"))
            };
        }

        private string E164(XElement reference)
        {
            var line = Data.Elements("line").FirstOrDefault(l => IsSameLine(l, reference));
            return (string)line?.Attribute("e164");
        }

        private static bool IsSameLine(XElement first, XElement second)
        {
            return (string)first.Attribute("pattern") == (string)second.Attribute("pattern")
                && (string)first.Attribute("partition") == (string)second.Attribute("partition");
        }
    }
}
