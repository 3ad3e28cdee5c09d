/*
 * Connects to a server over TCP, streams the transforms of local objects and applies transforms
 * received for remote ones. Start sizes the remote buffers, connects, sends a greeting and starts
 * a background thread running StartRecieve, then starts the NetworkUpdate coroutine, which sends
 * "{POS}", "{ROT}" and "{ROTL}" messages every 0.1 seconds. Every message ends with "{EOS}". The
 * receive thread splits the incoming byte stream on that marker and hands each payload to
 * ProcessResponse, which writes into the Remote* arrays. Update, on the main thread, reads those
 * same arrays and eases the remote transforms toward them.
 */
using UnityEngine;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System;
using NaughtyAttributes;
using System.Collections.Generic;

public class TanodaClient : MonoBehaviour
{
    const ushort PORT_NO = 42069;
    [SerializeField] string serverIp = "192.168.10.165";

    TcpClient client;

    Thread receiveThread;
    public Transform[] MyPlayer;
    public Transform[] RemotePlayer;
    /// <summary>
    /// Latest target values, written by the receive thread and read by Update, indexed in parallel
    /// with RemotePlayer.
    /// </summary>
    Vector3[] RemotePos, RemoteRot;

    public Transform[] MyLocalPlayer;
    public Transform[] RemoteLocalPlayer;
    Vector3[] RemoteLocalPos, RemoteLocalRot;

    System.Net.Sockets.Socket socket;
    // Start is called before the first frame update
    System.Collections.IEnumerator Start()
    {
        // The buffers are sized from the inspector arrays, so an incoming index is usable exactly
        // when it is below the matching Length, which TryGetIndex checks.
        RemotePos = new Vector3[RemotePlayer.Length];
        RemoteRot = new Vector3[RemotePlayer.Length];
        RemoteLocalPos = new Vector3[RemoteLocalPlayer.Length];
        RemoteLocalRot = new Vector3[RemoteLocalPlayer.Length];

        yield return null; // wait

        socket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
        try
        {
            // Connect blocks the main thread until it succeeds or throws. On failure the message
            // is logged and NetworkUpdate still starts, then waits frame by frame while Connected
            // is false.
            socket.Connect(serverIp, PORT_NO);
            if (socket.Connected)
            {
                string greeting = "helószija!{EOS}";
                // ISO-8859-1 maps each character to one byte, which lets the receiver decode the
                // stream one byte at a time.
                byte[] byteBuffer = Encoding.GetEncoding("iso-8859-1").GetBytes(greeting);
                socket.Send(byteBuffer, 0, byteBuffer.Length, System.Net.Sockets.SocketFlags.None);

                receiveThread = new Thread(new ThreadStart(StartRecieve));
                receiveThread.Start();
            }
        } catch(Exception e)
        {
            Debug.Log(e.Message);
        }

        StartCoroutine(NetworkUpdate());
        
    }

    void Update()
    {
        for(int i = 0; i < RemotePlayer.Length; ++i)
        {
            // A factor of 0.1 per frame covers a tenth of the remaining gap. For example, moving
            // from 0 toward 10 gives 1, then 1.9, so the speed depends on frame rate and the
            // target is approached rather than reached.
            RemotePlayer[i].position = Vector3.Lerp(RemotePlayer[i].position, RemotePos[i], 0.1f);
            RemotePlayer[i].eulerAngles = Macro.LerpAngle(RemotePlayer[i].eulerAngles, RemoteRot[i], 0.1f);
        }
        for(int i = 0; i < RemoteLocalPlayer.Length; ++i)
        {
            // Local-space objects only get their rotation applied here.
            RemoteLocalPlayer[i].localEulerAngles = Macro.LerpAngle(RemoteLocalPlayer[i].localEulerAngles, RemoteLocalRot[i], 0.1f);
        }
    }

    System.Collections.IEnumerator NetworkUpdate()
    {
        while (true)
        {
            // Yields one frame and skips sending, so the loop keeps polling without busy-waiting.
            if (!socket.Connected)
            {
                yield return null;
                continue;
            }
            yield return new WaitForSeconds(0.1f);

            // Each message is the index followed by three components, each ending in ';'. Because
            // of the trailing ';', Split yields five chunks on the other side.
            for (int i = 0; i < MyPlayer.Length; ++i)
            {
                Transform tr = MyPlayer[i];
                socket.Send(Encoding.GetEncoding("iso-8859-1").GetBytes(
                   "{POS}" + i + ";" + Macro.FtoS(tr.position.x, '.') + ";" + Macro.FtoS(tr.position.y, '.') + ";" + Macro.FtoS(tr.position.z, '.') + ";{EOS}"));
                socket.Send(Encoding.GetEncoding("iso-8859-1").GetBytes(
                   "{ROT}" + i + ";" + Macro.FtoS(tr.eulerAngles.x, '.') + ";" + Macro.FtoS(tr.eulerAngles.y, '.') + ";" + Macro.FtoS(tr.eulerAngles.z, '.') + ";{EOS}"));

            }
            for (int i = 0; i < MyLocalPlayer.Length; ++i)
            {
                Transform tr = MyLocalPlayer[i];
                socket.Send(Encoding.GetEncoding("iso-8859-1").GetBytes(
                   "{ROTL}" + i + ";" + Macro.FtoS(tr.localEulerAngles.x, '.') + ";" + Macro.FtoS(tr.localEulerAngles.y, '.') + ";" + Macro.FtoS(tr.localEulerAngles.z, '.') + ";{EOS}"));

            }
        }
    }

