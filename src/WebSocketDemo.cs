using GILES;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TriLibCore.General;
using TriLibCore.Interfaces;
using TriLibCore.Utils;
using UnityEngine;
using static SpawnableObjectSO;

public class WebSocketDemo : pb_MonoBehaviourSingleton<WebSocketDemo>
{
    private HybridWebSocket.WebSocket ws;
    public string hostIP = "127.0.0.1";
    /// <summary>
    /// Same default as the server script's port for its /sync service.
    /// </summary>
    public ushort Port = 5656;
    [SerializeField]
    float lastMessage;
    public List<GameObject> syncObjects = new List<GameObject>();
    /// <summary>
    /// A 4096-byte buffer, grown when a packet needs more, is always sent whole; bytes after the
    /// packet keep their previous content.
    /// </summary>
    private byte[] sendByteArray = new byte[4096];

    /// <summary>
    /// Guards syncObjects in the list edits and in FixedUpdate's send; the sends queued through
    /// Dispatcher do not take it.
    /// </summary>
    readonly object lockobject = new object();

    void Start()
    {
        Dispatcher.CheckInstance();
        ws = HybridWebSocket.WebSocketFactory.CreateInstance(string.Format("ws://{0}:{1}/sync", hostIP, Port));

        ws.OnOpen += () =>
        {
            Debug.Log("WS connected!");
            Debug.Log("WS state: " + ws.GetState().ToString());
            Dispatcher.InvokeAsync(new ContextualizedAction(() =>
            {
                lastMessage = Time.time;
                // The loading window is hidden once the connection is up.
                pb_MonoBehaviourSingleton<LoadingManager>.instance.HideWindow(false);
                CreateSendPacket();
                ws.Send(sendByteArray);
            }));
        };

        ws.OnMessage += (byte[] msg) =>
        {
            Debug.Log("WS client received message: " + Encoding.UTF8.GetString(msg));
            Dispatcher.InvokeAsync(new ContextualizedAction(() =>
            {
                lastMessage = Time.time;
                CreateSendPacket();
                ws.Send(sendByteArray);
            }));
        };

        ws.OnError += (string errMsg) =>
        {
            Debug.Log("WS error: " + errMsg);
        };

        ws.OnClose += (HybridWebSocket.WebSocketCloseCode code) =>
        {
            Debug.Log("WS closed with code: " + code.ToString());

            if (code != HybridWebSocket.WebSocketCloseCode.Normal)
            {
                Dispatcher.InvokeAsync(new ContextualizedAction(() => { }));
            }
        };

        ws.Connect();
    }

    private void OnDestroy()
    {
        ws.Close(HybridWebSocket.WebSocketCloseCode.Normal, null);
    }

    [NaughtyAttributes.Button]
    public void FillSyncList()
    {
        lock (lockobject)
        {
            syncObjects.Clear();
            foreach (var sync in FindObjectsOfType<SyncThis>())
            {
                syncObjects.Add(sync.gameObject);
            }
        }
    }

    [NaughtyAttributes.Button]
    public void ClearSyncList()
    {
        lock (lockobject)
        {
            syncObjects.Clear();
        }
    }

    private void FixedUpdate()
    {
        // For example, with the last message at 10.0 s, sends start on the first fixed step after
        // 13.0 s while the socket is open.
        if (lastMessage + 3 < Time.time && ws.GetState() == HybridWebSocket.WebSocketState.Open)
        {
            lock (lockobject)
            {
                CreateSendPacket();
                ws.Send(sendByteArray);
            }
        }
    }

    void CreateSendPacket()
    {
        //send an packet with all given object in syncScript
        int byteArrayOffset = 0;
        // Each record is 1 length byte, one byte per name character, and 24 bytes for position and
        // Euler rotation (3 floats × 4 bytes each). A 5-character name needs 30 bytes, and the
        // buffer only grows.
        int packetLength = syncObjects.Sum(gO => 1 + gO.name.Length + 24);
        if (packetLength > sendByteArray.Length)
            System.Array.Resize(ref sendByteArray, packetLength);

        foreach (var gO in syncObjects)
        {

            //object name length
            sendByteArray[byteArrayOffset] = (byte)gO.name.Length;
            byteArrayOffset++;
            //object name
            foreach (char c in gO.name)
            {
                sendByteArray[byteArrayOffset] = (byte)c;
                byteArrayOffset++;

            }

            //object positions
            CopyVector3ToByteArray(ref sendByteArray, ref byteArrayOffset, gO.transform.localPosition);
            //object rotations
            CopyVector3ToByteArray(ref sendByteArray, ref byteArrayOffset, gO.transform.localEulerAngles);
        }
    }

    void CopyVector3ToByteArray(ref byte[] array, ref int arrayOffset, Vector3 value)
    {
        // Floats are written in BitConverter's machine byte order, x, y and z at offsets 0, 4 and
        // 8.
        System.Buffer.BlockCopy(System.BitConverter.GetBytes(value.x), 0, array, arrayOffset, 4);
        System.Buffer.BlockCopy(System.BitConverter.GetBytes(value.y), 0, array, arrayOffset + 4, 4);
        System.Buffer.BlockCopy(System.BitConverter.GetBytes(value.z), 0, array, arrayOffset + 8, 4);
        arrayOffset += 12;
    }
}
