// Stand-in for the management server's ASP.NET SignalR endpoint (/signalr/), as far as the
// console's SignalR 2 client needs it: negotiate (no WebSockets offered), connect over server-sent
// events, start and abort. Its one hub, ConsoleHub, only sends: Send(method) calls the method,
// without arguments, on every connected console.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace ManagementServer
{
    internal class SignalRHub
    {
        private const string HubName = "ConsoleHub";

        private readonly Dictionary<string, HttpListenerResponse> _streams = new Dictionary<string, HttpListenerResponse>();
        private int _messageId;

        /// <summary>Answers a request of the endpoint; action is the address after /signalr/.</summary>
        public void Answer(HttpListenerContext context, string action)
        {
            var query = context.Request.QueryString;
            var response = context.Response;
            switch (action)
            {
                case "negotiate":
                    var token = Guid.NewGuid().ToString("N");
                    Reply(response, "{\"Url\":\"/signalr\",\"ConnectionToken\":\"" + token + "\",\"ConnectionId\":\"" + token
                        + "\",\"KeepAliveTimeout\":null,\"DisconnectTimeout\":30.0,\"ConnectionTimeout\":110.0,\"TryWebSockets\":false,\"ProtocolVersion\":\""
                        + query["clientProtocol"] + "\",\"TransportConnectTimeout\":5.0,\"LongPollDelay\":0.0}");
                    return;
                case "connect":
                    if (query["transport"] != "serverSentEvents")
                    {
                        break;
                    }
                    // The stream stays open; each message is one event.
                    response.ContentType = "text/event-stream";
                    response.SendChunked = true;
                    _streams[query["connectionToken"]] = response;
                    Write(query["connectionToken"], "initialized");
                    Write(query["connectionToken"], "{\"C\":\"" + _messageId + "\",\"S\":1,\"M\":[]}");
                    return;
                case "start":
                    Reply(response, "{\"Response\":\"started\"}");
                    return;
                case "abort":
                    HttpListenerResponse stream;
                    if (_streams.TryGetValue(query["connectionToken"] ?? string.Empty, out stream))
                    {
                        _streams.Remove(query["connectionToken"]);
                        stream.Close();
                    }
                    Reply(response, string.Empty);
                    return;
            }
            response.StatusCode = 400;
            Reply(response, "Not served here.");
        }

        public void Send(string method)
        {
            _messageId++;
            var message = "{\"C\":\"" + _messageId + "\",\"M\":[{\"H\":\"" + HubName + "\",\"M\":\"" + method + "\",\"A\":[]}]}";
            foreach (var token in new List<string>(_streams.Keys))
            {
                Write(token, message);
            }
        }

        /// <summary>Sends an event on a connection's stream; a stream that fails is dropped.</summary>
        private void Write(string token, string data)
        {
            var bytes = Encoding.UTF8.GetBytes("data: " + data + "\n\n");
            try
            {
                _streams[token].OutputStream.Write(bytes, 0, bytes.Length);
                _streams[token].OutputStream.Flush();
            }
            catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException || ex is System.IO.IOException)
            {
                _streams.Remove(token);
            }
        }

        private static void Reply(HttpListenerResponse response, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            response.ContentType = "application/json; charset=utf-8";
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }
}
