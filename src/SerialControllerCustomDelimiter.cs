/*
 * Runs a SerialThreadBinaryDelimited on a background thread while the component is enabled. Each
 * frame it forwards at most one queued byte-array message to messageListener through
 * SendMessage("OnMessageArrived"). Disabling runs an optional tear-down callback, asks the serial
 * thread to stop and joins it, so the next enable starts a fresh thread. SendSerialMessage hands
 * bytes to the thread to write.
 */
using System.Threading;
using UnityEngine;

public class SerialControllerCustomDelimiter : MonoBehaviour
{
    // Inspector

    [Tooltip("Port name with which the SerialPort object will be created.")]
    public string portName = "COM3";

    [Tooltip("Baud rate that the serial device is using to transmit data.")]
    public int baudRate = 9600;

    [Tooltip("Reference to an scene object that will receive the events of connection, " +
             "disconnection and the messages from the serial device.")]
    public GameObject messageListener;

    [Tooltip("After an error in the serial communication, or an unsuccessful " +
             "connect, how many milliseconds we should wait.")]
    public int reconnectionDelay = 1000;

    [Tooltip("Maximum number of unread data messages in the queue. " +
             "New messages will be discarded.")]
    public int maxUnreadMessages = 1;

    /// <summary>
    /// The byte value handed to the serial thread as its message delimiter.
    /// </summary>
    [Tooltip("Maximum number of unread data messages in the queue. " +
             "New messages will be discarded.")]
    public byte separator = 90;

    // Internals

    protected Thread thread;
    protected SerialThreadBinaryDelimited serialThread;
    private TearDownFunction userDefinedTearDownFunction;

    public delegate void TearDownFunction();

    /// <summary>
    /// Each enable creates a new serial thread object and a new Thread running its RunForever loop.
    /// </summary>
    private void OnEnable()
    {
        serialThread = new SerialThreadBinaryDelimited(portName, baudRate, reconnectionDelay,
            maxUnreadMessages, separator);
        thread = new Thread(serialThread.RunForever);
        thread.Start();
    }

    private void OnDisable()
    {
        // The serial port should be closed before any domain reload
        // in order to avoid failures in the next start.
        if (userDefinedTearDownFunction != null)
            userDefinedTearDownFunction();
        if (serialThread != null)
        {
            serialThread.RequestStop();
            serialThread = null;
        }
        if (thread != null)
        {
            // Join blocks the main thread until RunForever returns.
            thread.Join();
            thread = null;
        }
    }

    private void Update()
    {
        if (messageListener == null)
            return;
        // Null means the queue was empty this frame.
        byte[] message = ReadSerialMessage();
        if (message == null)
            return;

        // Send the message as an array to the messageListener
        messageListener.SendMessage("OnMessageArrived", message);
    }

    /// <summary>
    /// Only valid while enabled, because serialThread is null after OnDisable.
    /// </summary>
    public byte[] ReadSerialMessage()
    {
        // Read the next message from the queue
        return (byte[])serialThread.ReadMessage();
    }

    public void SendSerialMessage(byte[] message)
    {
        serialThread.SendMessage(message);
    }

    /// <summary>
    /// Only one function is kept. A later call replaces the earlier one.
    /// </summary>
    public void SetTearDownFunction(TearDownFunction userFunction)
    {
        userDefinedTearDownFunction = userFunction;
    }
}
