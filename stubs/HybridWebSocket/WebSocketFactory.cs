// Stand-in for HybridWebSocket (outside package): makes the client for a URL.
namespace HybridWebSocket
{
    public static class WebSocketFactory
    {
        public static WebSocket CreateInstance(string url)
        {
            return new WebSocket(url);
        }
    }
}
