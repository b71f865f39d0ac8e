// Stand-in for the call manager and the JTAPI helper process that the console starts through
// JavaLauncher: "PhoneSystem --jtapi-port <port>" serves the helper's socket on 127.0.0.1:<port>
// (see JtapiServer.cs); "--axl-port <port>" serves the call manager's AXL service on
// http://127.0.0.1:<port>/ (see AxlServer.cs); "--realtime-port <port>" serves the queues of its
// hunt pilots on http://127.0.0.1:<port>/ (see RealTimeServer.cs). Any of them may be given; all
// answer from AxlData.xml beside it. Commands typed on its console:
//   ring <line> <from> [name]   rings a monitored line or a hunt pilot from an outside number
//   forward <number> [to]       forwards the calls of a number to another ("voicemail" for its
//                               voicemail), or no more without one
//   quit                        ends it
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml.Linq;

namespace PhoneSystem
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var port = Port(args, "--jtapi-port");
            var axlPort = Port(args, "--axl-port");
            var realTimePort = Port(args, "--realtime-port");
            if (port < 0 || axlPort < 0 || realTimePort < 0 || port == 0 && axlPort == 0 && realTimePort == 0)
            {
                Console.Error.WriteLine("Usage: PhoneSystem [--jtapi-port <port>] [--axl-port <port>] [--realtime-port <port>]");
                return 2;
            }

            var data = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AxlData.xml")).Root;
            var manager = new CallManager(Console.WriteLine, data);
            using (var axl = axlPort > 0 ? new AxlServer(axlPort, AppContext.BaseDirectory, data) : null)
            using (var realTime = realTimePort > 0 ? new RealTimeServer(realTimePort, manager, data) : null)
            using (var server = new JtapiServer(port, manager))
            {
                if (axl != null)
                {
                    axl.Start();
                    Console.WriteLine("AXL service stand-in on http://127.0.0.1:" + axlPort + "/axl/.");
                }
                if (realTime != null)
                {
                    realTime.Start();
                    Console.WriteLine("Real-time service stand-in on http://127.0.0.1:" + realTimePort + "/realtime/.");
                }
                if (port > 0)
                {
                    server.Start();
                    Console.WriteLine("JTAPI helper stand-in on 127.0.0.1:" + port + ". Commands: ring <line> <from> [name], forward <number> [to], quit.");
                }
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length == 0)
                        continue;
                    if (words[0] == "quit")
                        return 0;
                    if (words[0] == "ring" && words.Length >= 3)
                        Console.WriteLine(manager.Ring(words[1], words[2], string.Join(" ", words, 3, words.Length - 3)));
                    else if (words[0] == "forward" && words.Length >= 2)
                        Console.WriteLine(manager.Forward(words[1], words.Length > 2 ? words[2] : null));
                    else
                        Console.WriteLine("Commands: ring <line> <from> [name], forward <number> [to], quit.");
                }
                // Without a console to read, it runs until the helper is told to shut down.
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }

        /// <summary>
        /// The port after the option: 0 when the option is not given, -1 when no port follows it.
        /// </summary>
        private static int Port(string[] args, string option)
        {
            var index = Array.IndexOf(args, option);
            int port;
            if (index < 0)
                return 0;
            return index + 1 < args.Length && int.TryParse(args[index + 1], NumberStyles.None, CultureInfo.InvariantCulture, out port) ? port : -1;
        }
    }
}
