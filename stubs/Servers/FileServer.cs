// Stand-in for the game's update server (AssetPath.UpdatePath) and asset server (AssetPath.NetPath):
// a static HTTP file server on 127.0.0.1 that serves a folder (ServerData/). A query string, such as
// the version key of a download, is ignored.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Servers
{
    public sealed class FileServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _root;

        public FileServer(string root, int port)
        {
            _root = Path.GetFullPath(root);
            Port = port;
            Url = "http://127.0.0.1:" + port;
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            Task.Run(Serve);
        }

        public int Port { get; private set; }
        public string Url { get; private set; }

        /// <summary>A port on 127.0.0.1 that nothing listens on now.</summary>
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                Respond(context);
            }
        }

        private void Respond(HttpListenerContext context)
        {
            string relative = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/');
            string path = Path.GetFullPath(Path.Combine(_root, relative));
            HttpListenerResponse response = context.Response;
            try
            {
                if (path.StartsWith(_root + Path.DirectorySeparatorChar) && File.Exists(path))
                {
                    byte[] data = File.ReadAllBytes(path);
                    response.StatusCode = 200;
                    response.ContentLength64 = data.Length;
                    response.OutputStream.Write(data, 0, data.Length);
                }
                else
                {
                    response.StatusCode = 404;
                }
                Console.WriteLine("[Server] " + context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + " " + response.StatusCode);
            }
            finally
            {
                response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
