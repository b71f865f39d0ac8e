// Stand-in for the management server and the licence server: starts Server on the address given
// (default http://127.0.0.1:8090/, the one App.config names) until Enter is pressed, or for good
// when it has no console to read.
using System;
using System.Threading;

namespace ManagementServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8090/";
            using (var server = new Server(prefix))
            {
                server.Start();
                Console.WriteLine("Management server stand-in on " + prefix + "; Enter stops it.");
                if (Console.ReadLine() == null)
                    Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
