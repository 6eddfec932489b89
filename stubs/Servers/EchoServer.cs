// Stand-in for the game's websocket server: websocket-sharp's WebSocketServer on 127.0.0.1 with one
// service, /Echo, that sends every message back to its sender.
using WebSocketSharp;
using WebSocketSharp.Server;

namespace Servers
{
    public sealed class EchoServer : System.IDisposable
    {
        private readonly WebSocketServer _server;

        public EchoServer(int port)
        {
            _server = new WebSocketServer("ws://127.0.0.1:" + port);
            _server.AddWebSocketService<Echo>("/Echo");
            _server.Start();
        }

        public void Dispose()
        {
            _server.Stop();
        }

        private sealed class Echo : WebSocketBehavior
        {
            protected override void OnMessage(MessageEventArgs e)
            {
                Send(e.Data);
            }
        }
    }
}
