/*
 * Hosts the main window of a tool that flashes, compares and configures controllers over TCP
 * (through a Controller object) and over UDP (through UdpEndpunkt sockets). Start opens a
 * Controller from the entered IP address and port. The flash, compare, version, header and network
 * buttons then act on that connection, and most of them wrap their requests between GetSteuerung
 * and ReleaseSteuerung unless the ZK3000 box is checked. Loading a BIN file builds a Firmware
 * object whose binList of blocks drives flashing and both comparison loops; these loops share the
 * public breakFlash flag, so a second click on the running button stops them. The UDP tab
 * broadcasts an encrypted configuration request from each local IPv4 address, lists the
 * controllers that answer, and can push a new network configuration or firmware to one of them.
 * Long loops call Application.DoEvents so the UI thread keeps handling clicks while they run.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace ZK2000_Armflash
{
	/// <summary>
	/// Holds at most one connection (tsg8) at a time. Button Tags serve as run flags: null means
	/// idle, and 1 means a started operation or an open connection.
	/// </summary>
	public class Mainform : System.Windows.Forms.Form
	{
		private Tools.ConsoleRedir redir = null;
		/// <summary>
		/// Set by LoadFirmwareFile and null until a valid file has been chosen; every flash and
		/// compare handler checks it before use.
		/// </summary>
		internal FirmwareHandling.Firmware firmware = null;
		/// <summary>
		/// Cancel flag polled by the block loops. The second click on a running button sets it, and
		/// it is reset to false when a loop starts and again after the loop returns.
		/// </summary>
		public bool breakFlash = false;
		private Tools.Logfile log = null;
		/// <summary>
		/// Created by Startfunction and set back to null by StopFunction. pFlashButtons is only
		/// enabled while connected, so the handlers behind that panel can rely on it being open.
		/// </summary>
		private Controller tsg8 = null;
		/// <summary>
		/// Only read on closing, where its ThreadStop is set.
		/// </summary>
		internal Network.UdpEndpunkt udpEp = null;
		private Tools.Local loc = null;
		private Settings props = null;
		/// <summary>
		/// Local IPv4 addresses, collected once at start. The UDP routines use index 0 as the
		/// preferred adapter, and the adapter that got a broadcast answer is moved to the front.
		/// </summary>
		internal System.Collections.Generic.List<System.Net.IPAddress> addresses = new System.Collections.Generic.List<System.Net.IPAddress>();
		/// <summary>
		/// Passed to waitSteuer before each request for control; Controller defines the unit.
		/// </summary>
		internal uint WaitSteuerungTimeout = 1000;

		/// <summary>
		/// Shown as the window title by init.
		/// </summary>
		private static string VERSION = "CPU V3 ConfigTool Version 1.7   15.01.2021";
		/// <summary>
		/// File name resolved against the executable's folder and handed to Tools.Cnv.Proceed from
		/// the Kommunikation menu.
		/// </summary>
		private static string DEFAULT_KOMMLOG = "komm.txt";
		/// <summary>
		/// Protocol log, created afresh with FileMode.Create in the base directory on every start.
		/// </summary>
		private static string PROTOCOL = "protocol.txt";

		/// <summary>
		/// Controllers found by the last UDP configuration broadcast; it is cleared before each new
		/// query.
		/// </summary>
		private UdpControllerList TsgList = new UdpControllerList();

		/// <summary>
		/// InitializeComponent must run first, because init reads and removes the controls it
		/// creates.
		/// </summary>
		public Mainform()
		{
			InitializeComponent();
			init();
		}

		/// <summary>
		/// Wires up settings, localisation, console redirection, the log file and the Blowfish
		/// context, then loads the saved settings and the local addresses. Everything here runs
		/// once per form.
		/// </summary>
		private void init()
		{
			string path = AppDomain.CurrentDomain.BaseDirectory;

			props = Settings.getInstance();
			loc = Tools.Local.getInstance(this, ZK2000_Armflash.Properties.Resources.ResourceManager);
			loc.AddToBlacklist(gbFirmware);
			loc.AddToBlacklist(this);

			// Version in Formulartitel
			this.Text = VERSION;

			// Umleitung der Ausgabe auf die Textbox (im hinetrgrund)
			Tools.ConsoleRedir.redir(cons);

			Tools.Cnv.setHintDisplay(hint, this, lHelp);
			cons.Tag = 0;


			// LogFile
			log = new Tools.Logfile(AppDomain.CurrentDomain.BaseDirectory + PROTOCOL, System.IO.FileMode.Create);
			log.logMemo(memo, true);

			// The shared Blowfish context encrypts and decrypts every UDP configuration telegram,
			// so it has to be initialised before any UDP query or send.
			Tools.Blowfish.Blowfish_Init(Tools.Blowfish.BlowfishCtxMac, System.Text.Encoding.Default.GetBytes("TESTKEY"), 7);
			// Settings are loaded only after the controls exist; CloseProgram writes them back
			// with SaveSettings.
			props.LoadSettings(this);
			// Fills addresses, which the UDP routines index from the start.
			GetLocalIPAddresses();

			// Detaching three tab pages at runtime leaves only the UDP tab visible while every
			// page stays editable in the designer. pFlashUdp is hidden as well.
			tcMain.TabPages.Remove(tpMultiReader);		// im Designer Zielkonflikte vermeiden
			tcMain.TabPages.Remove(tpFlash);		// im Designer Zielkonflikte vermeiden
			tcMain.TabPages.Remove(tpNetwork);		// im Designer Zielkonflikte vermeiden
			pFlashUdp.Visible = false;


		}

		/// <summary>
		///  Verfügbare IP-Adressen des lokalen PC ermitteln
		/// </summary>
		private void GetLocalIPAddresses()
		{
			// Resolves the host name and then its addresses through DNS, so the result depends on
			// name resolution rather than on an adapter enumeration.
			System.Net.IPAddress[] aryLocalAddr = null;
			string strHostName="";
			
			// Refernz: http://msdn.microsoft.com/de-de/library/system.net.dns.gethostbyname.aspx

			// Get the local computer host name.
			strHostName = System.Net.Dns.GetHostName();
			
			// Get the IP addresses associated with the local computer host name.
			aryLocalAddr = System.Net.Dns.GetHostAddresses(strHostName);

			// Show all the IP addresses for this machine and check if IP stack is IP V4
			for(int index=0; index < aryLocalAddr.Length; index++)
			{
				// Only InterNetwork (IPv4) entries are kept, in the order DNS returns them. The
				// UDP routines bind to these addresses and send IPv4 broadcasts.
				if(aryLocalAddr[index].AddressFamily==System.Net.Sockets.AddressFamily.InterNetwork)
				{
					// IP v4 address is fine, lets take it into account
					addresses.Add(aryLocalAddr[index]);
				}
				else
				{
					// We ignore the IP v6 address for now  ->> KISS
				}
			}
		}

		/// <summary>
		/// Toggles the connection. A null Tag means disconnected, so the click connects and sets
		/// Tag to 1; otherwise it disconnects and clears Tag. CloseProgram checks the same Tag to
		/// disconnect on exit.
		/// </summary>
		private void btnStart_Click(object sender, System.EventArgs e)
		{
			if(btnStart.Tag==null)
			{
				// On success the reader-config buttons and the flash panel are enabled, and the
				// address panel is locked so the target cannot change while connected.
				if(Startfunction())
				{
					btnLoadReaderConfig.Enabled = true;
					btnAskReaderConfig.Enabled = true;
					btnStart.Tag = 1;
					btnStart.Text = "Stop";
					EnableTcMainButtons(true);
					status3.Text = "Verbunden";
					pIpAddress.Enabled = false;
					Resultat("Connected");
				}
				else
				{
					// Startfunction changed the caption to an opening text, so it is restored when
					// the open fails.
					btnStart.Text = "Start";
				}
			}
			else
			{
				// The Stop branch undoes everything the connect branch enabled, in the same
				// controls.
				StopFunction();
				btnStart.Tag = null;
				btnStart.Text = "Start";
				status1.Text = "";
				status2.Text = "";
				status3.Text = "";
				EnableTcMainButtons(false);
				pIpAddress.Enabled = true;
				btnLoadReaderConfig.Enabled = false;
				btnAskReaderConfig.Enabled = false;
			}
	
		}

		/// <summary>
		/// Validates the address, builds a Controller and opens it. It returns false when the
		/// address does not parse (focus then moves to the address box) or when OpenTsg8 fails. On
		/// success the address moves to the top of the history list and the status bar shows the
		/// address and port.
		/// </summary>
		private bool Startfunction()
		{
			TCP.TcpParms parms=GetTcpParms(cbIpTsg8.Text, udTCPPort.Value);
			if(parms==null)
			{
				ActiveControl = cbIpTsg8;
				return false;
			}
			tsg8 = new Controller(this, parms, false);
			// The ZK3000 flag is copied here, and cbZK3000_CheckedChanged keeps it in sync
			// afterwards.
			tsg8.IsZk3000Controller = cbZK3000.Checked;
			btnStart.Text = "Öffne...";
			// DoEvents repaints the new caption before OpenTsg8 blocks the UI thread.
			Application.DoEvents();
			bool bOpenOk = tsg8.OpenTsg8();
			if(!bOpenOk)
			{
				status1.Text = "";
				status2.Text = "";
				status3.Text = "";
			}
			else
			{
				AddTcpItem();
				status1.Text = parms.ipAddress;
				status2.Text = parms.portNr.ToString();
			}
			// The sent and received labels are cleared whichever way the open went.
			empfangen.Text = "";
			gesendet.Text = "";
			return bOpenOk;
		}

		/// <summary>
		/// IP-Adresse in Ringliste eintragen
		/// </summary>
		private void AddTcpItem()
		{
			string ipAddr = cbIpTsg8.Text;
			// Removing an equal entry before inserting at index 0 keeps the history free of
			// duplicates, with the latest address first; for example, items [A, B] become [B, A]
			// after connecting to B.
			if (cbIpTsg8.Items.Contains(ipAddr))
			{
				cbIpTsg8.Items.Remove(ipAddr);
			}
			cbIpTsg8.Items.Insert(0, ipAddr);
			cbIpTsg8.Text = ipAddr;
			cbIpTsg8.SelectedIndex = 0;

		}

		/// <summary>
		/// IPAddress.Parse serves only as a validator; the original string, not the parsed value,
		/// goes into TcpParms. The decimal port is truncated to int, and the up-down range keeps it
		/// within 0..65535. On a parse error the message is shown and null is returned.
		/// </summary>
		private TCP.TcpParms GetTcpParms(string ipString, decimal portNumber)
		{
			// IP-Adresse aus GUI holen
			try 
			{
				System.Net.IPAddress dummy = System.Net.IPAddress.Parse(ipString);
			} 
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
				return null;
			}

			TCP.TcpParms parms = new ZK2000_Armflash.TCP.TcpParms(ipString, (int)portNumber);
			return parms;
		}

		/// <summary>
		/// Needs an open tsg8. It is only reached through the Stop branch, where a set btnStart.Tag
		/// marks an open connection.
		/// </summary>
		private void StopFunction()
		{
			tsg8.CloseTsg8();
			tsg8 = null;
			status1.Text = ""; 
			status2.Text = "";
			status3.Text = "";
		}


		/// <summary>
		/// Only the flash panel follows the connection state.
		/// </summary>
		private void EnableTcMainButtons(bool bEnabled)
		{
			pFlashButtons.Enabled = bEnabled;
		}

		private void btnClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void Mainform_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			CloseProgram();
		}

		/// <summary>
		/// Stops the UDP receive thread and gives it a moment to finish. It then disconnects
		/// through a simulated Stop click, so the status texts and buttons are reset exactly as by
		/// hand, restores console output and saves the settings.
		/// </summary>
		private void CloseProgram()
		{
			if(udpEp!=null)
			{
				udpEp.ThreadStop = true;
			}
			// Gives the receive thread 100 ms to see ThreadStop before the rest of the shutdown
			// runs.
			System.Threading.Thread.Sleep(100);
			if(btnStart.Tag!=null)
			{
				btnStart.PerformClick();
			}
			Tools.ConsoleRedir.unredirToOri();
			props.SaveSettings(this);



		}
		private void btnChooseFlash_Click(object sender, System.EventArgs e)
		{
			DialogResult status = open1.ShowDialog();

			if(status==DialogResult.OK)
			{
				// Both the flash tab's and the UDP panel's choose buttons end up here, because
				// both use open1.
				LoadFirmwareFile(open1.FileName);
			}

		}

		/// <summary>
		/// The block size depends on the tunnel box: board firmware uses DEF_PLATINENBLOCKSIZE and
		/// CPU firmware DEF_BLOCKSIZE. The path is written to both file boxes before parsing, so
		/// they show the file even when it is rejected.
		/// </summary>
		private void LoadFirmwareFile(string firmwareFile)
		{
			eFlashFile.Text = firmwareFile;
			eUdpFirmware.Text = firmwareFile;
			int blockSize = FirmwareHandling.Firmware.DEF_BLOCKSIZE;
			bool bPlatine = cbTunnel.Checked;
			if(bPlatine)
			{
				blockSize = FirmwareHandling.Firmware.DEF_PLATINENBLOCKSIZE;
			}
			firmware = FirmwareHandling.Firmware.GetInstance(open1.FileName,blockSize, cbTunnel.Checked);
			// A null result also drops any firmware loaded before, so the flash and compare
			// handlers refuse to run until a valid file is chosen.
			if(firmware==null)
			{
				MessageBox.Show("Ungültiges Firmware-File geladen!");
				return;
			}
			showFirmwareParms();
		}

		/// <summary>
		/// Board firmware has no start address, so roStart stays empty in that branch.
		/// </summary>
		private void showFirmwareParms()
		{
			roStart.Text = "";
			if(firmware.IsPlatinenFirmware)
			{
				showFirmwareParmsPlatine();
			}
			else
			{
				uint size = firmware.getSize();
				// For example "0x0400 (1024)".
				roSize.Text = string.Format("0x{0:X04} ({1})", size, size);
				size = firmware.getChecksum();
				// Checksum and start address are printed as at least four hex digits with no
				// prefix; for example, 4660 becomes 1234.
				roChecksum.Text = string.Format("{0:X04}", size);
				string version = firmware.getVersion();
				roVersion.Text = string.Format("{0}", version);
				size = firmware.getStartAddr();
				roStart.Text = string.Format("{0:X04}", size);
			}
		}

		private void showFirmwareParmsPlatine()
		{
			uint size = firmware.getSize();
			roSize.Text = string.Format("0x{0:X04} ({1})", size, size);

			size = firmware.GetCheckSumPlatine();
			roChecksum.Text = string.Format("{0:X04}", size);
			string version = firmware.GetVersionPlatine();
			roVersion.Text = string.Format("{0}", version);
		}

		/// <summary>
		/// Formats only when arguments are passed, so a lone string containing braces, such as a
		/// hex dump, is appended literally without a FormatException. Calls from other threads are
		/// marshalled to the UI thread with Invoke. Each message ends with CRLF.
		/// </summary>
		public void  Resultat(string format, params object[] parms)
		{
			string s = null;
			if(parms!=null && parms.Length>0)
			{
				s = string.Format(format, parms);
			}
			else			
			{
				s = format;
			}

			if (memo.InvokeRequired)
			{
				memo.Invoke(new Action(delegate() { memo.AppendText(s + "\r\n"); }));
			}
			else
			{
				memo.AppendText(s + "\r\n");
			}


		}

		/// <summary>
		/// For a ZK3000 no control is requested and bOk stays false, so nothing is released
		/// afterwards; otherwise control is released only if it was granted.
		/// </summary>
		private void btnVersion_Click(object sender, System.EventArgs e)
		{
			byte addr = GetAddr();

			bool bOk = false;
			if(IsZK3000())
			{ // bei ZK3000 nicht auf Steuerung warten
				bOk = false;
			}
			else
			{
				bOk = GetSteuerung(addr);
			}
			GetVersion(addr);
			GetPlatinenVersion(addr);
			if(bOk)
			{  
				ReleaseSteuerung(addr);
			}
		}

		private void GetVersion(byte addr)
		{
			string [] ver = tsg8.GetFirmwareVersion(addr);
			foreach(string s in ver)
			{

				// Null or empty entries in the returned version array are skipped.
				if(s!=null && s.Length>0)
				{
					Resultat(s);
				}
			}
		}

		private void GetPlatinenVersion(byte addr)
		{
			string []  versions = tsg8.GetPlatinenFirmwareVersion(addr);
			foreach(string v in versions)
			{
				if(v!=null && v.Length>0)
				{
					Resultat(v);
				}
			}
 
		}
		

		/// <summary>
		/// udAddr is limited to 1..255, so the cast to byte never truncates.
		/// </summary>
		private byte GetAddr()
		{
			return (byte)udAddr.Value;
		}

		private void kommunikationToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			Console.WriteLine(System.IO.Path.GetDirectoryName(Application.ExecutablePath));
			Tools.Cnv.Proceed(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Application.ExecutablePath), DEFAULT_KOMMLOG));
		}

		/// <summary>
		/// Runs the current protocol file through Tools.Cnv.process and logs any non-null result.
		/// </summary>
		private void logfileToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			string fullpath = System.IO.Path.Combine(log.getLogDir(), log.Name);
			string s = Tools.Cnv.process(fullpath);
			if(s!=null)
			{
				Resultat(s);
			}
			
		}

		/// <summary>
		/// A second click while running (Tag set) raises breakFlash and releases control. This
		/// works because startFlash pumps events between blocks, so this handler is entered again
		/// during the flash. The duration is a TickCount difference shown as m:ss.mmm; for example,
		/// 83456 ms gives 1:23.456.
		/// </summary>
		private void btnFlash_Click(object sender, System.EventArgs e)
		{
			byte addr = GetAddr();


			if(btnFlash.Tag == null)
			{
				if(firmware==null)
				{
					MessageBox.Show("Keine Firmware ausgewählt");
					return;
				}
				// Button2 (No) is the default, so pressing Enter does not start a flash.
				DialogResult result = MessageBox.Show("Wirklich Firmware laden?","MSG_FLASH_TITLE",MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
				if(result!=DialogResult.Yes)
				{
					return;
				}


				btnFlash.Text="Stop...";
				btnFlash.Tag = 1;
				int vorher = Environment.TickCount;
				startFlash(addr);
				btnFlash.Text="Flash";
				btnFlash.Tag = null;
				// Reset after the run so the next operation does not start already cancelled.
				breakFlash = false;
				int delta = Environment.TickCount - vorher;
				string txt = string.Format("Dauer: {0}:{1:d02}.{2:d03}", delta / 60000, (delta%60000) / 1000, delta%1000);
				Resultat(txt);
			}
			else
			{
				breakFlash = true;
				ReleaseSteuerung(addr);
			}
			// Mauszeiger Dauerzustand
			System.Threading.Thread.Sleep(4000);
		}

		/// <summary>
		/// eine Firmware für TSG 1.0 über UDP laden
		/// </summary>
		private void flashUdp()
		{ 
			// Parses the target address and port from the UDP panel and returns silently when
			// either is invalid. It then binds an endpoint to the first local address and the
			// listen port, sends the whole firmware and closes the socket.
			ushort iPort=0;
			System.Net.IPAddress remIp=null;
			// Remoteadresse bestimmen
			if(!System.Net.IPAddress.TryParse(eUdpIpAddr.Text, out remIp))
			{
				return;
			}

			// Remoteport bestimmen
			if(!ushort.TryParse(eUdpPort.Text, out iPort))
			{
				return;
			}

			// Remote-EndPunkt
			System.Net.IPEndPoint remoteEP = new System.Net.IPEndPoint(remIp, iPort);
			// Lokaler UDP-Listenport
			ushort listenPort=(ushort)udListenPort.Value;
			// Lokale Adresse nehmen wir mal einfach die erste
			// Erzeugen und Routing eintragen
			Network.UdpEndpunkt udp = new Network.UdpEndpunkt(addresses[0], listenPort);
			
			// Port öffnen, Thread starten
			udp.Open();
			
			// The socket is closed after UdpSendFirmware returns, whatever its result.
			UdpSendFirmware(udp, remoteEP);
		
			udp.Close();
		}

		/// <summary>
		/// Eine Firmware für TSG 1.0 über UDP laden
		/// </summary>
		/// <param name="udpHost"></param>
		/// <param name="ep"></param>
		/// <returns></returns>
		private int UdpSendFirmware(Network.UdpEndpunkt udpHost, System.Net.IPEndPoint ep)
		{
			// Sends FirmwareBuffer in 512-byte slices, one telegram each, then a closing telegram
			// with an end marker. For a 1300-byte buffer the slices start at 0, 512 and 1024, hold
			// 512, 512 and 276 bytes, and pos ends at 1536.
			int fwLen =  firmware.FirmwareBuffer.Length;
			int pos = 0;		// Position im Firmwarespeicher
			int len = 0;

			// Progress here counts bytes, not blocks.
			progress.Maximum = fwLen;
			for(pos=0; pos < fwLen; pos+=512)
			{
				progress.Value = pos;
				// UDP-Telegramme senden und Flash-Ende erkennen
				if(breakFlash)
				{
					// A cancel returns -1 before the end telegram is sent.
					Resultat(loc.loadStr("M_USERBREAK"));
					progress.Value = 0;
					return -1;
				}
				
				len = 0;
				int sendFirmwareLength = Math.Min(512, fwLen - pos);
				len = sendFirmwareTele(udpHost, ep, firmware.FirmwareBuffer, pos, sendFirmwareLength);

				// sendFirmwareTele returns -1 only when serialisation fails. A timeout returns 0,
				// and the loop goes on with the next slice.
				if(len==-1)
				{
					break;
				}
				System.Threading.Thread.Sleep(10);		// Delay, sonst kommt es vor, dass der TSG hängen bleibt
			}

			progress.Value = 0;
			// 128 Byte + 4 Byte Endeblockkz.
			byte[] data = new byte[32];
			// The marker is the END_OF_FILE_ prefix plus the first eight characters of the
			// version, so the version string must be at least eight characters long.
			string test = firmware.getVersion().Substring(0,8);
			string endeKz = "END_OF_FILE_" + test; //  "END_OF_FILE_DMCPU1.0";
			data = System.Text.Encoding.Default.GetBytes(endeKz);
			// pos is passed on so the end telegram carries the block number after the last data
			// block; with data blocks 0..2, pos is 1536 and the end block is 3.
			len = SendFirmwareEnde(udpHost, ep, data, pos);

			// Returns 0 even when some slices got no answer.
			return 0;
		}

		private int SendFirmwareEnde(Network.UdpEndpunkt udp, System.Net.IPEndPoint ep, byte [] data, int pos)
		{
			// Builds a 4-byte header of pos/512 with bit 15 set (for pos 1536, 3 | 0x8000 =
			// 0x8003), followed by the marker bytes. It wraps them in a firmware MacTele and waits
			// about 500 ms for a reply. Returns the reply length, 0 on timeout, or -1 when
			// serialisation fails.
			int ret=-1;
			   // Überheader zur Erkennung in der Firmware
				byte [] flashBuf = new byte[data.Length + 4];
				uint adr = (uint)(pos/512);
				adr |= (1<<15);			// Bit15 setzen = Flash 
				Tools.Cnv.int2Byte(adr, flashBuf, 0);
				Array.Copy(data, 0, flashBuf, 4, data.Length);

				Network.MacTele tele = Network.MacTele.GetInstance(Network.MacTele.TELE_ART_BANK0_FW, flashBuf, 0, flashBuf.Length);
				tele.TeleVersion = Network.MacTele.TELE_VERSION_FIRMWARE;
				byte [] sendData = Network.MacTele.Serialize(tele);
				if(sendData!=null)
				{
					udp.SendEndpoint = ep;
					Array.Copy(sendData, udp.SendBuffer, sendData.Length);
					udp.SendLen = sendData.Length;
					long vorher = Environment.TickCount;
					// Polls ReceiveLen every millisecond and pumps UI events until a reply arrives
					// or 500 ms pass.
					while(true)
					{
						if(udp.ReceiveLen>0)
						{
							break;
						}
						System.Threading.Thread.Sleep(1);
						Application.DoEvents();
						long delta = Environment.TickCount;
						// Timeout
						if( (delta-vorher) > 500)
						{
							break;
						}
					}
					ret = udp.ReceiveLen;
					if(udp.ReceiveLen>0)
					{
						flashBuf = new byte[udp.ReceiveLen];
						Array.Copy(udp.ReceiveBuffer, flashBuf, udp.ReceiveLen);
						// Tele-Interpretation
						Network.MacTele answerTele = Network.MacTele.Deserialize(flashBuf, 0, udp.ReceiveLen);
						if (answerTele != null)
						{
							Resultat(answerTele.GetFirmwareAnswer());
						}
						// Clearing ReceiveLen is needed, because the next wait loop would
						// otherwise break at once on this old reply.
						udp.ReceiveLen = 0;		// Flag löschen
					}
				}
				return ret;
		}

		/// <summary>
		/// Senden eines BIN-Files über UDP an der CPU-TSG
		/// </summary>
		/// <param name="udp"></param>
		/// <param name="ep"></param>
		/// <param name="fw"></param>
		/// <param name="pos"></param>
		/// <param name="fwLen"></param>
		/// <returns></returns>
		private int sendFirmwareTele(Network.UdpEndpunkt udp, System.Net.IPEndPoint ep, byte [] fw, int pos, int fwLen)
		{
			// Frames one slice in a 516-byte buffer: a 4-byte block number (pos/512) followed by
			// the data. A short last slice leaves a zero tail; for example, 276 bytes at pos 1024
			// give block 2 and 236 zero bytes. Returns the reply length, 0 on timeout, or -1.
			int ret=-1;
			// Überheader zur Erkennung in der Firmware


			byte [] flashBuf = new byte[516];
			uint blockNummer = (uint) pos/512;
			Tools.Cnv.int2Byte(blockNummer, flashBuf, 0); 
			Array.Copy(fw, pos, flashBuf, 4, fwLen);
			// Tele-Interpretation
			Resultat("SendFW: Block {0} len {1}", blockNummer, fwLen);

			Network.MacTele tele = Network.MacTele.GetInstance(Network.MacTele.TELE_ART_BANK0_FW, flashBuf, 0, flashBuf.Length);
			tele.TeleVersion = Network.MacTele.TELE_VERSION_FIRMWARE;
			byte[] sendData = Network.MacTele.Serialize(tele);

			
			if(sendData!=null)
			{
				udp.SendEndpoint = ep;
				Array.Copy(sendData, udp.SendBuffer, sendData.Length);
				udp.SendLen = sendData.Length;
				long vorher = Environment.TickCount;
				// Same wait as in SendFirmwareEnde, but polling every 10 ms, again up to about 500
				// ms.
				while(true)
				{
					if(udp.ReceiveLen>0)
					{
						break;
					}
					System.Threading.Thread.Sleep(10);
					Application.DoEvents();
					long delta = Environment.TickCount;
					// Timeout
					if( (delta-vorher) > 500)
					{
						break;
					}
				}
				ret = udp.ReceiveLen;
				if(udp.ReceiveLen>0)
				{ // Netterg endefangen
					flashBuf = new byte[udp.ReceiveLen];
					Array.Copy(udp.ReceiveBuffer, flashBuf, udp.ReceiveLen);
					// Tele-Interpretation
						Network.MacTele answer = Network.MacTele.Deserialize(flashBuf, 0, udp.ReceiveLen);
						if (answer != null)
						{
							Resultat(answer.GetFirmwareAnswer());
 
						}
					udp.ReceiveLen = 0;		// Flag löschen
				}
			}
			return ret;
		}

		private bool startFlash(byte tsgAddr)
		{
			// Flashes the loaded firmware. Board firmware goes to the board chosen in cbPlatine
			// through FlashPlatinenFirmware. CPU firmware is sent block by block from binList,
			// each block numbered by its address divided by BlockSize, and then closed with an end
			// command. Returns true only when no CPU block failed, or whatever
			// FlashPlatinenFirmware reports.
			bool bOk = false;
			int iReadError = 0;

			bool bSteuer = false;
			int currentMs=0;
			byte platine;

			// Platinen-Firmware
			if(firmware.IsPlatinenFirmware)
			{ // Platine

				// The combo index 0..3 is used directly as the board number.
				platine = (byte)cbPlatine.SelectedIndex;
				bOk = tsg8.FlashPlatinenFirmware(tsgAddr, firmware, platine); 
			}
			else 
			{ // CPU-Firmware

				breakFlash = false;
				uint blockNummer = 0;
				progress.Maximum = firmware.binList.Count;
				int block = 0;
				while(block < firmware.binList.Count)
				{
		
					// Control is requested on the first pass and again after each timed release,
					// so it is held in phases of at most about 8.5 s. For a ZK3000 no request is
					// sent, but bSteuer still tracks the phase.
					if(!bSteuer)
					{
						if(!IsZK3000())
						{
							GetSteuerung(tsgAddr);
						}
						bSteuer = true;
						currentMs = Environment.TickCount;
					}
					if(bSteuer)
					{
						if(!IsZK3000())
						{ // Steuererleiste loslassen, bevor Timeout über die Aktion zu lang
							// wird
							int ticks = Environment.TickCount;
							// The uint cast keeps the difference right when TickCount wraps: ticks
							// -2147483000 minus currentMs 2147483000 gives 1296 ms.
							if( (uint)(ticks-currentMs) > 8500)
							{
								ReleaseSteuerung(tsgAddr);
								bSteuer = false;
							}
						}
					}
					// On a pass where control was just released nothing is sent and block is not
					// advanced; the next pass requests control again.
					if(bSteuer)
					{ // Steuerung angefordert

						progress.Value = block;
						// currFlashPosition is 1-based.
						firmware.currFlashPosition = block + 1;
						if(breakFlash)
						{
							// A cancel returns at once without the end command; btnFlash_Click
							// releases control in that case.
							iReadError = 1;
							Resultat(loc.loadStr("M_USERBREAK"));
							progress.Value = 0;
							return false;
						}

						FirmwareHandling.Firmware.FirmwareBlock fb = firmware.binList[block];
						// Null blocks are gaps in the file and are skipped.
						if(fb==null || fb.Content==null)
						{ //kein valider Block
							block++;
							continue;
						}

						firmware.currFlashAddr = fb.Addr;
						byte [] flashData = new byte[fb.Content.Length];

						// For example, address 0x400 with a BlockSize of 128 gives block 8.
						blockNummer = (uint)((ulong)fb.Addr/(ulong)firmware.BlockSize);
						// Content in Flashdatenbereich kopieren
						System.Array.Copy(fb.Content, 0, flashData,0,fb.Content.Length);
						const byte normal = 0x00;
						// A 0 result counts as success, -1 as no answer, and a positive value as
						// an error code reported as value-1. One retry is made before the result
						// is judged.
						int result = sendBlock(tsgAddr, normal, blockNummer, flashData);
						if(result!=0)
						{ // Fehler beim Flash o. Abbruch
							result = sendBlock(tsgAddr, normal, blockNummer, flashData);

						}
						if(result>0)
						{ // Fehler beim Flashen
							Resultat("Error Flasch {0:X02} {1}", blockNummer, result-1);
							Console.WriteLine("Error Flasch {0:X02} {1}", blockNummer, result-1);
						}
						else if(result==-1)
						{
							Resultat("Error Flasch {0:X02} keine Antwort", blockNummer);
							Console.WriteLine("Error Flasch {0:X02} keine Antwort", blockNummer);
						}
						else if(result==0 && (block) % 4 == 0)
						{ // 4 Blöcke pro 512 Byte Sektor
							// nach jedem 4. Block einen Abschluß
							Resultat("Flash CPU Sektor {0} OK", block/4);
						}
						// A block that still fails after the retry counts as one error; more than
						// ten errors stop the loop, but the end command is still sent and the
						// result is false.
						if(result!=0)
						{
							iReadError ++;
						}
						if(iReadError > 10)
						{
							break;
						}
						block++;
					} // Steuerung angefordert

					// DoEvents lets a Stop click reach btnFlash_Click between blocks.
					Application.DoEvents();

				} // alle BIN0-Dezeichen mit 128 Byte-Blöcken



				// Loader-Stop senden
				const byte end = 0x01;
				// Flag 1 marks the end command; it carries the last block number sent and no data.
				int res = sendBlock(tsgAddr, end, blockNummer, null);
				Resultat("Abschluss: {0} ", res);

				if(iReadError==0)
				{
					bOk = true;
				}
				Resultat("Flash-Datei geladen");

				progress.Value = 0;
			} 


			// Releases control still held from the last phase. The board branch never sets
			// bSteuer, so nothing is released there.
			if(bSteuer && !IsZK3000())
			{
				ReleaseSteuerung(tsgAddr);
			}
			return bOk;
		}

		private bool startFlash0(byte tsgAddr)
		{
			// Sends only the first non-null CPU block and then the end command. The data array is
			// newly allocated and never filled, so the controller receives zeros at that block
			// number. Board firmware returns false, and every other path returns true.
			if(firmware.IsPlatinenFirmware)
			{ // Platine
				return false;
			}

			breakFlash = false;
			uint blockNummer = 0;
			for(int block=0; block < firmware.binList.Count; block++)
			{
				System.Windows.Forms.Application.DoEvents();
				System.Threading.Thread.Sleep(10);

				firmware.currFlashPosition = block + 1;
				if(breakFlash)
				{
					Resultat(loc.loadStr("M_USERBREAK"));
					return false;
				}

				FirmwareHandling.Firmware.FirmwareBlock fb = firmware.binList[block];
				if(fb==null || fb.Content==null)
				{ //kein valider Block
					continue;
				}

				firmware.currFlashAddr = fb.Addr;
				byte [] flashData = new byte[fb.Content.Length];	// Block mit Nullen

				// Same block numbering as in startFlash: address divided by BlockSize.
				blockNummer = (uint)((ulong)fb.Addr/(ulong)firmware.BlockSize);
				const byte normal = 0x00;
				int result = sendBlock(tsgAddr, normal, blockNummer, flashData);
				if(result!=0)
				{ // Fehler beim Flash o. Abbruch
					result = sendBlock(tsgAddr, normal, blockNummer, flashData);

				}
				if(result>0)
				{ // Fehler beim Flashen
					Resultat("Error Flasch {0:X02} {1}", blockNummer, result-1);
					Console.WriteLine("Error Flasch {0:X02} {1}", blockNummer, result-1);
				}
				else if(result==-1)
				{
					Resultat("Error Flasch {0:X02} keine Antwort", blockNummer);
					Console.WriteLine("Error Flasch {0:X02} keine Antwort", blockNummer);
				}
				else if(result==0 && (block) % 4 == 0)
				{ // 4 Blöcke pro 512 Byte Sektor
					Resultat("Flash CPU Sektor {0} OK", block/4);
				}
				// nur den ersten gültigen Block schreiben
				break;
			} // alle BIN0-Dezeichen mit 128 Byte-Blöcken



			// Loader-Stop senden
			const byte end = 0x01;
			// The end command follows even after a cancel-free single block, closing the loader
			// session.
			int res = sendBlock(tsgAddr, end, blockNummer, null);
			Resultat("Abschluss: {0} ", res);

			return true;
		}

		/// <summary>
		/// Forwards to the open Controller, as readSDBlock and ReadMemoProg do; tsg8 must not be
		/// null.
		/// </summary>
		internal int sendBlock(byte tsgAddr, byte flag, uint adr, byte [] flashData)
		{
			return tsg8.SendProgData(tsgAddr, flag, adr, flashData);
		}
		/// <summary>
		/// Waits with waitSteuer, then requests control for ADR_MASTER and returns whether it was
		/// granted. The passed address is replaced before use.
		/// </summary>
		private bool GetSteuerung(byte addr)
		{
			tsg8.waitSteuer(WaitSteuerungTimeout);
			addr = TCP.HostProtocol.ADR_MASTER;
			return tsg8.getSteuer(addr);
		}
		/// <summary>
		/// Releases control for ADR_MASTER; the passed address is replaced before use, as in
		/// GetSteuerung.
		/// </summary>
		private void ReleaseSteuerung(byte addr)
		{
			addr = TCP.HostProtocol.ADR_MASTER;
			tsg8.releaseSteuer(addr);
		}

		private void memo_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			memo.Clear();
		}

		/// <summary>
		/// With the tunnel box checked, reads the header of the board chosen in cbPlatine;
		/// otherwise the CPU header is decoded by FirmwareHeader and logged. Control is released
		/// only if it was granted.
		/// </summary>
		private void btnReadHeader_Click(object sender, System.EventArgs e)
		{
			byte addr = GetAddr();
			bool bOk = false;
			if(IsZK3000())
			{ // bei ZK3000 nicht auf CPU warten
				bOk = false;
			}
			else
			{
				bOk = GetSteuerung(addr);
			}

			if(cbTunnel.Checked)
			{ // bei Türplatine, Relaisplatine CRC zurückliefern lassen
				byte idx = (byte)cbPlatine.SelectedIndex;
				tsg8.ReadPlatinenHeader(addr, idx);
			}
			else					
			{
				ReadHeader(addr);
			}

			if(bOk)
			{
				ReleaseSteuerung(addr);
			}
		}

		private void ReadHeader(byte addr)
		{
			/*
			*		addr = TSG-Adresse    
			*  liest den Headerbereich der geflashten CPU-Platine mit Addr
			*/
			byte[] headerData = tsg8.ReadHeader(addr);
			string headerTxt = FirmwareHandling.FirmwareHeader.headerData2string(headerData);

			Resultat(headerTxt);

		}

		/// <summary>
		/// Uses the same Tag toggle as the flash button. The first click runs ReadCpuFirmware; a
		/// second click during the run sets breakFlash and releases control. Result 0 means
		/// identical, -2 cancelled and a positive value differing blocks; -1 (board firmware)
		/// prints nothing.
		/// </summary>
		private void btnVglMemo_Click(object sender, System.EventArgs e)
		{
			byte addr = GetAddr();
			Button b = (Button)sender;

			int result = 0;

			if(b.Tag==null)
			{
				if(firmware==null)
				{
					MessageBox.Show(loc.loadStr("M_NO_FIRMWARE"));
					return;
				}
				b.Text = "Stop...";
				b.Tag = 1;
				result = ReadCpuFirmware(addr);
				if(result==0)
				{
					Resultat(loc.loadStr("M_IDENTITY_MEMORY"));
				}
				else if(result==-2)
				{
					Resultat(loc.loadStr("M_USERBREAK"));
				}
				else if(result>0)
				{
					Resultat(loc.loadStr("M_NOIDENTITY_MEMORY"));
				}
				// The caption is reset from localisation, not to the designer text.
				b.Text = loc.loadStr("M_COMPARE_MEMORY");
				b.Tag = null;
				breakFlash = false;
			}
			else
			{
				breakFlash = true;
				ReleaseSteuerung(addr);
			}
		}

		/// <summary>
		/// Reads each CPU block back into a buffer pre-filled with the file's content and compares
		/// the two. Returns -1 for board firmware, -2 on cancel, and otherwise the number of
		/// mismatching blocks. Blocks that could not be read are logged but not counted.
		/// </summary>
		private int ReadCpuFirmware(byte tsgAddr)
		{
			int iReadError = 0;
			bool bSteuer=false;
			int currentMs=0;
			if(firmware.IsPlatinenFirmware)
			{ // Platinne
				return -1;
			}
			else 
			{ // CPU
				breakFlash = false;
				uint blockNummer=0;
				progress.Maximum = firmware.binList.Count;
				int block = 0;
				while(block < firmware.binList.Count)
				{
					// Steuerung unterbrechen, wenn Timeout erreicht wird
					if(!bSteuer)
					{
						if(!IsZK3000())
						{
							GetSteuerung(tsgAddr);
						}
						bSteuer = true;
						currentMs = Environment.TickCount;
					}
					if(bSteuer)
					{
						if(!IsZK3000())
						{ // Steuerleiste bei TSG lösen, Timeout
							// des Tsg sind 10000 ms
							int ticks = Environment.TickCount;
							if( (uint)(ticks-currentMs) > 8500)
							{
								ReleaseSteuerung(tsgAddr);
								bSteuer = false;
							}
						}
					}
					if(bSteuer)
					{
						progress.Value = block;
						Application.DoEvents();
						firmware.currFlashPosition = block + 1;
						if(breakFlash)
						{
							iReadError = -2;
							System.Console.WriteLine("ReadCpuFirmware Abbruch");
							break;
						}

						FirmwareHandling.Firmware.FirmwareBlock fb = firmware.binList[block];
						if(fb==null || fb.Content==null)
						{ //kein valider Block
							block++;
							continue;
						}
						firmware.currFlashAddr = fb.Addr;
						byte [] ramBlock = new byte[fb.Content.Length];

						blockNummer = (uint)((ulong)fb.Addr/(ulong)firmware.BlockSize);
						// Content in Flashdatenbereich kopieren
						Array.Copy(fb.Content, 0, ramBlock,0,fb.Content.Length);
						// Flag 1 is passed for the read, while flashing sends data blocks with
						// flag 0.
						const byte normal = 0x01;
						int result = ReadMemoProg(tsgAddr, normal, blockNummer, ramBlock);
						if(result!=0)
						{ // Fehler beim Flash o. Abbruch
							result = ReadMemoProg(tsgAddr, normal, blockNummer, ramBlock);
						}
						if(result==0)
						{
							if(Tools.Cnv.ArrayCompare(fb.Content, ramBlock, fb.Content.Length))
							{
								if(block % 4 == 0)
								{ // 4 Blöcke pro 512 Byte Sektor
									// nach jedem 4. Block einen Abschluß
									Resultat("Vergleich Sektor {0} OK", blockNummer/4);
								}

							}
							else
							{
								iReadError ++;
								// Sector and block within the sector come from the block number:
								// block 9 is sector 2, block 1.
								Resultat("Read Sektor {0} Block {1} ungleich", blockNummer/4, (blockNummer)%4);
							}
						}
						else
						{
							Resultat("Sektor {0} Block {1} nicht gelesen", blockNummer/4, (blockNummer)%4);
						}
						block++;
					} // bSteuer
				} // alle BIN0-Dezeichen mit 128 Byte-Blöcken

				// Releases control still held from the last phase; a ZK3000 never took it.
				if(bSteuer && !IsZK3000())
				{
					ReleaseSteuerung(tsgAddr);
				}
			} 
			progress.Value = 0;
			return iReadError;
		}

		/// <summary>
		/// Compares the file with the copy on the controller's SD card, block by block. Unlike the
		/// other loops it uses the list index as the block number and requests control even for a
		/// ZK3000. The first differing block dumps both contents and stops the loop. Returns -1 for
		/// board firmware, -2 on cancel, and otherwise 0 or 1.
		/// </summary>
		private int CompareWithSDFirmware(byte tsgAddr)
		{
			int iDifferentBlocks = 0;
			int iReadError = 0;
			bool bSteuer=false;
			int currentMs=0;
			if(firmware.IsPlatinenFirmware)
			{ // Platinne
				return -1;
			}
			else 
			{ // CPU
				breakFlash = false;
				uint blockNummer=0;
				progress.Maximum = firmware.binList.Count;
				int block = 0;
				while(block < firmware.binList.Count)
				{
					// Steuerung unterbrechen, wenn Timeout erreicht wird
					if(!bSteuer)
					{
						GetSteuerung(tsgAddr);
						bSteuer = true;
						currentMs = Environment.TickCount;
					}
					if(bSteuer)
					{ // Steuerleiste bei TSG lösen, Timeout
						// des Tsg sind 10000 ms
						int ticks = Environment.TickCount;
						if( (uint)(ticks-currentMs) > 8500)
						{
							ReleaseSteuerung(tsgAddr);
							bSteuer = false;
						}
					}
					if(bSteuer)
					{
						progress.Value = block;
						Application.DoEvents();
						firmware.currFlashPosition = block + 1;
						if(breakFlash)
						{
							iReadError = -2;
							break;
						}

						FirmwareHandling.Firmware.FirmwareBlock fb = firmware.binList[block];
						if(fb==null || fb.Content==null)
						{ //kein valider Block
							block++;
							continue;
						}
						firmware.currFlashAddr = fb.Addr;
						// The four extra bytes hold the block number the controller puts in front
						// of the content.
						byte [] flashData = new byte[fb.Content.Length + 4];	// mit Sicherheitsabstand
						blockNummer = (uint)block;
						const byte normal = 00;
						int result = readSDBlock(tsgAddr, normal, blockNummer, flashData);
						// readSDBlock returns a positive length on success, so zero or less is the
						// failure that triggers the one retry.
						if(result<=0)
						{ // Fehler beim Lesen o. Abbruch
							result = readSDBlock(tsgAddr, normal, blockNummer, flashData);
						}
						if(result>0)
						{ // erfolgreich gelesen
							uint rxBlockNummer = Tools.Cnv.byte2Int(flashData, 0);		// die 4 Bytes der Blocknr. sind über den Inhalt gelegt
							// Dropping the 4-byte prefix leaves exactly the content length for the
							// comparison.
							byte [] sdBlock = new byte[flashData.Length - 4];
							Array.Copy(flashData, 4, sdBlock, 0, sdBlock.Length);
							// A mismatched block number in the reply is only logged; the
							// comparison still runs.
							if(rxBlockNummer!=blockNummer)
							{
								Resultat("gelesen {0} != soll {1}  len {2}", rxBlockNummer, blockNummer, result);
							}

							bool blocksIdentity = CompareBlock(blockNummer, fb.Content, sdBlock, fb.Content.Length);

							if(!blocksIdentity)
							{
								iReadError ++;		// eintragen, falls Blöcke differieren
								Resultat("Block {0} ungleich", blockNummer);
								System.Threading.Thread.Sleep(100);

								iDifferentBlocks ++;
								Resultat("Ist {0}", blockNummer);
								Resultat(Tools.Cnv.DumpMemo(sdBlock, 0, sdBlock.Length));
								Resultat("Soll");
								Resultat(Tools.Cnv.DumpMemo(fb.Content, 0, fb.Content.Length));
								Resultat("");
								// Setting breakFlash together with break ends the run after the
								// first difference; btnVglSDCard_Click clears the flag again.
								breakFlash = true;
								break;
							}
						}
						else
						{
							Resultat("Sektor {0} Block {1} nicht gelesen", blockNummer/4, (blockNummer)%4);
						}

						// nach jedem 4. Block einen Abschluß
						if(blockNummer%4==3)
						{
							// Blocks 3, 7, 11 and so on close a sector, which is reported OK only
							// if none of its blocks differed; block 7, for example, reports sector
							// 1. The counter then restarts for the next sector.
							Application.DoEvents();
							if(iDifferentBlocks==0)
							{
								Resultat("Sektor {0} OK", blockNummer/4);
							}
							iDifferentBlocks = 0; 
						}
						block++;
					} // bSteuer

				} // for 128 Byte-Blöcken

				// Control is released after a cancel or a difference as well, because both leave
				// the loop with break.
				if(bSteuer)
				{
					ReleaseSteuerung(tsgAddr);
				}
			}
			progress.Value = 0;
			return iReadError;
		}

		/// <summary>
		/// Compares the first Length bytes and on a mismatch logs the sector, the block in the
		/// sector and the raw number; block 6 appears as sector 1 block 2 (B6).
		/// </summary>
		internal bool CompareBlock(uint blockNo, byte[] Content, byte[] flashData, int Length)
		{
			bool bOk = false;
			if(Tools.Cnv.ArrayCompare(Content, flashData, Length))
			{
				bOk = true;
			}
			else
			{
				Resultat("Read Sektor {0} Block {1} ungleich  (B{2})", blockNo/4, (blockNo)%4, blockNo);
			}
			return bOk;
		}

		internal int readSDBlock(byte tsgAddr, byte flag, uint adr, byte[] flashData)
		{
			return tsg8.readSDBlock(tsgAddr, flag, adr, flashData);
		}

		internal int ReadMemoProg(byte tsgAddr, byte flag, uint adr, byte[] flashData)
		{
			return tsg8.ReadMemoProg(tsgAddr, flag, adr, flashData);
		}


		/// <summary>
		/// A second click only sets breakFlash. Control is not released here, because
		/// CompareWithSDFirmware releases it itself after leaving its loop.
		/// </summary>
		private void btnVglSDCard_Click(object sender, System.EventArgs e)
		{
			byte addr = GetAddr();
			Button b = (Button)sender;

			int result = 0;

			if(b.Tag==null)
			{
				if(firmware==null)
				{
					MessageBox.Show("Keine Firmware ausgewählt");
					return;
				}
				b.Text = "Stop...";
				b.Tag = 1;
				result = CompareWithSDFirmware(addr);
				if(result==0)
				{
					Resultat(loc.loadStr("M_IDENTITY_SDCARD"));
				}
				else if(result==-2)
				{
					Resultat(loc.loadStr("M_USERBREAK"));
				}
				else if(result>0)
				{
					Resultat(loc.loadStr("M_NOIDENTITY_SDCARD"));
				}
				b.Text = loc.loadStr("M_COMPARE_SDCARD");
				b.Tag = null;
				breakFlash = false;
			}
			else
			{
				breakFlash = true;
			}
		}

		private void btnReadBlock_Click(object sender, System.EventArgs e)
		{
			byte addr = GetAddr();
			ushort no = (ushort)udBlockNo.Value;
			// The block number comes from udBlockNo (0..65535); readBlock produces any output
			// itself.
			tsg8.readBlock(addr,no);
		}

		private void cons_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			cons.Clear();
		}

		/// <summary>
		/// Checks the address, port and loaded firmware and asks for confirmation before calling
		/// flashUdp, so flashUdp's silent returns are not hit from here. A second click sets
		/// breakFlash and restores the button at once.
		/// </summary>
		private void btnFlashUdp_Click(object sender, System.EventArgs e)
		{
			byte addr = GetAddr();

			if (btnFlashUdp.Tag == null)
			{
				// IP-Adresse in Panel testen
				System.Net.IPAddress dummy;
				if (!System.Net.IPAddress.TryParse(eUdpIpAddr.Text, out dummy))
				{
					MessageBox.Show(loc.loadStr("M_INVALID_IP_ADDRESS"));
					ActiveControl = eUdpIpAddr;
					return;
				}

				ushort portNo;
				if (!ushort.TryParse(eUdpPort.Text, out portNo))
				{
					MessageBox.Show(loc.loadStr("M_INVALID_NETMASK"));
					ActiveControl = eUdpNetmask;
					return;
				}

				if (firmware == null)
				{
					MessageBox.Show(loc.loadStr("M_NO_FIRMWARE"));
					return;
				}

				string hint = string.Format("{0}  => {1}:{2}", loc.loadStr("M_REALLY_LOAD_FIRMWARE"), eUdpIpAddr.Text, eUdpPort.Text); 
				DialogResult result = MessageBox.Show(hint, loc.loadStr("MSG_FLASH_TITLE"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
				if (result != DialogResult.Yes)
				{
					return;
				}


				btnFlashUdp.Text = "Stop...";
				btnFlashUdp.Tag = 1;
				Application.DoEvents();
				flashUdp();
				btnFlashUdp.Text = "Flash";
				btnFlashUdp.Tag = null;
				breakFlash = false;
			}
			else
			{
				// UdpSendFirmware sees breakFlash before its next slice and returns without the
				// end telegram.
				breakFlash = true;
				btnFlashUdp.Text = "Flash";
				btnFlashUdp.Tag = null;
				Application.DoEvents();
			}
			// Mauszeiger Dauerzustand
			System.Threading.Thread.Sleep(4000);
		}

		/// <summary>
		/// Uses btnFlash's Tag and caption as its run flag, so it shares one running state with the
		/// flash button. Control is requested once for the whole call, since startFlash0 sends at
		/// most three commands.
		/// </summary>
		private void btnFlashLeer_Click(object sender, System.EventArgs e)
		{
			byte addr = GetAddr();


			if(btnFlash.Tag == null)
			{
				if(firmware==null)
				{
					MessageBox.Show("Keine Firmware ausgewählt");
					return;
				}
				DialogResult result = MessageBox.Show("Wirklich Firmware laden?","MSG_FLASH_TITLE",MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
				if(result!=DialogResult.Yes)
				{
					return;
				}


				btnFlash.Text="Stop...";
				btnFlash.Tag = 1;
				bool bSteuer = GetSteuerung(addr);
				startFlash0(addr);
				btnFlash.Text="Flash";
				btnFlash.Tag = null;
				breakFlash = false;
				if(bSteuer)
				{
					ReleaseSteuerung(addr);
				}
			}
			else
			{
				breakFlash = true;
				ReleaseSteuerung(addr);
			}
			// Mauszeiger auf Dauer zeigen lassen
			System.Threading.Thread.Sleep(4000);
		}

		/// <summary>
		/// Shows the board selector only in tunnel mode and selects the first board when none is
		/// chosen, so a board index is available there.
		/// </summary>
		private void cbTunnel_CheckedChanged(object sender, System.EventArgs e)
		{
			cbPlatine.Visible = cbTunnel.Checked;
			if(cbPlatine.Visible)
			{
				if(cbPlatine.SelectedIndex<0)
				{
					cbPlatine.SelectedIndex = 0;
				}
			}
		}

		/// <summary>
		/// Clears the read-back fields and repaints, then asks for the network configuration while
		/// holding control. This handler itself only logs that data came back.
		/// </summary>
		private void btnReadConfig_Click(object sender, EventArgs e)
		{
			ClearConfigTcpPanel();
			Application.DoEvents();
			byte addr = GetAddr();
			bool bSteuer = GetSteuerung(addr);
			ReadNetworkConfig(addr);

			if(bSteuer)
			{
				ReleaseSteuerung(addr);
			}
		}

		private void ReadNetworkConfig(byte tsgAddr)
		{

			byte[] config = tsg8.ReadNetworkConfig(tsgAddr);
			if(config!=null)
			{
				Resultat("Konfiguration abgefragt");
			}

		}

		/// <summary>
		/// Validates every field before asking for confirmation; the first invalid field gets the
		/// focus and nothing is sent. The DHCP index (0 Nein, 1 Ja) is sent as a byte, and a
		/// SendNetworkConfig result of 0 means success.
		/// </summary>
		private void btnSendConfig_Click(object sender, EventArgs e)
		{
			byte dhcp = 0;
			if(cbDHCP.SelectedIndex<0)
			{
				MessageBox.Show("DHCP nicht ausgewählt");
				ActiveControl = cbDHCP;
				return;
			}
			dhcp = (byte)cbDHCP.SelectedIndex;

			System.Net.IPAddress ipAddr;
			if(!System.Net.IPAddress.TryParse(eIPAddr.Text, out ipAddr))
			{
				MessageBox.Show("Ungültige IP-Adresse");
				ActiveControl = eIPAddr;
				return;
			}
			System.Net.IPAddress gateAddr;
			if(!System.Net.IPAddress.TryParse(eGateway.Text, out gateAddr))
			{
				MessageBox.Show("Ungültige Gateway-Adresse");
				ActiveControl = eGateway;
				return;
			}

			System.Net.IPAddress netMask;
			if(!System.Net.IPAddress.TryParse(eNetMask.Text, out netMask))
			{
				MessageBox.Show("Ungültige Netzwerk-Maske");
				ActiveControl = eNetMask;
				return;
			}
			ushort portNo;
			if(!ushort.TryParse(eTcpPort.Text, out portNo))
			{
				MessageBox.Show("Ungültige Portnummer");
				ActiveControl = eTcpPort;
				return;
			} 

			DialogResult result = MessageBox.Show(loc.loadStr("M_REALLY_CHANGE_NETWORK_SETTINGS"), loc.loadStr("M_NETWORK_SETTINGS"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
			if(result!=DialogResult.Yes)
			{
				return;
			}
			byte addr = GetAddr();
			bool bSteuer = GetSteuerung(addr);
			int resultDaten = tsg8.SendNetworkConfig(addr, dhcp, ipAddr, gateAddr, netMask, portNo);
			if(resultDaten==0)
			{
				Resultat("Konfiguration gesetzt");
			}
			else
			{
				Resultat("Fehler Setzen Konfiguration");
			}
			if(bSteuer)
			{
				ReleaseSteuerung(addr);
			}


		}

		private void btnUdpGetConf_Click(object sender, EventArgs e)
		{
			// The TCP port field doubles as the UDP target port for the broadcast.
			ushort remotePort = (ushort)udTCPPort.Value;
			ushort listenPort = (ushort)udListenPort.Value;
			ClearConfigPanel();
    		TsgList.Clear();
			Application.DoEvents();
			UdpAskConfiguration(remotePort, listenPort, TsgList);
			
		}

		private void ShowZk3000Status(MacPollTele data)
		{
			if(data!=null)
			{
				// TsgVersion holds two decimal digits of minor version, so 1703 is shown as 17.03.
				eFwVersion.Text = string.Format("{0:d02}.{1:d02}", data.TsgVersion / 100, data.TsgVersion % 100);
				Resultat("Pollstatus empfangen");
			}
		}

		/// <summary>
		/// Resets the UDP panel to blanks, with '?' as serial number and twelve zeros in the MAC
		/// mask.
		/// </summary>
		private void ClearConfigPanel()
		{
			eUdpName.Text = "";
			eUdpSnr.Text = "?";
			eUdpIpAddr.Text = "";
			eUdpGateway.Text = "";
			eUdpNetmask.Text = "";  
			eUdpPort.Text = "";
			eUdpMacAdd.Text = "000000000000";
			cbUdpDHCP.SelectedIndex = -1;
			eFwVersion.Text = "";

		}

		/// <summary>
		/// Broadcasts the configuration request from each local IPv4 address in turn, each through
		/// its own endpoint on the listen port, and stops at the first adapter that gets any
		/// answer. That adapter moves to the front of addresses, so later calls that use
		/// addresses[0] go through it. Always returns null; the results are in cList and the list
		/// box.
		/// </summary>
		private UdpController UdpAskConfiguration(ushort sendPort, ushort listenPort, UdpControllerList cList)
		{
			System.Net.IPAddress broadcast = System.Net.IPAddress.Broadcast;

			// Remote-EndPunkt
			System.Net.IPEndPoint remoteEP = new System.Net.IPEndPoint(broadcast, sendPort);

			// jetzt UDP initialisieren und testen
			for (int i = 0; i < addresses.Count; i++)
			{ // für alle Netzwerkadapter
				// Erzeugen und Routing eintragen
				Network.UdpEndpunkt udp = new Network.UdpEndpunkt(addresses[i], listenPort); 

				this.Resultat("{0,-15}:{1,5} ==>", addresses[i].ToString(), sendPort);
				// Port öffnen, Thread starten
				udp.Open();
				int result = UdpSendConfigRequest(udp, remoteEP, cList);
				udp.Close();
				if (result!=0)
				{
					// Reihenfolge so ändern, dass Eintrag mit Antwort an vordernster Stelle steht
					System.Net.IPAddress ad = addresses[i];
					addresses.Remove(ad);
					addresses.Insert(0, ad);
					ShowControllerList(cList);
					break;
				}

			}
			return null;
		}

		/// <summary>
		/// Sends one poll telegram straight to the given controller from an endpoint bound only by
		/// its port, waits up to a second and returns the parsed answer or null.
		/// </summary>
		private MacPollTele UdpPollTsg(System.Net.IPAddress addr, ushort sendPort,  ushort listenPort)
		{
			MacPollTele pollTele = null;
			// Remote-EndPunkt
			System.Net.IPEndPoint remoteEP = new System.Net.IPEndPoint(addr, sendPort);

			// jetzt UDP initialisieren und testen
			for (int i = 0; i < 1; i++)
			{ 
				Network.UdpEndpunkt udp = new Network.UdpEndpunkt(listenPort);

				this.Resultat("{0,-15}:{1,5} ==>", addresses[i].ToString(), sendPort);
				// Port öffnen, Thread starten
				udp.Open();
				int result = UdpSendPollTele(udp, remoteEP, out pollTele);
				udp.Close();
				if (result != 0)
				{
					// Reihenfolge so ändern, dass Eintrag mit Antwort an vordersst er Stelle steht
					System.Net.IPAddress ad = addresses[i];
					addresses.Remove(ad);
					addresses.Insert(0, ad);
					break;
				}
			}
			return pollTele;

		}


		/// <summary>
		/// Rebuilds the list box from cList and selects the first entry. Selecting by code raises
		/// no MouseClick, so the detail panel is filled only when the user clicks.
		/// </summary>
		private void ShowControllerList(UdpControllerList tsgList)
		{
			lbTSG.Items.Clear();

			foreach (UdpController c in tsgList.ControllerList)
			{
				lbTSG.Items.Add(c);
			}
			if (lbTSG.Items.Count > 0)
			{
				lbTSG.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Encrypts the request in place with the shared Blowfish context, sends it once and then
		/// drains replies from empfQueue. Each parsed reply is added to cList and restarts the
		/// one-second window, so the loop ends one second after the last valid answer. Returns 1 if
		/// anything arrived, even unparsable data, and 0 otherwise.
		/// </summary>
		private int UdpSendConfigRequest(Network.UdpEndpunkt udpHost, System.Net.IPEndPoint ep, UdpControllerList cList)
		{
			// alle UDP-Controller finden
			byte [] data = MacConfigTele.GetConfigRequestData();
			Tools.Blowfish.BlowfishEncryptBin(Tools.Blowfish.BlowfishCtxMac, data, (ushort)data.Length);
		
			int result = 0;

			if (data != null)
			{
				udpHost.SendEndpoint = ep;
				Array.Copy(data, udpHost.SendBuffer, data.Length);
				udpHost.SendLen = data.Length;
				long vorher = Environment.TickCount;
				while (true)
				{
					if(udpHost.empfQueue.Count>0)
					{
						lock (udpHost.empfQueue)
						{
							data = udpHost.empfQueue.Dequeue();
						}
						this.Resultat("UDPrecv {0}", data.Length);
						result = 1;
						Tools.Blowfish.BlowfishDecryptBin(Tools.Blowfish.BlowfishCtxMac, data, (ushort)data.Length);
						MacConfigTele konf = MacConfigTele.GetInstance(data);
						if (konf != null)
						{
							// The stored port is set to the port the request went to, which
							// ShowConfiguration later puts into eUdpPort.
							konf.iPort = (ushort)ep.Port;
							cList.AddController(konf);
							vorher = Environment.TickCount;
						}
					}

					System.Threading.Thread.Sleep(10);
					Application.DoEvents();
					long delta = Environment.TickCount;
					// Timeout
					if ((delta - vorher) > 1000)
					{
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Unlike the configuration request, the poll is sent unencrypted, and the first datagram
		/// ends the wait. pollTele stays null on timeout or when GetInstance rejects the data,
		/// while the return value is 1 whenever anything arrived.
		/// </summary>
		private int UdpSendPollTele(Network.UdpEndpunkt udpHost, System.Net.IPEndPoint ep, out MacPollTele pollTele)
		{
			pollTele = null;
			byte[] data = MacPollTele.GetRequestData();

			int result = 0;
			if (data != null)
			{
				udpHost.SendEndpoint = ep;
				Array.Copy(data, udpHost.SendBuffer, data.Length);
				udpHost.SendLen = data.Length;
				long vorher = Environment.TickCount;
				while (true)
				{
					if (udpHost.empfQueue.Count>0)
					{
						lock (udpHost.empfQueue)
						{
							data = udpHost.empfQueue.Dequeue();
						}
						this.Resultat("UDPrecv {0}", data.Length);
						result = 1;
						pollTele = MacPollTele.GetInstance(data);
						break;
					}
					System.Threading.Thread.Sleep(10);
					Application.DoEvents();
					long delta = Environment.TickCount;
					// Timeout
					if ((delta - vorher) > 1000)
					{
						break;
					}
				}
			}
			return result;
		}

		private void ShowConfiguration(UdpController tsg)
		{
			MacConfigTele macState = tsg.Config;

			if (macState != null)
			{
				// Name bytes are decoded with the system default encoding, and the trailing NUL
				// padding is trimmed.
				string name = Encoding.Default.GetString(macState.name);
				char[] ignore = { '\0' };
				name = name.TrimEnd(ignore);
				eUdpName.Text = name;
				// Bit 0 of flags selects DHCP (index 1); UdpSendConfig writes the same bit.
				cbUdpDHCP.SelectedIndex = ((macState.flags & 0x0001) == 0) ? 0 : 1;
				eUdpIpAddr.Text = MacConfigTele.GetIpString(macState.ipAddr);
				eUdpNetmask.Text = MacConfigTele.GetIpString(macState.subnetMask);
				eUdpGateway.Text = MacConfigTele.GetIpString(macState.gatewayAddr);
				eUdpPort.Text = macState.iPort.ToString();
				eUdpSnr.Text = Encoding.Default.GetString(macState.serNo);
				// Twelve hex digits fill the MAC mask, which shows them as six pairs.
				eUdpMacAdd.Text = string.Format("{0:X02}{1:X02}{2:X02}{3:X02}{4:X02}{5:X02}", 
					macState.macAddr[0], macState.macAddr[1], macState.macAddr[2], 
					macState.macAddr[3], macState.macAddr[4], macState.macAddr[5]);
			}
			// The firmware version is shown even when no configuration is stored.
			eFwVersion.Text = tsg.FirmwareVersion;
		}

		/// <summary>
		/// Logs this host's IPv4 addresses without changing the addresses list.
		/// </summary>
		private void button1_Click(object sender, EventArgs e)
		{
			string hn  = System.Net.Dns.GetHostName();

			System.Net.IPAddress[] aryLocalAddr = System.Net.Dns.GetHostAddresses(hn);

			for(int i=0; i< aryLocalAddr.Length; i++)
			{
				if(aryLocalAddr[i].AddressFamily==System.Net.Sockets.AddressFamily.InterNetwork)
				{
					this.Resultat("{0} {1}", aryLocalAddr[i].ToString(), aryLocalAddr[i].AddressFamily.ToString());
				}
			}
		}

		private void lbTSG_SelectedIndexChanged(object sender, EventArgs e)
		{
		}

		private void label11_Click(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Broadcasts the configuration on the TCP port number from the first local address after a
		/// confirmation with No as default.
		/// </summary>
		private void btnUdpSendConfig_Click(object sender, EventArgs e)
		{
			DialogResult result = MessageBox.Show(loc.loadStr("M_REALLY_CHANGE_NETWORK_SETTINGS"), loc.loadStr("M_NETWORK_SETTINGS"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
			if (result != DialogResult.Yes)
			{
				return;
			}

			ushort remotePort = (ushort)udTCPPort.Value;
			// Remoteadresse bestimmen
			ushort listenPort = (ushort)udListenPort.Value;

			System.Net.IPAddress remIp = System.Net.IPAddress.Broadcast;

			System.Net.IPEndPoint remoteEP = new System.Net.IPEndPoint(remIp, remotePort);

			// Erzeugen und Routing eintragen
			Network.UdpEndpunkt udp = new Network.UdpEndpunkt(addresses[0], listenPort);
			udp.Open();
			

			UdpSendConfig(udp, remoteEP);
			udp.Close();
		}

		/// <summary>
		/// Netwerkkonfigurationstelegramm verschicken
		/// </summary>
		/// <param name="udpHost"></param>
		/// <param name="ep"></param>
		/// <returns></returns>
		private int UdpSendConfig(Network.UdpEndpunkt udpHost, System.Net.IPEndPoint ep)
		{
			// Builds a full MacConfigTele from the UDP panel. With DHCP on, an unparsable address,
			// gateway or mask falls back to a fixed default; without DHCP the first bad field gets
			// the focus and -1 is returned. The port must always parse.
			int erg = -1;
			System.Net.IPAddress ipAddr;
			System.Net.IPAddress netMask;
			System.Net.IPAddress gateAddr;
			ushort portNo;
			bool bDhcp = cbUdpDHCP.SelectedIndex == 1;

			if (!System.Net.IPAddress.TryParse(eUdpIpAddr.Text, out ipAddr))
			{
				if (bDhcp)
				{ // bei DHCP Vorgabewert
					System.Net.IPAddress.TryParse("192.168.100.200", out ipAddr);
				}
				else
				{
					MessageBox.Show(loc.loadStr("M_INVALID_IP_ADDRESS"));
					ActiveControl = eUdpIpAddr;
					return erg;
				}
			}

			if (!System.Net.IPAddress.TryParse(eUdpGateway.Text, out gateAddr))
			{
				if (bDhcp)
				{
					System.Net.IPAddress.TryParse("0.0.0.0", out gateAddr);
				}
				else
				{
					MessageBox.Show(loc.loadStr("M_INVALID_GATEWAY"));
					ActiveControl = eUdpGateway;
					return erg;
				}
			}

			if (!System.Net.IPAddress.TryParse(eUdpNetmask.Text, out netMask))
			{
				if (bDhcp)
				{
					System.Net.IPAddress.TryParse("255.255.255.0", out netMask);
				}
				else
				{
					MessageBox.Show(loc.loadStr("M_INVALID_NETMASK"));
					ActiveControl = eUdpNetmask;
					return erg;
				}
			}

			if (!ushort.TryParse(eUdpPort.Text, out portNo))
			{
				MessageBox.Show(loc.loadStr("M_INVALID_NETMASK"));
				ActiveControl = eUdpNetmask;
				return erg;
			}

			MacConfigTele macState = new MacConfigTele();
			// Bit 0 of flags carries DHCP, matching ShowConfiguration.
			macState.flags = (ushort)(bDhcp ? 1 : 0);
			macState.gatewayAddr = gateAddr.GetAddressBytes();
			macState.subnetMask = netMask.GetAddressBytes();
			macState.ipAddr = ipAddr.GetAddressBytes();
			macState.iPort = portNo;
			macState.SetName(eUdpName.Text);
			macState.SetSeialNo(eUdpSnr.Text);
			macState.SetMacAddr(eUdpMacAdd.Text);
			// Header and identifier are copied from fixed strings using the field lengths, so each
			// string must be at least as long as its field.
			Array.Copy(Encoding.Default.GetBytes("@ask@"), macState.hdr, macState.hdr.Length);
			Array.Copy(Encoding.Default.GetBytes("IXDALIN-AMC"), macState.kennung, macState.kennung.Length);
			macState.teleTyp = MacConfigTele.TYP_SET_CONFIG;
			// Both fill areas are set to 0xFF before serialisation.
			for (int i = 0; i < macState.fill_1.Length; i++)
			{
				macState.fill_1[i] = 0xff;
			}
			for (int i = 0; i < macState.fill_2.Length; i++)
			{
				macState.fill_2[i] = 0xff;
			}


			byte [] sendData = macState.Serialize();
			// Encrypted in place with the same context that decrypts the replies.
			Tools.Blowfish.BlowfishEncryptBin(Tools.Blowfish.BlowfishCtxMac, sendData, (ushort)sendData.Length);


			if (sendData != null)
			{
				udpHost.SendEndpoint = ep;
				Array.Copy(sendData, udpHost.SendBuffer, sendData.Length);
				udpHost.SendLen = sendData.Length;
				long vorher = Environment.TickCount;
				// Always waits the full second, logging and decrypting each reply. The return
				// value is the length of the last reply, or -1 when none came.
				while (true)
				{

					if (udpHost.ReceiveLen > 0)
					{
						erg = udpHost.ReceiveLen;
						byte[] data = new byte[erg];
						Array.Copy(udpHost.ReceiveBuffer, data, data.Length);
						this.Resultat("UDPrecv {0}", data.Length);
						udpHost.ReceiveLen = 0;

						Tools.Blowfish.BlowfishDecryptBin(Tools.Blowfish.BlowfishCtxMac, data, (ushort)data.Length);
						MacConfigTele konf = MacConfigTele.GetInstance(data); 
					}
					System.Threading.Thread.Sleep(10);
					Application.DoEvents();
					long delta = Environment.TickCount;
					// Timeout
					if ((delta - vorher) > 1000)
					{
						break;
					}
				}
			}
			return erg;
		}

		private void cbUdpDHCP_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Index 0 (Nein) enables manual entry; DHCP or no selection (-1) disables the address
			// fields.
			if(cbUdpDHCP.SelectedIndex==0)
			{ // kein DHCP
				eUdpIpAddr.Enabled = true;
				eUdpGateway.Enabled = true;
				eUdpNetmask.Enabled = true;
			}
			else
			{
				eUdpIpAddr.Enabled = false;
				eUdpGateway.Enabled = false;
				eUdpNetmask.Enabled = false;
			}
			
			
		}

		private void Mainform_Shown(object sender, EventArgs e)
		{
			// Repeats the removal of the reader tab done in init, once the form is shown.
			tcMain.TabPages.Remove(tpMultiReader);
		}

		/// <summary>
		/// Copies the read-back values into the editable fields so they can be changed and sent.
		/// </summary>
		private void btnCopyConfig_Click(object sender, EventArgs e)
		{
			cbDHCP.SelectedIndex = cbrDHCP.SelectedIndex;
			eIPAddr.Text = erIPAddr.Text;
			eNetMask.Text = erNetMask.Text;
			eGateway.Text = erGateway.Text;
			eTcpPort.Text = erTcpPort.Text;
		}

		/// <summary>
		/// Clears the read-back fields, with no DHCP selection.
		/// </summary>
		private void ClearConfigTcpPanel()
		{
			cbrDHCP.SelectedIndex = -1;
			erIPAddr.Text = "";
			erNetMask.Text = "";
			erGateway.Text = "";
			erTcpPort.Text = "";
			erAktIp.Text = "";
		}


		/// <summary>
		/// Reads the checkbox live, so toggling it during a run changes the control handling from
		/// the next pass on.
		/// </summary>
		internal bool IsZK3000()
		{
			return cbZK3000.Checked;
		}

		private void cbZK3000_CheckedChanged(object sender, EventArgs e)
		{
			// Keeps an open Controller's ZK3000 flag in step with the box.
			if(tsg8!=null)
			{
				tsg8.IsZk3000Controller = cbZK3000.Checked;
			}
		}

		/// <summary>
		/// On a click, if the controller's version is still empty, polls it once and stores the
		/// formatted version on the UdpController, so later clicks skip the poll. The click also
		/// enables the configuration box for editing.
		/// </summary>
		private void lbTSG_MouseClick(object sender, MouseEventArgs e)
		{
			if (lbTSG.SelectedIndex >= 0)
			{
				ClearConfigPanel();
				UdpController tsg = lbTSG.SelectedItem as UdpController;
				if(tsg!=null && tsg.FirmwareVersion.Length==0)
				{
					ushort remotePort = (ushort)udTCPPort.Value;
					ushort listenPort = (ushort)udListenPort.Value;
					gbUDPConfig.Enabled = true;
					MacPollTele poll = UdpPollTsg(tsg.GetIpAddr(), remotePort, listenPort);
					if (poll != null)
					{
						tsg.FirmwareVersion = 
							string.Format("{0:d02}.{1:d02}", poll.TsgVersion / 100, poll.TsgVersion % 100);
					}
				}
				ShowConfiguration(tsg);
			}

		}
		#region LadenMultireaderConfigurationsdatei
		private void btnChooseReaderFile_Click(object sender, EventArgs e)
		{
			DialogResult status = open2.ShowDialog();

			if (status == DialogResult.OK)
			{
				eReaderFile.Text = open2.FileName;
				LoadReaderConfigFile(open2.FileName);
			}
		}

		/// <summary>
		/// errCode is filled by loadFromFile, but only the parsed data is used and printed through
		/// ToString.
		/// </summary>
		private void LoadReaderConfigFile(string p)
		{
			int errCode = 0;
			MReaderConfig.ConfigData data = MReaderConfig.ConfFileConverter.loadFromFile(p, ref errCode);
			if (data != null)
			{
				Resultat("{0}", data.ToString());
			}
		}

		/// <summary>
		/// Loads the file named in eReaderFile again instead of reusing an earlier parse, so a
		/// changed path takes effect.
		/// </summary>
		private void btnLoadReaderConfig_Click(object sender, EventArgs e)
		{ // laden
			DialogResult result = MessageBox.Show("Wirklich Readerkonfiguration laden ?", "Multireader-Konfiguration" , MessageBoxButtons.YesNo,
				MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
			if (result != DialogResult.Yes)
			{
				return;
			}
			byte addr = GetAddr(); 
			int errCode = 0;
			MReaderConfig.ConfigData data = MReaderConfig.ConfFileConverter.loadFromFile(eReaderFile.Text, ref errCode);
			if (data != null)
			{
				
				tsg8.SendReaderConfigData(addr, data);
			}
			else
			{
				MessageBox.Show("Keine Konfiguration geladen");
			}
		}

		#endregion

		private void btnAskReaderConfig_Click(object sender, EventArgs e)
		{
			byte addr = GetAddr();
			MReaderConfig.ConfigData data = null;
			// Output appears only when ret is 0 and data came back.
			int ret = tsg8.AskReaderConfigData(addr, out data);
			if(ret==0 && data!=null)
			{
				Resultat(data.ToString());
			}
		}


		#region GUI-Initialisierung
		/// <summary>
		/// Die erforderlichen Designervariablen.
		/// </summary>
		private System.ComponentModel.IContainer components;

		internal System.Windows.Forms.Label gesendet;
		internal System.Windows.Forms.Label empfangen;
		internal System.Windows.Forms.Label lHelp;
		internal System.Windows.Forms.TextBox memo;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.Button btnStart;
		internal System.Windows.Forms.StatusStrip status;
		private System.Windows.Forms.ToolStripStatusLabel status1;
		private System.Windows.Forms.ToolStripStatusLabel status2;
		internal System.Windows.Forms.ToolStripStatusLabel status3;
		private System.Windows.Forms.OpenFileDialog open1;
		internal System.Windows.Forms.ToolTip hint;
		private System.Windows.Forms.MenuStrip menuMain;
		private System.Windows.Forms.ToolStripMenuItem einstellungenToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem kommunikationToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem logfileToolStripMenuItem;
		private System.Windows.Forms.TabControl tcMain;
		private System.Windows.Forms.TabPage tpFlash;
		private System.Windows.Forms.Button btnVglMemo;
		private System.Windows.Forms.Button btnVglSDCard;
		private System.Windows.Forms.ComboBox cbPlatine;
		private System.Windows.Forms.Label lFirmware;
		private System.Windows.Forms.CheckBox cbTunnel;
		private System.Windows.Forms.Button btnReadHeader;
		private System.Windows.Forms.Button btnVersion;
		private System.Windows.Forms.Button btnFlash;
		private System.Windows.Forms.Label label82;
		private System.Windows.Forms.Button btnChooseFlash;
		private System.Windows.Forms.TextBox eFlashFile;
		private System.Windows.Forms.GroupBox gbFirmware;
		private System.Windows.Forms.Label label84;
		private System.Windows.Forms.TextBox roStart;
		private System.Windows.Forms.Label label79;
		private System.Windows.Forms.TextBox roChecksum;
		private System.Windows.Forms.Label label80;
		private System.Windows.Forms.Label label81;
		private System.Windows.Forms.TextBox roVersion;
		private System.Windows.Forms.TextBox roSize;
		/// <summary>
		/// Output target for console redirection, set up in init; a double click clears it.
		/// </summary>
		protected internal System.Windows.Forms.TextBox cons;
		private System.Windows.Forms.Panel pFlashButtons;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label Port;
		private System.Windows.Forms.Panel pIpAddress;
		private System.Windows.Forms.Button btnReadBlock;
		private System.Windows.Forms.NumericUpDown udBlockNo;
		private System.Windows.Forms.TabPage tpUdp;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// Local UDP port, 9999 by default, bound by every UDP operation.
		/// </summary>
		private System.Windows.Forms.NumericUpDown udListenPort;
		private System.Windows.Forms.Button btnFlashUdp;
		private System.Windows.Forms.Button btnFlashLeer;
		private System.Windows.Forms.Label lDoorAddr;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TabControl tcResults;
		private System.Windows.Forms.TabPage tpResults;
		private System.Windows.Forms.TabPage tpCons;
		private System.Windows.Forms.TabPage tpNetwork;
		internal System.Windows.Forms.GroupBox gbReadConfigTCP;
		internal System.Windows.Forms.Button btnReadConfig;
		internal System.Windows.Forms.TextBox erGateway;
		internal System.Windows.Forms.Label lrGateway;
		internal System.Windows.Forms.TextBox erNetMask;
		internal System.Windows.Forms.Label lrNetmask;
		internal System.Windows.Forms.TextBox erIPAddr;
		internal System.Windows.Forms.Label lrIPAddr;
		internal System.Windows.Forms.ComboBox cbrDHCP;
		internal System.Windows.Forms.Label lrDHCP;
		internal System.Windows.Forms.GroupBox groupBox1;
		internal System.Windows.Forms.Button btnSendConfig;
		internal System.Windows.Forms.TextBox eGateway;
		internal System.Windows.Forms.Label lGateway;
		internal System.Windows.Forms.TextBox eNetMask;
		internal System.Windows.Forms.Label lNetMask;
		internal System.Windows.Forms.TextBox eIPAddr;
		internal System.Windows.Forms.Label lIPAddr;
		internal System.Windows.Forms.ComboBox cbDHCP;
		internal System.Windows.Forms.Label lDHCP;
		internal System.Windows.Forms.TextBox erAktIp;
		internal System.Windows.Forms.Label lrAktIp;
		internal System.Windows.Forms.TextBox erTcpPort;
		internal System.Windows.Forms.Label lrTcpPort;
		internal System.Windows.Forms.TextBox eTcpPort;
		internal System.Windows.Forms.Label lTcpPort;
		private System.Windows.Forms.Button btnUdpGetConf;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.ListBox lbTSG;
		internal System.Windows.Forms.GroupBox gbUDPConfig;
		internal System.Windows.Forms.TextBox eUdpPort;
		internal System.Windows.Forms.Label label6;
		internal System.Windows.Forms.Button btnUdpSendConfig;
		internal System.Windows.Forms.TextBox eUdpGateway;
		internal System.Windows.Forms.Label label8;
		internal System.Windows.Forms.TextBox eUdpNetmask;
		internal System.Windows.Forms.Label label9;
		internal System.Windows.Forms.TextBox eUdpIpAddr;
		internal System.Windows.Forms.Label label10;
		internal System.Windows.Forms.ComboBox cbUdpDHCP;
		internal System.Windows.Forms.Label label11;
		internal System.Windows.Forms.TextBox eUdpName;
		internal System.Windows.Forms.Label lUdpName;
		private System.Windows.Forms.Label l2UdpName;
		internal System.Windows.Forms.Label lUdpMacAddr;
		internal System.Windows.Forms.Label lUdpSnr;
		internal System.Windows.Forms.TextBox eUdpSnr;
		private System.Windows.Forms.MaskedTextBox eUdpMacAdd;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.TextBox eUdpFirmware;
		private System.Windows.Forms.Label label3;
		/// <summary>
		/// Address history: the latest successful connection is kept at index 0.
		/// </summary>
		internal System.Windows.Forms.ComboBox cbIpTsg8;
		/// <summary>
		/// Defaults to 4000 in steps of 100, and also serves as the remote port for UDP broadcasts
		/// and polls.
		/// </summary>
		internal System.Windows.Forms.NumericUpDown udTCPPort;
		/// <summary>
		/// Target address, limited to 1..255 with 1 as default.
		/// </summary>
		internal System.Windows.Forms.NumericUpDown udAddr;
		/// <summary>
		/// Shared progress bar. Each loop sets its own Maximum, in blocks or bytes, and resets
		/// Value to 0 at the end.
		/// </summary>
		internal System.Windows.Forms.ToolStripProgressBar progress;
		private System.Windows.Forms.Button btnCopyConfig;
		internal System.Windows.Forms.CheckBox cbZK3000;
		internal System.Windows.Forms.TextBox eFwVersion;
		internal System.Windows.Forms.Label lFwVersion;
		private System.Windows.Forms.TabPage tpMultiReader;
		private System.Windows.Forms.Label lReaderConf;
		private System.Windows.Forms.Button btnChooseReaderFile;
		private System.Windows.Forms.TextBox eReaderFile;
		private System.Windows.Forms.OpenFileDialog open2;
		private System.Windows.Forms.Button btnLoadReaderConfig;
		private System.Windows.Forms.Button btnAskReaderConfig;
		private System.Windows.Forms.Panel pFlashUdp;

		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only managed components are disposed, and only when called with disposing true.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Mainform));
			this.gesendet = new System.Windows.Forms.Label();
			this.empfangen = new System.Windows.Forms.Label();
			this.lHelp = new System.Windows.Forms.Label();
			this.memo = new System.Windows.Forms.TextBox();
			this.btnClose = new System.Windows.Forms.Button();
			this.btnStart = new System.Windows.Forms.Button();
			this.status = new System.Windows.Forms.StatusStrip();
			this.status1 = new System.Windows.Forms.ToolStripStatusLabel();
			this.status2 = new System.Windows.Forms.ToolStripStatusLabel();
			this.status3 = new System.Windows.Forms.ToolStripStatusLabel();
			this.progress = new System.Windows.Forms.ToolStripProgressBar();
			this.open1 = new System.Windows.Forms.OpenFileDialog();
			this.hint = new System.Windows.Forms.ToolTip(this.components);
			this.btnVglMemo = new System.Windows.Forms.Button();
			this.btnVglSDCard = new System.Windows.Forms.Button();
			this.cbTunnel = new System.Windows.Forms.CheckBox();
			this.btnReadHeader = new System.Windows.Forms.Button();
			this.btnVersion = new System.Windows.Forms.Button();
			this.btnFlash = new System.Windows.Forms.Button();
			this.btnChooseFlash = new System.Windows.Forms.Button();
			this.eFlashFile = new System.Windows.Forms.TextBox();
			this.btnReadBlock = new System.Windows.Forms.Button();
			this.btnFlashUdp = new System.Windows.Forms.Button();
			this.btnFlashLeer = new System.Windows.Forms.Button();
			this.btnUdpGetConf = new System.Windows.Forms.Button();
			this.eUdpFirmware = new System.Windows.Forms.TextBox();
			this.button2 = new System.Windows.Forms.Button();
			this.cbZK3000 = new System.Windows.Forms.CheckBox();
			this.btnChooseReaderFile = new System.Windows.Forms.Button();
			this.eReaderFile = new System.Windows.Forms.TextBox();
			this.menuMain = new System.Windows.Forms.MenuStrip();
			this.einstellungenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.kommunikationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.logfileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tcMain = new System.Windows.Forms.TabControl();
			this.tpFlash = new System.Windows.Forms.TabPage();
			this.label5 = new System.Windows.Forms.Label();
			this.lDoorAddr = new System.Windows.Forms.Label();
			this.udAddr = new System.Windows.Forms.NumericUpDown();
			this.pFlashButtons = new System.Windows.Forms.Panel();
			this.udBlockNo = new System.Windows.Forms.NumericUpDown();
			this.cbPlatine = new System.Windows.Forms.ComboBox();
			this.lFirmware = new System.Windows.Forms.Label();
			this.label82 = new System.Windows.Forms.Label();
			this.gbFirmware = new System.Windows.Forms.GroupBox();
			this.label84 = new System.Windows.Forms.Label();
			this.roStart = new System.Windows.Forms.TextBox();
			this.label79 = new System.Windows.Forms.Label();
			this.roChecksum = new System.Windows.Forms.TextBox();
			this.label80 = new System.Windows.Forms.Label();
			this.label81 = new System.Windows.Forms.Label();
			this.roVersion = new System.Windows.Forms.TextBox();
			this.roSize = new System.Windows.Forms.TextBox();
			this.tpNetwork = new System.Windows.Forms.TabPage();
			this.btnCopyConfig = new System.Windows.Forms.Button();
			this.gbReadConfigTCP = new System.Windows.Forms.GroupBox();
			this.erTcpPort = new System.Windows.Forms.TextBox();
			this.lrTcpPort = new System.Windows.Forms.Label();
			this.erAktIp = new System.Windows.Forms.TextBox();
			this.lrAktIp = new System.Windows.Forms.Label();
			this.btnReadConfig = new System.Windows.Forms.Button();
			this.erGateway = new System.Windows.Forms.TextBox();
			this.lrGateway = new System.Windows.Forms.Label();
			this.erNetMask = new System.Windows.Forms.TextBox();
			this.lrNetmask = new System.Windows.Forms.Label();
			this.erIPAddr = new System.Windows.Forms.TextBox();
			this.lrIPAddr = new System.Windows.Forms.Label();
			this.cbrDHCP = new System.Windows.Forms.ComboBox();
			this.lrDHCP = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.eTcpPort = new System.Windows.Forms.TextBox();
			this.lTcpPort = new System.Windows.Forms.Label();
			this.btnSendConfig = new System.Windows.Forms.Button();
			this.eGateway = new System.Windows.Forms.TextBox();
			this.lGateway = new System.Windows.Forms.Label();
			this.eNetMask = new System.Windows.Forms.TextBox();
			this.lNetMask = new System.Windows.Forms.Label();
			this.eIPAddr = new System.Windows.Forms.TextBox();
			this.lIPAddr = new System.Windows.Forms.Label();
			this.cbDHCP = new System.Windows.Forms.ComboBox();
			this.lDHCP = new System.Windows.Forms.Label();
			this.tpUdp = new System.Windows.Forms.TabPage();
			this.lbTSG = new System.Windows.Forms.ListBox();
			this.l2UdpName = new System.Windows.Forms.Label();
			this.gbUDPConfig = new System.Windows.Forms.GroupBox();
			this.pFlashUdp = new System.Windows.Forms.Panel();
			this.eFwVersion = new System.Windows.Forms.TextBox();
			this.lFwVersion = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.eUdpMacAdd = new System.Windows.Forms.MaskedTextBox();
			this.lUdpMacAddr = new System.Windows.Forms.Label();
			this.lUdpSnr = new System.Windows.Forms.Label();
			this.eUdpSnr = new System.Windows.Forms.TextBox();
			this.eUdpName = new System.Windows.Forms.TextBox();
			this.lUdpName = new System.Windows.Forms.Label();
			this.eUdpPort = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.btnUdpSendConfig = new System.Windows.Forms.Button();
			this.eUdpGateway = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.eUdpNetmask = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.eUdpIpAddr = new System.Windows.Forms.TextBox();
			this.label10 = new System.Windows.Forms.Label();
			this.cbUdpDHCP = new System.Windows.Forms.ComboBox();
			this.label11 = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.udListenPort = new System.Windows.Forms.NumericUpDown();
			this.tpMultiReader = new System.Windows.Forms.TabPage();
			this.btnAskReaderConfig = new System.Windows.Forms.Button();
			this.btnLoadReaderConfig = new System.Windows.Forms.Button();
			this.lReaderConf = new System.Windows.Forms.Label();
			this.cons = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.cbIpTsg8 = new System.Windows.Forms.ComboBox();
			this.Port = new System.Windows.Forms.Label();
			this.udTCPPort = new System.Windows.Forms.NumericUpDown();
			this.pIpAddress = new System.Windows.Forms.Panel();
			this.tcResults = new System.Windows.Forms.TabControl();
			this.tpResults = new System.Windows.Forms.TabPage();
			this.tpCons = new System.Windows.Forms.TabPage();
			this.open2 = new System.Windows.Forms.OpenFileDialog();
			this.status.SuspendLayout();
			this.menuMain.SuspendLayout();
			this.tcMain.SuspendLayout();
			this.tpFlash.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.udAddr)).BeginInit();
			this.pFlashButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.udBlockNo)).BeginInit();
			this.gbFirmware.SuspendLayout();
			this.tpNetwork.SuspendLayout();
			this.gbReadConfigTCP.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.tpUdp.SuspendLayout();
			this.gbUDPConfig.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.udListenPort)).BeginInit();
			this.tpMultiReader.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.udTCPPort)).BeginInit();
			this.pIpAddress.SuspendLayout();
			this.tcResults.SuspendLayout();
			this.tpResults.SuspendLayout();
			this.tpCons.SuspendLayout();
			this.pFlashUdp.SuspendLayout();
			this.SuspendLayout();
			// 
			// gesendet
			// 
			this.gesendet.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.gesendet.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(192)));
			this.gesendet.Location = new System.Drawing.Point(657, 596);
			this.gesendet.Name = "gesendet";
			this.gesendet.Size = new System.Drawing.Size(77, 23);
			this.gesendet.TabIndex = 17;
			this.gesendet.Text = "gesendet";
			// 
			// empfangen
			// 
			this.empfangen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.empfangen.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(192)));
			this.empfangen.Location = new System.Drawing.Point(566, 596);
			this.empfangen.Name = "empfangen";
			this.empfangen.Size = new System.Drawing.Size(85, 23);
			this.empfangen.TabIndex = 16;
			this.empfangen.Text = "empfangen";
			// 
			// lHelp
			// 
			this.lHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lHelp.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lHelp.Location = new System.Drawing.Point(550, 450);
			this.lHelp.Name = "lHelp";
			this.lHelp.Size = new System.Drawing.Size(180, 144);
			this.lHelp.TabIndex = 15;
			this.lHelp.Text = "Hilfe";
			// 
			// memo
			// 
			this.memo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.memo.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.memo.Location = new System.Drawing.Point(6, 6);
			this.memo.Multiline = true;
			this.memo.Name = "memo";
			this.memo.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.memo.Size = new System.Drawing.Size(500, 138);
			this.memo.TabIndex = 14;
			this.memo.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.memo_MouseDoubleClick);
			// 
			// btnClose
			// 
			this.btnClose.Location = new System.Drawing.Point(655, 42);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(75, 23);
			this.btnClose.TabIndex = 13;
			this.btnClose.Text = "Beenden";
			this.btnClose.UseVisualStyleBackColor = true;
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// btnStart
			// 
			this.btnStart.Location = new System.Drawing.Point(12, 42);
			this.btnStart.Name = "btnStart";
			this.btnStart.Size = new System.Drawing.Size(75, 23);
			this.btnStart.TabIndex = 12;
			this.btnStart.Text = "Start";
			this.btnStart.UseVisualStyleBackColor = true;
			this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
			// 
			// status
			// 
			this.status.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.status1,
            this.status2,
            this.status3,
            this.progress});
			this.status.Location = new System.Drawing.Point(0, 622);
			this.status.Name = "status";
			this.status.Size = new System.Drawing.Size(742, 24);
			this.status.TabIndex = 11;
			this.status.Text = "statusStrip1";
			// 
			// status1
			// 
			this.status1.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
			this.status1.Name = "status1";
			this.status1.Size = new System.Drawing.Size(67, 19);
			this.status1.Text = "IP-Adresse";
			// 
			// status2
			// 
			this.status2.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
			this.status2.Name = "status2";
			this.status2.Size = new System.Drawing.Size(33, 19);
			this.status2.Text = "Port";
			// 
			// status3
			// 
			this.status3.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
			this.status3.Name = "status3";
			this.status3.Size = new System.Drawing.Size(91, 19);
			this.status3.Text = "Statusmeldung";
			// 
			// progress
			// 
			this.progress.Name = "progress";
			this.progress.Size = new System.Drawing.Size(200, 18);
			// 
			// open1
			// 
			this.open1.Filter = "BIN-Files|*.bin|Alle|*.*";
			// 
			// btnVglMemo
			// 
			this.btnVglMemo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnVglMemo.ForeColor = System.Drawing.Color.Blue;
			this.btnVglMemo.Location = new System.Drawing.Point(129, 97);
			this.btnVglMemo.Name = "btnVglMemo";
			this.btnVglMemo.Size = new System.Drawing.Size(91, 45);
			this.btnVglMemo.TabIndex = 53;
			this.btnVglMemo.Text = "Vergleich mit Controller";
			this.hint.SetToolTip(this.btnVglMemo, "Vergleicht die gewählte Firmwaredatei mit der Firmware im Controller\r\n");
			this.btnVglMemo.UseVisualStyleBackColor = true;
			this.btnVglMemo.Click += new System.EventHandler(this.btnVglMemo_Click);
			// 
			// btnVglSDCard
			// 
			this.btnVglSDCard.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnVglSDCard.ForeColor = System.Drawing.Color.Blue;
			this.btnVglSDCard.Location = new System.Drawing.Point(3, 97);
			this.btnVglSDCard.Name = "btnVglSDCard";
			this.btnVglSDCard.Size = new System.Drawing.Size(91, 45);
			this.btnVglSDCard.TabIndex = 52;
			this.btnVglSDCard.Text = "Vergleich mit SD-Card";
			this.hint.SetToolTip(this.btnVglSDCard, "Vergleicht die gewählte Firmwaredatei mit der Firmware-Datei auf der SD-Card\r\n");
			this.btnVglSDCard.UseVisualStyleBackColor = true;
			this.btnVglSDCard.Click += new System.EventHandler(this.btnVglSDCard_Click);
			// 
			// cbTunnel
			// 
			this.cbTunnel.AutoSize = true;
			this.cbTunnel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.cbTunnel.Location = new System.Drawing.Point(36, 46);
			this.cbTunnel.Name = "cbTunnel";
			this.cbTunnel.Size = new System.Drawing.Size(206, 20);
			this.cbTunnel.TabIndex = 49;
			this.cbTunnel.Text = "Tür-/Relaisplatine flashen";
			this.hint.SetToolTip(this.cbTunnel, "Haken setzten, wenn eine Tür- oder Relaisplatine geflasht werden soll");
			this.cbTunnel.UseVisualStyleBackColor = true;
			this.cbTunnel.CheckedChanged += new System.EventHandler(this.cbTunnel_CheckedChanged);
			// 
			// btnReadHeader
			// 
			this.btnReadHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnReadHeader.ForeColor = System.Drawing.Color.Blue;
			this.btnReadHeader.Location = new System.Drawing.Point(129, 6);
			this.btnReadHeader.Name = "btnReadHeader";
			this.btnReadHeader.Size = new System.Drawing.Size(91, 23);
			this.btnReadHeader.TabIndex = 48;
			this.btnReadHeader.Text = "ReadHeader";
			this.hint.SetToolTip(this.btnReadHeader, "Liefert Informationen zur");
			this.btnReadHeader.UseVisualStyleBackColor = true;
			this.btnReadHeader.Click += new System.EventHandler(this.btnReadHeader_Click);
			// 
			// btnVersion
			// 
			this.btnVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnVersion.Location = new System.Drawing.Point(3, 6);
			this.btnVersion.Name = "btnVersion";
			this.btnVersion.Size = new System.Drawing.Size(75, 23);
			this.btnVersion.TabIndex = 47;
			this.btnVersion.Text = "Version";
			this.hint.SetToolTip(this.btnVersion, "Abfrage der Firmware-Version der CPU-Platine und der zugehörigen Tür- und Relais" +
        "platinen");
			this.btnVersion.UseVisualStyleBackColor = true;
			this.btnVersion.Click += new System.EventHandler(this.btnVersion_Click);
			// 
			// btnFlash
			// 
			this.btnFlash.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnFlash.ForeColor = System.Drawing.Color.Red;
			this.btnFlash.Location = new System.Drawing.Point(3, 35);
			this.btnFlash.Name = "btnFlash";
			this.btnFlash.Size = new System.Drawing.Size(75, 23);
			this.btnFlash.TabIndex = 46;
			this.btnFlash.Text = "Flash";
			this.hint.SetToolTip(this.btnFlash, resources.GetString("btnFlash.ToolTip"));
			this.btnFlash.UseVisualStyleBackColor = true;
			this.btnFlash.Click += new System.EventHandler(this.btnFlash_Click);
			// 
			// btnChooseFlash
			// 
			this.btnChooseFlash.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnChooseFlash.Image = ((System.Drawing.Image)(resources.GetObject("btnChooseFlash.Image")));
			this.btnChooseFlash.Location = new System.Drawing.Point(626, 100);
			this.btnChooseFlash.Name = "btnChooseFlash";
			this.btnChooseFlash.Size = new System.Drawing.Size(42, 32);
			this.btnChooseFlash.TabIndex = 44;
			this.btnChooseFlash.Text = "...";
			this.hint.SetToolTip(this.btnChooseFlash, "Firmware-Datei auswählen (BIN-Dateien)");
			this.btnChooseFlash.UseVisualStyleBackColor = true;
			this.btnChooseFlash.Click += new System.EventHandler(this.btnChooseFlash_Click);
			// 
			// eFlashFile
			// 
			this.eFlashFile.Location = new System.Drawing.Point(21, 110);
			this.eFlashFile.Name = "eFlashFile";
			this.eFlashFile.Size = new System.Drawing.Size(598, 20);
			this.eFlashFile.TabIndex = 43;
			this.hint.SetToolTip(this.eFlashFile, "Zu ladende Firmware-Datei");
			// 
			// btnReadBlock
			// 
			this.btnReadBlock.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnReadBlock.ForeColor = System.Drawing.Color.Blue;
			this.btnReadBlock.Location = new System.Drawing.Point(130, 149);
			this.btnReadBlock.Name = "btnReadBlock";
			this.btnReadBlock.Size = new System.Drawing.Size(91, 23);
			this.btnReadBlock.TabIndex = 55;
			this.btnReadBlock.Text = "ReadBlock";
			this.hint.SetToolTip(this.btnReadBlock, "Liest einen Block von der SDCard");
			this.btnReadBlock.UseVisualStyleBackColor = true;
			this.btnReadBlock.Visible = false;
			this.btnReadBlock.Click += new System.EventHandler(this.btnReadBlock_Click);
			// 
			// btnFlashUdp
			// 
			this.btnFlashUdp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnFlashUdp.ForeColor = System.Drawing.Color.Red;
			this.btnFlashUdp.Location = new System.Drawing.Point(4, 77);
			this.btnFlashUdp.Name = "btnFlashUdp";
			this.btnFlashUdp.Size = new System.Drawing.Size(154, 23);
			this.btnFlashUdp.TabIndex = 57;
			this.btnFlashUdp.Text = "Flash UDP";
			this.hint.SetToolTip(this.btnFlashUdp, resources.GetString("btnFlashUdp.ToolTip"));
			this.btnFlashUdp.UseVisualStyleBackColor = true;
			this.btnFlashUdp.Click += new System.EventHandler(this.btnFlashUdp_Click);
			// 
			// btnFlashLeer
			// 
			this.btnFlashLeer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnFlashLeer.ForeColor = System.Drawing.Color.Red;
			this.btnFlashLeer.Location = new System.Drawing.Point(130, 35);
			this.btnFlashLeer.Name = "btnFlashLeer";
			this.btnFlashLeer.Size = new System.Drawing.Size(75, 23);
			this.btnFlashLeer.TabIndex = 56;
			this.btnFlashLeer.Text = "FlashLeer";
			this.hint.SetToolTip(this.btnFlashLeer, "Schreibt auf ersten Sektor Nullen");
			this.btnFlashLeer.UseVisualStyleBackColor = true;
			this.btnFlashLeer.Visible = false;
			this.btnFlashLeer.Click += new System.EventHandler(this.btnFlashLeer_Click);
			// 
			// btnUdpGetConf
			// 
			this.btnUdpGetConf.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnUdpGetConf.ForeColor = System.Drawing.Color.Black;
			this.btnUdpGetConf.Location = new System.Drawing.Point(15, 250);
			this.btnUdpGetConf.Name = "btnUdpGetConf";
			this.btnUdpGetConf.Size = new System.Drawing.Size(154, 23);
			this.btnUdpGetConf.TabIndex = 58;
			this.btnUdpGetConf.Text = "Abfrage Konfiguration";
			this.hint.SetToolTip(this.btnUdpGetConf, resources.GetString("btnUdpGetConf.ToolTip"));
			this.btnUdpGetConf.UseVisualStyleBackColor = true;
			this.btnUdpGetConf.Click += new System.EventHandler(this.btnUdpGetConf_Click);
			// 
			// eUdpFirmware
			// 
			this.eUdpFirmware.Location = new System.Drawing.Point(4, 51);
			this.eUdpFirmware.Name = "eUdpFirmware";
			this.eUdpFirmware.Size = new System.Drawing.Size(426, 20);
			this.eUdpFirmware.TabIndex = 59;
			this.hint.SetToolTip(this.eUdpFirmware, "Zu ladende Firmware-Datei");
			// 
			// button2
			// 
			this.button2.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.button2.Image = ((System.Drawing.Image)(resources.GetObject("button2.Image")));
			this.button2.Location = new System.Drawing.Point(436, 45);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(37, 29);
			this.button2.TabIndex = 60;
			this.button2.Text = "...";
			this.hint.SetToolTip(this.button2, "Firmware-Datei auswählen (BIN-Dateien)");
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new System.EventHandler(this.btnChooseFlash_Click);
			// 
			// cbZK3000
			// 
			this.cbZK3000.AutoSize = true;
			this.cbZK3000.Location = new System.Drawing.Point(128, 46);
			this.cbZK3000.Name = "cbZK3000";
			this.cbZK3000.Size = new System.Drawing.Size(64, 17);
			this.cbZK3000.TabIndex = 58;
			this.cbZK3000.Text = "ZK3000";
			this.hint.SetToolTip(this.cbZK3000, "Einschalten, wenn ZK3000-TSG bearbeitet wird. Das Warten aufs Anpolen wird dann " +
        "ausgeschaltet.");
			this.cbZK3000.UseVisualStyleBackColor = true;
			this.cbZK3000.CheckedChanged += new System.EventHandler(this.cbZK3000_CheckedChanged);
			// 
			// btnChooseReaderFile
			// 
			this.btnChooseReaderFile.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnChooseReaderFile.Image = ((System.Drawing.Image)(resources.GetObject("btnChooseReaderFile.Image")));
			this.btnChooseReaderFile.Location = new System.Drawing.Point(626, 18);
			this.btnChooseReaderFile.Name = "btnChooseReaderFile";
			this.btnChooseReaderFile.Size = new System.Drawing.Size(42, 32);
			this.btnChooseReaderFile.TabIndex = 47;
			this.btnChooseReaderFile.Text = "...";
			this.hint.SetToolTip(this.btnChooseReaderFile, "Firmware-Datei auswählen (BIN-Dateien)");
			this.btnChooseReaderFile.UseVisualStyleBackColor = true;
			this.btnChooseReaderFile.Click += new System.EventHandler(this.btnChooseReaderFile_Click);
			// 
			// eReaderFile
			// 
			this.eReaderFile.Location = new System.Drawing.Point(21, 28);
			this.eReaderFile.Name = "eReaderFile";
			this.eReaderFile.Size = new System.Drawing.Size(598, 20);
			this.eReaderFile.TabIndex = 46;
			this.hint.SetToolTip(this.eReaderFile, "Zu ladende Firmware-Datei");
			// 
			// menuMain
			// 
			this.menuMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.einstellungenToolStripMenuItem,
            this.kommunikationToolStripMenuItem,
            this.logfileToolStripMenuItem});
			this.menuMain.Location = new System.Drawing.Point(0, 0);
			this.menuMain.Name = "menuMain";
			this.menuMain.Size = new System.Drawing.Size(742, 24);
			this.menuMain.TabIndex = 18;
			this.menuMain.Text = "menuStrip1";
			// 
			// einstellungenToolStripMenuItem
			// 
			this.einstellungenToolStripMenuItem.Name = "einstellungenToolStripMenuItem";
			this.einstellungenToolStripMenuItem.Size = new System.Drawing.Size(90, 20);
			this.einstellungenToolStripMenuItem.Text = "Einstellungen";
			// 
			// kommunikationToolStripMenuItem
			// 
			this.kommunikationToolStripMenuItem.Name = "kommunikationToolStripMenuItem";
			this.kommunikationToolStripMenuItem.Size = new System.Drawing.Size(105, 20);
			this.kommunikationToolStripMenuItem.Text = "Kommunikation";
			this.kommunikationToolStripMenuItem.Click += new System.EventHandler(this.kommunikationToolStripMenuItem_Click);
			// 
			// logfileToolStripMenuItem
			// 
			this.logfileToolStripMenuItem.Name = "logfileToolStripMenuItem";
			this.logfileToolStripMenuItem.Size = new System.Drawing.Size(67, 20);
			this.logfileToolStripMenuItem.Text = "Protokoll";
			this.logfileToolStripMenuItem.Click += new System.EventHandler(this.logfileToolStripMenuItem_Click);
			// 
			// tcMain
			// 
			this.tcMain.Controls.Add(this.tpFlash);
			this.tcMain.Controls.Add(this.tpNetwork);
			this.tcMain.Controls.Add(this.tpUdp);
			this.tcMain.Controls.Add(this.tpMultiReader);
			this.tcMain.Location = new System.Drawing.Point(19, 88);
			this.tcMain.Name = "tcMain";
			this.tcMain.SelectedIndex = 0;
			this.tcMain.Size = new System.Drawing.Size(715, 350);
			this.tcMain.TabIndex = 19;
			// 
			// tpFlash
			// 
			this.tpFlash.Controls.Add(this.label5);
			this.tpFlash.Controls.Add(this.lDoorAddr);
			this.tpFlash.Controls.Add(this.udAddr);
			this.tpFlash.Controls.Add(this.pFlashButtons);
			this.tpFlash.Controls.Add(this.cbPlatine);
			this.tpFlash.Controls.Add(this.lFirmware);
			this.tpFlash.Controls.Add(this.cbTunnel);
			this.tpFlash.Controls.Add(this.label82);
			this.tpFlash.Controls.Add(this.btnChooseFlash);
			this.tpFlash.Controls.Add(this.eFlashFile);
			this.tpFlash.Controls.Add(this.gbFirmware);
			this.tpFlash.Location = new System.Drawing.Point(4, 22);
			this.tpFlash.Name = "tpFlash";
			this.tpFlash.Padding = new System.Windows.Forms.Padding(3);
			this.tpFlash.Size = new System.Drawing.Size(707, 324);
			this.tpFlash.TabIndex = 0;
			this.tpFlash.Text = "Flash Firmware";
			this.tpFlash.UseVisualStyleBackColor = true;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(133, 8);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(70, 13);
			this.label5.TabIndex = 57;
			this.label5.Text = "Adresse TSG";
			// 
			// lDoorAddr
			// 
			this.lDoorAddr.AutoSize = true;
			this.lDoorAddr.Location = new System.Drawing.Point(294, 30);
			this.lDoorAddr.Name = "lDoorAddr";
			this.lDoorAddr.Size = new System.Drawing.Size(125, 13);
			this.lDoorAddr.TabIndex = 56;
			this.lDoorAddr.Text = "Adresse Türplatine (1...4)";
			// 
			// udAddr
			// 
			this.udAddr.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.udAddr.Location = new System.Drawing.Point(36, 6);
			this.udAddr.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
			this.udAddr.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.udAddr.Name = "udAddr";
			this.udAddr.Size = new System.Drawing.Size(79, 20);
			this.udAddr.TabIndex = 55;
			this.udAddr.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			// 
			// pFlashButtons
			// 
			this.pFlashButtons.Controls.Add(this.btnFlashLeer);
			this.pFlashButtons.Controls.Add(this.btnReadBlock);
			this.pFlashButtons.Controls.Add(this.udBlockNo);
			this.pFlashButtons.Controls.Add(this.btnVglSDCard);
			this.pFlashButtons.Controls.Add(this.btnVglMemo);
			this.pFlashButtons.Controls.Add(this.btnVersion);
			this.pFlashButtons.Controls.Add(this.btnFlash);
			this.pFlashButtons.Controls.Add(this.btnReadHeader);
			this.pFlashButtons.Enabled = false;
			this.pFlashButtons.Location = new System.Drawing.Point(21, 136);
			this.pFlashButtons.Name = "pFlashButtons";
			this.pFlashButtons.Size = new System.Drawing.Size(230, 182);
			this.pFlashButtons.TabIndex = 54;
			// 
			// udBlockNo
			// 
			this.udBlockNo.Location = new System.Drawing.Point(8, 152);
			this.udBlockNo.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
			this.udBlockNo.Name = "udBlockNo";
			this.udBlockNo.Size = new System.Drawing.Size(86, 20);
			this.udBlockNo.TabIndex = 54;
			this.udBlockNo.Visible = false;
			// 
			// cbPlatine
			// 
			this.cbPlatine.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbPlatine.FormattingEnabled = true;
			this.cbPlatine.Items.AddRange(new object[] {
            "Türplatine 1",
            "Türplatine 2",
            "Türplatine 3",
            "Türplatine 4"});
			this.cbPlatine.Location = new System.Drawing.Point(288, 46);
			this.cbPlatine.Name = "cbPlatine";
			this.cbPlatine.Size = new System.Drawing.Size(152, 21);
			this.cbPlatine.TabIndex = 51;
			this.cbPlatine.Visible = false;
			// 
			// lFirmware
			// 
			this.lFirmware.AutoSize = true;
			this.lFirmware.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lFirmware.ForeColor = System.Drawing.Color.Blue;
			this.lFirmware.Location = new System.Drawing.Point(477, 40);
			this.lFirmware.Name = "lFirmware";
			this.lFirmware.Size = new System.Drawing.Size(197, 25);
			this.lFirmware.TabIndex = 50;
			this.lFirmware.Text = "Firmware für CPU";
			// 
			// label82
			// 
			this.label82.AutoSize = true;
			this.label82.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label82.Location = new System.Drawing.Point(26, 91);
			this.label82.Name = "label82";
			this.label82.Size = new System.Drawing.Size(77, 13);
			this.label82.TabIndex = 45;
			this.label82.Text = "Firmware-Datei";
			// 
			// gbFirmware
			// 
			this.gbFirmware.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(128)));
			this.gbFirmware.Controls.Add(this.label84);
			this.gbFirmware.Controls.Add(this.roStart);
			this.gbFirmware.Controls.Add(this.label79);
			this.gbFirmware.Controls.Add(this.roChecksum);
			this.gbFirmware.Controls.Add(this.label80);
			this.gbFirmware.Controls.Add(this.label81);
			this.gbFirmware.Controls.Add(this.roVersion);
			this.gbFirmware.Controls.Add(this.roSize);
			this.gbFirmware.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.gbFirmware.Location = new System.Drawing.Point(297, 136);
			this.gbFirmware.Name = "gbFirmware";
			this.gbFirmware.Size = new System.Drawing.Size(377, 148);
			this.gbFirmware.TabIndex = 42;
			this.gbFirmware.TabStop = false;
			this.gbFirmware.Text = "Eigenschaften Firmware";
			// 
			// label84
			// 
			this.label84.AutoSize = true;
			this.label84.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label84.Location = new System.Drawing.Point(13, 120);
			this.label84.Name = "label84";
			this.label84.Size = new System.Drawing.Size(66, 13);
			this.label84.TabIndex = 7;
			this.label84.Text = "Startadresse";
			// 
			// roStart
			// 
			this.roStart.Location = new System.Drawing.Point(132, 113);
			this.roStart.Name = "roStart";
			this.roStart.ReadOnly = true;
			this.roStart.Size = new System.Drawing.Size(135, 20);
			this.roStart.TabIndex = 6;
			// 
			// label79
			// 
			this.label79.AutoSize = true;
			this.label79.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label79.Location = new System.Drawing.Point(13, 88);
			this.label79.Name = "label79";
			this.label79.Size = new System.Drawing.Size(71, 13);
			this.label79.TabIndex = 5;
			this.label79.Text = "Checksumme";
			// 
			// roChecksum
			// 
			this.roChecksum.Location = new System.Drawing.Point(132, 81);
			this.roChecksum.Name = "roChecksum";
			this.roChecksum.ReadOnly = true;
			this.roChecksum.Size = new System.Drawing.Size(135, 20);
			this.roChecksum.TabIndex = 4;
			// 
			// label80
			// 
			this.label80.AutoSize = true;
			this.label80.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label80.Location = new System.Drawing.Point(13, 62);
			this.label80.Name = "label80";
			this.label80.Size = new System.Drawing.Size(42, 13);
			this.label80.TabIndex = 3;
			this.label80.Text = "Version";
			// 
			// label81
			// 
			this.label81.AutoSize = true;
			this.label81.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label81.Location = new System.Drawing.Point(13, 32);
			this.label81.Name = "label81";
			this.label81.Size = new System.Drawing.Size(36, 13);
			this.label81.TabIndex = 2;
			this.label81.Text = "Größe";
			// 
			// roVersion
			// 
			this.roVersion.Location = new System.Drawing.Point(132, 55);
			this.roVersion.Name = "roVersion";
			this.roVersion.ReadOnly = true;
			this.roVersion.Size = new System.Drawing.Size(232, 20);
			this.roVersion.TabIndex = 1;
			// 
			// roSize
			// 
			this.roSize.Location = new System.Drawing.Point(132, 29);
			this.roSize.Name = "roSize";
			this.roSize.ReadOnly = true;
			this.roSize.Size = new System.Drawing.Size(135, 20);
			this.roSize.TabIndex = 0;
			// 
			// tpNetwork
			// 
			this.tpNetwork.Controls.Add(this.btnCopyConfig);
			this.tpNetwork.Controls.Add(this.gbReadConfigTCP);
			this.tpNetwork.Controls.Add(this.groupBox1);
			this.tpNetwork.Location = new System.Drawing.Point(4, 22);
			this.tpNetwork.Name = "tpNetwork";
			this.tpNetwork.Padding = new System.Windows.Forms.Padding(3);
			this.tpNetwork.Size = new System.Drawing.Size(707, 324);
			this.tpNetwork.TabIndex = 3;
			this.tpNetwork.Text = "Netzwerkeinstellungen";
			this.tpNetwork.UseVisualStyleBackColor = true;
			// 
			// btnCopyConfig
			// 
			this.btnCopyConfig.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnCopyConfig.Location = new System.Drawing.Point(315, 120);
			this.btnCopyConfig.Name = "btnCopyConfig";
			this.btnCopyConfig.Size = new System.Drawing.Size(75, 23);
			this.btnCopyConfig.TabIndex = 4;
			this.btnCopyConfig.Text = "=>";
			this.btnCopyConfig.UseVisualStyleBackColor = true;
			this.btnCopyConfig.Click += new System.EventHandler(this.btnCopyConfig_Click);
			// 
			// gbReadConfigTCP
			// 
			this.gbReadConfigTCP.Controls.Add(this.erTcpPort);
			this.gbReadConfigTCP.Controls.Add(this.lrTcpPort);
			this.gbReadConfigTCP.Controls.Add(this.erAktIp);
			this.gbReadConfigTCP.Controls.Add(this.lrAktIp);
			this.gbReadConfigTCP.Controls.Add(this.btnReadConfig);
			this.gbReadConfigTCP.Controls.Add(this.erGateway);
			this.gbReadConfigTCP.Controls.Add(this.lrGateway);
			this.gbReadConfigTCP.Controls.Add(this.erNetMask);
			this.gbReadConfigTCP.Controls.Add(this.lrNetmask);
			this.gbReadConfigTCP.Controls.Add(this.erIPAddr);
			this.gbReadConfigTCP.Controls.Add(this.lrIPAddr);
			this.gbReadConfigTCP.Controls.Add(this.cbrDHCP);
			this.gbReadConfigTCP.Controls.Add(this.lrDHCP);
			this.gbReadConfigTCP.Location = new System.Drawing.Point(11, 18);
			this.gbReadConfigTCP.Name = "gbReadConfigTCP";
			this.gbReadConfigTCP.Size = new System.Drawing.Size(290, 300);
			this.gbReadConfigTCP.TabIndex = 3;
			this.gbReadConfigTCP.TabStop = false;
			this.gbReadConfigTCP.Text = "Gelesene Konfiguration";
			// 
			// erTcpPort
			// 
			this.erTcpPort.Enabled = false;
			this.erTcpPort.Location = new System.Drawing.Point(152, 139);
			this.erTcpPort.Name = "erTcpPort";
			this.erTcpPort.Size = new System.Drawing.Size(118, 20);
			this.erTcpPort.TabIndex = 13;
			// 
			// lrTcpPort
			// 
			this.lrTcpPort.AutoSize = true;
			this.lrTcpPort.Location = new System.Drawing.Point(32, 142);
			this.lrTcpPort.Name = "lrTcpPort";
			this.lrTcpPort.Size = new System.Drawing.Size(50, 13);
			this.lrTcpPort.TabIndex = 12;
			this.lrTcpPort.Text = "TCP Port";
			// 
			// erAktIp
			// 
			this.erAktIp.Enabled = false;
			this.erAktIp.Location = new System.Drawing.Point(152, 178);
			this.erAktIp.Name = "erAktIp";
			this.erAktIp.Size = new System.Drawing.Size(118, 20);
			this.erAktIp.TabIndex = 11;
			// 
			// lrAktIp
			// 
			this.lrAktIp.AutoSize = true;
			this.lrAktIp.Location = new System.Drawing.Point(32, 181);
			this.lrAktIp.Name = "lrAktIp";
			this.lrAktIp.Size = new System.Drawing.Size(99, 13);
			this.lrAktIp.TabIndex = 10;
			this.lrAktIp.Text = "Aktuelle IP-Adresse";
			// 
			// btnReadConfig
			// 
			this.btnReadConfig.Location = new System.Drawing.Point(25, 224);
			this.btnReadConfig.Name = "btnReadConfig";
			this.btnReadConfig.Size = new System.Drawing.Size(235, 23);
			this.btnReadConfig.TabIndex = 9;
			this.btnReadConfig.Text = "Konfiguration abfragen";
			this.btnReadConfig.UseVisualStyleBackColor = true;
			this.btnReadConfig.Click += new System.EventHandler(this.btnReadConfig_Click);
			// 
			// erGateway
			// 
			this.erGateway.Enabled = false;
			this.erGateway.Location = new System.Drawing.Point(152, 104);
			this.erGateway.Name = "erGateway";
			this.erGateway.Size = new System.Drawing.Size(118, 20);
			this.erGateway.TabIndex = 7;
			// 
			// lrGateway
			// 
			this.lrGateway.AutoSize = true;
			this.lrGateway.Location = new System.Drawing.Point(32, 107);
			this.lrGateway.Name = "lrGateway";
			this.lrGateway.Size = new System.Drawing.Size(90, 13);
			this.lrGateway.TabIndex = 6;
			this.lrGateway.Text = "Gateway Adresse";
			// 
			// erNetMask
			// 
			this.erNetMask.Enabled = false;
			this.erNetMask.Location = new System.Drawing.Point(152, 78);
			this.erNetMask.Name = "erNetMask";
			this.erNetMask.Size = new System.Drawing.Size(118, 20);
			this.erNetMask.TabIndex = 5;
			// 
			// lrNetmask
			// 
			this.lrNetmask.AutoSize = true;
			this.lrNetmask.Location = new System.Drawing.Point(32, 81);
			this.lrNetmask.Name = "lrNetmask";
			this.lrNetmask.Size = new System.Drawing.Size(76, 13);
			this.lrNetmask.TabIndex = 4;
			this.lrNetmask.Text = "Subnet Maske";
			// 
			// erIPAddr
			// 
			this.erIPAddr.Enabled = false;
			this.erIPAddr.Location = new System.Drawing.Point(152, 52);
			this.erIPAddr.Name = "erIPAddr";
			this.erIPAddr.Size = new System.Drawing.Size(118, 20);
			this.erIPAddr.TabIndex = 3;
			// 
			// lrIPAddr
			// 
			this.lrIPAddr.AutoSize = true;
			this.lrIPAddr.Location = new System.Drawing.Point(32, 55);
			this.lrIPAddr.Name = "lrIPAddr";
			this.lrIPAddr.Size = new System.Drawing.Size(58, 13);
			this.lrIPAddr.TabIndex = 2;
			this.lrIPAddr.Text = "IP-Adresse";
			// 
			// cbrDHCP
			// 
			this.cbrDHCP.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbrDHCP.Enabled = false;
			this.cbrDHCP.FormattingEnabled = true;
			this.cbrDHCP.Items.AddRange(new object[] {
            "Nein",
            "Ja"});
			this.cbrDHCP.Location = new System.Drawing.Point(152, 19);
			this.cbrDHCP.Name = "cbrDHCP";
			this.cbrDHCP.Size = new System.Drawing.Size(118, 21);
			this.cbrDHCP.TabIndex = 1;
			// 
			// lrDHCP
			// 
			this.lrDHCP.AutoSize = true;
			this.lrDHCP.Location = new System.Drawing.Point(32, 22);
			this.lrDHCP.Name = "lrDHCP";
			this.lrDHCP.Size = new System.Drawing.Size(37, 13);
			this.lrDHCP.TabIndex = 0;
			this.lrDHCP.Text = "DHCP";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.eTcpPort);
			this.groupBox1.Controls.Add(this.lTcpPort);
			this.groupBox1.Controls.Add(this.btnSendConfig);
			this.groupBox1.Controls.Add(this.eGateway);
			this.groupBox1.Controls.Add(this.lGateway);
			this.groupBox1.Controls.Add(this.eNetMask);
			this.groupBox1.Controls.Add(this.lNetMask);
			this.groupBox1.Controls.Add(this.eIPAddr);
			this.groupBox1.Controls.Add(this.lIPAddr);
			this.groupBox1.Controls.Add(this.cbDHCP);
			this.groupBox1.Controls.Add(this.lDHCP);
			this.groupBox1.Location = new System.Drawing.Point(396, 18);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(290, 300);
			this.groupBox1.TabIndex = 2;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "groupBox1";
			// 
			// eTcpPort
			// 
			this.eTcpPort.Location = new System.Drawing.Point(152, 139);
			this.eTcpPort.Name = "eTcpPort";
			this.eTcpPort.Size = new System.Drawing.Size(118, 20);
			this.eTcpPort.TabIndex = 15;
			// 
			// lTcpPort
			// 
			this.lTcpPort.AutoSize = true;
			this.lTcpPort.Location = new System.Drawing.Point(32, 142);
			this.lTcpPort.Name = "lTcpPort";
			this.lTcpPort.Size = new System.Drawing.Size(50, 13);
			this.lTcpPort.TabIndex = 14;
			this.lTcpPort.Text = "TCP Port";
			// 
			// btnSendConfig
			// 
			this.btnSendConfig.Location = new System.Drawing.Point(35, 224);
			this.btnSendConfig.Name = "btnSendConfig";
			this.btnSendConfig.Size = new System.Drawing.Size(235, 23);
			this.btnSendConfig.TabIndex = 8;
			this.btnSendConfig.Text = "Konfiguration senden";
			this.btnSendConfig.UseVisualStyleBackColor = true;
			this.btnSendConfig.Click += new System.EventHandler(this.btnSendConfig_Click);
			// 
			// eGateway
			// 
			this.eGateway.Location = new System.Drawing.Point(152, 104);
			this.eGateway.Name = "eGateway";
			this.eGateway.Size = new System.Drawing.Size(118, 20);
			this.eGateway.TabIndex = 7;
			// 
			// lGateway
			// 
			this.lGateway.AutoSize = true;
			this.lGateway.Location = new System.Drawing.Point(32, 107);
			this.lGateway.Name = "lGateway";
			this.lGateway.Size = new System.Drawing.Size(90, 13);
			this.lGateway.TabIndex = 6;
			this.lGateway.Text = "Gateway Adresse";
			// 
			// eNetMask
			// 
			this.eNetMask.Location = new System.Drawing.Point(152, 78);
			this.eNetMask.Name = "eNetMask";
			this.eNetMask.Size = new System.Drawing.Size(118, 20);
			this.eNetMask.TabIndex = 5;
			// 
			// lNetMask
			// 
			this.lNetMask.AutoSize = true;
			this.lNetMask.Location = new System.Drawing.Point(32, 81);
			this.lNetMask.Name = "lNetMask";
			this.lNetMask.Size = new System.Drawing.Size(76, 13);
			this.lNetMask.TabIndex = 4;
			this.lNetMask.Text = "Subnet Maske";
			// 
			// eIPAddr
			// 
			this.eIPAddr.Location = new System.Drawing.Point(152, 52);
			this.eIPAddr.Name = "eIPAddr";
			this.eIPAddr.Size = new System.Drawing.Size(118, 20);
			this.eIPAddr.TabIndex = 3;
			// 
			// lIPAddr
			// 
			this.lIPAddr.AutoSize = true;
			this.lIPAddr.Location = new System.Drawing.Point(32, 55);
			this.lIPAddr.Name = "lIPAddr";
			this.lIPAddr.Size = new System.Drawing.Size(58, 13);
			this.lIPAddr.TabIndex = 2;
			this.lIPAddr.Text = "IP-Adresse";
			// 
			// cbDHCP
			// 
			this.cbDHCP.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbDHCP.FormattingEnabled = true;
			this.cbDHCP.Items.AddRange(new object[] {
            "Nein",
            "Ja"});
			this.cbDHCP.Location = new System.Drawing.Point(152, 19);
			this.cbDHCP.Name = "cbDHCP";
			this.cbDHCP.Size = new System.Drawing.Size(118, 21);
			this.cbDHCP.TabIndex = 1;
			// 
			// lDHCP
			// 
			this.lDHCP.AutoSize = true;
			this.lDHCP.Location = new System.Drawing.Point(32, 22);
			this.lDHCP.Name = "lDHCP";
			this.lDHCP.Size = new System.Drawing.Size(37, 13);
			this.lDHCP.TabIndex = 0;
			this.lDHCP.Text = "DHCP";
			// 
			// tpUdp
			// 
			this.tpUdp.BackColor = System.Drawing.Color.WhiteSmoke;
			this.tpUdp.Controls.Add(this.lbTSG);
			this.tpUdp.Controls.Add(this.l2UdpName);
			this.tpUdp.Controls.Add(this.gbUDPConfig);
			this.tpUdp.Controls.Add(this.button1);
			this.tpUdp.Controls.Add(this.btnUdpGetConf);
			this.tpUdp.Controls.Add(this.label2);
			this.tpUdp.Controls.Add(this.udListenPort);
			this.tpUdp.Location = new System.Drawing.Point(4, 22);
			this.tpUdp.Name = "tpUdp";
			this.tpUdp.Padding = new System.Windows.Forms.Padding(3);
			this.tpUdp.Size = new System.Drawing.Size(707, 324);
			this.tpUdp.TabIndex = 2;
			this.tpUdp.Text = "UDP";
			// 
			// lbTSG
			// 
			this.lbTSG.FormattingEnabled = true;
			this.lbTSG.Location = new System.Drawing.Point(15, 41);
			this.lbTSG.Name = "lbTSG";
			this.lbTSG.Size = new System.Drawing.Size(153, 199);
			this.lbTSG.TabIndex = 61;
			this.lbTSG.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lbTSG_MouseClick);
			this.lbTSG.SelectedIndexChanged += new System.EventHandler(this.lbTSG_SelectedIndexChanged);
			// 
			// l2UdpName
			// 
			this.l2UdpName.AutoSize = true;
			this.l2UdpName.Location = new System.Drawing.Point(15, 20);
			this.l2UdpName.Name = "l2UdpName";
			this.l2UdpName.Size = new System.Drawing.Size(35, 13);
			this.l2UdpName.TabIndex = 62;
			this.l2UdpName.Text = "Name";
			// 
			// gbUDPConfig
			// 
			this.gbUDPConfig.BackColor = System.Drawing.Color.LightSteelBlue;
			this.gbUDPConfig.Controls.Add(this.pFlashUdp);
			this.gbUDPConfig.Controls.Add(this.eUdpMacAdd);
			this.gbUDPConfig.Controls.Add(this.lUdpMacAddr);
			this.gbUDPConfig.Controls.Add(this.lUdpSnr);
			this.gbUDPConfig.Controls.Add(this.eUdpSnr);
			this.gbUDPConfig.Controls.Add(this.eUdpName);
			this.gbUDPConfig.Controls.Add(this.lUdpName);
			this.gbUDPConfig.Controls.Add(this.eUdpPort);
			this.gbUDPConfig.Controls.Add(this.label6);
			this.gbUDPConfig.Controls.Add(this.btnUdpSendConfig);
			this.gbUDPConfig.Controls.Add(this.eUdpGateway);
			this.gbUDPConfig.Controls.Add(this.label8);
			this.gbUDPConfig.Controls.Add(this.eUdpNetmask);
			this.gbUDPConfig.Controls.Add(this.label9);
			this.gbUDPConfig.Controls.Add(this.eUdpIpAddr);
			this.gbUDPConfig.Controls.Add(this.label10);
			this.gbUDPConfig.Controls.Add(this.cbUdpDHCP);
			this.gbUDPConfig.Controls.Add(this.label11);
			this.gbUDPConfig.Enabled = false;
			this.gbUDPConfig.Location = new System.Drawing.Point(208, 18);
			this.gbUDPConfig.Name = "gbUDPConfig";
			this.gbUDPConfig.Size = new System.Drawing.Size(493, 300);
			this.gbUDPConfig.TabIndex = 60;
			this.gbUDPConfig.TabStop = false;
			this.gbUDPConfig.Text = "Konfiguration";
			// 
			// eFwVersion
			// 
			this.eFwVersion.Location = new System.Drawing.Point(96, 3);
			this.eFwVersion.MaxLength = 14;
			this.eFwVersion.Name = "eFwVersion";
			this.eFwVersion.ReadOnly = true;
			this.eFwVersion.Size = new System.Drawing.Size(110, 20);
			this.eFwVersion.TabIndex = 62;
			// 
			// lFwVersion
			// 
			this.lFwVersion.AutoSize = true;
			this.lFwVersion.Location = new System.Drawing.Point(3, 6);
			this.lFwVersion.Name = "lFwVersion";
			this.lFwVersion.Size = new System.Drawing.Size(87, 13);
			this.lFwVersion.TabIndex = 61;
			this.lFwVersion.Text = "Firmware-Version";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label3.Location = new System.Drawing.Point(3, 35);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(77, 13);
			this.label3.TabIndex = 58;
			this.label3.Text = "Firmware-Datei";
			// 
			// eUdpMacAdd
			// 
			this.eUdpMacAdd.CutCopyMaskFormat = System.Windows.Forms.MaskFormat.ExcludePromptAndLiterals;
			this.eUdpMacAdd.Location = new System.Drawing.Point(320, 59);
			this.eUdpMacAdd.Mask = ">aa-aa-aa-aa-aa-aa";
			this.eUdpMacAdd.Name = "eUdpMacAdd";
			this.eUdpMacAdd.ReadOnly = true;
			this.eUdpMacAdd.Size = new System.Drawing.Size(115, 20);
			this.eUdpMacAdd.TabIndex = 20;
			this.eUdpMacAdd.Text = "000000000000";
			this.eUdpMacAdd.TextMaskFormat = System.Windows.Forms.MaskFormat.ExcludePromptAndLiterals;
			// 
			// lUdpMacAddr
			// 
			this.lUdpMacAddr.AutoSize = true;
			this.lUdpMacAddr.Location = new System.Drawing.Point(237, 62);
			this.lUdpMacAddr.Name = "lUdpMacAddr";
			this.lUdpMacAddr.Size = new System.Drawing.Size(71, 13);
			this.lUdpMacAddr.TabIndex = 19;
			this.lUdpMacAddr.Text = "MAC-Adresse";
			// 
			// lUdpSnr
			// 
			this.lUdpSnr.AutoSize = true;
			this.lUdpSnr.Location = new System.Drawing.Point(237, 22);
			this.lUdpSnr.Name = "lUdpSnr";
			this.lUdpSnr.Size = new System.Drawing.Size(49, 13);
			this.lUdpSnr.TabIndex = 17;
			this.lUdpSnr.Text = "Seriennr.";
			// 
			// eUdpSnr
			// 
			this.eUdpSnr.Enabled = false;
			this.eUdpSnr.Location = new System.Drawing.Point(320, 19);
			this.eUdpSnr.Name = "eUdpSnr";
			this.eUdpSnr.ReadOnly = true;
			this.eUdpSnr.Size = new System.Drawing.Size(94, 20);
			this.eUdpSnr.TabIndex = 16;
			this.eUdpSnr.Text = "?";
			// 
			// eUdpName
			// 
			this.eUdpName.Location = new System.Drawing.Point(102, 20);
			this.eUdpName.MaxLength = 14;
			this.eUdpName.Name = "eUdpName";
			this.eUdpName.Size = new System.Drawing.Size(110, 20);
			this.eUdpName.TabIndex = 15;
			// 
			// lUdpName
			// 
			this.lUdpName.AutoSize = true;
			this.lUdpName.Location = new System.Drawing.Point(6, 23);
			this.lUdpName.Name = "lUdpName";
			this.lUdpName.Size = new System.Drawing.Size(35, 13);
			this.lUdpName.TabIndex = 14;
			this.lUdpName.Text = "Name";
			// 
			// eUdpPort
			// 
			this.eUdpPort.Location = new System.Drawing.Point(320, 118);
			this.eUdpPort.Name = "eUdpPort";
			this.eUdpPort.Size = new System.Drawing.Size(110, 20);
			this.eUdpPort.TabIndex = 13;
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(224, 121);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(50, 13);
			this.label6.TabIndex = 12;
			this.label6.Text = "TCP Port";
			// 
			// btnUdpSendConfig
			// 
			this.btnUdpSendConfig.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnUdpSendConfig.ForeColor = System.Drawing.Color.Red;
			this.btnUdpSendConfig.Location = new System.Drawing.Point(9, 144);
			this.btnUdpSendConfig.Name = "btnUdpSendConfig";
			this.btnUdpSendConfig.Size = new System.Drawing.Size(164, 23);
			this.btnUdpSendConfig.TabIndex = 9;
			this.btnUdpSendConfig.Text = "Konfiguration senden";
			this.btnUdpSendConfig.UseVisualStyleBackColor = true;
			this.btnUdpSendConfig.Click += new System.EventHandler(this.btnUdpSendConfig_Click);
			// 
			// eUdpGateway
			// 
			this.eUdpGateway.Location = new System.Drawing.Point(320, 92);
			this.eUdpGateway.Name = "eUdpGateway";
			this.eUdpGateway.Size = new System.Drawing.Size(110, 20);
			this.eUdpGateway.TabIndex = 7;
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(224, 95);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(90, 13);
			this.label8.TabIndex = 6;
			this.label8.Text = "Gateway Adresse";
			// 
			// eUdpNetmask
			// 
			this.eUdpNetmask.Location = new System.Drawing.Point(102, 118);
			this.eUdpNetmask.Name = "eUdpNetmask";
			this.eUdpNetmask.Size = new System.Drawing.Size(110, 20);
			this.eUdpNetmask.TabIndex = 5;
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(6, 121);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(76, 13);
			this.label9.TabIndex = 4;
			this.label9.Text = "Subnet Maske";
			// 
			// eUdpIpAddr
			// 
			this.eUdpIpAddr.Location = new System.Drawing.Point(102, 92);
			this.eUdpIpAddr.Name = "eUdpIpAddr";
			this.eUdpIpAddr.Size = new System.Drawing.Size(110, 20);
			this.eUdpIpAddr.TabIndex = 3;
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(6, 95);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(58, 13);
			this.label10.TabIndex = 2;
			this.label10.Text = "IP-Adresse";
			// 
			// cbUdpDHCP
			// 
			this.cbUdpDHCP.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbUdpDHCP.FormattingEnabled = true;
			this.cbUdpDHCP.Items.AddRange(new object[] {
            "Nein",
            "Ja"});
			this.cbUdpDHCP.Location = new System.Drawing.Point(102, 59);
			this.cbUdpDHCP.Name = "cbUdpDHCP";
			this.cbUdpDHCP.Size = new System.Drawing.Size(110, 21);
			this.cbUdpDHCP.TabIndex = 1;
			this.cbUdpDHCP.SelectedIndexChanged += new System.EventHandler(this.cbUdpDHCP_SelectedIndexChanged);
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Location = new System.Drawing.Point(6, 62);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(37, 13);
			this.label11.TabIndex = 0;
			this.label11.Text = "DHCP";
			this.label11.Click += new System.EventHandler(this.label11_Click);
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(133, 289);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(68, 23);
			this.button1.TabIndex = 59;
			this.button1.Text = "eigene IPs";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(6, 291);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(53, 13);
			this.label2.TabIndex = 25;
			this.label2.Text = "Listenport";
			// 
			// udListenPort
			// 
			this.udListenPort.Location = new System.Drawing.Point(65, 289);
			this.udListenPort.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
			this.udListenPort.Name = "udListenPort";
			this.udListenPort.Size = new System.Drawing.Size(62, 20);
			this.udListenPort.TabIndex = 24;
			this.udListenPort.Value = new decimal(new int[] {
            9999,
            0,
            0,
            0});
			// 
			// tpMultiReader
			// 
			this.tpMultiReader.Controls.Add(this.btnAskReaderConfig);
			this.tpMultiReader.Controls.Add(this.btnLoadReaderConfig);
			this.tpMultiReader.Controls.Add(this.lReaderConf);
			this.tpMultiReader.Controls.Add(this.btnChooseReaderFile);
			this.tpMultiReader.Controls.Add(this.eReaderFile);
			this.tpMultiReader.Location = new System.Drawing.Point(4, 22);
			this.tpMultiReader.Name = "tpMultiReader";
			this.tpMultiReader.Padding = new System.Windows.Forms.Padding(3);
			this.tpMultiReader.Size = new System.Drawing.Size(707, 324);
			this.tpMultiReader.TabIndex = 4;
			this.tpMultiReader.Text = "Multireader-Konfiguration";
			this.tpMultiReader.UseVisualStyleBackColor = true;
			// 
			// btnAskReaderConfig
			// 
			this.btnAskReaderConfig.Enabled = false;
			this.btnAskReaderConfig.Location = new System.Drawing.Point(544, 86);
			this.btnAskReaderConfig.Name = "btnAskReaderConfig";
			this.btnAskReaderConfig.Size = new System.Drawing.Size(75, 23);
			this.btnAskReaderConfig.TabIndex = 50;
			this.btnAskReaderConfig.Text = "Abfragen";
			this.btnAskReaderConfig.UseVisualStyleBackColor = true;
			this.btnAskReaderConfig.Click += new System.EventHandler(this.btnAskReaderConfig_Click);
			// 
			// btnLoadReaderConfig
			// 
			this.btnLoadReaderConfig.Enabled = false;
			this.btnLoadReaderConfig.Location = new System.Drawing.Point(42, 86);
			this.btnLoadReaderConfig.Name = "btnLoadReaderConfig";
			this.btnLoadReaderConfig.Size = new System.Drawing.Size(75, 23);
			this.btnLoadReaderConfig.TabIndex = 49;
			this.btnLoadReaderConfig.Text = "Laden";
			this.btnLoadReaderConfig.UseVisualStyleBackColor = true;
			this.btnLoadReaderConfig.Click += new System.EventHandler(this.btnLoadReaderConfig_Click);
			// 
			// lReaderConf
			// 
			this.lReaderConf.AutoSize = true;
			this.lReaderConf.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lReaderConf.Location = new System.Drawing.Point(26, 9);
			this.lReaderConf.Name = "lReaderConf";
			this.lReaderConf.Size = new System.Drawing.Size(97, 13);
			this.lReaderConf.TabIndex = 48;
			this.lReaderConf.Text = "Konfigurationsdatei";
			// 
			// cons
			// 
			this.cons.AccessibleRole = System.Windows.Forms.AccessibleRole.Sound;
			this.cons.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.cons.BackColor = System.Drawing.SystemColors.WindowText;
			this.cons.Font = new System.Drawing.Font("Lucida Console", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.cons.ForeColor = System.Drawing.SystemColors.Window;
			this.cons.Location = new System.Drawing.Point(6, 3);
			this.cons.Multiline = true;
			this.cons.Name = "cons";
			this.cons.ReadOnly = true;
			this.cons.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.cons.Size = new System.Drawing.Size(500, 135);
			this.cons.TabIndex = 1;
			this.cons.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.cons_MouseDoubleClick);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(13, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(58, 13);
			this.label1.TabIndex = 21;
			this.label1.Text = "IP-Adresse";
			// 
			// cbIpTsg8
			// 
			this.cbIpTsg8.FormattingEnabled = true;
			this.cbIpTsg8.Location = new System.Drawing.Point(77, 6);
			this.cbIpTsg8.Name = "cbIpTsg8";
			this.cbIpTsg8.Size = new System.Drawing.Size(137, 21);
			this.cbIpTsg8.TabIndex = 20;
			// 
			// Port
			// 
			this.Port.AutoSize = true;
			this.Port.Location = new System.Drawing.Point(231, 8);
			this.Port.Name = "Port";
			this.Port.Size = new System.Drawing.Size(26, 13);
			this.Port.TabIndex = 22;
			this.Port.Text = "Port";
			// 
			// udTCPPort
			// 
			this.udTCPPort.Increment = new decimal(new int[] {
            100,
            0,
            0,
            0});
			this.udTCPPort.Location = new System.Drawing.Point(272, 6);
			this.udTCPPort.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
			this.udTCPPort.Name = "udTCPPort";
			this.udTCPPort.Size = new System.Drawing.Size(79, 20);
			this.udTCPPort.TabIndex = 23;
			this.udTCPPort.Value = new decimal(new int[] {
            4000,
            0,
            0,
            0});
			// 
			// pIpAddress
			// 
			this.pIpAddress.Controls.Add(this.label1);
			this.pIpAddress.Controls.Add(this.udTCPPort);
			this.pIpAddress.Controls.Add(this.cbIpTsg8);
			this.pIpAddress.Controls.Add(this.Port);
			this.pIpAddress.Location = new System.Drawing.Point(237, 38);
			this.pIpAddress.Name = "pIpAddress";
			this.pIpAddress.Size = new System.Drawing.Size(369, 44);
			this.pIpAddress.TabIndex = 24;
			// 
			// tcResults
			// 
			this.tcResults.Alignment = System.Windows.Forms.TabAlignment.Bottom;
			this.tcResults.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tcResults.Controls.Add(this.tpResults);
			this.tcResults.Controls.Add(this.tpCons);
			this.tcResults.Location = new System.Drawing.Point(24, 446);
			this.tcResults.Name = "tcResults";
			this.tcResults.SelectedIndex = 0;
			this.tcResults.Size = new System.Drawing.Size(520, 173);
			this.tcResults.TabIndex = 25;
			// 
			// tpResults
			// 
			this.tpResults.Controls.Add(this.memo);
			this.tpResults.Location = new System.Drawing.Point(4, 4);
			this.tpResults.Name = "tpResults";
			this.tpResults.Padding = new System.Windows.Forms.Padding(3);
			this.tpResults.Size = new System.Drawing.Size(512, 147);
			this.tpResults.TabIndex = 0;
			this.tpResults.Text = "Ergebnisse";
			this.tpResults.UseVisualStyleBackColor = true;
			// 
			// tpCons
			// 
			this.tpCons.Controls.Add(this.cons);
			this.tpCons.Location = new System.Drawing.Point(4, 4);
			this.tpCons.Name = "tpCons";
			this.tpCons.Padding = new System.Windows.Forms.Padding(3);
			this.tpCons.Size = new System.Drawing.Size(512, 147);
			this.tpCons.TabIndex = 1;
			this.tpCons.Text = "Console";
			this.tpCons.UseVisualStyleBackColor = true;
			// 
			// open2
			// 
			this.open2.FileName = "*.conf";
			this.open2.Filter = "Conf-Files|*.conf|Alle|*.*";
			// 
			// pFlashUdp
			// 
			this.pFlashUdp.Controls.Add(this.eFwVersion);
			this.pFlashUdp.Controls.Add(this.button2);
			this.pFlashUdp.Controls.Add(this.lFwVersion);
			this.pFlashUdp.Controls.Add(this.eUdpFirmware);
			this.pFlashUdp.Controls.Add(this.label3);
			this.pFlashUdp.Controls.Add(this.btnFlashUdp);
			this.pFlashUdp.Location = new System.Drawing.Point(6, 187);
			this.pFlashUdp.Name = "pFlashUdp";
			this.pFlashUdp.Size = new System.Drawing.Size(481, 107);
			this.pFlashUdp.TabIndex = 63;
			// 
			// Mainform
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Gainsboro;
			this.ClientSize = new System.Drawing.Size(742, 646);
			this.Controls.Add(this.cbZK3000);
			this.Controls.Add(this.tcResults);
			this.Controls.Add(this.pIpAddress);
			this.Controls.Add(this.tcMain);
			this.Controls.Add(this.menuMain);
			this.Controls.Add(this.gesendet);
			this.Controls.Add(this.empfangen);
			this.Controls.Add(this.lHelp);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.btnStart);
			this.Controls.Add(this.status);
			this.Name = "Mainform";
			this.Text = "Form1";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Mainform_FormClosing);
			this.Shown += new System.EventHandler(this.Mainform_Shown);
			this.status.ResumeLayout(false);
			this.status.PerformLayout();
			this.menuMain.ResumeLayout(false);
			this.menuMain.PerformLayout();
			this.tcMain.ResumeLayout(false);
			this.tpFlash.ResumeLayout(false);
			this.tpFlash.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.udAddr)).EndInit();
			this.pFlashButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.udBlockNo)).EndInit();
			this.gbFirmware.ResumeLayout(false);
			this.gbFirmware.PerformLayout();
			this.tpNetwork.ResumeLayout(false);
			this.gbReadConfigTCP.ResumeLayout(false);
			this.gbReadConfigTCP.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.tpUdp.ResumeLayout(false);
			this.tpUdp.PerformLayout();
			this.gbUDPConfig.ResumeLayout(false);
			this.gbUDPConfig.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.udListenPort)).EndInit();
			this.tpMultiReader.ResumeLayout(false);
			this.tpMultiReader.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.udTCPPort)).EndInit();
			this.pIpAddress.ResumeLayout(false);
			this.pIpAddress.PerformLayout();
			this.tcResults.ResumeLayout(false);
			this.tpResults.ResumeLayout(false);
			this.tpResults.PerformLayout();
			this.tpCons.ResumeLayout(false);
			this.tpCons.PerformLayout();
			this.pFlashUdp.ResumeLayout(false);
			this.pFlashUdp.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#endregion
	}
}
