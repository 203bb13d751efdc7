/*
 * Defines the frame format shared with the controllers: STX, a length byte, address, abs byte,
 * command, data, and a CRC-16 stored low byte first over everything between STX and the CRC.
 * genCmd and REC.genRec build such frames, REC.getInstance parses received bytes back into command
 * and data, and byteHandler assembles frames byte by byte into a PROTOKOLL. The helpers that send
 * first clear the Komm queue, then write and read within a timeout. They either read once
 * (sendCmd, sendRec) or loop until a frame parses (ReceiveRec) or carries a given command
 * (sendAndReceive).
 */
using System;
using System.IO;
using System.Linq;
using ZK2000_Armflash.Tools;

namespace ZK2000_Armflash.TCP
{
    class HostProtocol
    {
        //-----Tuersteuerungen
        public const byte STX = 0x02;                       // Beginn eines Rahmens

        /// <summary>
        /// ADR_PC is the address IsPollPC expects, and ADR_MASTER is what getInstance fills in as
        /// the missing side of 3- and 4-byte frames.
        /// </summary>
        public const byte ADR_PC = 0x00;                    // immer mit 0
        public const byte ADR_MASTER = 0x01;					// Zur Unterscheidung von PC und Master in V2000.

        public const byte CMD_GETVERSION = 0x76;
        public const byte CMD_GETTIME = 0x75;
        public const byte CMD_SETTIME = 0x55;
        public const byte CMD_GETIP = 0x1E;
        public const byte CMD_SETIP = 0x1F;
        public const byte CMD_GETSTEUER = 0x50;
        public const byte CMD_RELEASESTEUER = 0x70;
        public const byte CMD_ANSWER = 0x61;
        public const byte CMD_POLL = 0x7e;
        public const byte CMD_VERIFY = 0x56;
        /// <summary>
        /// Has the same value 0x50 as CMD_GETSTEUER, so a received command byte alone cannot tell
        /// the two apart.
        /// </summary>
        public const byte CMD_SENDSTRING = 0x50;

        public const byte CMD_PROG_PLATINE = 0x91;
        public const byte CMD_PROG_DATA = 0x92;
        public const byte CMD_PROG_END = 0x93;
        public const byte CMD_PROG_HEADER = 0x94;
        public const byte CMD_PROG_READ = 0x95;
        public const byte CMD_MEMO_READ = 0x96;
        public const byte CMD_GETPARMS = 0x97;
        public const byte CMD_SETPARMS = 0x98;
        public const byte CMD_RESTART = 0x7F;

        public const byte CMD_TEST = 0x78;					// CMD zum TEst der Datenuebertragung

        public const byte UCMD_GET_DIGITS = 0x01;
        public const byte UCMD_GET_FILESTART = 0x02;
        public const byte UCMD_GET_DEBUGMODE = 0x03;
        public const byte UCMD_GET_FLASHCHECK = 0x04;
        public const byte UCMD_MREADERCONFIG = 0x05;

        public const byte UCMD_GET_PLATINEN = 0x61;			// Platinenversion frühe Version von CMD_VERIFY

        public static UInt16 CmdIndex = 0;

        /// <summary>
        /// Decoder states kept in PROTOKOLL.dFlag, either listening for STX or receiving a frame;
        /// DS_FERTIG is only returned, never stored.
        /// </summary>
        private const int DS_LAUSCHEN = 1;
        private const int DS_RECEIVE = 2;
        private const int DS_FERTIG = 4;


