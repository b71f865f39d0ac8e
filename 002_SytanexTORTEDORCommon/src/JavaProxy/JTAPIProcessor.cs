using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Sytanex.Logging;
using Sytanex.TORTEDOR.Common.Helpers;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.Models.States;
using Sytanex.TORTEDOR.Monitoring;
using Sytanex.TORTEDOR.Services;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.ViewModels.Entities.SpeedDials;

namespace Sytanex.TORTEDOR.JavaProxy
{
    /// <summary>
    /// The link to the JTAPI helper process on 127.0.0.1 (port JTAPIHelperPort): on connecting it has
    /// the helper open its provider on the profile's call manager with its CTI user and password,
    /// then it sends the commands of CUCMCommandManager and turns the helper's events into
    /// EventManager events. The messages are lines of tab-separated, percent-encoded fields, listed in
    /// stubs/PhoneSystem/JtapiServer.cs. Events are handled on the synchronization context of the
    /// thread that called StartListening (the UI thread in the program), else on the reading thread.
    /// </summary>
    public class JTAPIProcessor
    {
        private const int ConnectTimeout = 20000;
        private const int ConnectRetryDelay = 100;

        private static readonly Encoding Utf8 = new UTF8Encoding(false);

        private readonly object _lock = new object();
        private TcpClient _client;
        private StreamWriter _writer;
        private SynchronizationContext _context;
        private volatile int _session;

        // Whether the helper's provider is in service on the current link; a line refused while it
        // is not stays kept, to be asked for again on the next link.
        private static bool _providerInService;

        private JTAPIProcessor()
        {
        }

        public static JTAPIProcessor Instance { get; } = new JTAPIProcessor();

        /// <summary>
        /// Set while the helper is stopped on purpose, so the drop of the link is not reported.
        /// </summary>
        public bool IsShutdown { get; set; }

        /// <summary>
        /// Connects anew to the helper (waiting for it to open its port) and reads its events on a
        /// background thread. When the link drops, the calls are cleared and JtapiConnectionLost is
        /// raised, unless IsShutdown is set.
        /// </summary>
        public void StartListening()
        {
            IsShutdown = false;
            _context = SynchronizationContext.Current;
            int session;
            lock (_lock)
            {
                session = ++_session;
                _client?.Close();
                _client = null;
                _writer = null;
            }
            new Thread(() => Listen(session)) { IsBackground = true, Name = "JTAPI helper link" }.Start();
        }

        /// <summary>
        /// Sends one message to the helper; it is dropped (and logged) while there is no link.
        /// </summary>
        internal void Send(params string[] fields)
        {
            var line = string.Join("\t", fields.Select(f => Uri.EscapeDataString(f ?? string.Empty)));
            lock (_lock)
            {
                if (_writer == null)
                {
                    Logger.Log("JTAPI helper not connected, not sent: " + line, Logger.LEVEL.WARNING);
                    return;
                }
                try
                {
                    _writer.WriteLine(line);
                }
                catch (IOException ex)
                {
                    Logger.Log("JTAPI helper link failed, not sent: " + line, Logger.LEVEL.ERROR, ex);
                }
            }
        }

        private void Listen(int session)
        {
            var client = Connect(session);
            if (client == null)
            {
                Dropped(session);
                return;
            }

            StreamReader reader;
            lock (_lock)
            {
                if (session != _session)
                {
                    client.Close();
                    return;
                }
                _client = client;
                _writer = new StreamWriter(client.GetStream(), Utf8) { AutoFlush = true, NewLine = "\n" };
                reader = new StreamReader(client.GetStream(), Utf8);
            }

            var profile = ProfileConfigurationService.Current.Profile;
            Post(() => _providerInService = false);
            Send("PROVIDER", AxlService.Instance.CucmIp, profile.CUCMAppUser, profile.CUCMAppPassword);
            // A helper started anew knows no lines yet.
            MonitoringService.StartMonitoringLines(MonitoringService.GetMonitoredPoints());
            SpeedDialCollection.GetInstance().WatchAgain();

            try
            {
                string text;
                while ((text = reader.ReadLine()) != null)
                {
                    if (text.Length == 0)
                        continue;
                    var fields = text.Split('\t').Select(Uri.UnescapeDataString).ToArray();
                    Post(() => Handle(fields));
                }
            }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException)
            {
                Logger.Log("JTAPIProcessor: the helper's connection ended: " + ex.Message, Logger.LEVEL.INFO);
            }
            client.Close();
            Dropped(session);
        }

