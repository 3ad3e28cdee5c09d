// Stand-in for the LAN pose server that TanodaClient connects to (a game's server, not part of this
// repository and not rebuilt): it accepts the clients on 127.0.0.1 and passes each client's
// {EOS}-framed messages on to every other client.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Relay
{
    public class PoseRelay : IDisposable
    {
        readonly TcpListener listener;
        readonly List<Socket> clients = new List<Socket>();

        public PoseRelay(int port = 42069)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    Socket client = listener.AcceptSocket();
                    lock (clients) clients.Add(client);
                    new Thread(() => Pass(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        void Pass(Socket from)
        {
            var latin = Encoding.Latin1;
            string pending = "";
            var buffer = new byte[4096];
            try
            {
                int n;
                while ((n = from.Receive(buffer)) > 0)
                {
                    pending += latin.GetString(buffer, 0, n);
                    int end;
                    while ((end = pending.IndexOf("{EOS}", StringComparison.Ordinal)) >= 0)
                    {
                        byte[] message = latin.GetBytes(pending.Substring(0, end + 5));
                        pending = pending.Substring(end + 5);
                        lock (clients)
                            foreach (var to in clients)
                                if (to != from)
                                    to.Send(message);
                    }
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
            lock (clients) clients.Remove(from);
            from.Close();
        }

        public void Dispose()
        {
            listener.Stop();
            lock (clients)
                foreach (var c in clients)
                    c.Close();
        }
    }
}
