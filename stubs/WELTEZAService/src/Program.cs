// Stand-in for the background service (the WELTEZA service), which on a real machine runs as a
// Windows service and commands the machine. This one only answers requests on loopback:
//   mono WELTEZAService.exe [--port N]
using System;
using System.Threading;
using ZENRATOR.Network;

namespace WELTEZAService
{
    class Program
    {
        static int Main(string[] args)
        {
            int port = new NetworkConfig().ServerListenPort;
            if (!(args.Length == 0 || (args.Length == 2 && args[0] == "--port" && int.TryParse(args[1], out port))))
            {
                Console.WriteLine("Usage: WELTEZAService.exe [--port N]");
                return 1;
            }

            ServiceServer server = new ServiceServer(port);
            server.Start();
            Console.WriteLine("WELTEZAService stand-in listening on 127.0.0.1:" + server.Port);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
