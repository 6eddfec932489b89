// Starts the stand-in servers until the process is stopped: the file server for ServerData/ on
// http://127.0.0.1:8080 (or --port/--root) and the websocket echo server on ws://127.0.0.1:8088/Echo.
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
            using (new EchoServer(8088))
            {
                Console.WriteLine("[Server] serving " + root + " on " + files.Url + " and echoing on ws://127.0.0.1:8088/Echo");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
