    /*
     * Finds communication endpoints and fills every registered ComboBox with them: serial ports,
     * FTDI USB devices whose description starts with one of a fixed set of prefixes, and USB VISA
     * resources. FindComsAsync drives this. It probes for the FTDI driver DLL, marks each box as
     * scanning, runs the FindComs_ scanners on a worker thread, then restores the boxes and loads
     * the clsComConnect items found. Each scanner first removes entries of its own type from
     * g_coms, so a rescan replaces them. clsWifi reads the connected wireless network, the visible
     * access points, and the adapter's IPv4 address, mask and derived broadcast address.
     * clsComConnect holds one endpoint's settings, and Packet holds one UDP text message with its
     * peer.
     */
    using System;
    using System.Buffers.Binary;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO.Ports;
    using System.Linq;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using FTD2XX_NET;
    using ManagedNativeWifi;
    using NationalInstruments.VisaNS;
    using static SelleLin.ComUtil;

    namespace SelleLin
    {
        /// <summary>
        /// The static members (g_coms, g_cmbBox, FTDIflag) are shared by every caller. WinForms
        /// boxes must be changed on the UI thread, so FindComsAsync changes the boxes only outside
        /// its Task.Run.
        /// </summary>
        public static class ComUtil
        {
            /// <summary>
            /// FindComsAsync sets this from whether the FTD2XX library can be loaded; when it is
            /// false the FTDI scan is skipped.
            /// </summary>
            public static bool FTDIflag = false;

            #region "Combo RS232 List"


            /// <summary>
            /// Registers a box for FindComsAsync to refill. Returns false only for null, and the
            /// reference check means a box added twice is kept once.
            /// </summary>
            public static bool AddCmbBox(ComboBox cmb)
            {
                if (cmb == null) return false;
                
                var exists = g_cmbBox.Exists(val => val == cmb);
                if (exists == false)
                    g_cmbBox.Add(cmb);

                return true;
            }

            /// <summary>
            /// Holds the results of the last scan. The FindComs_ methods assign a new filtered
            /// list, so a reference taken earlier does not see later changes.
            /// </summary>
            public static List<clsComConnect> g_coms { get; set; } = new List<clsComConnect>();
            public static List<ComboBox> g_cmbBox { get; set; } = new List<ComboBox>();
            /// <summary>
            /// Baud rates that cmbLoadBPSlist offers when no list is passed.
            /// </summary>
            public static int[] BPSlistDefault = new int[] { 9600, 19200, 38400, 57600, 62500, 115200, 125000, 200_000, 250_000, 1000_000 };

            /// <summary>
            /// Adds one RS232 entry per port name. For example, COM3 gets Name "COM: COM3" and
            /// ConnectString "COM3", which Open later passes to SerialPort.
            /// </summary>
            public static void FindComs_RS()
            {
                g_coms = g_coms.FindAll((c) => c.comType != eComTypes.RS232);

                string[] portnames = SerialPort.GetPortNames();
                foreach (string sname in portnames)
                {
                    clsComConnect comcon = new();
                    comcon.Name = "COM: " + sname;
                    comcon.ShortName = sname;
                    comcon.ConnectString = sname;
                    comcon.comType = eComTypes.RS232;

                    g_coms.Add(comcon);
                }
            }
            public static void FindComs_FTDI()
            {
                g_coms = g_coms.FindAll((c) => c.comType != eComTypes.FTDI);

                FTDI ftdi = new();
                uint n = 0;

                // The device count sizes the info array that GetDeviceList then fills.
                ftdi.GetNumberOfDevices(ref n);
                FTDI.FT_DEVICE_INFO_NODE[] fuinfo = new FTDI.FT_DEVICE_INFO_NODE[n];
                ftdi.GetDeviceList(fuinfo);
                foreach (FTDI.FT_DEVICE_INFO_NODE node in fuinfo)
                {
                    // A device is listed only if its description, with leading spaces ignored,
                    // starts with one of these prefixes. The description doubles as ConnectString
                    // because Open uses OpenByDescription.
                    if (node.Description.TrimStart().StartsWith("muDMS") || node.Description.TrimStart().StartsWith("mu2DMS") || node.Description.TrimStart().StartsWith("bDMS") || node.Description.TrimStart().StartsWith("microDMS") || node.Description.TrimStart().StartsWith("wDMS") || node.Description.TrimStart().StartsWith("Welralor") || node.Description.TrimStart().StartsWith("UCM") || node.Description.TrimStart().StartsWith("wDMS"))
                    {
                        clsComConnect comcon = new();
                        comcon.Name = "USB: " + node.Description;
                        comcon.ShortName = node.Description;
                        comcon.ConnectString = node.Description;
                        comcon.comType = eComTypes.FTDI;

                        g_coms.Add(comcon);
                    }
                }
            }
            public static void FindComs_VISA()
            {
                g_coms = g_coms.FindAll((c) => c.comType != eComTypes.VISA);

                // Any exception from the VISA resource manager is swallowed, so a failed query
                // only leaves out VISA entries and the RS232 and FTDI results stay.
                try
                {
                    ResourceManager visaRM = ResourceManager.GetLocalManager();

                    // The search pattern limits results to resource names that start with USB.
                    string[] visaResourceNames = visaRM.FindResources("USB?*");

                    foreach (string visaResourceName in visaResourceNames)
                    {
                        clsComConnect comcon = new();
                        comcon.Name = "VISA: " + visaResourceName;
                        comcon.ShortName = visaResourceName;
                        comcon.ConnectString = visaResourceName;
                        comcon.comType = eComTypes.VISA;

                        g_coms.Add(comcon);
                    }
                }
                catch { }
            }

            /// <summary>
            /// Returns the selected entry, or shows a message and returns null when nothing is
            /// selected. A selected item that is not a clsComConnect also gives null.
            /// </summary>
            public static clsComConnect? cmbRead(ComboBox cmb)
            {
                if (cmb.SelectedIndex < 0)
                {

                    MessageBox.Show("select com port");

                    return null;
                }

                return cmb.SelectedItem as clsComConnect;
            }

            /// <summary>
            /// Rebuilds a baud-rate box and keeps its current rate: the rate is read before Clear
            /// and then reselected by index. A rate missing from the new list gives IndexOf -1,
            /// which leaves nothing selected. An unselected box reads as 19200, so with the default
            /// list it ends with 19200 selected.
            /// </summary>
            public static void cmbLoadBPSlist(ComboBox cmb, int[]? bpsList = null)
            {
                int bps = cmbGetBPS(cmb);
                cmb.Items.Clear();
                if (bpsList == null)
                {
                    foreach (int val in BPSlistDefault)
                        cmb.Items.Add(val);
                    cmb.SelectedIndex = Array.IndexOf(BPSlistDefault, bps);
                    return;
                }

                foreach (int val in bpsList)
                    cmb.Items.Add(val);
                cmb.SelectedIndex = Array.IndexOf(bpsList, bps);
            }

            /// <summary>
            /// Returns 19200 when nothing is selected. The cast relies on the items being boxed
            /// ints, as cmbLoadBPSlist adds them.
            /// </summary>
            public static int cmbGetBPS(ComboBox cmb)
            {
                if (cmb.SelectedIndex < 0 || cmb.SelectedItem == null)
                {
                    return 19200;
                }

                return (int)cmb.SelectedItem;
            }

            #endregion
            #region "Util"

            /// <summary>
            /// Rescans all endpoint types and refills every registered box. The inProg flag makes
            /// an overlapping call return at once instead of queueing. When CanLeaveUnselected is
            /// false, each non-empty box selects its first entry.
            /// </summary>
            public static async Task FindComsAsync(bool CanLeaveUnselected = false)
            {
                if (inProg_FindComsAsync) return;
                inProg_FindComsAsync = true;

#pragma warning disable
                // Loading the DLL with LoadLibrary sets FTDIflag without calling into the FTDI
                // wrapper, and the handle is released straight away.
                IntPtr pdll = LoadLibrary("FTD2XX.DLL");
                if (pdll == IntPtr.Zero) FTDIflag = false; else FTDIflag = true;
                FreeLibrary(pdll);
#pragma warning restore

                // Original back colours are saved per box so they can be restored after the yellow
                // "Scanning..." state; a box added to g_cmbBox during the await keeps its colour.
                Color[] cmbBcolor = new Color[g_cmbBox.Count];
                int idx = 0;

                // DropDown style lets the "Scanning..." text show in an empty box; DropDownList is
                // set again once the scan ends.
                for (idx = 0; idx < g_cmbBox.Count; idx++)
                {
                    g_cmbBox[idx].Items.Clear();
                    g_cmbBox[idx].DropDownStyle = ComboBoxStyle.DropDown;
                    g_cmbBox[idx].Text = "Scanning...";
                    cmbBcolor[idx] = g_cmbBox[idx].BackColor;
                    g_cmbBox[idx].BackColor = Color.Yellow;
                }
                // Clearing here means each scanner's FindAll starts from empty, so g_coms ends up
                // holding only this scan's results.
                g_coms.Clear();

                try
                {
                    // Only the scanning runs on a pool thread. When called from the UI thread, the
                    // code after the await resumes on the UI context, where the boxes are changed.
                    await Task.Run(() =>
                    {
                        FindComs_RS();
                        if (FTDIflag)
                            FindComs_FTDI();
                        FindComs_VISA();
                    });
                }
                finally { inProg_FindComsAsync = false; }

                // Every box gets the same clsComConnect instances from g_coms.ToArray, so a
                // selected item is the same object in all boxes.
                for (int idx2 = 0; idx2 < g_cmbBox.Count; idx2++)
                {
                    g_cmbBox[idx2].BackColor = cmbBcolor.X_Index(idx2, g_cmbBox[idx2].BackColor);
                    g_cmbBox[idx2].Text = "";
                    g_cmbBox[idx2].DropDownStyle = ComboBoxStyle.DropDownList;
                    g_cmbBox[idx2].Items.AddRange(g_coms.ToArray());
                    if (CanLeaveUnselected == false && g_cmbBox[idx2].Items.Count > 0)
                        g_cmbBox[idx2].SelectedIndex = 0;
                }
                inProg_FindComsAsync = false;
            }
            private static bool inProg_FindComsAsync { get; set; } = false;

            /// <summary>
            /// A snapshot of the wireless state when Load ran; nothing here updates it afterwards.
            /// </summary>
            public class clsWifi
            {
                public string strSSID { get; set; } = "";
                public string strBSSID { get; set; } = "";
                public Guid? netGuid { get; set; }

                public IPAddress ipAddr { get; set; } = IPAddress.None;
                public IPAddress ipMask { get; set; } = IPAddress.None;
                public IPAddress ipBC { get; set; } = IPAddress.None;


                /// <summary>
                /// Holds every visible access point with a non-empty SSID, along with its BSSID and
                /// signal strength. With lowFreqOnly, only channels 1 to 14 are kept.
                /// </summary>
                public List<(string SSID, string BSSID, int RSSI)> lstSSID { get; set; } = new();

                /// <summary>
                /// SSID,strBSSID,ipAddr,ipMask
                /// </summary>
                /// <param name="lowFreqOnly"></param>
                /// <returns></returns>
                static public clsWifi Load(bool lowFreqOnly = false)
                {
                    // Load works in three passes. It picks the connected SSID, then scans access
                    // points for that SSID's BSSID and interface id, then in Exit matches the
                    // interface to a network adapter to get its IPv4 data.
                    clsWifi rtn = new();

                    // An SSID starting with wDMS wins over any other; otherwise the first
                    // connected SSID is kept. So "Home" then "wDMS1" gives "wDMS1", and "wDMS1"
                    // then "Home" also gives "wDMS1".
                    foreach (var netid in NativeWifi.EnumerateConnectedNetworkSsids())
                    {
                        if (netid.ToString().StartsWith("wDMS"))
                            rtn.strSSID = netid.ToString();
                        if (rtn.strSSID == "")
                            rtn.strSSID = netid.ToString();
                    }

                    IEnumerable<BssNetworkPack> aps = NativeWifi.EnumerateBssNetworks();
                    rtn.lstSSID.Clear();
                    foreach (var ap in aps)
                    {
                        if (!string.IsNullOrEmpty(ap.Ssid.ToString()))
                        {
                            // Channels 1 to 14 are the 2.4 GHz band, so lowFreqOnly leaves out 5
                            // GHz access points.
                            if (lowFreqOnly)
                            {
                                if (ap.Channel > 0 && ap.Channel < 15)
                                    rtn.lstSSID.Add((ap.Ssid.ToString(), ap.Bssid.ToString(), ap.Rssi));
                            }
                            else
                            {
                                rtn.lstSSID.Add((ap.Ssid.ToString(), ap.Bssid.ToString(), ap.Rssi));
                            }

                            // When several access points share the SSID, the last one enumerated
                            // supplies the BSSID and interface id.
                            if (ap.Ssid.ToString() == rtn.strSSID)
                            {
                                rtn.strBSSID = ap.Bssid.ToString();
                                rtn.netGuid = ap.Interface.Id;
                            }
                        }
                    }

                    return Exit();

                    clsWifi Exit()
                    {
                        var netif = NetworkInterface.GetAllNetworkInterfaces();
                        foreach (var ni in from n in netif
                                           where n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211
                                           where n.OperationalStatus == OperationalStatus.Up
                                           select n)
                        {
                            // Both sides are upper-cased and have braces trimmed so the adapter id
                            // and the Guid compare equal. A null netGuid compares as "NULL", which
                            // no adapter id matches.
                            string com1 = ni.Id.ToUpper().Trim('{', '}');
                            string com2 = (rtn.netGuid == null) ? "NULL" : rtn.netGuid.ToString().ToUpper();
                            if (com1 == com2)
                            {
                                foreach (UnicastIPAddressInformation ip in ni.GetIPProperties().UnicastAddresses)
                                {
                                    // Only IPv4 addresses are taken; when there are several, the
                                    // last one wins.
                                    if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                                    {
                                        rtn.ipAddr = ip.Address;
                                        rtn.ipMask = ip.IPv4Mask;
                                    }
                                }
                            }
                        }

                        byte[] cs = rtn.ipAddr.GetAddressBytes();
                        byte[] ct = rtn.ipMask.GetAddressBytes();
                        byte[] dest = new byte[4];

                        for (int i = 0; i < cs.Length; i++)
                        {
                            dest[i] = (byte)(cs[i] | ~ct[i]);
                        }
                        rtn.ipBC = new IPAddress(dest);

                        return rtn;
                    }
                }

                /// <summary>
                /// Returns the signal strength of the last access point seen with this SSID, or 0
                /// if none matches.
                /// </summary>
                static public int RSSI(string strSSID)
                {
                    NativeWifi.EnumerateConnectedNetworkSsids();
                    IEnumerable<BssNetworkPack> aps = NativeWifi.EnumerateBssNetworks();

                    int rtn = 0;
                    foreach (var ap in aps)
                    {
                        if (ap.Ssid.ToString() == strSSID)
                        {
                            rtn = ap.Rssi;
                        }
                    }
                    return rtn;
                }
            }

            #endregion
            #region "Common"

            /// <summary>
            /// Used only by FindComsAsync to test whether the FTDI native library can be loaded.
            /// </summary>
            [DllImport("kernel32.dll")] private static extern IntPtr LoadLibrary(string dllToLoad);

            [DllImport("kernel32.dll")] private static extern bool FreeLibrary(IntPtr hModule);


            /// <summary>
            /// The scanners here only produce RS232, FTDI and VISA entries. clsCom.Open accepts
            /// WIFI when IPdata is set.
            /// </summary>
            public enum eComTypes { RS232, FTDI, VISA, WIFI }

            #endregion
        }

        #region "Class Definition"

        #region "Connection"

        /// <summary>
        /// Settings for one endpoint. ToString returns Name, which is what a ComboBox displays for
        /// the item.
        /// </summary>
        public class clsComConnect
        {
            public string Name { get; set; } = "";
            public string ShortName { get; set; } = "";
            public string ConnectString { get; set; } = "";

            public eComTypes comType { get; set; }

            /// <summary>
            /// Baud rate. Open replaces values below 300 with 19200 and, for FTDI, overrides the
            /// value by device name.
            /// </summary>
            public int BPS { get; set; } = 19200;


            /// <summary>
            /// Peer data used by the WIFI type; clsCom.Open refuses WIFI while this is null.
            /// </summary>
            public clsCom.clsIPdata IPdata { get; set; }

            public ComboBox Cmb { get; set; }

            public clsComConnect() { }

            /// <summary>
            /// When the box has a selection, its entry's settings are copied and Cmb is set again,
            /// because Copy overwrites Cmb with the source's value. With no selection only Cmb is
            /// set, so ConnectString stays empty.
            /// </summary>
            public clsComConnect(ComboBox cmb)
            {
                if (cmb == null) return;

                Cmb = cmb;

                if (cmb.SelectedIndex < 0 || cmb.SelectedItem == null)
                    return;

                Copy((clsComConnect)cmb.SelectedItem);
                Cmb = cmb;
            }

            public clsComConnect(clsComConnect comcon)
            {
                Copy(comcon);
            }

            /// <summary>
            /// Copies every field, including the Cmb and IPdata references, which are then shared
            /// with the source. A null source resets only ConnectString and comType and leaves
            /// Name, BPS and the rest unchanged.
            /// </summary>
            public void Copy(clsComConnect? c)
            {
                if (c != null)
                {
                    BPS = c.BPS;
                    ConnectString = c.ConnectString;
                    Name = c.Name;
                    ShortName = c.ShortName;
                    comType = c.comType;
                    Cmb = c.Cmb;
                    IPdata = c.IPdata;
                }
                else
                {
                    ConnectString = "";
                    comType = eComTypes.RS232;
                }
            }
            public override string ToString()
            {
                return Name;
            }


        }

        #endregion

        /// <summary>
        /// One UDP text message and its peer. A null IP becomes IPAddress.None, and the default
        /// port -1 makes UdpQ_TxRx_loop use TxPort.
        /// </summary>
        public class Packet
        {
            public string Str;
            public IPAddress IP;
            public int Port;

            public Packet(string str = "", IPAddress iP = null, int port = -1)
            {
                Str = str;
                if (iP != null)
                    IP = iP;
                else
                    IP = IPAddress.None;
                Port = port;
            }



        }

        #endregion
    }
