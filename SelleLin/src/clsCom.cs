/*
 * Wraps one connection behind common open, close, read and write calls: a serial port, an FTDI
 * device, a VISA session or a WiFi peer. A shared UDP loop serves the WiFi peers. Open closes any
 * previous connection, opens by Connect.comType and starts SerRxLoop. For serial and FTDI,
 * SerRxLoop copies each received byte into qSerRXdirect and each whole line into qSerRXcli.
 * ReadDirect, ReadDirectBA and SendExpect consume the byte channel, while ReadLn consumes the line
 * channel or reads VISA directly. UdpQ_TxRx_loop is static and single-instance: it routes each
 * received datagram to the clsIPdata of its sender in dicWiFiRx and sends whatever is queued in
 * WifiTx. Most failures show a message box and return a status value.
 */
using NationalInstruments.VisaNS;
using System.IO.Ports;
using System.Text;
using FTD2XX_NET;
using System.Diagnostics;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Linq;
using System.Threading.Channels;
using System.Threading.Tasks;
using System.Windows.Forms;
using System;
using static SelleLin.ComUtil;
namespace SelleLin
{
    public class clsCom
    {
        /// <summary>
        /// WifiTx packets with no port are sent to TxPort; the UDP socket listens on RxPort.
        /// </summary>
        public const int TxPort = 60123;
        public const int RxPort = 60124;
        /// <summary>
        /// Keyed by sender address. An address is added only after it reports a non-zero serial,
        /// and the UDP loop clears the table on start and on teardown.
        /// </summary>
        public static ConcurrentDictionary<IPAddress, clsIPdata> dicWiFiRx { get; set; } = new();
        /// <summary>
        /// Outgoing UDP queue. When 1000 packets are pending the oldest is dropped, so a TryWrite
        /// never waits.
        /// </summary>
        public static Channel<Packet> WifiTx { get; set; } = Channel.CreateBounded<Packet>(
        new BoundedChannelOptions(1000)
        {
            FullMode = BoundedChannelFullMode.DropOldest,
            SingleWriter = true,
            SingleReader = true
        });
        public static Util.E_loopState WifiLoopState { get; set; } = Util.E_loopState.off;
        public static IPAddress ipLocal { get; set; } = new IPAddress(0);
        public static IPAddress ipMask { get; set; } = new IPAddress(0);
        public static IPAddress ipBroadcast { get; set; } = new IPAddress(0);
        public static string SSID { get; set; } = "";
        public static string BSSID { get; set; } = "";
        /// <summary>
        /// Whole lines from SerRxLoop, with terminators removed and empty lines skipped. Past 2000
        /// lines the oldest is dropped.
        /// </summary>
        public Channel<string> qSerRXcli = Channel.CreateBounded<string>(
            new BoundedChannelOptions(2000)
            {
                FullMode = BoundedChannelFullMode.DropOldest,
                SingleWriter = true,
                SingleReader = true
            });
        /// <summary>
        /// Every received byte, line terminators included, for the raw readers. Past 9000 bytes the
        /// oldest is dropped.
        /// </summary>
        public Channel<byte> qSerRXdirect = Channel.CreateBounded<byte>(
            new BoundedChannelOptions(9000)
            {
                FullMode = BoundedChannelFullMode.DropOldest,
                SingleWriter = true,
                SingleReader = true
            });

        /// <summary>
        /// One FTDI handle per instance, closed and reopened by Open.
        /// </summary>
        private FTDI ftdi { get; set; } = new FTDI();
        public clsComConnect Connect = new clsComConnect();

        /// <summary>
        /// Read and write timeout in milliseconds for the SerialPort only; FTDI and VISA use a
        /// fixed 2000.
        /// </summary>
        public int cTimeOut { get; set; } = 2000;
        
        //ctor
        public clsCom(clsComConnect comcon)  // ctor with comConnect
        {
            Connect = new clsComConnect(comcon);
        }
        public clsCom(ComboBox cmb)  // ctor with a combobox
        {
            Connect = new clsComConnect(cmb);
        }
        public clsCom()// normal ctor
        {
        }

        public Task? T_SerRxLoop { get; set; } = null;
        /// <summary>
        /// Close watches this to know when the receive loop has exited.
        /// </summary>
        public bool SerRxLoopRunning { get; set; } = false;

