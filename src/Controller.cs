/*
 * Connects to a device over TCP, hands each request to a HostHandler together with the open
 * client, and shows results, byte counters and connection state on the Mainform. OpenTsg8 must run
 * first, because it creates both the client and the HostHandler that the other requests use. Board
 * flashing starts in FlashPlatinenFirmware, which calls flashFirmware16. That method sends a
 * header built from block 0, then every further block, carrying a 16-bit checksum in pCrc16 from
 * packet to packet. Afterwards stopFlash16 ends the flash run. Requests guarded by IsMacClient
 * return null, false, 0 or -1 without contacting the device.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.Net;

using ZK2000_Armflash.MReaderConfig;
using ZK2000_Armflash.TCP;
using ZK2000_Armflash.Tools;

namespace ZK2000_Armflash
{
    class Controller
    {
        internal const int MAX_PLATINEN = 4;
        HostHandler hostHandler;
        TcpClientKomm client;

        TcpParms tcpParms;

        Mainform main;
        bool breakFlash;
        /// <summary>
        /// Running checksum of the flashing run. sendHeader resets it and seeds it with block 0,
        /// flashFirmware16 folds in each further block, and the current value travels at offset 2
        /// of every packet.
        /// </summary>
        internal UInt16 pCrc16;

        /// <summary>
        /// When set, the guarded requests below skip the device and return their fallback value.
        /// </summary>
        bool IsMacClient;
        /// <summary>
        /// Passed to the HostHandler when board firmware versions are read.
        /// </summary>
        internal bool IsZk3000Controller;
        // --------------------------------------------------------
        public Controller(Mainform mainform, TcpParms tcpParms, bool isMacClient)
        {
            main = mainform;
            this.tcpParms = tcpParms;

            IsMacClient = isMacClient;
        }
        // ----------------------------------------------------
        internal bool OpenTsg8()
        {
            if (client != null)
                client.Close();

            // Any earlier client was closed above, so only one connection is kept. A null instance
            // means no connection could be set up, and nothing else gets wired.
            client = TcpClientKomm.GetInstance(this.tcpParms);
            if (client == null)
            {
                MessageBox.Show(String.Format("Konnte keine Verbindung herstellen zu: {0}\r\nKeine Schleuse ausgewählt ?", tcpParms.ipAddress));
                return false;
            }
            // Handlers are attached before Open, so the counters and the disconnect notice cover
            // the connection from its start.
            client.setByteHandler(new ByteHandler(new HostProtocol().byteHandler));
            client.setReadEventHandler(readHandler);
            client.DisconnectHandler += disconnectHandler;
            client.setWriteEventHandler(writtenHandler);
            // The HostHandler is created only here, and the requests below call methods on it, so
            // they throw if used before OpenTsg8 has got this far.
            hostHandler = new HostHandler(this);

            client.LogEnabled = false;
            Console.WriteLine("Client Logname {0}", client.LogName);

            // A failing Open is shown in a message box rather than thrown. The caller learns the
            // outcome from the IsOpen result.
            try
            {
                client.Open();
            }
            catch (Exception ee)
            {
                MessageBox.Show(ee.Message);
            }

            return client.IsOpen();
        }
        // ----------------------------------------------------
        void readHandler(object sender, RwEventArgs e)
        {
            // Invoke runs the update on the thread that owns the control, so this handler can be
            // raised from any thread. The running total e.sum is shown as it arrives.
            main.empfangen.Invoke(new Action(() =>
            {
                main.empfangen.Text = e.sum.ToString();
            }));
        }
        // ---------------------------------------------------
        void disconnectHandler(Komm client)
        {
			// The memo box serves only as the Invoke target. Both updates run on the thread that
			// owns the form's controls.
			main.memo.Invoke(new Action(() =>
			{
				main.Resultat("Disconnect");
                main.status3.Text = "Getrennt";
			}));
        }
        // -------------------------------------------------------
        void writtenHandler(object sender, RwEventArgs e)
        {
            main.gesendet.Invoke(new Action(() =>
            {
                main.gesendet.Text = e.sum.ToString();
            }));
        }
        // --------------------------------------------------------
        internal void CloseTsg8()
        {
            // Clearing client lets the next OpenTsg8 start fresh. hostHandler is kept.
            if (client != null)
            {
                client.Close();

            }
            client = null;
        }
        // ---------------------------------------------
        // Liest Firmware - Version 
        internal string[] GetFirmwareVersion(byte addr)
        {
            if (!IsMacClient)
                return hostHandler.GetVersion(client, addr);
            else
                return null;
        }

        // -------------------------------------------
        internal string[] GetPlatinenFirmwareVersion(byte addr)
        {
            if (!IsMacClient)
            {
                return hostHandler.GetPlatinenVersion(client, addr, IsZk3000Controller);
            }
            else
                return null;
        }
        // -----------------------------------------------
        internal HostProtocol.REC waitSteuer(uint timeout)
        {
            if (!IsMacClient)
                return hostHandler.waitSteuer(client, timeout);
            else
                return null;            
        }
        // -----------------------------------------------
        // Anfordern der Steuerung am Main 
        internal bool getSteuer(byte addr)
        {
            if (!IsMacClient)
            {
                // Waits up to the form's timeout for the current control state and ignores the
                // result, then requests control at the master address. The addr argument is
                // overwritten, so its passed value is not used.
                waitSteuer(main.WaitSteuerungTimeout);
                addr = HostProtocol.ADR_MASTER;
                return hostHandler.getSteuer(client, addr);
            }
            else
                return false;  
        }
        // ------------------------------------------------
        internal void releaseSteuer(byte addr)
        {
            if (!IsMacClient)
                hostHandler.releaseSteuer(client, addr);
        }

        // --------------------------------------------------
        internal byte[] ReadHeader(byte addr)
        {
            if (!IsMacClient)
                return hostHandler.ReadHeader(client, addr);
            else
                return null;
        }
        internal int ReadMemoProg(byte tsgAddr, byte flag, uint adr,
            byte[] flashData)
        {
            if (!IsMacClient)
                return this.hostHandler.ReadMemoProg(client, tsgAddr, flag, adr, flashData);
            else
                return 0;
        }

        // --------------------------------------------------
        internal int readSDBlock(byte tsgAddr, byte flag, uint adr,
			byte[] flashData)
        {
            // For a MAC client this returns -1, while ReadMemoProg returns 0 in the same case.
            int ret = -1;
            if (!IsMacClient)
                ret = this.hostHandler.ReadSDProgData(client, tsgAddr, flag, adr, flashData);
            return ret;
        }
        // --------------------------------------------------
        internal int SendProgData(byte tsgAddr, byte flag, uint adr,
           byte[] flashData)
        {
            int ret = 0;
            if (!IsMacClient)
                ret = this.hostHandler.SendProgData(client, tsgAddr, flag, adr, flashData);
            return ret;

        }

        // -------------------------------------------------------
        internal bool FlashPlatinenFirmware(byte tsgAddr, FirmwareHandling.Firmware firmware, byte boardAddr)
        {
            if (!IsMacClient)
            {
                // bOk is true here, so flashFirmware16 always runs; after that it holds the
                // flash result.
                bool bOk = true;

                if (bOk)
                    bOk = flashFirmware16(tsgAddr, firmware, boardAddr);
                else
                    main.Resultat("Fehler Start Flash 16");

                // The stop command is sent whether or not flashing succeeded. Its return value is
                // only reported.
                int stopRet = this.stopFlash16(tsgAddr, boardAddr);

                if (bOk)
                    main.Resultat("Flashen erfolgreich  stop = {0}", stopRet);
                else
                    main.Resultat("Fehler Flashen stop = {0}", stopRet);
                return bOk;
            }
            else
                return false;

        }
        // -----------------------------------------------
        private bool flashFirmware16(byte tsgAddr, FirmwareHandling.Firmware firmware, byte boardAddr)
        {
            // Returns true only if every block from index 1 on was accepted, each with at most one
            // retry. Block 0 travels inside the header. bSteuer starts false, so control is taken
            // here, except on a ZK3000, where no request is made but bSteuer is still set.
            bool bOk = false;
            int numErrors = 0;
            bool bSteuer = false;
            int tickStart = 0;

            breakFlash = false;
            if (!bSteuer)
            {
                if (!main.IsZK3000())
                    this.getSteuer(tsgAddr);
                bSteuer = true;
                tickStart = Environment.TickCount;
            }
            // Header senden 
            if (bSteuer)
            {
                // One retry is allowed. sendHeader resets pCrc16 on each call, so a repeated
                // header carries the same checksum.
                bOk = sendHeader(tsgAddr, boardAddr, firmware);
                if (!bOk)
                    // wiederholen InitBlock
                    bOk = sendHeader(tsgAddr, boardAddr, firmware);
                if (!bOk)
                {
                    main.Resultat("Fehler Flash 16 SendHeader");
                    return bOk;
                }
            }
            Thread.Sleep(200);
            bOk = false;
            client.showTimeout = 1;
            // Progress counts blocks. The loop starts at 1 and stops at Count - 1, so the bar
            // never reaches Maximum, and it is reset to 0 afterwards.
            main.progress.Maximum = firmware.binList.Count;

            // iBlock advances only in the branch that sends. An iteration that gives up control
            // does not advance, and the next one takes control again and sends the same block.
            for (int iBlock = 1; iBlock < firmware.binList.Count; )
            {
                if (!bSteuer)
                {
                    if (!main.IsZK3000())
                        this.getSteuer(tsgAddr);
                    bSteuer = true;
                    tickStart = Environment.TickCount;
                }
                if (bSteuer)
                {
                    if (!main.IsZK3000())
                    {
                        int now = Environment.TickCount;
                        // Control is held for at most about 8.5 s at a time. The uint cast keeps
                        // the elapsed time right across a TickCount wrap: tickStart = int.MaxValue
                        // - 1000 and now = int.MinValue + 7600 give 8601, so control is released.
                        if (((uint)(now - tickStart)) > 8500)
                        {
                            this.releaseSteuer(tsgAddr);
                            bSteuer = false;
                        }
                    }
                }
                if (bSteuer)
                {
                    main.progress.Value = iBlock;
                    // currFlashPosition is kept one ahead of iBlock.
                    firmware.currFlashPosition = iBlock + 1;

                    // A break request from the form ends the loop and counts as one error, so the
                    // result is false.
                    if (main.breakFlash)
                    {
                        numErrors = 1;
                        main.Resultat("Break Flash");
                        break;
                    }
                    FirmwareHandling.Firmware.FirmwareBlock block = firmware.binList[iBlock];
                    // A missing block is skipped; iBlock advances past it.
                    if (block == null || block.Content == null)
                    {
                        iBlock++;
                        continue;
                    }
                    firmware.currFlashAddr = block.Addr;
                    // Packet layout: a 4-byte address field, the running checksum written at
                    // offset 2 inside it, then the content. The address is shifted by SIZE_HEADER
                    // to follow the header sent with block 0. Example with block size 64: block 0
                    // goes to 0 as 16 header bytes plus 48 content bytes, so block 1, at file
                    // offset 48, is sent to 64.
                    byte[] sendData = new byte[block.Content.Length + 4]; // + crc16
                    Cnv.int2Byte(block.Addr + FirmwareHandling.FirmwareHeader.SIZE_HEADER, sendData, 0);
                    Array.Copy(block.Content, 0, sendData, 4, block.Content.Length);
                    // The checksum is updated before sending and not rolled back, so the retry
                    // below resends the same packet with the same value.
                    this.pCrc16 = FirmwareHandling.FirmwareHeader.CalcCheckSumBlock(this.pCrc16, block.Content, block.Content.Length);
                    Cnv.short2Byte(this.pCrc16, sendData, 2);

                    int sendLen = sendData.Length;
                    int ret = sendBlock(tsgAddr, boardAddr, sendData, sendLen);
                    // One retry follows after 10 ms. Only the second attempt's result is reported
                    // and counted.
                    if (ret != 0)
                    {
                        Thread.Sleep(10);
                        ret = sendBlock(tsgAddr, boardAddr, sendData, sendLen);
                    }
                    if (ret > 0)
                    {
                        // ret - 1 removes the +1 added by sendBlock and prints the board's ACK
                        // code.
                        main.Resultat("ERR_FLASH_ONADDR {0:X04} {1}", block.Addr, ret - 1);
                        Console.WriteLine("ERR_FLASH_ONADDR {0:X04} {1}", block.Addr, ret - 1);
                    }
                    else if (ret == -1)
                    {
                        main.Resultat("ERR_FLASH_NOANSWER {0:X04} Addr {1:X02} {2:X02}",
                           block.Addr, sendData[0], sendData[1]);
                        Console.WriteLine("ERR_FLASH_NOANSWER {0:X04}", block.Addr);
                    }
                    else
                        main.Resultat("Flash 16 Block {0} OK", iBlock);

                    if (ret != 0)
                        ++numErrors;
                    // More than 10 failed blocks end the loop. A failed block is not sent again
                    // after its retry, and the loop moves on to the next one.
                    if (numErrors > 10)
                        break;
                    iBlock++;
                }
                // Runs after every iteration, including one that only released control, leaving a
                // short gap between requests.
                Thread.Sleep(10);
            }
            main.progress.Value = 0;
            client.showTimeout = 0;
            if (numErrors == 0) // Keine Fehler beim Flashen
                bOk = true;


            return bOk;
        }

        // ------------------------------------------------------------
        private bool sendHeader(byte tsgAddr, byte boardAddr, FirmwareHandling.Firmware firmware)
        {
            // Builds the first packet: the 4-byte address of block 0, the running checksum at
            // offset 2 inside it, the 16-byte board header from offset 4, and block 0's content
            // from offset 20 (4 + SIZE_HEADER). With block size 64, block 0 holds 48 bytes, so
            // sendLen is 16 + 48 + 4 = 68.
            bool bHeaderOk = false;

            FirmwareHandling.Firmware.FirmwareBlock block = firmware.binList[0];
            int sendLen = FirmwareHandling.FirmwareHeader.SIZE_HEADER + block.Content.Length + 4;

            byte[] header = new byte[sendLen];
            byte[] headPart = firmware.getPlatinenHeader();

            Cnv.int2Byte(block.Addr, header, 0);
            Array.Copy(headPart, 0, header, 4, FirmwareHandling.FirmwareHeader.SIZE_HEADER);
            Array.Copy(block.Content, 0, header, 20, block.Content.Length);

            pCrc16 = 0;
            pCrc16 = FirmwareHandling.FirmwareHeader.CalcCheckSumBlock(pCrc16, block.Content, block.Content.Length);
            Cnv.short2Byte(pCrc16, header, 2);// Crc16 CheckSum
            // The whole-image Checksum16 is logged next to the chain's first value. After all
            // blocks, pCrc16 equals Checksum16 when every block has an even length, since both XOR
            // the same 16-bit words.
            main.Resultat("SendHeader crc {0:X04}  pCrc16 {1:X02}", firmware.header.Checksum16,
                pCrc16);
            int ret = sendBlock(tsgAddr, boardAddr, header, sendLen);
            if (ret > 0)
                Console.WriteLine("ERR_FLASHHEADER {0:X04} {1}", block.Addr, ret - 1);
            else if (ret == -1)
                Console.WriteLine("ERR_FLASHHEADER_NOANSWER {0:X04}", block.Addr);
            if (ret == 0)
                bHeaderOk = true;

            return bHeaderOk;
        }
        // ----------------------------------------
        /// <returns>  -      0 wenn die Platine ohne Fehler den Block empfangen hat
        ///            -      (ACK_ERRXXX + 1) entsprechend des Fehlers
        ///            -      -1 wenn die Platine nicht geantwortet hat 
        /// </returns>
        private int sendBlock(byte tsgAddr, byte boardAddr, byte[] data, int sendLen)
        {
            int ret = -1;

            // answer[0] is the status byte, followed by the 2-byte address. A null answer or one
            // shorter than 3 bytes counts as no reply (-1).
            byte[] answer = hostHandler.sendBlock(client, tsgAddr, boardAddr, data, sendLen);
            if (answer != null && answer.Length >= 3)
            {
                ret = answer[0];
            }
            return ret;
        }

        // -------------------------------------------
        private int stopFlash16(byte tsgAddr, byte boardAddr)
        {
            return hostHandler.stopFlash16(client, tsgAddr, boardAddr);
        }
        // ----------------------------------------------
        // Block von der Platine lesen und anzeigen
        // test on Platine
        internal void readBlock(byte tsgAddr, ushort blockNo)
        {
            // Von der Platine lesen

            if (main.firmware == null)
            {
                main.Resultat("Keine Firmware ausgewählt");
                return;
            }
            // blockNo is unsigned, so this single check keeps the index in range.
            if (blockNo >= main.firmware.binList.Count)
            {
                main.Resultat("Blocknummer zu groß");
                return;

            }

            // The block number is passed as the address, with flag 0. The reply buffer has 4 extra
            // bytes ahead of the content.
            FirmwareHandling.Firmware.FirmwareBlock block = main.firmware.binList[blockNo];
            byte[] blockData = new byte[block.Content.Length + 4];

            int ret = readSDBlock(tsgAddr, 0x00, blockNo,
             blockData);
            // Only a positive result is shown and compared. Zero or a negative result ends the
            // method without a message.
            if (ret > 0)
            {
                // The content starts at offset 4, behind the block number.
                Array.Copy(blockData, 4, blockData, 0, block.Content.Length);
                Array.Resize(ref blockData, block.Content.Length);
                // Inhalt vom Block anzeigen 
                main.Resultat(Cnv.DumpMemo(blockData, 0, block.Content.Length));

                // The form compares the shortened buffer, starting at offset 0, with the loaded
                // block content.
                if (!main.CompareBlock(blockNo, blockData, block.Content,
                    blockData.Length))
                {
                    main.Resultat("ungleich");
                    // Source
                    main.Resultat(Cnv.DumpMemo(block.Content, 0, block.Content.Length));
                }
                else
                    main.Resultat("gleich");
            }
        }
        // -----------------------------------------------
        internal void ReadPlatinenHeader(byte tsgAddr, byte boardAddr)
        {
            byte[] answer = hostHandler.ReadPlatinenHeader(client, tsgAddr,
                boardAddr);
            // PlatinenHeaderAuswertung reads up to index 10, so at least 11 bytes are required.
            if (answer != null && answer.Length >= 11)
            {
                String ret = PlatinenHeaderAuswertung(answer);
                // Anzeige der Werte in Erfolge 
                main.Resultat("Platine {0}:\r\n{1}", boardAddr, ret);

                return;
            }
            main.Resultat("Konnte Platinenflash nicht checken");
            return;
        }
        // ---------------------------------------------
        private string PlatinenHeaderAuswertung(byte[] answer)
        {
            // Reply bytes used here: 3–4 are a checksum and 5–6 a version, printed as byte 6, a
            // dot, then byte 5, for the running firmware. Bytes 7–8 and 9–10 are the same pair for
            // the flashed firmware, and the value read into version is printed as its CRC. Bytes
            // 0–2 are not read.
            UInt16 cs = Cnv.byte2Short(answer, 3);
            UInt16 version = Cnv.byte2Short(answer, 7);

            string aktStr = String.Format("{0}.{1}",
                Cnv.hex2str(answer, 6, 1, null),
                Cnv.hex2str(answer, 5, 1, null));
            string progStr = String.Format("{0}.{1}",
                Cnv.hex2str(answer, 10, 1, null),
                Cnv.hex2str(answer, 9, 1, null));

            string txt = String.Format("aktuelle  Firmware: Version {0}   CRC {1:X04}",
                aktStr, cs);
            txt += String.Format("\r\ngeflashte Firmware: Version {0}   CRC {1:X04}",
                progStr, version);

            return txt;
        }

        // -----------------------------------------------------

        internal byte[] ReadNetworkConfig(byte tsgAddr)
        {
            // Fills the form's network fields from the reply and returns the raw bytes. The
            // controls are written directly, without Invoke, so the call belongs on the thread
            // that owns the form.
            byte[] data = hostHandler.ReadNetworkConfig(client, tsgAddr);

            // Layout, 21 bytes: DHCP flag, IP, mask, gateway (4 bytes each), a 2-byte port in a
            // 4-byte slot, then the current IP. No reply or a shorter one is rejected.
            if (data == null || data.Length < 21)
                return null;

            int p = 0;

            // A DHCP byte of zero selects entry 0. Any other value selects entry 1.
            main.cbrDHCP.SelectedIndex = (data[p++] == 0) ? 0 : 1;

            string ip = string.Format("{0}.{1}.{2}.{3}", data[p], data[p + 1], data[p + 2], data[p + 3]);
            main.erIPAddr.Text = ip;
            p += 4;
            ip = string.Format("{0}.{1}.{2}.{3}", data[p], data[p + 1], data[p + 2], data[p + 3]);
            main.erNetMask.Text = ip;
            p += 4;
            ip = string.Format("{0}.{1}.{2}.{3}", data[p], data[p + 1], data[p + 2], data[p + 3]);
            main.erGateway.Text = ip;
            p += 4;
            // The port is read at offset 13. The following p += 4 skips the two bytes after it, so
            // the current IP occupies bytes 17 to 20.
            ushort usPort = Cnv.byte2Short(data, p);
            main.erTcpPort.Text = usPort.ToString();
            p += 4;
            ip = string.Format("{0}.{1}.{2}.{3}", data[p], data[p + 1], data[p + 2], data[p + 3]);
            main.erAktIp.Text = ip;
            p += 4;

             return data;
        }

        // --------------------------------------------------------
        internal int SendNetworkConfig(byte tsgAddr, byte useDhcp,
            IPAddress ipAddr, IPAddress gateway, IPAddress netmask,
            ushort port)
        {
            // Only a reply whose first byte is 0 counts as success. No reply, an empty reply or
            // any other status gives 1.
            byte[] data = hostHandler.SendNetworkConfig(client, tsgAddr, useDhcp,
                ipAddr, gateway, netmask, port);
            if (data != null && data.Length > 0 && data[0] == 0)
                return 0;
            return 1;
        }

        //------------------------------------------------------------
        internal int SendReaderConfigData(byte addr, ConfigData cd)
        {
            return hostHandler.SendReaderConfigData(client, addr, cd);
        }

        //------------------------------------------------------
        internal int AskReaderConfigData(byte addr, out ConfigData cd)
        {
            return hostHandler.AskReaderConfigData(client, addr, out cd);
        }
    }
}
