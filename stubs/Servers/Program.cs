// Starts the stand-in servers: the file server for ServerData/ on http://127.0.0.1:8080 (or
// --port/--root), until the process is stopped.
using System;
using System.Threading;

namespace Servers
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 8080;
            string root = "ServerData";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--root") root = args[i + 1];
            }
            using (var files = new FileServer(root, port))
            {
                Console.WriteLine("[Server] serving " + root + " on " + files.Url);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