        public MessageBasedSession? mbSession { get; set; } = null;
        public SerialPort? com { get; set; } = null;
        private FTDI.FT_STATUS ftstatus { get; set; } = FTDI.FT_STATUS.FT_OK;
        /// <summary>
        /// SerRxLoop keeps running only while this is Open; Close sets Closing and then Closed to
        /// stop it.
        /// </summary>
        public E_OpenState openState { get; set; } = E_OpenState.Closed;
        public enum E_OpenState {Closed,Opening, Open, Closing};
        public override string ToString()
        {
            return Connect.Name;
        }
        /// <summary>
        /// Empties only the line channel; ClearRxDirect empties the byte channel.
        /// </summary>
        public void RXclear()
        {
            do
            { } while (qSerRXcli.Reader.TryRead(out string? _));
        }
        /// <summary>
        /// Linear search of the current WiFi peers; if two peers share a serial, the first
        /// enumerated wins.
        /// </summary>
        public static clsIPdata? SerialToIPdata(int serial)
        {
            foreach (clsIPdata? ipData in dicWiFiRx.Values)
            {
                if (serial == ipData.serial) return ipData;
            }
            return null;
        }
        /// <summary>
        /// Returns the IPdata of the connection belonging to the first element with a matching
        /// serial, which can itself be null, or null when no element matches.
        /// </summary>
        public static clsIPdata? SerialToIPdata(clsDMS[] dA, int serial)
        {
            foreach (clsDMS dms in dA)
            {
                if (dms.C.serial.Val == serial) return dms.Com.Connect.IPdata; 
            }
            return null;
        }
        public static clsDMS? SerialToDMS(clsDMS[] dA, int serial)
        {
            foreach (clsDMS dms in dA)
            {
                if (dms.C.serial.Val == serial) return dms;
            }
            return null;
        }
        /// <summary>
        /// Per-peer WiFi state. The UDP loop queues each received packet on WiFiRxCh and stamps
        /// lastWiFiRx, which drives keepalives.
        /// </summary>
        public class clsIPdata
        {
            public int serial { get; set; } = 0;
            public Channel<Packet> WiFiRxCh { get; set; } = Channel.CreateBounded<Packet>(
            new BoundedChannelOptions(1000)
            {
                FullMode = BoundedChannelFullMode.DropOldest,
                SingleWriter = true,
                SingleReader = true
            });
            /// <summary>
            /// Updated on every packet from this peer; the UDP loop sends "ka" once this is more
            /// than 7 seconds old.
            /// </summary>
            public DateTime lastWiFiRx { get; set; } = DateTime.Now;
            public override string ToString()
            {
                return serial.ToString() + " " + IP.ToString();
            }
            public bool Online { get; set; } = true;
            public IPAddress IP { get; set; } = IPAddress.Parse("0.0.0.0");
        }
        /// <summary>
        /// Single-instance UDP loop: returns false at once if the loop is not off. It runs until
        /// WifiLoopState is changed from run elsewhere, then tears down and returns true. The
        /// SSID/IP check failing, or a socket error, also returns false.
        /// </summary>
        public static async Task<bool> UdpQ_TxRx_loop(Action uiUpdate)
        {
            // The start state is set before the first await, so a second call made in the meantime
            // sees it and returns false.
            if (WifiLoopState != Util.E_loopState.off) return false;

            WifiLoopState = Util.E_loopState.start;
            dicWiFiRx.Clear();
            ComUtil.clsWifi cw = ComUtil.clsWifi.Load();
            UdpClient udp = null;
            // Load leaves ipAddr as IPAddress.None when no wireless adapter matched, and in that
            // case no socket is opened.
            if (cw.strSSID == "" || cw.ipAddr == IPAddress.None)
            {
                return await teardown("network SSID and IP not found");
            }
            ipLocal = cw.ipAddr;
            ipMask = cw.ipMask;
            ipBroadcast = cw.ipBC;
            SSID = cw.strSSID;
            BSSID = cw.strBSSID;

            uiUpdate(); // update Wifi UI fields

            // One socket bound to RxPort both receives from every peer and sends.
            udp = new UdpClient(RxPort);
            uiUpdate();// update WiFi UI

            Stopwatch swPing = Stopwatch.StartNew();
            WifiLoopState = Util.E_loopState.run;
            // Each pass waits 10 ms, drains received datagrams, drains the send queue, then about
            // once a second queues keepalives.
            while (WifiLoopState == Util.E_loopState.run)
            {
                await Task.Delay(10);
                while (udp.Available > 0)  //WiFi RX
                {
                    UdpReceiveResult rx;
                    try { rx = await udp.ReceiveAsync(); }  // no timeout  so must check avail is > 0 first
                    catch (SocketException e) { return await fail(e); }
                    // Datagrams are decoded as ASCII and trimmed, so trailing newlines or spaces
                    // from the peer are removed.
                    Packet P = new Packet(Encoding.ASCII.GetString(rx.Buffer).Trim(), rx.RemoteEndPoint.Address, rx.RemoteEndPoint.Port);
                    // An unknown sender must identify itself first. A message starting "getConfig
                    // " is parsed for its serial key. Anything else, or a zero serial, gets a
                    // "getConfig" request back and the datagram is dropped.
                    if (!dicWiFiRx.ContainsKey(rx.RemoteEndPoint.Address))
                    { //not in dic
                        int serial = 0;
                        if (P.Str.StartsWith("getConfig "))
                        {
                            List<string> lstr = Util.lineSplit(P.Str);
                            serial = Util.keyToValInt("serial", lstr);
                        }
                        if (serial == 0)
                        {
                            // Port -1 makes the send stage use TxPort.
                            WifiTx.Writer.TryWrite(new Packet("getConfig", rx.RemoteEndPoint.Address, -1));
                            continue;
                        }
                        //has serial number
                        clsIPdata ipdata = new clsIPdata();
                        ipdata.serial = serial;
                        ipdata.IP = P.IP;
                        dicWiFiRx.TryAdd(rx.RemoteEndPoint.Address, ipdata);
                        uiUpdate();
                    }
                    // The packet that registered the peer is delivered too, so its getConfig reply
                    // still reaches the peer's channel.
                    dicWiFiRx[rx.RemoteEndPoint.Address].WiFiRxCh.Writer.TryWrite(P);
                    dicWiFiRx[rx.RemoteEndPoint.Address].lastWiFiRx = DateTime.Now; // used to determine if Online
                }
                // Everything queued is sent before the next receive pass; a send error ends the
                // loop through fail.
                while (WifiTx.Reader.Count > 0)   ///wifi TX 
                {
                    Packet P;
                    if (WifiTx.Reader.TryRead(out P))
                    {
                        // A port of 0 or below means none was given, so TxPort is used.
                        if (P.Port <= 0) P.Port = TxPort;
                        IPEndPoint ep = new IPEndPoint(P.IP, P.Port);
                        byte[] b = Encoding.ASCII.GetBytes(P.Str);
                        try { await udp.SendAsync(b, b.Length, ep); }
                        catch (SocketException e) { return await fail(e); }
                    }
                    else
                    {
                        MessageBox.Show("WifiTx dequeue failed" + P?.IP);
                    }
                }
                //keepAlives
                if (swPing.ElapsedMilliseconds > 1000)
                {
                    // Each peer silent for more than 7 seconds gets a "ka" packet, repeated about
                    // every second until it answers.
                    swPing.Restart();
                    foreach (var kvp in dicWiFiRx)
                    {
                        if ((DateTime.Now - kvp.Value.lastWiFiRx).TotalSeconds > 7)
                        {
                            WifiTx.Writer.TryWrite(new Packet("ka", kvp.Value.IP));
                        }
                    }
                }
            } // end of main loop 

            return await teardown("", true);

            // Clears the peer table so SerialToIPdata finds nothing after the loop ends, refreshes
            // the UI and releases the socket. It does not change WifiLoopState itself.
            async Task<bool> teardown(string msg = "", bool rtn = false)
            {
                if (msg != "")   MessageBox.Show(msg);
                dicWiFiRx.Clear();
                uiUpdate();
                if (udp != null)
                {
                    udp.Close();
                    udp.Dispose();
                }
                return rtn;
            }

            // A socket error ends the loop as a stop would, so the socket is freed and a new start
            // is not refused.
            async Task<bool> fail(SocketException e)
            {
                WifiLoopState = Util.E_loopState.off;
                return await teardown(e.Message);
            }
        }
      
