// Stand-in for HybridWebSocket (outside package): a websocket client, handed on to websocket-sharp
// (NuGet WebSocketSharp-netstandard) for the real connection. Events come on its thread.
namespace HybridWebSocket
{
    public delegate void WebSocketOpenEventHandler();

    public delegate void WebSocketMessageEventHandler(byte[] data);

    public delegate void WebSocketErrorEventHandler(string errorMsg);

    public delegate void WebSocketCloseEventHandler(WebSocketCloseCode closeCode);

    public class WebSocket
    {
        private readonly WebSocketSharp.WebSocket socket;

        public event WebSocketOpenEventHandler OnOpen;
        public event WebSocketMessageEventHandler OnMessage;
        public event WebSocketErrorEventHandler OnError;
        public event WebSocketCloseEventHandler OnClose;

        public WebSocket(string url)
        {
            socket = new WebSocketSharp.WebSocket(url);
            socket.OnOpen += (sender, e) => OnOpen?.Invoke();
            socket.OnMessage += (sender, e) => OnMessage?.Invoke(e.RawData);
            socket.OnError += (sender, e) => OnError?.Invoke(e.Message);
            socket.OnClose += (sender, e) => OnClose?.Invoke((WebSocketCloseCode)e.Code);
        }

        /// <summary>
        /// Connects in the background (the package's own async calls need delegate BeginInvoke,
        /// which this runtime lacks); OnOpen or OnError/OnClose tell the outcome.
        /// </summary>
        public void Connect()
        {
            System.Threading.Tasks.Task.Run(socket.Connect);
        }

        public void Close(WebSocketCloseCode code = WebSocketCloseCode.Normal, string reason = null)
        {
            System.Threading.Tasks.Task.Run(() => socket.Close((ushort)code, reason));
        }

        public void Send(byte[] data)
        {
            socket.Send(data);
        }

        public WebSocketState GetState()
        {
            switch (socket.ReadyState)
            {
                case WebSocketSharp.WebSocketState.Open:
                    return WebSocketState.Open;
                case WebSocketSharp.WebSocketState.Closing:
                    return WebSocketState.Closing;
                case WebSocketSharp.WebSocketState.Closed:
                    return WebSocketState.Closed;
                default:
                    return WebSocketState.Connecting;
            }
        }
    }
}
