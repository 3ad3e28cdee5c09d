// Stand-in for HybridWebSocket (outside package): why a connection closed (the protocol's close
// status numbers; other numbers pass through as they come).
namespace HybridWebSocket
{
    public enum WebSocketCloseCode
    {
        Normal = 1000
    }
}