        public void ClearRxDirect()
        {
            do
            { } while (qSerRXdirect.Reader.TryRead(out _));
        }
        /// <summary>
        /// bToRd picks the mode: a negative value reads up to the first CR or LF (not included),
        /// zero reads as many bytes as are queued now, and a positive value reads that many. When
        /// the timeout passes, whatever was gathered is returned. For example, queued "OK\r\n" read
        /// with -1 returns "OK" and leaves "\n" queued, so the next -1 call returns an empty string
        /// at once.
        /// </summary>
        public async Task<string> ReadDirect(int bToRd, int timeOut = 1500)
        {
            bool EOL = (bToRd < 0);
            if (bToRd == 0) bToRd = qSerRXdirect.Reader.Count;
            // In count mode with nothing queued, it returns at once without waiting or checking
            // the port.
            if (bToRd == 0)
            {
                return "";
            }
            StringBuilder sb = new StringBuilder();
            Stopwatch sw = Stopwatch.StartNew();
            if (openState != E_OpenState.Open) return readResult("com closed (ReadDirect)");

            switch (Connect.comType)
            {
                case eComTypes.RS232:
                case eComTypes.FTDI:
                    while (sw.ElapsedMilliseconds < timeOut)
                    {
                        if (qSerRXdirect.Reader.Count > 0)
                        {
                            qSerRXdirect.Reader.TryRead(out Byte b);
                            if (EOL && (b == '\n' || b == '\r'))
                            {
                                return sb.ToString();
                            }
                            // Each byte is cast straight to char, so bytes above 127 become the
                            // characters U+0080 to U+00FF rather than being decoded.
                            sb.Append((char)b);

                            if (sb.Length == bToRd)
                            {
                                return sb.ToString();
                            }
                        }
                        else
                            await Task.Delay(1);
                    }
                    return readResult();

                case eComTypes.VISA: return readResult("ReadDirect not supported for VISA");
                case eComTypes.WIFI: return readResult("ReadDirect not supported for WIFI");
                default: return readResult();
            }
            string readResult(string msg = "") { if (msg != "") MessageBox.Show(msg); return sb.ToString(); }
        }
       
