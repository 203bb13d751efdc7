/*
 * TCP client transport for Komm, in which a worker thread repeatedly runs the base readWrite pass,
 * reading from the connection's NetworkStream and writing staged frames back to it. Open starts
 * the worker, then connects synchronously and raises the connect event; until the socket is
 * connected the worker only waits. A read or write failure closes the connection, which ends the
 * worker through the base stop flag and raises the disconnect event, and Close is also the normal
 * way to shut down.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Threading;
using ZK2000_Armflash.Properties;
using ZK2000_Armflash.Tools;

namespace ZK2000_Armflash.TCP
{
    public class TcpClientKomm : Komm
    {
        private IPEndPoint ip;
        private String ipAddr;
        private int portNr;
        private TcpClient socket;
        private Thread worker;
        private NetworkStream stream; 

        public TcpClientKomm(string ipAddress, int port)
        {
            this.ipAddr = ipAddress;
            this.portNr = port;
            // IPAddress.Parse throws on an invalid address, and IPEndPoint throws on a port
            // outside 0 to 65535.
            this.ip = new IPEndPoint(IPAddress.Parse(ipAddr), portNr);
            this.parms = ip;
        }

        private TcpClientKomm(TcpParms parms)
        {
            this.ipAddr = parms.ipAddress;
            this.portNr = parms.portNr;
            this.ip = new IPEndPoint(IPAddress.Parse(ipAddr), portNr);
            this.parms = ip;
        }

        /// <summary>
        /// Wraps construction so that an unparsable address or an out-of-range port yields null
        /// instead of an exception.
        /// </summary>
        public static TcpClientKomm GetInstance(TcpParms parms)
        {
            TcpClientKomm ret = null;
            try
            {
                ret = new TcpClientKomm(parms);
            }
            catch (Exception e)
            {
                ret = null;
                Console.WriteLine("TcpClientKomm: {0}", e.Message);
            }
            return ret;
        }

        public void threadRun()
        {
            Console.WriteLine("TCP-ClientKomm-Thread wurde gestartet");
            terminated = false;
            // Polls every millisecond; while not connected it waits an extra 50 ms per pass
            // instead of calling readWrite.
            while (!stop)
            {
                Thread.Sleep(1);
                if (!IsOpen())
                {
                    Thread.Sleep(50);
                    continue;
                }

                readWrite();
            }
            terminated = true;
            Console.WriteLine("TCP-ClientComm Thread wurde beendet");
        }

        /// <summary>
        /// Exceptions from Connected are caught and reported as false.
        /// </summary>
        public override bool IsOpen()
        {
            if (socket == null)
            {
                return false;
            }
            bool ret = false;

            try
            {
                ret = this.socket.Connected;
            }
            catch (Exception)
            {
                ret = false;
            }
            return ret;
        }

        public override int Open()
        {
            try
            {
                // The worker starts before the connection is made; IsOpen stays false until
                // Connect succeeds. stop is cleared before it starts, so a failed connect's
                // base.Close is not undone by the worker.
                stop = false;
                worker = new Thread(new ThreadStart(threadRun));
                worker.Name = ipAddr.ToString();
                worker.Start();
                base.Open();
                this.socket = new TcpClient();

                // Connect blocks the calling thread until the connection succeeds or throws, and
                // the exception is rethrown after cleanup.
                socket.Connect(this.ip);
                if (socket.Connected)
                {
                    // The stream is taken only on success, and read1 and genericWrite use it.
                    this.stream = socket.GetStream();
                    onConnect(this);
                }
                else
                {
                    Console.WriteLine("Socket nicht connected");
                }
            }
            catch (Exception e)
            {
                base.Close();
                // The client that failed to connect is released.
                if (socket != null)
                    socket.Close();
                socket = null;
                Console.WriteLine("TcpClient Open: " + e.Message);
                throw (e);
            }
            return 0;
        }

        public override bool IsConnected()
        {
            bool ret = false;

            if (socket != null)
            {
                ret = this.socket.Connected;
            }
            return ret;
        }

        /// <summary>
        /// Sets stop, closes the socket, waits up to 30 × 1 ms for the worker to end and raises the
        /// disconnect event even if it has not ended. When called from the worker after a failure
        /// the wait always runs out, because terminated is set only after readWrite returns.
        /// </summary>
        public override int Close()
        {
            base.Close();
            // Closed whether or not it is still connected, so its handle is released.
            if (socket != null)
            {
                socket.Close();
            }
            socket = null;
            for (int i = 0; i < 30; i++)
            {
                if (terminated)
                {
                    break;
                }
                Thread.Sleep(1);
            }
            onDisconnect(this);
            return 0;
        }

        protected override byte[] read1()
        {
            bool avail = false;
            try
            {
                // DataAvailable throws once the stream is closed, and that case counts as no data.
                avail = this.stream.DataAvailable;
            }
            catch (Exception)
            {
                avail = false;
            }

            // Close on another thread may clear socket at any time, so a copy is checked.
            TcpClient client = this.socket;
            if (client != null && !client.Connected)
            {
                Console.WriteLine("ClientComm read1: nicht connected");
            }

            if (!avail)
            {
                return null;
            }

            // At most 255 bytes per call, so one readWrite pass handles at most 255 received
            // bytes.
            byte[] recBytes = new byte[256];
            byte[] ret = null;

            int num = 0;
            try
            {
                num = this.stream.Read(recBytes, 0, 255);
                if (num < 0)
                {
                    Console.WriteLine("Read1 len {0}", num);
                }
            }
            catch (Exception e)
            {
                num = 0;
                Console.WriteLine("Ex Read1 {0}", e.Message);
                // As with a write failure, a broken connection is closed rather than polled on.
                if (this.socket != null)
                    this.Close();
            }

            if (num > 0)
            {
                ret = new byte[num];
                Array.Copy(recBytes, ret, num);
            }

            return ret;
        }

        protected override void genericWrite()
        {
            try
            {
                // Writes the frame that readWrite staged in writeBuf.
                this.stream.Write(writeBuf, 0, writeLen);
            }
            catch (Exception e)
            {
                Console.WriteLine("ClientKommGenWrite " + e.Message + " " + this.IsOpen());
                // Any write failure closes the stream and the connection.
                if (this.stream != null)
                {
                    this.stream.Close();
                }
                this.Close();
            }
        }
    }
}
