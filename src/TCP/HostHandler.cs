/*
 * Each request method here builds a frame with HostProtocol.genCmd for one controller address and
 * sends it over a TcpClientKomm with a 1000 or 2000 ms timeout. It then turns the reply into a
 * copied byte array, a string list, a DateTime or a status code, and falls back to null, -1 or
 * DateTime.MinValue when no usable reply arrives. Frames that arrive unrequested reach dsHandler
 * or the handle overloads, which parse them into HostProtocol.REC and log the command unless
 * enableDSHandler has switched them off. getSteuer, waitSteuer and releaseSteuer send or await the
 * CMD_GETSTEUER, poll and CMD_RELEASESTEUER exchanges. sendBlock and stopFlash16 carry a board
 * address as their first payload byte.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Net.Sockets;

using ZK2000_Armflash.Tools;
using ZK2000_Armflash;
using System.IO;

namespace ZK2000_Armflash.TCP
{
	class HostHandler
	{
		/// <summary>
		/// Starts false, so incoming frames are handled until enableDSHandler(false) sets it.
		/// </summary>
		bool disabled;
		object obj;

		internal HostHandler(object obj)
		{
			this.obj = obj;
		}

		/// <summary>
		/// Demuxer fuer eingehende Meldungen
		/// </summary>
		public int dsHandler(ref PROTOKOLL pr, Komm komm1)
		{
			// Parses the finished frame that HostProtocol.byteHandler left in pr.rData and
			// pr.rLen; an unparseable frame gives 0 rather than the -1 that handle returns for
			// null input. komm1 is not read.
			HostProtocol.REC rec = HostProtocol.REC.getInstance(pr.rData, pr.rLen);
			if (rec == null)
				return 0;
			return this.handle(rec);
		}

		/// <summary>
		/// Parses a whole buffer as one frame; a null buffer gives -1, and a buffer getInstance
		/// rejects also ends as -1 through handle(REC), or 0 while disabled.
		/// </summary>
		internal int handle(byte[] data)
		{
			if (data == null)
				return -1;

			HostProtocol.REC rec = HostProtocol.REC.getInstance(data, data.Length);

			return handle(rec);
		}

		/// <summary>
		/// The disabled check comes first, so while disabled even a null record returns 0.
		/// </summary>
		internal int handle(HostProtocol.REC rec)
		{
			if (this.disabled)
				return 0;

			if (rec == null)
				return -1;

			byte cmd = rec.Cmd;
			
			// The switch has only a default branch, so every command, known or not, is written to
			// the console as unknown and 0 is returned.
			switch (cmd) {
			default:
				Console.WriteLine(string.Format("unbekanntes Kommando 0x{0:X02}", cmd));
                break;
			}

			return 0;
		}

		private void handleStatus(byte[] data, int dataLength)
		{
			
		}

		/// <summary>
		/// Stores the inverse, so enableDSHandler(true) clears disabled.
		/// </summary>
		public void enableDSHandler(bool isEnabled)
		{
			this.disabled = !isEnabled;
		}

		/// <summary>
		/// Sends CMD_TEST without payload and discards the reply, so a missing answer is not
		/// reported.
		/// </summary>
		internal void Test(TcpClientKomm client, byte addr)
		{
			byte[] testCmd = HostProtocol.genCmd(addr, HostProtocol.CMD_TEST);
            HostProtocol.sendCmd(client, testCmd, 1000);
		}

		/// <summary>
		/// Reads the controller clock: the raw reply must exceed 6 bytes and its parsed data must
		/// hold at least 7 bytes, of which the first six are year, month, day, hour, minute and
		/// second.
		/// </summary>
		internal DateTime AskTime(TcpClientKomm client, byte addr)
		{
			byte[] time = HostProtocol.genCmd(addr, HostProtocol.CMD_GETTIME, null, 0);
			byte[] ret = HostProtocol.sendCmd(client, time, 1000);
			DateTime dt = DateTime.MinValue;
			if (ret != null && ret.Length > 6) {
				HostProtocol.REC rec = HostProtocol.REC.getInstance(ret, ret.Length);
				// Out-of-range month, day or time bytes make the DateTime constructor throw; as in
				// Set_Time, MinValue is returned then.
				if (rec != null && rec.DataLen > 6) {
					try {
						// The year byte is added to 2000, so the representable range is 2000 to
						// 2255.
						dt = new DateTime(
							rec.Data[0] + 2000,
							(int)rec.Data[1],
							(int)rec.Data[2],
							(int)rec.Data[3],
							(int)rec.Data[4],
							(int)rec.Data[5]);
					} catch (ArgumentOutOfRangeException) {
					}
				}
			}
			return dt;
		}

		/// <summary>
		/// Sends dt as six bytes in the same order AskTime reads them and returns the time the
		/// controller answers with, parsed the same way; a missing or short reply, or any exception
		/// from the constructor, yields DateTime.MinValue.
		/// </summary>
		internal DateTime Set_Time(TcpClientKomm client, byte addr, DateTime dt)
		{
			byte[] timeData = new byte[6];
			int dataLen = 0;
			// Only the last two digits of the year are sent; since replies add 2000, a year
			// outside 2000 to 2099 does not come back unchanged.
			timeData[dataLen++] = (byte)(dt.Year % 100);
			timeData[dataLen++] = (byte)dt.Month;
			timeData[dataLen++] = (byte)dt.Day;
			timeData[dataLen++] = (byte)dt.Hour;
			timeData[dataLen++] = (byte)dt.Minute;
			timeData[dataLen++] = (byte)dt.Second;

			byte[] setTimeCmd = HostProtocol.genCmd(addr, HostProtocol.CMD_SETTIME, timeData, dataLen);
			byte[] ret = HostProtocol.sendCmd(client, setTimeCmd, 1000);
			DateTime dtBack = DateTime.MinValue;
			if (ret != null && ret.Length > 6) {
				HostProtocol.REC rec = HostProtocol.REC.getInstance(ret, ret.Length);
				if (rec != null && rec.DataLen > 6) {
					try {
						dtBack = new DateTime(
							rec.Data[0] + 2000,
							(int)rec.Data[1],
							(int)rec.Data[2],
							(int)rec.Data[3],
							(int)rec.Data[4],
							(int)rec.Data[5]);
					} catch (Exception) {
					}
				}
			}
			
			return dtBack;
		}

        /// <summary>
        /// Sends CMD_GETVERSION and, when the reply has more than 6 data bytes, fills only
        /// slist[0]; the other three entries stay null, and with no such reply all four are null.
        /// </summary>
        internal string[] GetVersion(TcpClientKomm client, byte addr)
        {
            byte[] time = HostProtocol.genCmd(addr, HostProtocol.CMD_GETVERSION, null, 0);
            HostProtocol.REC rec = HostProtocol.sendRec(client, time, 1000);
			string[] slist = new string[4];
            if (rec != null && rec.DataLen > 6) {
                int dataLen = 0;
                byte hiByte = rec.Data[0];
                byte loByte = rec.Data[1];
                // The last data byte is zeroed and then left out of the decoded text, which runs
                // from data offset 2 up to DataLen - 2. Example: DataLen 10 gives major Data[0]
                // and minor Data[1] as two-digit decimals, followed by seven text bytes, Data[2]
                // to Data[8], decoded with Encoding.Default.
                rec.Data[rec.DataLen - 1] = 0;
                dataLen += 2;
                slist[0] = $"CPU  {hiByte:d02}.{loByte:d02}: " + Encoding.Default.GetString(rec.Data, dataLen, rec.DataLen - dataLen - 1);
            }
            return slist;
        }

		/// <param name="isZK3000">false : Version2</param>
		internal string[] GetPlatinenVersion(TcpClientKomm client, byte addr, bool isZK3000)
		{
			// Asks for the board list with CMD_VERIFY and sub-command UCMD_GET_PLATINEN, then
			// decodes it with the layout chosen by isZK3000; with no reply or fewer than 10 data
			// bytes it returns null. Both decoders receive rec.Data, a 256-byte buffer, with
			// offset 1, so positions past DataLen read as zero.
			byte[] parmData = { HostProtocol.UCMD_GET_PLATINEN };
			byte[] version = HostProtocol.genCmd(addr, HostProtocol.CMD_VERIFY, parmData, 1);
            HostProtocol.REC rec = HostProtocol.sendRec(client, version, 1000);
			List<string> slist = null;
			if (rec != null && rec.DataLen >= 10) {
                if (isZK3000) {
                    slist = PlatinenVersion3000ToString(rec.Data, 1, rec.DataLen);
                }
                else {
                    slist = PlatinenVersion2000ToString(rec.Data, 1, rec.DataLen);
                }
            }
            if (slist != null)
                return slist.ToArray();
            return null;
        }

		/// <summary>
		/// Collects one line per board index up to Controller.MAX_PLATINEN; PlatinenVersion2String
		/// always sets s, so every index yields an entry.
		/// </summary>
		private List<string> PlatinenVersion2000ToString(byte[] data, int offset, int dataLen)
		{
			List<string> slist = new List<string>();
            for (int i = 0; i < Controller.MAX_PLATINEN; i++) {
				string s = "";
				PlatinenVersion2String(i, data, offset, out s);
				if (s != null) {
					slist.Add(s);
				}
			}
			return slist;
		}

		/// <summary>
		/// Same loop for the 3000 layout, but PlatinenVersion3String leaves s null once the buffer
		/// is too short, and those indices are skipped.
		/// </summary>
		private List<string> PlatinenVersion3000ToString(byte[] data, int offset, int dataLen)
		{
			List<string> slist = new List<string>();
            for (int i = 0; i < Controller.MAX_PLATINEN; i++) {
                string s = "";
                PlatinenVersion3String(i, data, offset, out s);
                if (s != null) {
                    slist.Add(s);
                }
            }
			return slist;
		}

		/// <summary>
		/// Same request as GetPlatinenVersion, but returns the raw data bytes, and only when at
		/// least 20 arrived.
		/// </summary>
		internal byte[] GetPlatinenVersion1(TcpClientKomm client, byte addr)
		{
			byte[] parmData = { HostProtocol.UCMD_GET_PLATINEN };
			byte[] version = HostProtocol.genCmd(addr, HostProtocol.CMD_VERIFY, parmData, 1);
            HostProtocol.REC rec = HostProtocol.sendRec(client, version, 1000);
			byte[] retData = null;
            if (rec != null && rec.DataLen >= 20) {
                retData = new byte[rec.DataLen];
				Array.Copy(rec.Data, retData, rec.DataLen);
			}
			return retData;
		}

		/// <summary>
		/// Waits for a poll addressed to the PC (IsPollPC) and returns that record; if none comes
		/// before timeout ms elapse, it returns the last record read, which may be another command
		/// or null.
		/// </summary>
		internal HostProtocol.REC waitSteuer(TcpClientKomm client, uint timeout)
		{
			int tStart = Environment.TickCount;
			int tNow = tStart;
			HostProtocol.REC rec = null;
			do {
                // Each ReceiveRec call gets the whole timeout and clears the queue first, and the
                // elapsed time is only checked after it returns.
                rec = HostProtocol.ReceiveRec(client, timeout);
                if (rec != null) {
                    Console.WriteLine($"REC {Cnv.hex2str(rec.rec, rec.recLen, ' ')}  adr {rec.Adr} cmd {rec.Cmd}");
                    if (rec.IsPollPC()) {
                        Console.WriteLine("Is PollPC");
                        break;
                    } else {
                        Console.WriteLine("Not PollPC");
                    }
                }

                // The uint cast keeps the difference correct when Environment.TickCount wraps from
                // int.MaxValue to negative values.
                tNow = Environment.TickCount;
			} while ((uint)(tNow - tStart) <= timeout);

			Console.WriteLine(string.Format("Fertig waitPoll nach {0} ms", (tNow - tStart)));
			return rec;
		}
		/// <summary>
		/// Requests control with CMD_GETSTEUER and reports true only for an answer frame whose
		/// first data byte is 0.
		/// </summary>
		public bool getSteuer(TcpClientKomm client, byte addr)
		{
			byte[] getSteuer = HostProtocol.genCmd(addr, HostProtocol.CMD_GETSTEUER, null, 0);
            HostProtocol.REC rec = HostProtocol.sendRec(client, getSteuer, 1000);
			if (isOkAnswer(rec))
                return true;
            return false;
		}

		/// <summary>
		/// An answer is either a 4-byte frame, which getInstance turns into CMD_ANSWER with its
		/// fourth byte as Data[0], or a longer frame carrying command CMD_ANSWER; a status byte of
		/// 0 means success, while any other value, a missing reply or an empty payload means
		/// failure.
		/// </summary>
		protected static bool isOkAnswer(HostProtocol.REC rec)
		{
			if (rec == null)
				return false;

			if (rec.Cmd != HostProtocol.CMD_ANSWER || rec.DataLen < 1)
				return false;

			if (rec.Data[0] != 0)
				return false;

			return true;
		}

		/// <summary>
		/// Sends CMD_RELEASESTEUER and ignores the reply, so the caller cannot tell whether control
		/// was given back.
		/// </summary>
		public void releaseSteuer(TcpClientKomm client, byte addr)
		{
			byte[] relSteuer = HostProtocol.genCmd(addr, HostProtocol.CMD_RELEASESTEUER, null, 0);
			HostProtocol.sendCmd(client, relSteuer, 1000);
		}

        /// <summary>
        /// Reads the 2000 layout at fixed positions: the type byte at 8 * index + 2 and two version
        /// bytes from 33 + 2 * index, printed as hex. Example: index 1 reads the type at 10 and the
        /// version at 35 and 36. offset is not used, the result is always 0, and s is always set.
        /// </summary>
        internal int PlatinenVersion2String(int PlatinenIndex, byte[] data, int offset, out string s)
        {
            int TypIndex = 8 * PlatinenIndex + 2;
            int VersionsIndex = 32 + 2 * PlatinenIndex + 1;
            // Two indices share one label: 0 and 1 both print Platine 1, while 2 and 3 print
            // Platine 2.
            s = $"Platine {PlatinenIndex / 2 + 1}: ";
            if (data[TypIndex] == 0)                            // Typ=0 doppelt eingestecke Tuerplatine 2.5 Version
                s += "nicht vorhanden";
            else  {
                s += $"Typ {(char)data[TypIndex]} ({GetPlatinenTyp(data[TypIndex])}) ";
                s += $"Version {data[VersionsIndex]:X02}.{data[VersionsIndex + 1]:X02}  ";
            }
            return 0;
        }

		/// <summary>
		/// Reads the 3000 layout of 6 bytes per board after offset: version at +1 and +2, printed
		/// as two-digit decimals, and type at +5. Returns 6 with a line in s, or 0 with s null when
		/// data cannot hold the whole block.
		/// </summary>
		internal int PlatinenVersion3String(int PlatinenIndex, byte[] data, int offset, out string s)
		{
            const int PLATINE_SIZE = 6;
            // Example: index 2 and offset 1 put the type at 18 and the version at 14 and 15, and
            // the length check requires data.Length of at least 19.
            int TypIndex = PLATINE_SIZE * PlatinenIndex + 5 + offset;               // 5 ist Typ
            int VersionsIndex = PLATINE_SIZE * PlatinenIndex + 1 + offset;          // 1,2 ist Version
 			s = null;
			// The check counts offset in, so the type byte at +5 lies inside data.
			if (data.Length < PLATINE_SIZE * (PlatinenIndex + 1) + offset)
				return 0;
			s = $"Platine {PlatinenIndex + 1}: ";
			if (data[TypIndex] == 0)                            // Typ=0 doppelt eingestecke Tuerplatine 3.5 Version
				s += "nicht vorhanden";
			else {
				s += $"Typ {(char)data[TypIndex]} ({GetPlatinenTyp(data[TypIndex])}) ";
				s += $"Version {data[VersionsIndex]:d02}.{data[VersionsIndex + 1]:d02}  ";
			}
			return PLATINE_SIZE;
		}

        /// <summary>
        /// Maps the type byte, read as a character, to a German description; any other value is
        /// shown as two hex digits, so 0x41 gives Unbekannt: 0x41.
        /// </summary>
        private string GetPlatinenTyp(byte platinenTyp)
        {
            switch ((char)platinenTyp) {
            case 'D': return "Tür RS485Leser direkt";
            case 'M': return "Tür Multireader";
            case 'F': return "Tür F2F";
            case 'R': return "Relaisplatine";
            case 'W': return "Tür Wiegand";
            case 'V': return "Tür V-Protokoll";
            case 't': return "Eintür";
			case 'T': return "Zweitür";

			default: break;
            }
            return $"Unbekannt: 0x{platinenTyp:X02}";
        }

        /// <summary>
        /// Sends CMD_GETIP and returns a copy of whatever data comes back, a zero-length array when
        /// the reply carries none; only a missing or unparseable reply gives null.
        /// </summary>
        internal byte[] GetIP(TcpClientKomm client, byte addr)
        {
            byte[] ipInfo = null;
            byte[] getIp = HostProtocol.genCmd(addr, HostProtocol.CMD_GETIP, null, 0);
            HostProtocol.REC rec = HostProtocol.sendRec(client, getIp, 1000);
			if (rec != null) {
				ipInfo = new byte[rec.DataLen];
				Array.Copy(rec.Data, ipInfo, ipInfo.Length);
			}
            return ipInfo;
        }

        /// <summary>
        /// Sends data unchanged as the CMD_SETIP payload. The returned array only shows that a
        /// reply came and how much data it had; its bytes stay zero.
        /// </summary>
        internal byte[] SetIP(TcpClientKomm client, byte addr, byte[] data)
        {
            byte[] ipInfo = null;
            byte[] setIp = HostProtocol.genCmd(addr, HostProtocol.CMD_SETIP, data, data.Length);
            HostProtocol.REC rec = HostProtocol.sendRec(client, setIp, 1000);
            if (rec != null) {
                ipInfo = new byte[rec.DataLen];
            }

            return ipInfo;
        }

        /// <summary>
        /// Sends CMD_RESTART; as in SetIP, the result is a zero-filled array sized to the reply's
        /// data, or null when no reply parses.
        /// </summary>
        internal byte[] Restart(TcpClientKomm client, byte addr)
        {
            byte[] ipInfo = null;
            byte[] restart = HostProtocol.genCmd(addr, HostProtocol.CMD_RESTART, null, 0);
            HostProtocol.REC rec = HostProtocol.sendRec(client, restart, 1000);
            if (rec != null) {
                ipInfo = new byte[rec.DataLen];
            }

            return ipInfo;
        }

        /// <summary>
        /// Writes one chunk of program data. The payload is flag, then the 4-byte address as
        /// encoded by Cnv.int2Byte, then the flash bytes from offset 5; a null flashData sends just
        /// the 5-byte header. The result is the first reply data byte, or -1 when no reply with
        /// data arrives.
        /// </summary>
        internal int SendProgData(TcpClientKomm client, byte tsgAddr, byte flag, UInt32 adr, byte[] flashData)
		{
			int ret = -1;
			int dataLen = 0;
			if (flashData != null) {
				dataLen = flashData.Length;
			}
			// Because genCmd's length field is one byte, flashData above 246 bytes makes it wrap:
			// 247 bytes give a 252-byte payload and a length of 256, stored as 0.
			byte[] data = new byte[dataLen + 1 + 4];
			data[0] = flag;
			Cnv.int2Byte(adr, data, 1);
			if (dataLen > 0) {
				Array.Copy(flashData, 0, data, 5, dataLen);
			}
			
			byte[] cmd = HostProtocol.genCmd(tsgAddr, HostProtocol.CMD_PROG_DATA, data, data.Length);
			HostProtocol.REC rcv = HostProtocol.sendRec(client, cmd, 1000);
			if (rcv != null && rcv.Data != null && rcv.DataLen > 0) {
				ret = rcv.Data[0];
			}

			return ret;
		}

		/// <summary>
		/// Requests a program block with CMD_PROG_READ and waits up to 2000 ms for a reply carrying
		/// that same command, skipping other frames. The reply needs more than 8 data bytes; the
		/// result is the number of bytes copied into flashData, or -1.
		/// </summary>
		internal int ReadSDProgData(TcpClientKomm client, byte tsgAddr, byte flag, UInt32 adr, byte[] flashData)
        {
            int ret = -1;
            byte[] data = new byte[1 + 4];
            data[0] = flag;
            Cnv.int2Byte(adr, data, 1);

            byte[] cmd = HostProtocol.genCmd(tsgAddr, HostProtocol.CMD_PROG_READ, data, data.Length);
            HostProtocol.REC rcv = HostProtocol.sendAndReceive(client, cmd, HostProtocol.CMD_PROG_READ, 2000);
            if (rcv != null && rcv.Data != null && rcv.DataLen > 8) {
                // Example: 200 reply bytes into a 128-byte buffer copy 128 and return 128, and the
                // remaining 72 are dropped.
                int copylen = Math.Min(rcv.DataLen, flashData.Length);
                Array.Copy(rcv.Data, 0, flashData, 0, copylen);
                ret = copylen;
            }
            return ret;
        }

        /// <summary>
        /// Sends the same flag-and-address request as ReadSDProgData, but with CMD_MEMO_READ and a
        /// single read. On a reply with more than 8 data bytes it copies them the same way and
        /// returns rcv.Err, which getInstance leaves at 0; otherwise it returns -1.
        /// </summary>
        internal int ReadMemoProg(TcpClientKomm client, byte tsgAddr, byte flag, UInt32 adr, byte[] flashData)
        {
            int err = -1;
            byte[] data = new byte[1 + 4];
            data[0] = flag;
            Cnv.int2Byte(adr, data, 1);

            byte[] cmd = HostProtocol.genCmd(tsgAddr, HostProtocol.CMD_MEMO_READ, data, data.Length);
            HostProtocol.REC rcv = HostProtocol.sendRec(client, cmd, 1000);
            if (rcv != null && rcv.Data != null && rcv.DataLen > 8) {
                int copylen = Math.Min(rcv.DataLen, flashData.Length);
                Array.Copy(rcv.Data, 0, flashData, 0, copylen);
                err = rcv.Err;
            }
            return err;
        }

        /// <summary>
        /// Also uses CMD_MEMO_READ, but with a 3-byte payload of bank and the 2-byte block number
        /// from Cnv.short2Byte; returns a copy of the reply data, or null when none comes.
        /// </summary>
        internal byte[] ReadMemo(TcpClientKomm client, byte addr, byte bank, UInt16 blockNo)
        {
            byte[] data = new byte[3];
            data[0] = bank;
            Cnv.short2Byte(blockNo, data, 1);

            byte[] ret = null;
            byte[] cmd = HostProtocol.genCmd(addr, HostProtocol.CMD_MEMO_READ, data, data.Length);
            HostProtocol.REC rec = HostProtocol.sendRec(client, cmd, 1000);
            if (rec != null && rec.Data != null && rec.DataLen > 0) {
                ret = new byte[rec.DataLen];
                Array.Copy(rec.Data, ret, ret.Length);
            }

            return ret;
        }

        /// <summary>
        /// Sends CMD_PROG_HEADER without payload and returns a copy of the reply data, or null.
        /// </summary>
        internal byte[] ReadHeader(TcpClientKomm client, byte addr)
        {
            byte[] ret = null;
            byte[] cmd = HostProtocol.genCmd(addr, HostProtocol.CMD_PROG_HEADER, null, 0);
            HostProtocol.REC rec = HostProtocol.sendRec(client, cmd, 1000);
            if (rec != null && rec.Data != null && rec.DataLen > 0) {
                ret = new byte[rec.DataLen];
                Array.Copy(rec.Data, ret, ret.Length);
            }
            return ret;
        }

        /// <summary>
        /// Requests the reader configuration with CMD_GETPARMS and the two bytes
        /// UCMD_MREADERCONFIG, 0. The copied reply is parsed from offset 2 by
        /// MReaderConfig.ConfigData.GetInstance; 0 means cd is set, and -1 means no reply or a
        /// parse that returned null.
        /// </summary>
        internal int AskReaderConfigData(TcpClientKomm client, byte addr, out MReaderConfig.ConfigData cd)
        {
            cd = null;
            byte[] ret = null;
            byte[] data = new byte[2];
            data[0] = HostProtocol.UCMD_MREADERCONFIG;
            data[1] = 0;                                            // request
            byte[] cmd = HostProtocol.genCmd(addr, HostProtocol.CMD_GETPARMS, data, data.Length);
            HostProtocol.REC rec = HostProtocol.sendRec(client, cmd, 1000);
            if (rec != null && rec.Data != null && rec.DataLen > 0) {
                ret = new byte[rec.DataLen];
                Array.Copy(rec.Data, ret, ret.Length);
                cd = MReaderConfig.ConfigData.GetInstance(ret, 2);
            }
            if (cd == null)
                return -1;
            return 0;
        }

        /// <summary>
        /// Sends cd, serialized by toByteArrayForReader(0), behind the same two header bytes as
        /// AskReaderConfigData, but with CMD_SETPARMS.
        /// </summary>
        internal int SendReaderConfigData(TcpClientKomm client, byte addr, MReaderConfig.ConfigData cd)
        {
            byte[] ret = null;
            byte[] cdBytes = cd.toByteArrayForReader(0);
            byte[] data = new byte[2 + cdBytes.Length];
            data[0] = HostProtocol.UCMD_MREADERCONFIG;
            data[1] = 0;                                        // request
            Array.Copy(cdBytes, 0, data, 2, cdBytes.Length);
            byte[] cmd = HostProtocol.genCmd(addr, HostProtocol.CMD_SETPARMS, data, data.Length);
            HostProtocol.REC rec = HostProtocol.sendRec(client, cmd, 1000);
            if (rec != null && rec.Data != null && rec.DataLen > 0) {
                ret = new byte[rec.DataLen];
                Array.Copy(rec.Data, ret, ret.Length);
            }
            // Any reply with data counts as success; its content is not inspected.
            if (ret == null)
                return -1;
            return 0;
        }



		/// <summary>
		/// Sends nothing and reports true.
		/// </summary>
		internal bool startFlash16(TcpClientKomm client, byte addr, byte boardAddr)
		{
			bool ret = false;
			ret = true;

            return ret;
		}

		/// <summary>
		/// Sends the first sendLen bytes of data, prefixed by boardAddr, as CMD_PROG_PLATINE with a
		/// 2000 ms timeout. It returns a copy of the reply data, or null after logging whether the
		/// reply was empty or missing. sendLen must not exceed data.Length, or Array.Copy throws.
		/// </summary>
		internal byte[] sendBlock(TcpClientKomm client, byte addr, byte boardAddr, byte[] data, int sendLen)
        {
            byte[] ba = null;
			byte[] data1 = new byte[sendLen + 1];
			data1[0] = boardAddr;
			Array.Copy(data, 0, data1, 1, sendLen);

			byte[] cmd = HostProtocol.genCmd(addr, HostProtocol.CMD_PROG_PLATINE, data1, data1.Length);
            HostProtocol.REC rec = HostProtocol.sendRec(client, cmd, 2000);
            if (rec != null && rec.Data != null && rec.DataLen > 0) {
				ba = new byte[rec.DataLen];
				Array.Copy(rec.Data, ba, rec.DataLen);
                Console.WriteLine("Block Answer {0}", Cnv.DumpMemo(ba, 0, ba.Length));
			} else if (rec != null) {
			    Console.WriteLine($"SendBlock Answer falsch cmd {rec.Cmd:X02} dataLen {rec.DataLen}");
			} else {
			    Console.WriteLine("Sendblock answer null");
			}
            return ba;
        }

        /// <summary>
        /// Ends programming of one board with CMD_PROG_END. A first reply byte of 0x01 gives 0, and
        /// any other value v gives 1 + v, so 0x00 gives 1 and 0x05 gives 6; no reply with data
        /// gives -1.
        /// </summary>
        internal int stopFlash16(TcpClientKomm client, byte addr, byte boardAddr)
        {
			byte[] parm = new byte[1];
			parm[0] = boardAddr;
			int ret = -1;
			byte[] data = HostProtocol.genCmd(addr, HostProtocol.CMD_PROG_END, parm, 1);
            HostProtocol.REC rec = HostProtocol.sendRec(client, data, 1000);
			if (rec != null && rec.Data != null && rec.DataLen > 0) {
				if (rec.Data[0] != 0x01) {
					ret = 0x01 + rec.Data[0];
				} else {
					ret = 0;
				}
			}
            return ret;
        }

		/// <summary>
		/// Sends CMD_GETPARMS with parameter bytes 4 and boardAddr and returns a copy of the reply
		/// data, or null.
		/// </summary>
		internal byte[] ReadPlatinenHeader(TcpClientKomm client, byte addr, byte boardAddr)
		{
			byte[] ret = null;
			byte[] parm = new byte[2];
			parm[0] = 4;
			parm[1] = boardAddr;
			byte[] data = HostProtocol.genCmd(addr, HostProtocol.CMD_GETPARMS, parm, 2);
            HostProtocol.REC rec = HostProtocol.sendRec(client, data, 1000);
            if (rec != null && rec.Data != null && rec.DataLen > 0) {
				ret = new byte[rec.DataLen];
				Array.Copy(rec.Data, 0, ret, 0, ret.Length);
			}
			return ret;
		}

		/// <summary>
		/// Same CMD_GETIP request as GetIP, but a reply with zero data bytes gives null instead of
		/// an empty array.
		/// </summary>
		internal byte[] ReadNetworkConfig(TcpClientKomm client, byte tsgAddr)
		{
			byte[] ret = null;
			byte[] data = HostProtocol.genCmd(tsgAddr, HostProtocol.CMD_GETIP, null, 0);
            HostProtocol.REC rec = HostProtocol.sendRec(client, data, 1000);
            if (rec != null && rec.Data != null && rec.DataLen > 0) {
				ret = new byte[rec.DataLen];
				Array.Copy(rec.Data, 0, ret, 0, ret.Length);
			}
			return ret;
		}

		/// <summary>
		/// Builds a 15-byte CMD_SETIP payload and returns a copy of the reply data, or null.
		/// </summary>
		internal byte[] SendNetworkConfig(TcpClientKomm client, byte tsgAddr, byte useDhcp, IPAddress ipAddr, IPAddress gateway, IPAddress netmask, UInt16 port)
		{
			byte[] ret = null;
			byte[] data = null;
			byte[] portData = new byte[2];

			using (MemoryStream ms = new MemoryStream()) {
				// set data
				ms.WriteByte(useDhcp);
				// On the wire the order is address, netmask, gateway, which differs from the
				// parameter order; each address contributes the first 4 bytes of GetAddressBytes,
				// all of an IPv4 address.
				ms.Write(ipAddr.GetAddressBytes(), 0, 4);
				ms.Write(netmask.GetAddressBytes(), 0, 4);
				ms.Write(gateway.GetAddressBytes(), 0, 4);
				// The port takes the last 2 bytes, encoded by Cnv.short2Byte.
				Cnv.short2Byte(port, portData, 0);
				ms.Write(portData, 0, portData.Length);
				data = ms.ToArray();
				ms.Close();
			}

			byte[] cmd = HostProtocol.genCmd(tsgAddr, HostProtocol.CMD_SETIP, data, data.Length);
            HostProtocol.REC rec = HostProtocol.sendRec(client, cmd, 1000);

            if (rec != null && rec.Data != null && rec.DataLen > 0) {
				ret = new byte[rec.DataLen];
				Array.Copy(rec.Data, 0, ret, 0, ret.Length);
			}

			return ret;
		}

	}
}