        /// <summary>
        /// Reads straight from the VISA session, bypassing the channels that SerRxLoop fills; an
        /// error gives an empty array after a message.
        /// </summary>
        public byte[] ReadBA_Visa()
        {
            try
            {
                return mbSession.ReadByteArray();
            }
            catch (Exception e)
            {
                MessageBox.Show("VISA read error:" + e.Message);
                return [];
            }
        }
        /// <summary>
        /// Reads one string from the VISA session; an error gives an empty string after a message.
        /// </summary>
        public string ReadLn_Visa()
        {
            try
            {
                return mbSession.ReadString();
            }
            catch (Exception e)
            {
                MessageBox.Show("VISA read error:" + e.Message);
                return "";
            }
        }
        /// <summary>
        /// Reads raw bytes from the same channel as ReadDirect, with no line mode. With bToRd 0 and
        /// an empty queue, or with a negative bToRd, no count is ever reached, so it gathers
        /// everything that arrives until the timeout.
        /// </summary>
        public async Task<byte[]> ReadDirectBA(int bToRd, int timeout_ms = 1500)
        {
            if (Connect.comType != eComTypes.RS232 && Connect.comType != eComTypes.FTDI) return EmptyBA("ReadBA not supported on this com type");

            List<byte> bL = new List<byte>();

            if (bToRd == 0) bToRd = qSerRXdirect.Reader.Count;

            Stopwatch sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds <= timeout_ms)
            {
                if (qSerRXdirect.Reader.Count > 0)
                {
                    qSerRXdirect.Reader.TryRead(out Byte b);
                    bL.Add(b);
                    if (bL.Count == bToRd) break;

                }
                else
                {
                    await Task.Delay(1);
                }
            }
            return bL.ToArray();
        }
        internal static byte[] EmptyBA(string str = "") { if (str != "") MessageBox.Show(str); return []; } 
        