    [Button()]
    void spamRequest()
    {
        // Sends 25 requests back to back, named "request0" through "request24".
        for (int i = 0; i < 25; i++)
        {
            RequestGO("request" + i);
        }
    }
    public void RequestGO(string goname)
    {
        // Without a connection the request is dropped without notice.
        if (!socket.Connected)
        {
            return;
        }
        socket.Send(Encoding.GetEncoding("iso-8859-1").GetBytes(
           "{REQ}" + goname + "{EOS}"));
    }

    void ProcessResponse(string command)
    {
        if (command.StartsWith("{POS}"))
        {
            // For example, a payload "2;1;0;5;" splits into "2", "1", "0", "5" and "". chunks[0]
            // is the index and chunks[1..3] are the x, y and z values.
            string[] chunks = command.Remove(0, "{POS}".Length).Split(';');
            int index;
            if (!TryGetIndex(chunks, RemotePos.Length, out index))
            {
                return;
            }

            RemotePos[index] = new Vector3(Macro.StoF(chunks[1]), Macro.StoF(chunks[2]), Macro.StoF(chunks[3]));
        }
        // The prefixes never overlap because "{ROT}" has '}' where "{ROTL}" has 'L', so at most
        // one branch handles a message.
        if (command.StartsWith("{ROT}"))
        {
            string[] chunks = command.Remove(0, "{ROT}".Length).Split(';');
            int index;
            if (!TryGetIndex(chunks, RemoteRot.Length, out index))
            {
                return;
            }

            RemoteRot[index] = new Vector3(Macro.StoF(chunks[1]), Macro.StoF(chunks[2]), Macro.StoF(chunks[3]));
        }

        if (command.StartsWith("{POSL}"))
        {
            string[] chunks = command.Remove(0, "{POSL}".Length).Split(';');
            int index;
            if (!TryGetIndex(chunks, RemoteLocalPos.Length, out index))
            {
                return;
            }

            RemoteLocalPos[index] = new Vector3(Macro.StoF(chunks[1]), Macro.StoF(chunks[2]), Macro.StoF(chunks[3]));
        }
        if (command.StartsWith("{ROTL}"))
        {
            string[] chunks = command.Remove(0, "{ROTL}".Length).Split(';');
            int index;
            if (!TryGetIndex(chunks, RemoteLocalRot.Length, out index))
            {
                return;
            }

            RemoteLocalRot[index] = new Vector3(Macro.StoF(chunks[1]), Macro.StoF(chunks[2]), Macro.StoF(chunks[3]));
        }
    }

    /// <summary>
    /// Requires an index plus three components. It returns false for a short message, a non-numeric
    /// index or an out-of-range index, so the caller drops the message.
    /// </summary>
    private static bool TryGetIndex(string[] chunks, int length, out int index)
    {
        index = -1;
        if (chunks.Length < 4)
        {
            return false;
        }
        if (!int.TryParse(chunks[0], out index))
        {
            return false;
        }
        return index >= 0 && index < length;
    }

    void StartRecieve()
    {
        // Holds the part of "{EOS}" matched so far; those bytes are kept out of the payload until
        // the match completes or fails.
        string eosMatch = "";
        List<byte> currentMessage = new List<byte>();
        while (true)
        {
            try
            {
                byte[] byteBuffer = new byte[1];
                // Reads one byte per call. A return of 0 means the peer closed the connection and
                // ends the thread.
                if (socket.Receive(byteBuffer, 1, System.Net.Sockets.SocketFlags.None) > 0)
                {
                    string readbyte = Encoding.GetEncoding("iso-8859-1").GetString(byteBuffer);
                    // eosMatch holds how much of "{EOS}" has matched so far; those bytes stay out
                    // of the payload until the match completes or fails.
                    if ((readbyte == "{" && eosMatch == "") ||
                       (readbyte == "E" && eosMatch == "{") ||
                       (readbyte == "O" && eosMatch == "{E") ||
                       (readbyte == "S" && eosMatch == "{EO") ||
                       (readbyte == "}" && eosMatch == "{EOS"))
                    {
                        eosMatch += readbyte;
                        if (eosMatch == "{EOS}")
                        {
                            string response = Encoding.GetEncoding("ISO-8859-1").GetString(currentMessage.ToArray());
                            currentMessage.Clear();
                            eosMatch = "";
                            ProcessResponse(response);
                        }
                    }
                    else
                    {
                        // A broken partial match is restored to the payload. For example, "{P"
                        // matches "{" and then fails on 'P', so both "{" and "P" are added to the
                        // message.
                        if (eosMatch != "")
                        {
                            currentMessage.AddRange(Encoding.GetEncoding("ISO-8859-1").GetBytes(eosMatch));
                        }
                        eosMatch = "";
                        currentMessage.Add(byteBuffer[0]);
                    }
                }
                else
                {
                    break;
                }
            }
            catch (Exception)
            {
                // Other receive errors are swallowed and reading retries as long as the socket
                // still reports connected.
                if (!socket.Connected)
                {
                    break;
                }
            }

        }
    }

    private void OnDestroy()
    {
        // Start yields a frame before creating the socket, so it can still be null if the object
        // is destroyed first.
        socket?.Close();
    }
}
