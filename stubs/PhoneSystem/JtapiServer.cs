// Stand-in for the call manager and the JTAPI helper: the socket on 127.0.0.1 over which the
// console's JTAPIProcessor talks to the helper. One message a line (UTF-8, "\n"); fields are
// separated by tabs, each one percent-encoded (Uri.EscapeDataString), the first is its name.
// A line is named by three fields: "mac number partition" (device, directory number, partition).
//
// Commands (console -> helper):
//   PROVIDER address user password            open the JTAPI provider on the call manager at address
//                                             (127.0.0.1 here) with a user and password of
//                                             AxlData.xml; the first command, and the others are
//                                             refused until it is accepted
//   MONITOR mac number partition              start monitoring the line (it becomes a phone here);
//                                             refused (MONITORFAILED) for a line that AxlData.xml
//                                             does not have on that device
//   UNMONITOR mac number partition            stop monitoring it
//   MAKECALL mac number partition destination call a number from the line
//   ANSWER mac number partition callId        answer a ringing call
//   END mac number partition callId           hang up (or reject) the line's side of a call
//   HOLD / RESUME mac number partition callId put the call on hold, take it back
//   TRANSFER mac number partition callId destination         blind transfer to a number
//   DIRECTTRANSFER mac number partition callId otherCallId   connect the two calls' parties, line drops
//   CONSULT mac number partition callId destination          hold the call and call a number
//   COMPLETE mac number partition callId TRANSFER|CONFERENCE finish the consult started from callId
//   CANCELCONSULT mac number partition callId                drop the consult call, resume callId
//   JOIN mac number partition callId otherCallId...          conference the other calls into callId
//   PARK mac number partition callId          park the call's other party on a free park number
//   UNPARK mac number partition parkNumber    take a parked call onto the line
//   REVERT parkNumber                         send a parked call back, ringing, to the line that parked it
//   DTMF mac number partition callId digit    send a key tone (0-9 * # A-D) into the call
//   TEXT mac partition title text             show a text on the display of a phone of AxlData.xml
//   WATCH number                              report whether a number (a speed dial) is busy: now and on
//                                             every change, by NUMBERSTATE
//   UNWATCH number                            stop reporting it
//   FORWARDSTATE number                       ask where the number's calls are forwarded: CALLFORWARD
//   SHUTDOWN                                  end the helper
//
// Events (helper -> console):
//   JAVASTARTED, JAVAREADY                    sent on connecting
//   PROVIDERINSERVICE address, PARKREGDONE    PROVIDER was accepted
//   LINEMONITORED mac number partition
//   MONITORFAILED mac number partition reason the line cannot be monitored
//   CALLADDED mac number partition callId state remoteNumber         a call appeared on the line
//   CALLCHANGED mac number partition callId state remoteNumber       its state or other party changed
//   CALLREMOVED mac number partition callId                          it left the line
//     state: RINGING (incoming), DIALLING (outgoing, not answered), CONNECTED, HELD
//   LINERINGING mac number partition callId remoteNumber remoteName  sent after CALLADDED ... RINGING
//   CONSULTCONNECTED mac number partition callId consultCallId        the consulted party answered
//   PARKEDADDED parkNumber parkPartition callId remoteNumber parkerMac parkerNumber parkerPartition
//   PARKEDREMOVED parkNumber parkPartition callId
//   NUMBERSTATE number BUSY|IDLE              a watched number takes part in a call, or none
//   CALLFORWARD number NONE|NUMBER|VOICEMAIL destination
//                                             where its calls are forwarded (destination: for NUMBER);
//                                             also sent when a watched number's forwarding changes
//   ERROR text                                a command that could not be carried out
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace PhoneSystem
{
    public class JtapiServer : IDisposable
    {
        private static readonly Encoding Utf8 = new UTF8Encoding(false);

        private readonly TcpListener _listener;
        private readonly CallManager _manager;

        public JtapiServer(int port, CallManager manager)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _manager = manager;
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener.Stop();
        }

        public static string Join(params string[] fields)
        {
            return string.Join("\t", fields.Select(f => Uri.EscapeDataString(f ?? string.Empty)));
        }

        public static string[] Split(string line)
        {
            return line.Split('\t').Select(Uri.UnescapeDataString).ToArray();
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// Serves one console: it gets the events from now on, and its commands are carried out.
        /// </summary>
        private void Serve(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                var reader = new StreamReader(stream, Utf8);
                var writer = new StreamWriter(stream, Utf8) { AutoFlush = true, NewLine = "\n" };
                Action<string[]> send = fields =>
                {
                    try
                    {
                        writer.WriteLine(Join(fields));
                    }
                    catch (IOException)
                    {
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                };
                _manager.Connect(send);
                try
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (line.Length == 0)
                            continue;
                        var fields = Split(line);
                        if (fields[0] == "SHUTDOWN")
                        {
                            Console.WriteLine("-> SHUTDOWN");
                            Environment.Exit(0);
                        }
                        _manager.Execute(fields);
                    }
                }
                catch (IOException)
                {
                }
                _manager.Disconnect(send);
            }
        }
    }
}