        /// <summary>
        /// Feeds one received byte into the frame decoder in dq; zeit is the current time in the
        /// same unit as dq.Stamp. The result is the state after the byte, and DS_FERTIG means a
        /// frame was just completed, copied to dq.rData, and dq.ready set.
        /// </summary>
        public int byteHandler(byte c, ref PROTOKOLL dq, int zeit)
        {
            // A gap of more than 400 time units since the last byte drops the frame in progress:
            // its bytes are saved to dq.Rest, rLen takes their count, and decoding restarts by
            // listening for STX with the current byte.
            if (zeit - dq.Stamp > 400) {
                if (dq.dLen > 0) {
                    Array.Copy(dq.Data, dq.Rest, dq.dLen);
                }
                dq.rLen = dq.dLen;
                dq.dFlag = DS_LAUSCHEN;
            }

            if (dq.dFlag == DS_LAUSCHEN) {
                if (c != STX) {
                    return DS_LAUSCHEN;
                }
                // While listening, every byte except STX is ignored; STX becomes Data[0] and
                // starts the timer.
                dq.dLen = 1;
                dq.max = c;
                dq.dFlag = DS_RECEIVE;
                dq.Stamp = zeit;
                dq.Data[0] = c;
                dq.dFlag = DS_RECEIVE;
                return DS_RECEIVE;
            }
            else if (dq.dFlag == DS_RECEIVE) {
                // The second byte is the length field. Above 3 it counts the bytes from itself
                // through the data, so 2 CRC bytes are added to reach the frame end; up to 3 the
                // frame ends without them.
                if (dq.dLen == 1) {
                    dq.max = c;     //max ist eigentlich die AuftragsLenge
                    if (c > 3)		//Ist Mindestlenge
                        dq.max += 2;		//Plus Ende Crc
                }
                dq.Data[dq.dLen++] = c;
                dq.Stamp = zeit;

                // Example: length 4 gives max 6, so the frame is complete at dLen 7, made of STX,
                // four counted bytes and two CRC bytes, as genCmd builds for a command without
                // data. A length of 2 ends the frame after 3 bytes.
                if (dq.dLen > dq.max) {
                    dq.rLen = dq.dLen;
                    Array.Copy(dq.Data, dq.rData, dq.dLen);
                    dq.dFlag = DS_LAUSCHEN;
                    dq.Stamp = zeit;
                    dq.ready = true;
                    return DS_FERTIG;
                }
            }
            // Reached while a frame is not yet complete; any other dFlag value, such as 0 in a
            // default PROTOKOLL, also lands here and switches to receiving without storing the
            // byte.
            dq.dFlag = DS_RECEIVE;
            return DS_RECEIVE;
        }

        #region Member-Functions

        public static byte[] genCmd(byte adr, byte cmd)
        {
            return HostProtocol.genCmd(adr, cmd, null, 0);
        }

        /// <summary>
        /// Builds a frame of STX, length, address, abs byte 0, command, the first dataLen bytes of
        /// data, then the CRC. Returns null when dataLen is positive but data is missing or
        /// shorter.
        /// </summary>
        public static byte[] genCmd(byte addr, byte cmd, byte[] data, int dataLen)
        {
            if (dataLen > 0) {
                if (data == null || data.Length < dataLen)
                    return null;
            }

            // The length byte is the total length minus 3, and the CRC covers that many bytes from
            // offset 1. Example: 6 data bytes make a 13-byte frame with length 10 and the CRC over
            // bytes 1 to 10. The field is one byte, so more than 251 data bytes wrap it.
            byte[] dataBa = null;
            using (MemoryStream stream = new MemoryStream()) {
                stream.WriteByte(STX);					// [STX]
                stream.WriteByte(0x00);					// [len] platzhalter
                stream.WriteByte(addr);					// [adr]
                stream.WriteByte(0);					// [abs]
                stream.WriteByte(cmd);					// [cmd]
                if (dataLen > 0) {
                    stream.Write(data, 0, dataLen);		// [ data ]
                }
                stream.WriteByte(0);					// [crc]
                stream.WriteByte(0);					// [ ]
                dataBa = stream.ToArray();
                stream.Close();
            }

            // Gesamtlaenge auf 1 reinschreiben
            dataBa[REC.POS_LEN] = (byte)(dataBa.Length - 3);

            // CRC erstellen von offset 1 bis L2-2
            UInt16 crc = makeCrc(dataBa, 1, dataBa.Length - 3);
            dataBa[dataBa.Length - 2] = (byte)(crc % 256);
            dataBa[dataBa.Length - 1] = (byte)(crc / 256);

            return dataBa;
        }



        /// <summary>
        /// CRC-16 with the reflected polynomial 0xA001 and initial value 0, processing each byte
        /// least significant bit first; len 0 returns 0.
        /// </summary>
        public static UInt16 makeCrc(byte[] bf, int start, int len)
        {
            UInt16 crc = 0;
            for (int i = 0; i < len; i++) {
                byte b = bf[start + i];
                for (int bit = 0; bit < 8; bit++) {
                    UInt16 mix = (UInt16)((crc ^ b) & 1);
                    crc >>= 1;
                    b >>= 1;
                    if (mix != 0)
                        crc ^= 0xA001;
                }
            }
            return crc;
        }


