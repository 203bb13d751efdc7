/*
 * Wraps a UdpClient with a polling background thread that receives datagrams into a queue and a
 * shared buffer, and sends data staged in SendBuffer. Open binds the socket to the listen port, on
 * all addresses or on the given one, enables broadcast and starts the thread; Close stops and
 * joins the thread before closing the socket. The thread tracks the last remote sender in
 * listEndPoint, which starts as the broadcast address on the listen port, and the Send and Answer
 * overloads use it as their default target. Datagrams from this machine's own addresses are
 * dropped, so its own broadcasts are not read back.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.Threading;


namespace ZK2000_Armflash.Network
{
    class UdpEndpunkt
    {
        public int listenPort;
        public int SendPort;
        public IPAddress ipAddress;

        public bool IsOpen;
        /// <summary>
        /// Volatile because Close sets it on the caller's thread while the listener thread polls
        /// it.
        /// </summary>
        public volatile bool ThreadStop;

        public UdpClient client;
        Thread HorchThread;
        /// <summary>
        /// Null until the listener thread starts; afterwards it holds the broadcast endpoint or the
        /// last remote sender.
        /// </summary>
        IPEndPoint listEndPoint;


        public UdpEndpunkt(int listenPort)
        {
            this.listenPort = listenPort;
            this.ipAddress = null;
        }

        public UdpEndpunkt(IPAddress addr, int listenPort)
        {
            this.listenPort = listenPort;
            this.ipAddress = addr;
        }

        /// <summary>
        /// Empfängt UDP-Telegramme fremder Rechner und legt sie in die Empfangsqueue; sendet anstehende Daten.
        /// </summary>
        private void listenThread()
        {
            // Local addresses are resolved once per thread start, so addresses gained later are
            // not recognised as local.
            String host = Dns.GetHostName();
            IPAddress[] localIPs = Dns.GetHostAddresses(host);
            // The broadcast endpoint is replaced on each Receive by the sender, so later Send and
            // Answer calls go to the last sender; this machine's own telegrams leave it as it was.
            IPEndPoint _listEndPoint = new IPEndPoint(IPAddress.Broadcast, listenPort);
            listEndPoint = _listEndPoint;
            Console.WriteLine("ListenerThread gestartet: {0}", listEndPoint);

            while (!ThreadStop)
            {
                // A socket error, such as the answer to a send to a host without listener, is
                // shown and the thread goes on.
                try
                {
                    // Polls Available instead of blocking in Receive, so the loop can notice
                    // ThreadStop and also serve pending sends.
                    if (client != null && client.Available > 0)
                    {
                        // Saved because Receive overwrites listEndPoint with the datagram's
                        // source.
                        IPEndPoint lastSender = listEndPoint;
                        byte[] buff = client.Receive(ref this.listEndPoint);
                        string ip = Encoding.ASCII.GetString(buff);
                        Console.WriteLine("Empfangen {0} Bytes von {1}", buff.Length, listEndPoint);
                        if (IsLocalIP(localIPs, listEndPoint) == true)
                        {
                            Console.WriteLine("Local IP");
                            listEndPoint = lastSender;
                        }
                        else
                        {

                            // ReceiveBuffer keeps at most 8192 bytes of the latest datagram, while
                            // the queue gets the whole datagram.
                            int copyLen = Math.Min(buff.Length, ReceiveBuffer.Length);
                            Array.Copy(buff, ReceiveBuffer, copyLen);
                            ReceiveLen = copyLen;
                            // The queue is locked while enqueuing, so code that dequeues must lock
                            // the same object.
                            lock (empfQueue)
                            {
                                empfQueue.Enqueue(buff);
                            }
                        }
                    }
                    // A nonzero SendLen is the handoff: another thread fills SendBuffer, SendLen
                    // and SendEndpoint, and this loop sends once and resets SendLen to 0;
                    // ReceiveLen is cleared first, so afterwards it reflects only datagrams
                    // received after this send.
                    if (SendLen != 0)
                    {
                        ReceiveLen = 0;
                        this.client.Send(SendBuffer, SendLen, SendEndpoint);
                        SendLen = 0;
                    }
                }
                catch (SocketException e)
                {
                    Console.WriteLine(e.Message);
                }
                // The 1 ms pause keeps the poll loop from spinning while idle.
                Thread.Sleep(1);
            }
            Console.WriteLine("ListenerThread beendet");
        }

        private void req(IAsyncResult ar)
        {
            Console.WriteLine(ar.ToString());
        }

        /// <summary>
        /// Matches on the address text only; the port is ignored.
        /// </summary>
        bool IsLocalIP(IPAddress[] localIPs, IPEndPoint listEndPoint)
        {
            for (int i = 0; i < localIPs.Length; i++)
            {
                if (localIPs[i].ToString().Equals(listEndPoint.Address.ToString()))
                {
                    return true;
                }
            }
            return false;
        }

        public bool Open()
        {
            try
            {
                // Without an address, the socket binds the listen port on all local interfaces.
                if (ipAddress == null)
                {
                    client = new UdpClient(listenPort);
                }
                else
                {
                    IPEndPoint endp = new IPEndPoint(ipAddress, listenPort);
                    client = new UdpClient(endp);
                }
                // Broadcast must be enabled because the thread's first default target is the
                // broadcast endpoint.
                client.EnableBroadcast = true;
                // Cleared before the thread starts, so a Close right after Open is not undone.
                ThreadStop = false;
                HorchThread = new Thread(new ThreadStart(listenThread));
                HorchThread.Start();
                return true;
            }
            catch (Exception e)
            {
                // On failure, such as a port already in use, client is left null, no thread is
                // started and false is returned.
                Console.WriteLine(e.Message);
                client = null;
            }
            return false;
        }

        public bool Close()
        {
            // Waits for the thread to see the flag before the socket closes.
            ThreadStop = true;
            // Join blocks until the loop sees the flag, which is at most one pass of the 1 ms poll
            // plus any send in progress.
            if (HorchThread != null)
                HorchThread.Join();
            if (client != null)
                client.Close();

            return true;
        }

        internal byte[] SendBuffer = new byte[8192];
        internal byte[] ReceiveBuffer = new byte[8192];

        internal int SendLen;
        internal IPEndPoint SendEndpoint;

        internal int ReceiveLen;

        internal Queue<byte[]> empfQueue = new Queue<byte[]>();

        internal int Send(byte[] data, int len, IPEndPoint ep)
        {
            // Sends at once on the caller's thread, outside the listener's SendLen handoff.
            int i = this.client.Send(data, len, ep);
            Console.WriteLine("UDP send len {0} gesendet {1} an {2}", len, i, ep);
            return i;
        }

        internal int Send(byte[] data, int len)
        {
            int i = 0;
            // Before Open starts the thread, listEndPoint is null, so nothing is sent and 0 is
            // returned.
            if (listEndPoint != null)
            {
                i = this.client.Send(data, len, listEndPoint);
                Console.WriteLine("UDP send len {0} gesendet {1} an {2}", len, i, listEndPoint);
            }
            else
            {
                Console.WriteLine("SendEndpoint = 0");
            }
            return i;
        }

        internal void Answer(byte[] data, int len, IPEndPoint endPoint)
        {
            IPEndPoint ep = endPoint;
            // The last known sender takes priority, and endPoint is used only while listEndPoint
            // is still null, that is before the listener thread has started.
            if (listEndPoint != null)
            {
                ep = listEndPoint;
            }
            int i = this.client.Send(data, len, ep);
            Console.WriteLine("UDP send len {0} gesendet {1} an {2}", len, i, ep);
        }

        public override string ToString()
        {
            // Example: a SendEndpoint on port 5000 gives ":5000" when bound to all interfaces; an
            // empty string means no SendEndpoint has been set.
            if (SendEndpoint != null)
            {
                if (ipAddress == null)
                {
                    return String.Format(":{0}", SendEndpoint.Port.ToString());
                }

                return String.Format("{0}:{1}", ipAddress.ToString(), SendEndpoint.Port.ToString());
            }
            else
            {
                return "";
            }
        }

    }
}
