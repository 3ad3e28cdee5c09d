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
        WebSocketSharp.Server.WebSocketServer wss = new WebSocketSharp.Server.WebSocketServer((int)Port);
        wss.AddWebSocketService<SyncObjects>("/sync");
        wss.Start();
        Debug.Log("wss started: " + wss.IsListening);
    }
    public class SyncObjects : WebSocketSharp.Server.WebSocketBehavior
    {
        /// <summary>
        /// The count belongs to this behaviour instance, and the request reply gives the value
        /// before the increment.
        /// </summary>
        int currentPlayerCount;

        protected override void OnMessage(MessageEventArgs e)
        {
            if (e.Data == "requestPlayerNum")
            {
                Send("responsePlayerNum=" + currentPlayerCount++);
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
            currentPlayerCount--;
        }
    }
}
