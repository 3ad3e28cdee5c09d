// Stand-in for HybridWebSocket (outside package): the state of a connection.
namespace HybridWebSocket
{
    public enum WebSocketState
    {
        Connecting,
        Open,
        Closing,
        Closed
    }
}
