// Stand-in for the call manager and the JTAPI helper process that the console starts through
// JavaLauncher: "PhoneSystem --jtapi-port <port>" serves the helper's socket on 127.0.0.1:<port>
// (see JtapiServer.cs). Commands typed on its console:
//   ring <line> <from> [name]   rings a monitored line from an outside number
//   quit                        ends it
using System;
using System.Globalization;
using System.Threading;

namespace PhoneSystem
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var index = Array.IndexOf(args, "--jtapi-port");
            int port;
            if (index < 0 || index + 1 >= args.Length || !int.TryParse(args[index + 1], NumberStyles.None, CultureInfo.InvariantCulture, out port))
            {
                Console.Error.WriteLine("Usage: PhoneSystem --jtapi-port <port>");
                return 2;
            }

            var manager = new CallManager(Console.WriteLine);
            using (var server = new JtapiServer(port, manager))
            {
                server.Start();
                Console.WriteLine("JTAPI helper stand-in on 127.0.0.1:" + port + ". Commands: ring <line> <from> [name], quit.");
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
                    else
                        Console.WriteLine("Commands: ring <line> <from> [name], quit.");
                }
                // Without a console to read, it runs until the helper is told to shut down.
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