        /// <summary>
        /// Clears queued input, writes wbuf, and does a single read of up to 255 bytes within
        /// timeout. The bytes read are returned as they are, so the result may be a partial frame
        /// or hold more than one; null means nothing arrived or wbuf was null. The write result is
        /// not checked.
        /// </summary>
        public static byte[] sendCmd(Komm komm, byte[] wbuf, uint timeout)
        {
            if (wbuf == null)
                return null;

            byte[] rbuf = new byte[256];
            int available = 0;

            komm.clearQ();
            int ret = komm.write(wbuf, wbuf.Length);

            /*************** lesen Ack *************************/
            available = komm.read(rbuf, 255, timeout);
            if (available < 1)
                return null;
            byte[] ret1 = new byte[available];
            Array.Copy(rbuf, ret1, available);
            return ret1;
        }

        /// <summary>
        /// Empfang einer Nachricht bei Polling
        /// </summary>
        public static byte[] Receive(Komm komm, uint timeout)
        {
            // Unlike sendCmd, nothing is cleared first, so bytes already queued are returned.
            byte[] rbuf = new byte[256];
            int available = komm.read(rbuf, 255, timeout);
            if (available < 1)
                return null;
            byte[] ret1 = new byte[available];
            Array.Copy(rbuf, ret1, available);
            return ret1;
        }

        /// <summary>
        /// sendCmd followed by getInstance; null when nothing arrived or the bytes do not parse.
        /// </summary>
        public static REC sendRec(Komm komm, byte[] wbuf, uint timeout)
        {
            REC rec = null;
            byte[] ret = HostProtocol.sendCmd(komm, wbuf, timeout);
            if (ret != null) {
                rec = REC.getInstance(ret, ret.Length);
            }
            return rec;
        }


        /// <summary>
        /// Discards queued input, then reads repeatedly, giving each read only the time left, until
        /// a read parses as a frame or timeout ms have passed; null on timeout.
        /// </summary>
        public static REC ReceiveRec(Komm komm, uint timeout)
        {
            REC rec = null;
            byte[] rbuf = new byte[256];
            int available = 0;

            komm.clearQ();
            int startTick = Environment.TickCount;
            int elapsed;
            while ((uint)(elapsed = Environment.TickCount - startTick) < timeout) {
                available = komm.read(rbuf, 255, timeout - (uint)elapsed);
                if (available < 1)
                    continue;
                byte[] ret = new byte[available];
                Array.Copy(rbuf, ret, available);
                if (ret == null)
                    continue;
                rec = REC.getInstance(ret, ret.Length);
                if (rec != null)
                    break;
            }
            return rec;
        }

        /// <summary>
        /// Like ReceiveRec, but sends wbuf first and keeps reading until a frame with command cmd
        /// arrives, so unrelated frames such as polls are skipped.
        /// </summary>
        public static REC sendAndReceive(Komm komm, byte[] wbuf, byte cmd, uint timeout)
        {
            REC rec = null;
            if (wbuf == null)
                return null;

            byte[] rbuf = new byte[256];
            int available = 0;

            komm.clearQ();
            int ret = komm.write(wbuf, wbuf.Length);

            int startTick = Environment.TickCount;
            int elapsed;
            while ((uint)(elapsed = Environment.TickCount - startTick) < timeout) {
                available = komm.read(rbuf, 255, timeout - (uint)elapsed);
                if (available < 1)
                    continue;
                byte[] ret1 = new byte[available];
                Array.Copy(rbuf, ret1, available);
                if (ret1 == null)
                    continue;
                rec = REC.getInstance(ret1, ret1.Length);
                // On timeout the last parse result is returned, which may be null or a frame
                // carrying another command.
                if (rec != null && rec.Cmd == cmd)
                    break;
            }
            return rec;
        }


        #endregion


        static HostProtocol()
        {
        }


        /// <summary>
        /// Returns the command byte at POS_CMD of a built frame, or 0 for null or frames of 4 bytes
        /// or fewer.
        /// </summary>
        internal static byte GetCmd(byte[] writeRec)
        {
            if (writeRec != null && writeRec.Length > 4)
                return writeRec[REC.POS_CMD];
            return 0x00;
        }



        /// <summary>
        /// A parsed frame: header fields, the payload copied into Data with its length in DataLen,
        /// and the raw bytes in rec with their count in recLen.
        /// </summary>
        public class REC
        {
            /// <summary>
            /// Both buffers are allocated at this size, so Data is longer than DataLen and its
            /// unused bytes stay zero.
            /// </summary>
            public const int maxLen = 0x100;
            public const int POS_LEN = 1;
            public const int POS_ADR = POS_LEN + 1;
            public const int POS_ABS = POS_ADR + 1;
            public const int POS_CMD = POS_ABS + 1;
            public const int POS_DATA = POS_CMD + 1;

