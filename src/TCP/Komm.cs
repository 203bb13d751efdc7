/*
 * Base class for byte-stream connections, driven by a subclass worker thread that calls readWrite
 * in a loop. Each pass fetches a received chunk through the virtual read1 and, if a ByteHandler is
 * set, feeds it byte by byte into the shared PROTOKOLL state. Completed frames go to the DSHandler
 * chain and, unless it returns 1, into the receive queue that the read methods take from on
 * another thread. Outgoing data goes the other way: write queues a copy, readWrite moves one
 * queued frame per pass into writeBuf and the subclass's genericWrite sends it. Read and written
 * events report each transfer with running totals since Open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using ZK2000_Armflash.Tools;

namespace ZK2000_Armflash.TCP
{
    /// <summary>
    /// Called once per received byte with the parse state; readWrite treats a return of DS_READY as
    /// a complete frame in rData and DS_INVALID as a rejected one.
    /// </summary>
    public delegate int ByteHandler(byte c, ref PROTOKOLL dq, int zeit);
    /// <summary>
    /// Called with each completed frame, and a return of 1 means the frame was consumed and is not
    /// queued for read.
    /// </summary>
    public delegate int DSHandler(ref PROTOKOLL pr, Komm komm1);

    public class Komm
    {
        /// <summary>
        /// Capacity of both queues: when one is full, adding drops its oldest entry, so a 33rd
        /// unread frame discards the first.
        /// </summary>
        public const int QSIZE = 32;

        public const int DS_LAUSCHEN = 0x00000001;
        public const int DS_EMPFANG = 0x00000002;
        public const int DS_READY = 0x00000004;
        public const int DS_SHIFT = 0x00000008;
        public const int DS_INVALID = 0x00000064;
        private const int DS_NEXT = 0x00000008;
        private const int DS_WAITACK = 0x00000010;
        private const int DS_BCC = 0x00000020;
        private const int DS_WAITTIMEOUT = 0x00000080;
        private const int DS_WRITE = 0x00000100;
        /// <summary>
        /// Counts constructed instances; localCount gives each one its number, starting at 1, for
        /// console output.
        /// </summary>
        private static int kommCount = 0;
        protected Object parms;
        /// <summary>
        /// Holds the bytes of the current outgoing frame, and readWrite grows it when a queued
        /// frame is longer than 4096 bytes.
        /// </summary>
        protected byte[] writeBuf = new byte[4096];
        protected int writeLen = 0;
        protected Queue<byte[]> dQ;
        protected Queue<byte[]> sendQ;
        protected ByteHandler byteHandler;
        protected DSHandler dsHandler;
        protected PROTOKOLL proto = new PROTOKOLL(0);
        protected PROTOKOLL[] pP;
        protected Logfile log;
        protected bool protocol = true;
        /// <summary>
        /// Set by a subclass worker when its loop ends; terminate and the subclass Close wait on
        /// it.
        /// </summary>
        protected bool terminated;
        /// <summary>
        /// Set by Close and terminate to end the worker loop, and cleared by Open.
        /// </summary>
        protected bool stop;
        /// <summary>
        /// Running byte totals since the last Open, passed to the read and written events.
        /// </summary>
        protected uint gesendet, empfangen;
        /// <summary>
        /// Milliseconds of silence after which a partly received frame is flushed; 0 disables the
        /// flush.
        /// </summary>
        protected ulong recordTimeout = 0;
        public int showTimeout = 0;
        public int localCount = 0;

        public delegate void ConnectEventHandler(Komm client);
        public event ConnectEventHandler ConnectHandler;
        public delegate void DisconnectEventHandler(Komm client);
        public event DisconnectEventHandler DisconnectHandler;
        public delegate void ReadEventHandler(Object sender, RwEventArgs e);
        public event ReadEventHandler ReadHandler;
        public delegate void WrittenEventHandler(Object sender, RwEventArgs e);
        public event WrittenEventHandler WrittenHandler;

        public Komm()
        {
            LogName = "Komm.txt";
            this.pP = new PROTOKOLL[1];
            this.pP[0] = this.proto;
            this.dQ = new Queue<byte[]>(QSIZE);
            this.sendQ = new Queue<byte[]>(QSIZE);
            // Logging is off by default, and LogEnabled must be set before Open because openLog
            // runs there.
            LogMode = FileMode.Create;
            LogEnabled = false;
            localCount = ++kommCount;
        }

        public void setByteHandler(ByteHandler bh)
        {
            this.byteHandler = bh;
        }

        public ByteHandler getBytehandler()
        {
            return this.byteHandler;
        }

        public ReadEventHandler getReadHandler()
        {
            return ReadHandler;
        }

        public WrittenEventHandler getWriteHandler()
        {
            return WrittenHandler;
        }

        public void setReadEventHandler(Komm.ReadEventHandler handler)
        {
            ReadHandler = handler;
        }

        public void setWriteEventHandler(Komm.WrittenEventHandler handler)
        {
            WrittenHandler = handler;
        }

        public void setDSHandler(DSHandler dsh)
        {
            // Null removes every handler; otherwise removing dsh first keeps it in the invocation
            // list once, so setting the same handler twice does not run it twice per frame.
            if (dsh == null)
            {
                dsHandler = null;
                return;
            }
            dsHandler -= dsh;
            dsHandler += dsh;
            return;
        }

        public void removeDSHandler(DSHandler dsh)
        {
            dsHandler -= dsh;
            return;
        }

        public DSHandler getDSHandler()
        {
            return this.dsHandler;
        }

        public void clearQ()
        {
            lock (this.dQ)
                this.dQ.Clear();
        }

        public void clearSendQ()
        {
            lock (this.sendQ)
                this.sendQ.Clear();
        }

        /// <summary>
        /// Polls the receive queue until a frame arrives or timeout ms pass, pumping window
        /// messages between polls so a form stays responsive when this runs on the UI thread. It
        /// returns the number of bytes copied, at most readBuf.Length, and the rest of a longer
        /// frame is lost because the frame is already dequeued; -3 means timeout.
        /// </summary>
        public virtual int read(byte[] readBuf, int readLen, uint timeout)
        {
            int t2, _t1;

            _t1 = System.Environment.TickCount;
            while (true)
            {
                t2 = System.Environment.TickCount;
                // The uint cast keeps elapsed time right across TickCount's wrap in unchecked
                // arithmetic: going from int.MaxValue - 5 to int.MinValue + 4 gives 10.
                if ((uint)(t2 - _t1) > timeout)
                {
                    if (showTimeout != 0)
                    {
                        if (timeout > 100)
                        {
                            Console.WriteLine("Komm Timeout {0}  {1} - {2}", t2 - _t1, t2, _t1);
                        }
                    }
                    break;
                }
                byte[] _rb = getQ();
                if (_rb != null && _rb.Length > 0)
                {
                    Console.WriteLine("OK ReadQ {0} {1}", localCount, _rb.Length);
                    int n = Math.Min(_rb.Length, readBuf.Length);
                    Array.Copy(_rb, readBuf, n);
                    return n;
                }

                Application.DoEvents();
            }
            return -3;
        }

        /// <summary>
        /// Non-blocking variant that returns -1 at once when no frame is queued.
        /// </summary>
        public int read(byte[] readBuf, int readLen)
        {
            byte[] _rb = getQ();
            if (_rb != null)
            {
                int n = Math.Min(_rb.Length, readBuf.Length);
                Array.Copy(_rb, readBuf, n);
                return n;
            }
            return -1;
        }

        /// <summary>
        /// Queues a copy of the first len bytes, so the caller may reuse bf, and the worker sends
        /// it on a later readWrite pass. It returns -1 for len below 1, -2 for null and -3 when bf
        /// is shorter than len.
        /// </summary>
        public int write(byte[] bf, int len)
        {
            if (len < 1)
            {
                return -1;
            }

            if (bf == null)
            {
                return -2;
            }

            if (bf.Length < len)
            {
                return -3;
            }

            byte[] send = new byte[len];
            Array.Copy(bf, send, len);
            addSendQ(send);

            return len;
        }

        /// <summary>
        /// Stages bytes for the next readWrite pass without using the queue; a frame taken from
        /// sendQ in that same pass replaces them.
        /// </summary>
        public virtual void genericWrite(byte[] bf, int len)
        {
            Array.Copy(bf, writeBuf, len);
            writeLen = len;
        }

        /// <summary>
        /// Resets the counters and clears stop; subclasses call this from their own Open.
        /// </summary>
        public virtual int Open()
        {
            openLog();
            gesendet = 0;
            empfangen = 0;
            stop = false;
            return 0;
        }

        public void openLog()
        {
            if (LogEnabled)
            {
                if (log == null)
                {
                    log = Logfile.getInstance(LogName, LogMode);
                }
            }
            else
            {
                log = null;
            }
        }

        public void closeLog()
        {
            if (log != null)
            {
                log.close();
            }
            log = null;
        }

        public virtual int Close()
        {
            stop = true;
            closeLog();
            Application.DoEvents();
            return 0;
        }

        /// <summary>
        /// Signals the worker to stop and waits up to 100 × 10 ms, about one second, for it to set
        /// terminated.
        /// </summary>
        public virtual void terminate()
        {
            stop = true;
            for (int i = 0; i < 100; i++)
            {
                if (terminated)
                {
                    break;
                }
                Thread.Sleep(10);
                if (i == 99)
                {
                    Console.WriteLine("Thread nicht terminiert");
                }
            }
        }

        public void onReadHandler(Komm komm, int recvBytes, int gesamt, byte[] data)
        {
            // Nothing is reported when no bytes were received; otherwise handlers get the received
            // count, the running total and the data buffer.
            if (recvBytes < 1)
            {
                return;
            }

            if (ReadHandler != null)
            {
                byte[] send = null;
                if (data != null)
                {
                    send = new byte[recvBytes];
                    Array.Copy(data, send, recvBytes);
                }
                ReadHandler.Invoke(komm, new RwEventArgs(recvBytes, gesamt, data));
            }
        }

        public void onWrittenHandler(Komm komm, int transmitBytes, int gesamt)
        {
            if (transmitBytes < 1)
            {
                return;
            }
            if (WrittenHandler != null)
            {
                WrittenHandler.Invoke(komm, new RwEventArgs(transmitBytes, gesamt));
            }
        }

        public virtual void writeDirect(byte[] bf, int len)
        {
        }

        protected void addQ(byte[] s)
        {
            // The worker fills dQ and the form thread empties it, so each access holds its lock.
            lock (this.dQ)
            {
                if (this.dQ.Count == Komm.QSIZE)
                {
                    this.dQ.Dequeue();
                }
                this.dQ.Enqueue(s);
            }
        }

        protected void addSendQ(byte[] s)
        {
            // Same drop-oldest rule as addQ, and a dropped outgoing frame is logged to the
            // console.
            lock (this.sendQ)
            {
                if (this.sendQ.Count == Komm.QSIZE)
                {
                    this.sendQ.Dequeue();
                    Console.WriteLine("send voll");
                }
                this.sendQ.Enqueue(s);
            }
        }

        protected byte[] getQ()
        {
            lock (this.dQ)
            {
                if (this.dQ.Count == 0)
                {
                    return null;
                }
                return this.dQ.Dequeue();
            }
        }

        protected byte[] getSendQ()
        {
            lock (this.sendQ)
            {
                if (this.sendQ.Count == 0)
                {
                    return null;
                }
                return this.sendQ.Dequeue();
            }
        }

        /// <summary>
        /// Resets the parse state to listening and discards collected bytes, so the next byte
        /// starts a new frame.
        /// </summary>
        public void lausche()
        {
            this.proto.dFlag = Komm.DS_LAUSCHEN;
            this.proto.dLen = 0;
        }

        /// <summary>
        /// One worker pass: it fetches at most one chunk through read1, flushes a stalled frame,
        /// parses or queues the received bytes and logs them, then sends at most one queued frame.
        /// </summary>
        protected void readWrite()
        {
            int t1 = 0;
            string recordStr = "";
            byte[] rb;
            rb = read1();
            int readLen = 0;
            if (rb != null)
            {
                readLen = rb.Length;
            }

            // Record timeout: when no new bytes arrive and the parse state still has DS_EMPFANG,
            // the frame is closed once more than recordTimeout ms have passed since proto.Stamp.
            // Example: timeout 50, Stamp 1000 and now 1060 flush the dLen bytes collected so far.
            if (readLen == 0 && recordTimeout > 0)
            {
                if ((proto.dFlag & Komm.DS_EMPFANG) != 0)
                {
                    int t = Environment.TickCount;
                    if ((ulong)(t - proto.Stamp) > recordTimeout)
                    {
                        proto.dFlag = Komm.DS_LAUSCHEN;
                        if (proto.dLen > 0)
                        {
                            byte[] data2;
                            proto.rLen = proto.dLen;
                            data2 = new byte[proto.dLen];
                            // The collected bytes are moved into rData, so dsHandler sees them as
                            // a completed frame with rLen set.
                            Array.Copy(proto.Data, proto.rData, proto.rLen);
                            Array.Copy(proto.rData, data2, proto.rLen);
                            int retVal = 0;
                            if (dsHandler != null)
                            {
                                retVal = dsHandler.Invoke(ref proto, this);
                                Console.WriteLine("{0} Empfangen DSHandler: {1} [{2}]", Environment.TickCount, readLen, Cnv.hex2str(data2, ' '));
                            }
                            if (retVal != 1)
                            {
                                addQ(data2);
                                Console.WriteLine("Add Queue {0} len {1}", localCount, data2.Length);
                            }
                        }
                    }
                }
            }
            if (readLen > 0)
            {
                empfangen += (uint)readLen;
                onReadHandler(this, readLen, (int)empfangen, rb);
            }

            // Parsing and queueing apply only to chunks of 1 to 8192 bytes.
            if ((readLen > 0) && (readLen <= 8192))
            {
                if (this.byteHandler != null)
                {
                    t1 = System.Environment.TickCount;
                    for (int i = 0; i < readLen; i++)
                    {
                        // All bytes of one chunk share the timestamp taken before the loop.
                        int r = this.byteHandler(rb[i], ref this.proto, t1);
                        // Only a DS_READY result can queue a frame; a DS_INVALID result is never
                        // queued.
                        if (r == DS_READY || r == DS_INVALID)
                        {
                            byte[] sendbuf = new byte[0];
                            if (r == DS_READY)
                            {
                                sendbuf = new byte[this.proto.rLen];
                                Array.Copy(this.proto.rData, sendbuf, this.proto.rLen);
                                int retVal = 0;
                                if (dsHandler != null)
                                {
                                    retVal = dsHandler.Invoke(ref proto, this);
                                }
                                if (retVal != 1)
                                {
                                    addQ(sendbuf);
                                }
                            }
                            else
                            {
                                sendbuf = new byte[this.proto.rLen];
                                Array.Copy(this.proto.Rest, sendbuf, this.proto.rLen);
                            }
                        }
                    }
                }
                else
                {
                    // Without a byte handler each received chunk is queued as it is, so frame
                    // boundaries follow the transport's reads.
                    addQ(rb);
                }

                if (protocol && log != null && LogEnabled)
                {
                    recordStr = "";
                    Cnv.hex2str(ref recordStr, rb, readLen, ' ');
                    log.msg(recordStr);
                }
            }

            // One queued frame per pass, so a burst of 32 writes drains over 32 passes.
            byte[] s = getSendQ();
            if (s != null)
            {
                writeLen = s.Length;
                // write accepts any length, so a longer frame gets a buffer of its size.
                if (writeLen > writeBuf.Length)
                    writeBuf = new byte[writeLen];
                Array.Copy(s, writeBuf, writeLen);
            }
            if (writeLen > 0)
            {
                // The subclass writes writeBuf up to writeLen, which is cleared afterwards so the
                // same bytes are not sent twice.
                genericWrite();
                gesendet += (uint)writeLen;
                int w = writeLen;
                writeLen = 0;
                protocol = true;

                if (protocol && log != null && LogEnabled)
                {
                    recordStr = "";
                    char[] msg = new char[w];
                    // Each byte is widened to a char so the string overload of Cnv.hex2str can
                    // format it.
                    for (int k = 0; k < w; k++)
                    {
                        msg[k] = (char)writeBuf[k];
                    }
                    Cnv.hex2str(ref recordStr, new string(msg), w, '.');
                    log.msg(recordStr);
                }
                onWrittenHandler(this, w, (int)gesendet);
            }

        }

        protected virtual string read()
        {
            return null;
        }

        /// <summary>
        /// Subclasses return the next received chunk, or null when none is waiting.
        /// </summary>
        protected virtual byte[] read1()
        {
            return null;
        }

        protected virtual void genericWrite()
        {
        }

        public virtual bool IsOpen()
        {
            return false;
        }

        protected void onConnect(Komm komm)
        {
            if (ConnectHandler != null)
            {
                ConnectHandler(komm);
            }
        }

        protected void onDisconnect(Komm komm)
        {
            if (DisconnectHandler != null)
            {
                DisconnectHandler(komm);
            }
        }

        public void SetRecordTimeout(ulong timeout)
        {
            recordTimeout = timeout;
        }

        public ulong GetRecordTimeout()
        {
            return recordTimeout;
        }

        public virtual bool IsConnected()
        {
            return true;
        }

        #region log variables
        public FileMode LogMode { get; set; }
        public bool LogEnabled { get; set; }
        public String LogName { get; set; }
        #endregion log variables
    }
}
