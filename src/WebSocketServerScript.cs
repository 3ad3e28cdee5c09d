using UnityEngine;
using WebSocketSharp;
/*
 * Handles the client connetions to the server.
 */
public class WebSocketServerScript : MonoBehaviour
{
    public ushort Port = 5656;
    void Start()
    {
        // Listens on all interfaces at Port and serves clients on "/sync".
        WebSocketSharp.Server.WebSocketServer wss = new WebSocketSharp.Server.WebSocketServer(Port);
        wss.AddWebSocketService<SyncObjects>("/sync");
        wss.Start();
        Debug.Log("wss started: " + wss.IsListening);
    }
    public class SyncObjects : WebSocketSharp.Server.WebSocketBehavior
    {
        /// <summary>
        /// The count is shared by all sessions, and the request reply gives the value before the
        /// increment.
        /// </summary>
        static int currentPlayerCount;
        bool counted;

        protected override void OnMessage(MessageEventArgs e)
        {
            if (e.Data == "requestPlayerNum")
            {
                counted = true;
                Send("responsePlayerNum=" + (System.Threading.Interlocked.Increment(ref currentPlayerCount) - 1));
            }
            else
            {
                string res = e.Data == "dummy thicc" ? "nice!" : "Msg recieved!";
                Send(res);
            }
        }

        protected override void OnClose(CloseEventArgs e)
        {
            base.OnClose(e);
            if (counted)
                System.Threading.Interlocked.Decrement(ref currentPlayerCount);
        }
    }
}