        private TcpClient Connect(int session)
        {
            var port = ApplicationConfigurationService.Current.JTAPIHelperPort;
            var deadline = DateTime.UtcNow.AddMilliseconds(ConnectTimeout);
            while (session == _session)
            {
                var client = new TcpClient();
                try
                {
                    client.Connect(IPAddress.Loopback, port);
                    return client;
                }
                catch (SocketException)
                {
                    client.Close();
                    if (DateTime.UtcNow > deadline)
                    {
                        Logger.Log("The JTAPI helper did not answer on port " + port, Logger.LEVEL.ERROR);
                        return null;
                    }
                    Thread.Sleep(ConnectRetryDelay);
                }
            }
            return null;
        }

        /// <summary>
        /// The link of the session ended; reported only when it is still the current one.
        /// </summary>
        private void Dropped(int session)
        {
            lock (_lock)
            {
                if (session != _session)
                    return;
                _client = null;
                _writer = null;
            }
            if (IsShutdown)
                return;
            Logger.Log("The link to the JTAPI helper was lost.", Logger.LEVEL.ERROR);
            Post(() =>
            {
                EventManager.RemoveAllCalls();
                EventManager.RemoveAllParkedCall();
                EventManager.RaiseJtapiConnectionLost();
            });
        }

        private void Post(Action action)
        {
            _context.PostOrRun(() => Run(action));
        }

        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Logger.Log("Handling a JTAPI helper event failed.", Logger.LEVEL.ERROR, ex);
            }
        }

        private static void Handle(string[] f)
        {
            switch (f[0])
            {
                case "JAVASTARTED":
                    EventManager.RaiseJavaStart();
                    break;
                case "JAVAREADY":
                    EventManager.RaiseJavaCommunicationReady(true);
                    break;
                case "PROVIDERINSERVICE":
                    _providerInService = true;
                    EventManager.RaiseJavaProviderInService(f[1]);
                    break;
                case "PARKREGDONE":
                    EventManager.RaiseParkRegDone();
                    break;
                case "LINEMONITORED":
                    EventManager.RaiseActiveLineDetected();
                    break;
                case "MONITORFAILED":
                    Logger.Log("The JTAPI helper cannot monitor " + f[2] + " on " + f[1] + ": " + f[4], Logger.LEVEL.ERROR);
                    MonitoringService.Refused(f[1], f[2], f[3], _providerInService);
                    EventManager.RaiseDeviceSubscribeFailed();
                    break;
                case "CALLADDED":
                case "CALLCHANGED":
                    EventManager.SetDirectCall(EventManager.FindLine(f[1], f[2], f[3]), Id(f[4]), StateOf(f[5]), f[6]);
                    break;
                case "CALLREMOVED":
                    EventManager.RemoveDirectCall(EventManager.FindLine(f[1], f[2], f[3]), Id(f[4]));
                    break;
                case "LINERINGING":
                    var line = EventManager.FindLine(f[1], f[2], f[3]);
                    EventManager.RaiseLineRinging(new LineRingingEventArg
                    {
                        MAC = line.MAC,
                        MonitoredNumber = line.Number,
                        Partition = line.Partition,
                        CallId = f[4],
                        CallIDIntValue = Id(f[4]),
                        RemoteNumber = f[5],
                        RemoteInfo = f[6]
                    });
                    break;
                case "CONSULTCONNECTED":
                    EventManager.RaiseUnlockDialPadOKButton(f[5]);
                    break;
                case "PARKEDADDED":
                    EventManager.AddParkedCall(f[1], f[2], Id(f[3]), f[4], EventManager.FindLine(f[5], f[6], f[7]));
                    break;
                case "PARKEDREMOVED":
                    EventManager.RemoveParkedCall(f[1], Id(f[3]));
                    break;
                case "NUMBERSTATE":
                    EventManager.SetSpeedDialState(f[1], f[2] == "BUSY");
                    break;
                case "CALLFORWARD":
                    EventManager.SetSpeedDialCallForward(f[1], ForwardOf(f[2]), f[3]);
                    break;
                case "ERROR":
                    Logger.Log("The JTAPI helper refused a command: " + f[1], Logger.LEVEL.ERROR);
                    break;
                default:
                    Logger.Log("Unknown JTAPI helper event " + f[0], Logger.LEVEL.WARNING);
                    break;
            }
        }

        private static int Id(string id)
        {
            return int.Parse(id, CultureInfo.InvariantCulture);
        }

        private static CallForwardStates ForwardOf(string state)
        {
            switch (state)
            {
                case "NUMBER":
                    return CallForwardStates.ToNumber;
                case "VOICEMAIL":
                    return CallForwardStates.ToVoiceMail;
                default:
                    return CallForwardStates.NotEnabled;
            }
        }

        private static CallStates StateOf(string state)
        {
            switch (state)
            {
                case "RINGING":
                    return CallStates.Ringing;
                case "DIALLING":
                    return CallStates.OutboundDialling;
                case "HELD":
                    return CallStates.OnHold;
                default:
                    return CallStates.Active;
            }
        }
    }
}
