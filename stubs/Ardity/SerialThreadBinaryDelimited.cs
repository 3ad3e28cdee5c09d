// Stand-in for Ardity (outside package): the thread that reads byte messages ending in a separator
// from a serial device and writes messages to it. No serial port is opened: each port name has a
// virtual device end that the start or a test feeds with bytes (FeedDevice) and reads the sent
// messages from (TakeSent).
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

public class SerialThreadBinaryDelimited
{
    private static readonly ConcurrentDictionary<string, ConcurrentQueue<byte>> fromDevice = new ConcurrentDictionary<string, ConcurrentQueue<byte>>();
    private static readonly ConcurrentDictionary<string, ConcurrentQueue<byte[]>> toDevice = new ConcurrentDictionary<string, ConcurrentQueue<byte[]>>();

    private readonly string portName;
    private readonly int maxUnreadMessages;
    private readonly byte separator;
    private readonly ConcurrentQueue<byte[]> inputQueue = new ConcurrentQueue<byte[]>();
    private readonly ConcurrentQueue<byte[]> outputQueue = new ConcurrentQueue<byte[]>();
    private readonly List<byte> partial = new List<byte>();
    private volatile bool stopRequested;

    public SerialThreadBinaryDelimited(string portName, int baudRate, int reconnectionDelay, int maxUnreadMessages, byte separator)
    {
        this.portName = portName;
        this.maxUnreadMessages = maxUnreadMessages;
        this.separator = separator;
    }

    /// <summary>
    /// The device's part: bytes it sends on this port.
    /// </summary>
    public static void FeedDevice(string portName, params byte[] bytes)
    {
        ConcurrentQueue<byte> wire = fromDevice.GetOrAdd(portName, _ => new ConcurrentQueue<byte>());
        foreach (byte b in bytes)
        {
            wire.Enqueue(b);
        }
    }

    /// <summary>
    /// The device's part: the next message written to this port, or null.
    /// </summary>
    public static byte[] TakeSent(string portName)
    {
        return toDevice.GetOrAdd(portName, _ => new ConcurrentQueue<byte[]>()).TryDequeue(out byte[] message) ? message : null;
    }

    /// <summary>
    /// Moves data between the queues and the device until a stop is requested. A message is the
    /// bytes before a separator; one that finds the queue full is dropped.
    /// </summary>
    public void RunForever()
    {
        ConcurrentQueue<byte> wireIn = fromDevice.GetOrAdd(portName, _ => new ConcurrentQueue<byte>());
        ConcurrentQueue<byte[]> wireOut = toDevice.GetOrAdd(portName, _ => new ConcurrentQueue<byte[]>());
        while (!stopRequested)
        {
            while (outputQueue.TryDequeue(out byte[] message))
            {
                wireOut.Enqueue(message);
            }
            while (wireIn.TryDequeue(out byte b))
            {
                if (b != separator)
                {
                    partial.Add(b);
                    continue;
                }
                if (inputQueue.Count < maxUnreadMessages)
                {
                    inputQueue.Enqueue(partial.ToArray());
                }
                partial.Clear();
            }
            Thread.Sleep(1);
        }
    }

    public void RequestStop()
    {
        stopRequested = true;
    }

    /// <summary>
    /// The oldest unread message (a byte[]), or null.
    /// </summary>
    public object ReadMessage()
    {
        return inputQueue.TryDequeue(out byte[] message) ? message : null;
    }

    public void SendMessage(byte[] message)
    {
        outputQueue.Enqueue(message);
    }
}