        /// <summary>
        /// Started by Open on a pool thread. While openState is Open, it reads up to 9999 bytes at
        /// a time from the serial port or FTDI device and hands them to ProcessRx. For VISA and
        /// WIFI it exits at once. SerRxLoopRunning lets Close wait for it to end.
        /// </summary>
        private async Task<int> SerRxLoop()
        {
            StringBuilder sb = new StringBuilder();
            SerRxLoopRunning = true;
            uint bytesRead = 0;
            uint bytesAvail = 0;
            byte[] bA = new byte[9999];
            switch (Connect.comType)
            {
                case eComTypes.RS232:
                    if (com == null) return loopEnd("com is null");
                    while (openState == E_OpenState.Open)
                    {
                        // Reading only the bytes already available keeps the read from waiting on
                        // an idle port, so the openState check comes round again about every
                        // millisecond.
                        bytesAvail = (uint)com.BytesToRead;
                        if (bytesAvail > 0)
                        {
                            if (bytesAvail > 9999) bytesAvail = 9999;
                            bytesRead = (uint)await com.BaseStream.ReadAsync(bA, 0, (int)bytesAvail);
                            ProcessRx(ref bA, ref bytesRead,ref sb);
                        }
                        else
                            await Task.Delay(1);
                    }
                    break;
                case eComTypes.FTDI:
                    while (openState == E_OpenState.Open)
                    {
                        // A failed status is treated like no data and polled again after 1 ms.
                        ftstatus = ftdi.GetRxBytesAvailable(ref bytesAvail);
                        if (ftstatus == FTDI.FT_STATUS.FT_OK && bytesAvail > 0)
                        {
                            if (bytesAvail > 9999) bytesAvail = 9999;
                            ftstatus = ftdi.Read(bA, bytesAvail, ref bytesRead);
                            ProcessRx(ref bA, ref bytesRead, ref sb);
                        }
                        else
                            await Task.Delay(1);
                    }
                    break;
                default: break;// nothing for VISA, Wifi
            }

            return loopEnd();
            int loopEnd(string str = "") {
                if (str != "") MessageBox.Show(str);
                SerRxLoopRunning = false;
                return 0;
            }
        }
        /// <summary>
        /// Feeds both channels from one buffer: every byte goes to qSerRXdirect, and bytes between
        /// terminators build a line for qSerRXcli. CR and LF each end a line and empty lines are
        /// dropped, so "A\r\nB\n" yields "A" and "B". SerRxLoop keeps the StringBuilder across
        /// calls, so a partial line carries over to the next read.
        /// </summary>
        private void ProcessRx(ref byte[] bA, ref uint bytesRead, ref StringBuilder sb)
        {
            for (int i = 0; i < bytesRead; i++)
            {
                qSerRXdirect.Writer.TryWrite(bA[i]);
                if (bA[i] == '\n' || bA[i] == '\r')
                {
                    if (sb.Length > 0)
                        qSerRXcli.Writer.TryWrite(sb.ToString());
                    sb.Clear();
                }
                else
                {
                    sb.Append((char)bA[i]);
                }
            }
        }
        /// <summary>
        /// Adds LF only when it is missing, so "abc\r" is sent as "abc\r\n".
        /// </summary>
        public int WriteLn(string str)
        {
            if (str.EndsWith("\n")) return Write(str);
            return Write(str+'\n');
        }
        /// <summary>
        /// Returns 0 on success, or a code for the failure: 1 port closed, 2 serial exception, 3
        /// FTDI status error, 4 FTDI partial write, 5 VISA exception. The WIFI type matches no
        /// case, sends nothing and returns 0.
        /// </summary>
        public int Write(string data)
        {
            if (openState != E_OpenState.Open) return WriteResult("Write called for closed port",1);

            switch (Connect.comType)
            {
                case eComTypes.RS232:
                    try { com?.Write(data); }
                    catch (Exception e) { return WriteResult("RS232 write exception:" + e.Message,2); }
                    break;
                case eComTypes.FTDI:
                    uint bytesT = 0;
                    ftstatus = ftdi.Write(data, data.Length, ref bytesT);
                    if (ftstatus != FTDI.FT_STATUS.FT_OK) return WriteResult("FTDI write ftstatus error",3);
                    if (bytesT < data.Length) return WriteResult("FTDI partial write",4);
                    break;
                case eComTypes.VISA:
                    try { mbSession.Write(data); }
                    catch (Exception e) { return WriteResult("VISA write exception:" + e.Message,5); }
                    break;
            }
            return 0;
        }
        internal static int WriteResult(string msg = "", int rtn = 0) { if (msg != "") MessageBox.Show(msg); return rtn; }
        /// <summary>
        /// Returns 0 on success or when there is nothing to send, and 1 on any failure. With
        /// bytesToSend -1 it sends from offSet to the end, so a 10-byte array with offSet 4 sends 6
        /// bytes.
        /// </summary>
        public int WriteBA(byte[] data, int offSet = 0, int bytesToSend = -1)
        {
            if (bytesToSend < 0) bytesToSend = data.Length - offSet;
            if (bytesToSend == 0) return 0;// no error - nothing to send
            if (openState != E_OpenState.Open) return 1;
            switch (Connect.comType)
            {
                case eComTypes.RS232:
                    try
                    { com.Write(data, offSet, (bytesToSend)); }
                    catch (Exception e)
                    {
                        MessageBox.Show("Write exception:" + e.Message);
                        return 1;
                    }
                    break;
                case eComTypes.FTDI:
                    uint bytesT = 0;
                    if (offSet == 0)
                    {
                        ftstatus = ftdi.Write(data, data.Length, ref bytesT);
                    }
                    else
                    {
                        ftstatus = ftdi.Write(data.X_SubArray(offSet), data.Length - offSet, ref bytesT);
                    }
                    if (ftstatus != FTDI.FT_STATUS.FT_OK) return 1;
                    if ((bytesT) < (data.Length - offSet)) return 1;
                    break;

                default:
                    MessageBox.Show("writeBA not supported for this com type");
                    return 1;
            }

            return 0;
        }
        /// <summary>
        /// Writes send, then collects received bytes until the text contains expect, and returns
        /// true with everything read so far; bytes after the match stay queued. On timeout it
        /// returns false with an empty string and drops what was read. If send is empty, bytes
        /// already queued are searched as well.
        /// </summary>
        public async Task<(bool rtn, string R1)> SendExpect(string send, string expect, int timeOut = 1500)
        {
            if(openState != E_OpenState.Open) return ExpectFailed("Expect called on closed port");

            StringBuilder sb = new StringBuilder();
            if (send != "")
            {
                // Clearing before the write stops earlier output from matching expect.
                ClearRxDirect();
                Write(send);
            }

            Stopwatch sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < timeOut)
            {
                if (qSerRXdirect.Reader.Count > 0)
                {
                    qSerRXdirect.Reader.TryRead(out byte b);
                    sb.Append((char)b);
                    if (sb.ToString().Contains(expect))
                        return (true,sb.ToString());
                }
                else
                {
                    await Task.Delay(1);
                }
            }
            return ExpectFailed();
        }
        internal static (bool,string) ExpectFailed(string msg = "") { if(msg!="") MessageBox.Show(msg); return (false,"");}

        /// <summary>
        /// Returns the next whole line collected by SerRxLoop, or for VISA reads the session
        /// directly. A closed port gives an empty string without a message.
        /// </summary>
        public async Task<string> ReadLn(int timeOut = 1500)
        {
            if (openState != E_OpenState.Open) return "";
            if (Connect.comType == eComTypes.VISA)
            {
                return ReadLn_Visa();
            }
            else
            {
                return await qSerRXcli.X_dqTimed(timeOut);
            }
        }
        /// <summary>
        /// Reads up to CR or LF from the byte channel. The two channels are filled separately, so a
        /// line read here is still waiting in qSerRXcli.
        /// </summary>
        public async Task<string> ReadLnDirect(int timeOut = 1500)
        {
            return await ReadDirect(-1, timeOut);
        }
        /// <summary>
        /// Ignored unless the port is open; VISA and WIFI have no control lines here.
        /// </summary>
        public void RTS(bool assert)
        {
            if (openState != E_OpenState.Open) return;
            switch (Connect.comType)
            {
                case eComTypes.RS232:
                    if(com!=null) com.RtsEnable = assert;
                    break;
                case eComTypes.FTDI:
                    ftdi.SetRTS(assert);
                    break;
                default:break;
            }
        }
        public void DTR(bool assert)
        {
            if (openState != E_OpenState.Open) return;
            switch (Connect.comType)
            {
                case eComTypes.RS232:
                    if (com != null) com.DtrEnable = assert;
                    break;
                case eComTypes.FTDI:
                    ftdi.SetDTR(assert);
                    break;
                default: break;
            }
        }
        /// <summary>
        /// Starts with DTR off and RTS on, then swaps them after 200 ms. Because it is async void,
        /// callers cannot await it, and the second change happens after the call has returned.
        /// </summary>
        public async void Esp32BL()
        { //bootloader
            if(openState != E_OpenState.Open) return; 
            DTR(false);
            RTS(true);
            await Task.Delay(200);
            DTR(true);
            RTS(false);
        }
        /// <summary>
        /// Lowers both lines, raises RTS after 200 ms and DTR after another 200 ms. Also async
        /// void, so it finishes about 400 ms after returning.
        /// </summary>
        public async void Esp32Reset()
        {
            if (openState != E_OpenState.Open) return;

            DTR(false);
            RTS(false);
            await Task.Delay(200);
            RTS(true);
            await Task.Delay(200);
            DTR(true);
        }
        public async Task<bool> Open(clsComConnect connect)
        {
            // The old port is closed under its own type before the new connection replaces it.
            await Close();
            Connect.Copy(connect);
            return await Open();
        }
        /// <summary>
        /// Changes only the rate and reopens the same endpoint; Open closes the port first.
        /// </summary>
        public async Task<bool> Open(int BPS)
        {
            Connect.BPS = BPS;
            return await Open();
        }
        /// <summary>
        /// Builds a new clsComConnect from the box. With no selection, ConnectString is empty and
        /// comType defaults to RS232, so the open fails with a message.
        /// </summary>
        public async Task<bool> Open(ComboBox cmb)
        {
            await Close();
            Connect = new clsComConnect(cmb);
            return await Open();
        }
        /// <summary>
        /// Closes first, then opens by comType. On success it sets Open before starting SerRxLoop,
        /// because the loop exits as soon as openState is not Open. On any failure openResult
        /// closes again, shows the message and returns false.
        /// </summary>
        public async Task<bool> Open()
        {
            await Close();
            openState = E_OpenState.Opening;
            bool OK = true;
            // Only stale lines are dropped here. Bytes left in qSerRXdirect stay until
            // ClearRxDirect runs, for example from SendExpect.
            RXclear();

            switch (Connect.comType)
            {
                case eComTypes.RS232:
                    {
                        if (Connect.ConnectString == "") return await openResult("Open Failed: invalid RS232 port string", false);

                        // Rates below 300, such as 0, fall back to 19200.
                        if (Connect.BPS < 300) Connect.BPS = 19200;                            
                        com = new SerialPort(Connect.ConnectString, Connect.BPS);
                        com.NewLine = "\n";
                        com.ReadTimeout = cTimeOut;
                        com.WriteTimeout = cTimeOut;
                        try
                        {
                            if (com.IsOpen) com.Close();
                            com.Open();
                        }
                        catch (Exception e) { return await openResult("Open Failed:" + e.ToString(), false); }
                    }
                    break;
                case eComTypes.FTDI:
                    {
                        // For FTDI the stored BPS is overridden by the device name. The checks run
                        // in order and a later match wins, so a name containing both "micro" and
                        // "wDMS" ends at 115200.
                        if (Connect.Name.Contains("muDMS")) Connect.BPS = 250000;
                        if (Connect.Name.Contains("mu2DMS")) Connect.BPS = 250000;
                        if (Connect.Name.Contains("micro")) Connect.BPS = 1000000;
                        if (Connect.Name.Contains("UCM")) Connect.BPS = 19200;
                        if (Connect.Name.Contains("wDMS")) Connect.BPS = 115200;
                        if (Connect.BPS < 300) Connect.BPS = 19200;
                        try
                        {
                            if (ftdi.IsOpen) ftdi.Close();
                            ftstatus = ftdi.OpenByDescription(Connect.ConnectString);
                            if (ftstatus != FTDI.FT_STATUS.FT_OK) return await openResult("Open Failed:FTDI status", false);

                            ftdi.SetBaudRate((uint)Connect.BPS);
                            // Fixed 2000 ms read and write timeouts, 8 data bits with one stop
                            // bit, no parity and no flow control; DTR and RTS are asserted on
                            // open.
                            ftdi.SetTimeouts(2000, 2000);
                            ftdi.SetDataCharacteristics(8, 0, 0);
                            ftdi.SetFlowControl(0, 0, 0);
                            ftdi.SetDTR(true);
                            ftdi.SetRTS(true);
                        }
                        catch (Exception e) { return await openResult("Open Failed:" + e.ToString(), false); }
                    }
                    break;
                case eComTypes.VISA:
                    await Close();
                    try
                    {
                        ResourceManager rm = ResourceManager.GetLocalManager();
                        mbSession = (MessageBasedSession)rm.Open(Connect.ConnectString);
                        mbSession.Timeout = 2000;
                    }
                    catch (Exception e) { return await openResult("Open Failed:" + e.ToString(), false); }
                    break;
                // Nothing is opened for WIFI; the open only checks that a peer is assigned and
                // that the shared UDP loop is running.
                case eComTypes.WIFI:
                    if (Connect.IPdata == null) return await openResult("open failed: IP not assigned", false); 
                    if(WifiLoopState != Util.E_loopState.run) return await openResult("open failed: WiFi loop not running", false);
                    break;
                default:
                    OK = false;
                    break;
            }
            if (!OK) return await openResult("Open Failed", false);
            openState = E_OpenState.Open;
            // The task is stored in T_SerRxLoop but not awaited; Close stops it through openState.
            T_SerRxLoop = Task.Run(SerRxLoop);
            return await openResult("", true);

            async Task<bool> openResult(string msg, bool rtn = false)
            {
                if (rtn == false) await Close();
                if (msg != "") MessageBox.Show(msg);
                return rtn;
            }
        }
        
        /// <summary>
        /// Closes by the current comType, empties the line channel and sets Closed so SerRxLoop
        /// exits. It then waits up to 2 seconds (200 × 10 ms) for the loop to report it has
        /// stopped. It returns 0 in every case; a loop still running after the wait only produces a
        /// message.
        /// </summary>
        public async Task<int> Close()
        {
            openState = E_OpenState.Closing;
            switch (Connect.comType)
            {
                case eComTypes.RS232:
                    try { if (com != null) { com.Close(); } }
                    catch (Exception) { };
                    break;
                case eComTypes.FTDI:
                    ftdi.Close();
                    break;
                case eComTypes.VISA:
                    if (mbSession != null)
                    { mbSession.Dispose(); }
                    mbSession = null;
                    break;
                case eComTypes.WIFI:
                    break;
                default: break;
            }

            //empty the queues
            do
            { } while (qSerRXcli.Reader.TryRead(out _));

            openState = E_OpenState.Closed;
            for (int i = 0; i < 200; i++)
            {
                if (!SerRxLoopRunning) break;
                await Task.Delay(10);
            }
            if (SerRxLoopRunning == true) MessageBox.Show("Close failed (RxTxLoop)");
            return 0;
        }
        /// <summary>
        /// FTDI only: reads the modem status byte and tests bits 1 and 0, so a status of 0x02 gives
        /// CTS true and CD false. A failed status read gives false for both.
        /// </summary>
        public (bool CTS,bool CD) getModemStatus()   
        {
            byte modemStatus = 1;
            // Get the modem status
            if (ftdi.GetModemStatus(ref modemStatus) != FTDI.FT_STATUS.FT_OK)
            {
                Console.WriteLine("Failed to get modem status");
                return (false, false);
            }
            // Extract CTS and CD states
            bool cts = (modemStatus & (1 << 1)) != 0; // Bit 1 corresponds to CTS
            bool cd = (modemStatus & (1 << 0)) != 0; // Bit 0 corresponds to CD
            return (cts, cd);
        }
    }
}
