// Stand-in for the call manager's real-time service of hunt-pilot queues, on 127.0.0.1:<port>
// ("PhoneSystem --realtime-port <port>"), answering from the calls of the JTAPI side in the same
// process (see HuntPilots.cs).
//
// GET /realtime/huntpilots/<pilot>/queue   Basic authentication with a user and password of
//   AxlData.xml, else 401; a pilot that AxlData.xml does not have is answered 404. The calls
//   waiting in the pilot's queue, oldest first:
//   <queue pilot="5000"><call id="3" caller="5551234" since="2030-01-01T10:00:00.0000000Z" /></queue>
//   (since: when the call entered the queue, UTC)
using System;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace PhoneSystem
{
    public class RealTimeServer : HttpStandIn
    {
        private const string QueuePath = "/realtime/huntpilots/";

        private readonly CallManager _manager;

        /// <param name="data">The root of AxlData.xml.</param>
        public RealTimeServer(int port, CallManager manager, XElement data)
            : base(port, data)
        {
            _manager = manager;
        }

        protected override void Answer(HttpListenerContext context)
        {
            var path = context.Request.Url.AbsolutePath;
            var queue = path.StartsWith(QueuePath, StringComparison.Ordinal) && path.EndsWith("/queue", StringComparison.Ordinal)
                ? _manager.Queue(Uri.UnescapeDataString(path.Substring(QueuePath.Length, path.Length - QueuePath.Length - "/queue".Length)))
                : null;
            int status;
            string body;
            if (!SignedIn(context.Request.Headers["Authorization"]))
            {
                status = 401;
                body = "Unauthorized";
                context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"RealTime\"");
            }
            else if (context.Request.HttpMethod != "GET" || queue == null)
            {
                status = 404;
                body = "Not found";
            }
            else
            {
                status = 200;
                body = queue.ToString(SaveOptions.DisableFormatting);
                context.Response.ContentType = "application/xml; charset=utf-8";
            }
            Console.WriteLine("{0} {1} -> {2}", context.Request.HttpMethod, path, status);
            var bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
