// Stand-in for the ERP server's SOAP services, for tests and the example: not part of the XmlCommunicator library.
using System;
using System.Collections.Generic;
using System.Threading;

namespace ErpServer
{
    /// <summary>
    /// Starts the stand-in: --port N, --profile NAME and --user NAME:PASSWORD (both repeatable), --minutes N (session lifetime, 20).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 0;
            int minutes = 20;
            List<string> profiles = new List<string>();
            Dictionary<string, string> users = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string value = args[i + 1];
                switch (args[i])
                {
                    case "--port": port = int.Parse(value); break;
                    case "--profile": profiles.Add(value); break;
                    case "--user": users[value.Split(':')[0]] = value.Substring(value.IndexOf(':') + 1); break;
                    case "--minutes": minutes = int.Parse(value); break;
                    default: port = 0; i = args.Length; break;
                }
            }
            if (port <= 0 || args.Length % 2 != 0)
            {
                Console.Error.WriteLine("usage: ErpServer.exe --port N [--profile NAME]... [--user NAME:PASSWORD]... [--minutes N]");
                return 1;
            }
            Server server = new Server(port, profiles, users, minutes);
            server.Start();
            Console.WriteLine("ERP stand-in listening on {0}", server.BaseUrl);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