            private byte len;
            private byte adr;
            private byte abs;
            public byte Cmd { get; private set; }
            public byte Adr { get { return adr; } }
            public byte Abs { get { return abs; } }

            public int DataLen;
            public int recLen;

            public byte[] Data = null;
            public byte[] rec = null;
            public byte Err = 0x00;

            public REC(int i)
            {
                Data = new byte[maxLen];
                rec = new byte[maxLen];
                Cmd = 0;
                len = 0;
                adr = 0;
                abs = 0;
                DataLen = 0;
            }

            /// <summary>
            /// Parses the first recLen bytes of rec, choosing the frame kind by length alone: 3
            /// bytes is a poll, 4 bytes an answer, and longer frames use the length field. The CRC
            /// is not checked, and bytes beyond the declared payload are accepted. Lengths below 3
            /// or above 256 give null.
            /// </summary>
            public static REC getInstance(byte[] rec, int recLen)
            {
                if (rec.Length < recLen)
                    return null;
                if (recLen < 3 || recLen > maxLen)
                    return null;
                REC ins = new REC(0);
                Array.Copy(rec, ins.rec, recLen);
                ins.recLen = recLen;
                ins.len = rec[POS_LEN];
                // A 3-byte poll carries only an address, and the sender is taken to be the master.
                if (recLen == 3) {          // CMD_POLL
                    ins.adr = rec[POS_ADR];
                    ins.abs = ADR_MASTER;
                    ins.Cmd = HostProtocol.CMD_POLL;
                    ins.DataLen = 0;
                }
                else if (recLen == 4) {     //	CMD_ANSWER
                    // A 4-byte answer has the sender in the third byte and a status in the fourth,
                    // which becomes the single data byte.
                    ins.abs = rec[POS_ADR];
                    ins.adr = ADR_MASTER;
                    ins.Cmd = HostProtocol.CMD_ANSWER;
                    ins.Data[0] = rec[POS_ABS];
                    ins.DataLen = 1;
                }
                else {
                    ins.adr = rec[POS_ADR];
                    ins.abs = rec[POS_ABS];
                    ins.Cmd = rec[POS_CMD];
                    ins.DataLen = ins.len - 4;
                    // The payload length is the length field minus 4 and must fit inside recLen.
                    // Example: a 13-byte frame with length 10 gives DataLen 6, read from offset 5
                    // to 10.
                    if (ins.DataLen < 0 || REC.POS_DATA + ins.DataLen > recLen)
                        return null;
                    if (ins.DataLen > 0) {
                        Array.Copy(rec, REC.POS_DATA, ins.Data, 0, ins.DataLen);
                    }
                }
                return ins;
            }

            public static UInt16 makeCrc(byte[] bf, int start, int len)
            {
                return HostProtocol.makeCrc(bf, start, len);
            }

            /// <summary>
            /// Builds the same layout as genCmd, but takes abs from the caller and lists cmd before
            /// adr among its parameters.
            /// </summary>
            public static byte[] genRec(byte cmd, byte adr, byte abs, byte[] data, int dataLen)
            {
                byte[] cmd1 = new byte[dataLen + 7];
                int n = 0;
                cmd1[n++] = STX;                      // [STX]
                cmd1[n++] = (byte)(dataLen + 4);    // [len] laenge bis Crc-Ende
                cmd1[n++] = adr;                    // [adr] ZK485-Schliessboard-Daten
                cmd1[n++] = abs;					//[abs]     ein-Türsteuereung
                cmd1[n++] = cmd;                    // [cmd] der kommando - code
                int i = 0;
                if (dataLen > 0) {
                    for (; i < dataLen; i++) {
                        cmd1[n++] = data[i];          // [ data ]  !!!!!  cmdindex 
                    }
                }
                UInt16 crc = makeCrc(cmd1, 1, i + 4);
                cmd1[n++] = (byte)(crc % 0x100);		// [crc-low]
                cmd1[n++] = (byte)(crc / 0x100);		// [crs-high]
                return cmd1;
            }



            public override string ToString()
            {
                string s = string.Format("REC Len {0} cmd {1}  Datalen {2}", this.len, this.Cmd, this.DataLen);
                return s;
            }

            /// <summary>
            /// True for a poll to ADR_PC without data, for example a 3-byte frame whose third byte
            /// is 0, which getInstance marks as CMD_POLL.
            /// </summary>
            internal bool IsPollPC()
            {
                if (this.Adr == ADR_PC && this.Cmd == HostProtocol.CMD_POLL && this.DataLen == 0)
                    return true;
                return false;
            }
        }
    }
}
