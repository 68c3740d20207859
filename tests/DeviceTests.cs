/*
 * Runs drivers for several instruments against simulated serial lines, where each Pty plays the
 * instrument and the tests check both what a driver returns and the exact bytes it sent. Helper
 * factories build the simulated devices: Device, Grace, GcDevice, K2700, Sdg810, Sds804x and Neat
 * each reply to terminated commands from closure state. Tests run their async code through Ui.Run
 * and then compare Ui.Messages, which collects user-facing errors. Global state such as
 * environment variables, the shared port lists g_coms and g_cmbBox, and static WiFi tables is put
 * back by Undo in using blocks, so it is restored even when an assertion throws.
 */
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms.DataVisualization.Charting;
using Base;
using SelleLin;
using Xunit;
using static SelleLin.ComUtil;

namespace Tests
{
    // SelleLin transport and instrument drivers (L1 to L8), a Pty answering as the instrument.
    public class DeviceTests
    {
        /// <summary>
        /// Code page 28591 is ISO-8859-1, which maps every byte 0 to 255 to one char and back, so
        /// binary replies such as the scope preamble survive being built as strings.
        /// </summary>
        static readonly Encoding L1 = Encoding.GetEncoding(28591);

        // A simulated instrument: each command ending in term is answered by answer(command), null for no reply.
        static Pty Device(string term, Func<string, string?> answer)
        {
            // Commands are cut out of the growing Received text, not taken from the trigger. The
            // callback takes the text between the end of the last command and the next term. With
            // term "\n" and Received "a\nb\n", the first reply handles "a" and moves done to 2,
            // and the second handles "b". A null answer sends zero bytes, so the driver sees
            // silence.
            var pty = new Pty();
            int done = 0;
            pty.On(term, () =>
            {
                string r = pty.Received;
                int end = r.IndexOf(term, done, StringComparison.Ordinal);
                string cmd = r.Substring(done, end - done);
                done = end + term.Length;
                return L1.GetBytes(answer(cmd) ?? "");
            });
            return pty;
        }

        /// <summary>
        /// Builds an RS232 connection on the pty path with a given line rate; GraceRun passes 0 as
        /// the rate.
        /// </summary>
        static clsComConnect Rs(Pty pty, int bps = 9600) => new clsComConnect { Name = "COM: dev", ConnectString = pty.Path, comType = eComTypes.RS232, BPS = bps };

        static clsComConnect Visa(string name) => new clsComConnect { ConnectString = name, comType = eComTypes.VISA };

        /// <summary>
        /// Runs its action on Dispose, so a using declaration restores shared state even when an
        /// assertion fails.
        /// </summary>
        sealed class Undo : IDisposable
        {
            readonly Action undo;
            public Undo(Action undo) { this.undo = undo; }
            public void Dispose() => undo();
        }

        /// <summary>
        /// Disposal removes the variable by setting it to null. It does not restore a value it had
        /// before.
        /// </summary>
        static Undo Env(string name, string value)
        {
            Environment.SetEnvironmentVariable(name, value);
            return new Undo(() => Environment.SetEnvironmentVariable(name, null));
        }

        [Fact]
        public void L1_Transport_ScanOpenTalkClose()
        {
            // The pty is created at a fixed device path so that the port scan lists it as "COM:
            // /dev/ttyUSBdev1".
            using var pty = new Pty("/dev/ttyUSBdev1");
            pty.On("ping\n", "pong\r\n").On("AT", "OK\r\n");
            using var env = Env("VISA_RESOURCES", "USB0::1::dev::INSTR=" + pty.Path);
            var cmb = new ComboBox();
            // The combo box registered through AddCmbBox and the discovered ports live in static
            // lists, so both are cleared here for the tests that follow.
            using var undo = new Undo(() => { g_cmbBox.Remove(cmb); g_coms.Clear(); });
            Ui.Run(async () =>
            {
                AddCmbBox(cmb);
                AddCmbBox(cmb);
                // A second AddCmbBox with the same box must not register it twice.
                Assert.Single(g_cmbBox, c => c == cmb);
                await FindComsAsync();
                var items = cmb.Items.Cast<clsComConnect>().ToList();
                // After the scan, the box is read-only and its first entry is selected.
                Assert.Equal((0, ComboBoxStyle.DropDownList), (cmb.SelectedIndex, cmb.DropDownStyle));
                Assert.Contains(items, c => c.Name == "VISA: USB0::1::dev::INSTR" && c.comType == eComTypes.VISA);
                cmb.SelectedItem = items.Single(c => c.Name == "COM: /dev/ttyUSBdev1" && c.comType == eComTypes.RS232);
                var bps = new ComboBox();
                // The rate box is filled, 115200 is picked, and the list is reloaded with new
                // rates. The later BaudRate check of 115200 shows that the reload keeps the
                // selection.
                cmbLoadBPSlist(bps);
                bps.SelectedItem = 115200;
                cmbLoadBPSlist(bps, new[] { 9600, 115200 });
                var con = cmbRead(cmb)!;
                con.BPS = cmbGetBPS(bps);

                var com = new clsCom(con);
                Assert.True(await com.Open());
                Assert.Equal(115200, com.com!.BaudRate);
                // WriteLn returns 0 on success and appends "\n", which fires the pty's "ping\n"
                // reply.
                Assert.Equal(0, com.WriteLn("ping"));
                Assert.Equal("pong", await com.ReadLn());
                Assert.Equal((true, "OK\r\n"), await com.SendExpect("AT", "OK\r\n"));
                Assert.Equal(0, com.WriteBA(L1.GetBytes("ping\n")));
                // ReadDirect(-1) stops at the CR of "pong\r\n", so the LF byte (10) is still
                // queued for ReadDirectBA(1).
                Assert.Equal("pong", await com.ReadDirect(-1));
                Assert.Equal(new byte[] { 10 }, await com.ReadDirectBA(1));
                // Esp32Reset drops DTR and RTS at once and raises both later; Ui.Until polls for
                // the delayed change. Esp32BL first sets RTS high with DTR low, and later swaps
                // them.
                com.Esp32Reset();
                Assert.False(com.com.DtrEnable || com.com.RtsEnable);
                Assert.True(await Ui.Until(() => com.com.RtsEnable && com.com.DtrEnable));
                com.Esp32BL();
                Assert.True(com.com.RtsEnable && !com.com.DtrEnable);
                Assert.True(await Ui.Until(() => com.com.DtrEnable && !com.com.RtsEnable));
                // reopened from a box selecting VISA: the serial port is closed first
                var old = com.com;
                var visaCmb = new ComboBox();
                visaCmb.Items.Add(items.Single(c => c.comType == eComTypes.VISA));
                visaCmb.SelectedIndex = 0;
                // Opening from a box that now selects a VISA entry must close the serial port it
                // held before.
                Assert.True(await com.Open(visaCmb));
                Assert.False(old.IsOpen);
                await com.Close();
                Assert.Equal((clsCom.E_OpenState.Closed, false, false), (com.openState, com.SerRxLoopRunning, com.com.IsOpen));
            });
            Assert.Empty(Ui.Messages);
            // "AT" has no terminator because SendExpect sends the text as given, and the second
            // "ping\n" came from WriteBA.
            Assert.Equal("ping\nATping\n", pty.Received);
        }

        [Fact]
        public void L1_FtdiAndVisa_ListOpenTalk()
        {
            using var pty = new Pty();
            pty.On("ping\n", "pong\n");
            string p = pty.Path;
            // Each FTDI entry maps a device description to the pty path. The expected list shows
            // that "Other 5" is not taken and that names get a "USB: " prefix.
            using var ftdi = Env("FTDI_DEVICES", $"muDMS 7={p};microDMS 2={p};UCM micro 3={p};wDMS 4={p};Other 5={p}");
            using var visa = Env("VISA_RESOURCES", $"USB0::1::dev::INSTR={p};ASRL3::INSTR={p}");
            using var undo = new Undo(g_coms.Clear);
            Ui.Run(async () =>
            {
                FindComs_FTDI();
                FindComs_VISA();
                // Of the two VISA resources only the USB0 one appears, so the ASRL entry is left
                // out of g_coms.
                Assert.Equal(new[] { "USB: muDMS 7", "USB: microDMS 2", "USB: UCM micro 3", "USB: wDMS 4", "VISA: USB0::1::dev::INSTR" }, g_coms.Select(c => c.Name));
                // name-based rate overrides, a later match winning
                foreach (var (c, rate) in g_coms.Zip(new[] { 250000, 1000000, 19200, 115200 }, (c, r) => (c, r)))
                {
                    var f = new clsCom(c);
                    Assert.True(await f.Open());
                    Assert.Equal(rate, f.Connect.BPS);
                    await f.Close();
                }
                var com = new clsCom(g_coms[0]);
                Assert.True(await com.Open());
                Assert.Equal(0, com.WriteLn("ping"));
                Assert.Equal("pong", await com.ReadLn());
                // With offset 2 the "xx" prefix is skipped and only "ping\n" goes out, as the
                // final Received check confirms.
                Assert.Equal(0, com.WriteBA(L1.GetBytes("xxping\n"), 2));
                Assert.Equal("pong", await com.ReadLn());
                // The pty reports neither modem status line.
                Assert.Equal((false, false), com.getModemStatus());
                await com.Close();

                var v = new clsCom(g_coms[4]);
                Assert.True(await v.Open());
                // On a VISA connection ReadDirect returns "" and reports the message checked
                // below.
                Assert.Equal("", await v.ReadDirect(3));
                await v.Close();
            });
            Assert.Equal(new[] { "ReadDirect not supported for VISA" }, Ui.Messages);
            Assert.Equal("ping\nping\n", pty.Received);
        }

        [Fact]
        public void L1_Transport_Refusals()
        {
            Ui.Run(async () =>
            {
                // This port is never opened, so every call here exercises the closed-port paths.
                var com = new clsCom(new clsComConnect { ConnectString = "/dev/null-dev", comType = eComTypes.RS232 });
                Assert.Equal(1, com.Write("x"));
                Assert.Equal(1, com.WriteBA(new byte[] { 1 }));
                // An empty array returns 0: with nothing to send it is not a failure.
                Assert.Equal(0, com.WriteBA(new byte[0]));
                Assert.Equal((false, ""), await com.SendExpect("a", "b"));
                Assert.Equal("", await com.ReadDirect(3));
                Assert.Equal("", await com.ReadLn());
                Assert.False(await com.Open());
                var empty = new ComboBox();
                Assert.Null(cmbRead(empty));
                // With nothing selected, cmbRead gives null and cmbGetBPS falls back to 19200.
                Assert.Equal(19200, cmbGetBPS(empty));
                Assert.False(await new clsCom(empty).Open());
                var wifi = new clsComConnect { comType = eComTypes.WIFI };
                Assert.False(await new clsCom(wifi).Open());
                wifi.IPdata = new clsCom.clsIPdata();
                Assert.False(await new clsCom(wifi).Open());
            });
            // The regex cuts everything after "IOException", because the exception text depends on
            // the OS. Each refused Open adds its messages in call order.
            Assert.Equal(new[] { "Write called for closed port", "Expect called on closed port", "com closed (ReadDirect)", "Open Failed:System.IO.IOException",
                "select com port", "Open Failed: invalid RS232 port string", "open failed: IP not assigned", "open failed: WiFi loop not running" },
                Ui.Messages.Select(m => Regex.Replace(m, @"(?s)(IOException).*", "$1")));
        }

        [Fact]
        public void L1_Transport_ReceiveRules()
        {
            using var pty = new Pty();
            Ui.Run(async () =>
            {
                var com = new clsCom(Rs(pty));
                Assert.True(await com.Open());
                // Both CRLF and a bare LF end a line for ReadLn, and neither is returned.
                pty.Send("a\r\nb\n");
                Assert.Equal("a", await com.ReadLn());
                Assert.Equal("b", await com.ReadLn());
                // ReadLn drained qSerRXcli, yet ReadDirect then reads the same "a" and "b".
                // Received bytes therefore reach both qSerRXcli and qSerRXdirect.
                Assert.Equal(0, com.qSerRXcli.Reader.Count);
                // ReadDirect: -1 up to CR or LF, 0 what is queued, n that many bytes, the partial text on timeout
                Assert.Equal("a", await com.ReadDirect(-1));
                // The empty result is the LF left after ReadDirect(-1) stopped at the CR of
                // "a\r\n".
                Assert.Equal("", await com.ReadDirect(-1));
                Assert.Equal("b", await com.ReadDirect(-1));
                Assert.Equal("", await com.ReadDirect(0));
                pty.Send("xyz12");
                // Waiting until all five bytes are queued keeps ReadDirect(3) from returning early
                // with fewer.
                Assert.True(await Ui.Until(() => com.qSerRXdirect.Reader.Count == 5));
                Assert.Equal("xyz", await com.ReadDirect(3));
                Assert.Equal("12", await com.ReadDirect(0));
                pty.Send("ab");
                // Only two of the five bytes asked for arrive, so after the 1000 ms timeout the
                // partial "ab" is returned.
                Assert.Equal("ab", await com.ReadDirect(5, 1000));
                pty.Send(new byte[] { 0xFF, 0x80, 7 });
                // Bytes above 0x7F come back unchanged, and the third byte, 7, stays queued.
                Assert.Equal(new byte[] { 0xFF, 0x80 }, await com.ReadDirectBA(2));
                Assert.True(await Ui.Until(() => com.qSerRXdirect.Reader.Count == 1));
                // SendExpect drops older bytes before sending, and times out with (false, "")
                Assert.Equal((false, ""), await com.SendExpect("q", "\a", 500));
                // The line already ends in "\n" and Received shows only one newline, so WriteLn
                // does not add a second.
                Assert.Equal(0, com.WriteLn("line\n"));
                Assert.True(pty.WaitFor("line\n"));
                await com.Close();
            });
            Assert.Empty(Ui.Messages);
            Assert.Equal("qline\n", pty.Received);
        }

        [Fact]
        public void L1_WriteBA_Offset_SendsTheRest()
        {
            using var pty = new Pty();
            Ui.Run(async () =>
            {
                var com = new clsCom(Rs(pty));
                Assert.True(await com.Open());
                // The two-argument form sends from the offset to the end ("AB"). The
                // three-argument form sends a count of 2 from the offset ("CD"), so "E" is never
                // sent.
                Assert.Equal(0, com.WriteBA(L1.GetBytes("xxAB"), 2));
                Assert.Equal(0, com.WriteBA(L1.GetBytes("xxCDE"), 2, 2));
                Assert.True(pty.WaitFor("CD"));
                await com.Close();
            });
            Assert.Empty(Ui.Messages);
            Assert.Equal("ABCD", pty.Received);
        }

        [Fact]
        public void L2_UdpLoop_RefusedWithoutWlanIP_SerialLookups()
        {
            // The simulated WLAN list holds a connected network, yet the loop still fails to find
            // an SSID with an IP.
            using var env = Env("WIFI_NETWORKS", "wDMS-dev,02:00:00:00:00:01,-48,6,connected");
            using var undo = new Undo(() => { clsCom.WifiLoopState = Util.E_loopState.off; clsCom.dicWiFiRx.Clear(); });
            var a = new clsCom.clsIPdata { serial = 11, IP = IPAddress.Parse("127.0.0.11") };
            var b = new clsCom.clsIPdata { serial = 12, IP = IPAddress.Parse("127.0.0.12") };
            clsCom.dicWiFiRx[a.IP] = a;
            int ui = 0;
            Ui.Run(async () =>
            {
                // The failed start clears dicWiFiRx and leaves WifiLoopState at start. The second
                // call, made in that state, returns false with no new message, and the UI callback
                // runs only once in total.
                Assert.False(await clsCom.UdpQ_TxRx_loop(() => ui++));
                Assert.Empty(clsCom.dicWiFiRx);
                Assert.Equal(Util.E_loopState.start, clsCom.WifiLoopState);
                Assert.False(await clsCom.UdpQ_TxRx_loop(() => ui++));
            });
            Assert.Equal(new[] { "network SSID and IP not found" }, Ui.Messages);
            Assert.Equal(1, ui);

            clsCom.dicWiFiRx[a.IP] = a;
            clsCom.dicWiFiRx[b.IP] = b;
            // SerialToIPdata looks through dicWiFiRx by serial and returns null when none matches.
            Assert.Same(b, clsCom.SerialToIPdata(12));
            Assert.Null(clsCom.SerialToIPdata(13));
            var dA = new[] { new clsDMS(), new clsDMS() };
            dA[0].C.serial.setValstr("21", false);
            dA[1].C.serial.setValstr("22", false);
            dA[1].Com.Connect.IPdata = b;
            // The array forms match on each clsDMS's C.serial value, and the IP lookup returns
            // that device's Com.Connect.IPdata.
            Assert.Same(dA[1], clsCom.SerialToDMS(dA, 22));
            Assert.Same(b, clsCom.SerialToIPdata(dA, 22));
            Assert.Null(clsCom.SerialToDMS(dA, 23));
            Assert.Null(clsCom.SerialToIPdata(dA, 23));
        }

        // A GRACE sensor leaving the first silent "//1" probes unanswered; speeds gets the line rate at each probe.
        static Pty Grace(List<string> speeds, string version = "2.615", int silent = 0, string skip = "")
        {
            var pty = new Pty();
            pty.On("//1", () =>
            {
                // stty -F reads the line rate the driver has set on the pty at the moment of each
                // probe, so speeds records the rate of every "//1" attempt.
                using var p = Process.Start(new ProcessStartInfo("stty", "-F " + pty.Path + " speed") { RedirectStandardOutput = true, UseShellExecute = false })!;
                speeds.Add(p.StandardOutput.ReadToEnd().Trim());
                // Replies "1:" only once more than silent probes have arrived. With silent 2, the
                // third probe is the first one answered.
                return L1.GetBytes(speeds.Count > silent ? "1:" : "");
            });
            foreach (var (k, v) in new[] { ("/1v", "version:" + version + "\r\n"), ("/1y", "timestamp off"), ("/1x", "binary mode off"),
                ("/1n", "Enter target temperature:"), ("39\n", ":39:"), ("/1r", "RS232 force:"), ("/1m", "Enter gain setting 0-100:"), ("100\n", ":100:"),
                ("/d", "average=4096:"), ("/a", "RS-232 speed=9.6Kbps:"), ("/j", "average=128:"), ("/b", "RS-232 speed=19.2Kbps:"), ("n", "n:") })
            {
                // Leaving one reply out lets a test check how setup handles a step that is never
                // confirmed.
                if (k != skip) pty.On(k, v);
            }
            return pty;
        }

        // GraceSetup on a combo box holding the sensor's port: its code and the ticked boxes, then Reset unticks them.
        static (int, string) GraceRun(Pty pty, bool gStatic)
        {
            // Picks up every static CheckBox property of clsGrace. ticked joins the names of the
            // checked ones, with the first three characters of each name removed.
            var boxes = typeof(clsGrace).GetProperties().Where(p => p.PropertyType == typeof(CheckBox)).ToList();
            Func<string> ticked = () => string.Join(",", boxes.Where(p => ((CheckBox)p.GetValue(null)!).Checked).Select(p => p.Name.Substring(3)));
            (int, string) rtn = (-1, "");
            // The boxes are static, so they are set back to null afterwards and later runs start
            // with none.
            using var undo = new Undo(() => boxes.ForEach(p => p.SetValue(null, null)));
            Ui.Run(async () =>
            {
                boxes.ForEach(p => p.SetValue(null, new CheckBox()));
                var cmb = new ComboBox();
                cmb.Items.Add(Rs(pty, 0));
                cmb.SelectedIndex = 0;
                rtn = (await clsGrace.GraceSetup(cmb, gStatic), ticked());
                clsGrace.Reset();
                Assert.Equal("", ticked());
            });
            return rtn;
        }

        [Fact]
        public void L3_Grace_StaticSetup_TicksEachStep()
        {
            var speeds = new List<string>();
            using var pty = Grace(speeds);
            // Code 0 with every step ticked. The expected stream shows "n" sent as the reply to
            // the "RS232 force:" prompt, and the static path picking /d and /a.
            Assert.Equal((0, "FW2_615,39C,AVG4096,BinaryOFF,BPS9600,RSforce,TSOff,Gain100"), GraceRun(pty, true));
            Assert.Empty(Ui.Messages);
            Assert.Equal(new[] { "9600" }, speeds);
            // The exact stream also fixes the order: three 0x7F bytes, one probe, then each setup
            // command.
            Assert.Equal("\x7f\x7f\x7f//1/1v/1y/1x/1n39\n/1rn/1m100\n/d/a", pty.Received);
        }

        [Fact]
        public void L3_Grace_DynamicAfter19200Fallback_NoSensor_WrongFirmware()
        {
            var speeds = new List<string>();
            using (var pty = Grace(speeds, silent: 2, skip: "39\n"))
            {
                // After two silent probes at 9600 the third one, at 19200, is answered, and setup
                // then runs the dynamic path (/j and /b). "39\n" is never answered, so 39C is
                // missing from the ticks, yet the result is still 0.
                Assert.Equal((0, "FW2_615,AVG128,BinaryOFF,BPS19200,RSforce,TSOff,Gain100"), GraceRun(pty, false));
                Assert.Empty(Ui.Messages);
                Assert.Equal(new[] { "9600", "9600", "19200" }, speeds);
            }
            speeds.Clear();
            using (var pty = Grace(speeds, silent: 9))
            {
                // With no answer at all, two probes at each rate are tried before result 3 and
                // "Sensor not found".
                Assert.Equal((3, ""), GraceRun(pty, true));
                Assert.Equal(new[] { "Sensor not found" }, Ui.Messages);
                Assert.Equal(new[] { "9600", "9600", "19200", "19200" }, speeds);
            }
            using (var pty = Grace(speeds, "2.700"))
            {
                // A wrong firmware version stops setup with result 1 before any "/1y" is sent.
                Assert.Equal((1, ""), GraceRun(pty, true));
                Assert.Equal(new[] { "downgrade to firmware 2.615" }, Ui.Messages);
                Assert.DoesNotContain("/1y", pty.Received);
            }
        }

        // A GC echoing each command before its answer: the rest of the IDN line follows the echo 50 ms later.
        static Pty GcDevice(bool idn = true)
        {
            int n = 0;
            Pty? pty = null;
            pty = Device("\n", c =>
            {
                // The echo and the rest of the line arrive 50 ms apart, so Init must join the
                // split IDN reply.
                if (c == "/idn" && idn) { pty!.Send("/idn"); Thread.Sleep(50); return " GC-dev 1.0\r\n"; }
                // num and den read n before the increment, so the k-th "/test ND" reply (k from 0)
                // gives num 10k and den 100k.
                return c == "/test ND" ? $"/test ND ' num={n * 10},den={n++ * 100},unkwn=-1\r\n" : null;
            });
            return pty;
        }

        [Fact]
        public void L4_GC_InitAndAveragedND()
        {
            using var pty = GcDevice();
            Ui.Run(async () =>
            {
                var gc = new clsGC();
                Assert.True(await gc.Init(Rs(pty)));
                // Three "/test ND" requests in all give 0/0, 10/100 and 20/200. The expected (15,
                // 150) is the mean of the last two.
                Assert.Equal((15, 150), await gc.getND(2));
                await gc.Com.Close();
            });
            Assert.Empty(Ui.Messages);
            Assert.Equal("/idn\n/test ND\n/test ND\n/test ND\n", pty.Received);
        }

        [Fact]
        public void L4_GC_Refusals()
        {
            using var pty = GcDevice(false);
            Ui.Run(async () =>
            {
                var gc = new clsGC();
                // getND before Init returns (0, 0) and reports "GC not open".
                Assert.Equal((0, 0), await gc.getND(3));
                Assert.False(await gc.Init(Rs(pty)));
                Assert.Equal(clsCom.E_OpenState.Closed, gc.Com.openState);
            });
            Assert.Equal(new[] { "GC not open", "GC IDN Fail" }, Ui.Messages);
            // With no IDN reply, Init sends "/idn" twice before failing and leaves the port
            // Closed.
            Assert.Equal("/idn\n/idn\n", pty.Received);
        }

        // A Keithley 2700 with a scanner card of channels @101 to @120: channel 1 reads 1.25 V, 12 reads 7.5 V, others
        // -0.25 V; routing to another channel or to badChannel fails syst:err?.
        static Pty K2700(string idn = "KEITHLEY INSTRUMENTS INC.,MODEL 2700,4,B09", string badChannel = "none")
        {
            string ch = "";
            return Device("\r\n", c =>
            {
                // ch keeps the last routing command, so later syst:err? and read? replies depend
                // on it.
                if (c.StartsWith("rout:close")) ch = c;
                // The pattern accepts @101 to @109, @110 to @119 and @120. Any other channel, or
                // one containing badChannel, makes syst:err? report a conflict.
                bool bad = ch != "" && (ch.Contains(badChannel) || !Regex.IsMatch(ch, @"\(@1(0[1-9]|1\d|20)\)$"));
                return c == "*idn?" ? idn + "\n" : c == "syst:err?" ? (bad ? "-221,\"Settings conflict\"\n" : "0,\"No error\"\n")
                    : c == "read?" ? (ch.Contains("@101") ? "+1.250000E+00\n" : ch.Contains("@112") ? "+7.500000E+00\n" : "-2.500000E-01\n") : null;
            });
        }

        [Fact]
        public void L5_DMM_K2700AndS3055_InitAndRead()
        {
            using var k = K2700();
            // An SDM3055 on VISA answering a terminated read? with the voltage it is set to.
            double volts = 1.25;
            using var s = Device("\n", c => c == "*IDN?" ? "Siglent Technologies,SDM3055,SDM35HBX,1.01\n" : c == "read?" ? $"{volts}\n" : null);
            using var env = Env("VISA_RESOURCES", "USB0::0xF4EC::0x1206::SDMdev::INSTR=" + s.Path);
            Ui.Run(async () =>
            {
                // a comma-decimal culture: the meters still answer with a dot
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                var dmm = new clsDMM();
                // The port is built at 9600, but Init for a K2700 switches the line to 19200.
                Assert.True(await dmm.Init(Rs(k), clsDMM.E_DMMtype.K2700));
                Assert.Equal(19200, dmm.Com.com!.BaudRate);
                Assert.Equal(1.25, await dmm.GetVoltMeter(1));
                await dmm.Com.Close();

                using var form = new Form();
                var cmbCom = new ComboBox();
                var cmbType = new ComboBox();
                form.Controls.AddRange(new Control[] { cmbCom, cmbType });
                cmbCom.Items.Add(Visa("USB0::0xF4EC::0x1206::SDMdev::INSTR"));
                cmbCom.SelectedIndex = 0;
                clsDMM.cmbLoad(cmbType, clsDMM.E_DMMtype.S3055);
                // cmbLoad fills the type box and selects the given type, which cmbRead returns as
                // the enum.
                Assert.Equal(clsDMM.E_DMMtype.S3055, clsDMM.cmbRead(cmbType));
                var sdm = new clsDMM();
                Assert.True(await sdm.Init(cmbCom, cmbType));
                Assert.Equal(1.25, await sdm.GetVoltMeter());
                volts = -2.5;
                Assert.Equal(-2.5, await sdm.GetVoltMeter());
                await sdm.Com.Close();
            });
            Assert.Empty(Ui.Messages);
            // Channel 1 is routed as @101 and checked with syst:err? before read?.
            Assert.EndsWith("rout:close (@101)\r\nsyst:err?\r\nread?\r\n", k.Received);
            Assert.Equal("*IDN?\nread?\nread?\nread?\nread?\n", s.Received);
        }

        [Fact]
        public void L5_DMM_K2700_SetupOnChannelChange_Refusals()
        {
            using var k = K2700(badChannel: "@103");
            Ui.Run(async () =>
            {
                var dmm = new clsDMM();
                Assert.True(await dmm.Init(Rs(k), clsDMM.E_DMMtype.K2700));
                Assert.Equal(1.25, await dmm.GetVoltMeter(1));
                Assert.Equal(1.25, await dmm.GetVoltMeter(1));
                Assert.Equal(-0.25, await dmm.GetVoltMeter(2));
                Assert.Equal(7.5, await dmm.GetVoltMeter(12));
                // Four reads route only three times: a repeated channel 1 skips "rout:close",
                // while every read still sends "format:elem".
                Assert.Equal((4, 3, 4), (Regex.Matches(k.Received, "format:elem").Count, Regex.Matches(k.Received, "rout:close").Count, Regex.Matches(k.Received, "read\\?").Count));
                // Channel 3 matches badChannel, so syst:err? fails, and the read returns 0.0 with
                // "error: channel not available".
                Assert.Equal(0.0, await dmm.GetVoltMeter(3));
                await dmm.Com.Close();
            });
            Assert.Equal(new[] { "error: channel not available" }, Ui.Messages);
            using var other = K2700("OTHER INC.,MODEL 1");
            // An IDN from another maker fails Init. The message carries the IDN text it received.
            Ui.Run(async () => Assert.False(await new clsDMM { DMMtype = clsDMM.E_DMMtype.K2700 }.Init(Rs(other))));
            Assert.Equal(new[] { "Keithley not found\r\nidn string error:OTHER INC.,MODEL 1" }, Ui.Messages);
        }

        // An SDG810 whose C1:BSWV? reply holds the last FRQ, AMP and OFST sent to it, unless it ignores them.
        static Pty Sdg810(bool obey = true)
        {
            var pty = new Pty();
            string V(string key, string def)
            {
                // Takes the last value sent for key, such as "FRQ,1235". When obey is false
                // nothing sent is ever seen, so the defaults are always returned.
                var m = Regex.Matches(obey ? pty.Received : "", key + @",([-\d.]+)");
                return m.Count > 0 ? m[m.Count - 1].Groups[1].Value : def;
            }
            pty.On("*IDN?", "Siglent Technologies,SDG810,SDG08CBX,1.08\n")
                .On("C1:BSWV?", () => L1.GetBytes($"C1:BSWV WVTP,SINE,FRQ,{V("FRQ", "100")}HZ,PERI,0.01S,AMP,{V("AMP", "2")}V,OFST,{V("OFST", "0")}V,PHSE,0\n"));
            return pty;
        }

        [Fact]
        public void L6_SigGen_InitReadWrite()
        {
            using var pty = Sdg810();
            Ui.Run(async () =>
            {
                var sg = new clsSigGen();
                Assert.True(await sg.Init(Rs(pty)));
                Assert.True(await sg.Full_Read());
                Assert.Equal((100.0, 2.0, 0.0), (sg.Freq, sg.Vpp, sg.Offset));
                // 1234.6 Hz is sent as FRQ 1235, and amplitude and offset go out with two and
                // three decimals. Each set is followed by a C1:BSWV? read-back that updates Freq,
                // Vpp and Offset.
                Assert.True(await sg.Full_Write(1234.6, 2.5, -0.5));
                Assert.Equal((1235.0, 2.5, -0.5), (sg.Freq, sg.Vpp, sg.Offset));
                await sg.Com.Close();
            });
            Assert.Empty(Ui.Messages);
            Assert.Contains("C1:bswv FRQ,1235C1:BSWV?C1:BSWV AMP,2.50C1:BSWV?C1:BSWV OFST,-0.500C1:BSWV?", pty.Received);
        }

        [Fact]
        public void L6_SigGen_UnconfirmedSetsWarnEach_OtherModelRefused()
        {
            using var pty = Sdg810(false);
            using var other = new Pty();
            other.On("*IDN?", "Rigol Technologies,DG1022,DG1D1,00.03\n");
            Ui.Run(async () =>
            {
                var sg = new clsSigGen();
                Assert.True(await sg.Init(Rs(pty)));
                // When no read-back matches, each of the three sets reports its own message, yet
                // Full_Write still returns true and the properties keep the confirmed defaults.
                Assert.True(await sg.Full_Write(1000, 3, 0.5));
                Assert.Equal((100.0, 2.0, 0.0), (sg.Freq, sg.Vpp, sg.Offset));
                await sg.Com.Close();
                Assert.False(await sg.Init(Rs(other)));
                // After the refused Init, Freq_get gets no reply and returns NaN, and the cached
                // Freq stays at 100.
                Assert.Equal((double.NaN, 100.0), (await sg.Freq_get(), sg.Freq));     // no reply
                await sg.Com.Close();
            });
            Assert.Equal(new[] { "freq set error: set:1000 confirm:100", "Vpp set error. set:3 confirm:2", "Offset set error. set:0.5 confirm:0" }, Ui.Messages);
        }

        // An SDS804X on VISA: a query answers the last value set; the waveform is 64, -64, 32, 0 at vgain 0.5, 15000 points.
        static Pty Sds804x(string idn = "Siglent Technologies,SDS804X HD,SDS08A,3.8", bool obey = true)
        {
            // Queries answer from st by the command without "?". Set commands store the text after
            // the first space under the text before it, which gives the "query answers the last
            // value set" behaviour.
            var st = new Dictionary<string, string> { ["*IDN"] = idn, [":CHAN1:COUP"] = "DC", [":CHAN1:SCAL"] = "1.00E+00", [":CHAN1:OFFS"] = "0.00E+00",
                [":TRIG:EDGE:LEV"] = "0.00E+00", [":TIM:SCAL"] = "1.00E-03" };
            // The preamble is an 11-byte prefix plus 346 bytes, of which only the int at 116 and
            // the float at 156 are filled in. BitConverter writes them in the host's byte order.
            var pre = new byte[11 + 346];
            BitConverter.GetBytes(15000).CopyTo(pre, 11 + 116);
            BitConverter.GetBytes(0.5f).CopyTo(pre, 11 + 156);
            return Device("\n", c =>
            {
                if (c == ":WAVeform:PREamble?") return L1.GetString(pre);
                if (c == "WAV:data?") return "#9000000004\x40\xc0\x20\x00\n\n";
                if (c.EndsWith("?")) return st[c.TrimEnd('?')] + "\n";
                int sp = c.IndexOf(' ');
                if (obey) st[c.Substring(0, sp)] = c.Substring(sp + 1);
                return null;
            });
        }

        [Fact]
        public void L7_Scope_InitSettingsWaveform()
        {
            using var pty = Sds804x();
            using var env = Env("VISA_RESOURCES", "USB0::0xF4EC::0x1008::SDSdev::INSTR=" + pty.Path);
            Ui.Run(async () =>
            {
                var sc = new clsScope();
                Assert.True(await sc.Init(Visa("USB0::0xF4EC::0x1008::SDSdev::INSTR")));
                Assert.True(await sc.Full_Read());
                // Full_Read parses the stored defaults, which are written in exponent form such as
                // "1.00E-03".
                Assert.Equal((clsScope.E_coupling.DC, 1e-3, 1.0, 0.0, 0.0), (sc.Coupling[0], sc.Sdiv, sc.Vdiv[0], sc.Offset[0], sc.TrigLvl));
                Assert.Equal(new[] { 1.0, -1.0, 0.5, 0.0 }, sc.data);
                // Wav_Vpp is the span of the samples: 1.0 minus -1.0.
                Assert.Equal(2.0, sc.Wav_Vpp);
                // These values differ from the cached reads, so commands are sent and change_flag
                // is set.
                Assert.True(await sc.Full_Write(clsScope.E_CH.CH1, clsScope.E_coupling.AC, 2e-3, 0.5, -0.25, 0.1));
                Assert.True(sc.change_flag);
                Assert.Equal((clsScope.E_coupling.AC, 2e-3, 0.5, -0.25, 0.1), (sc.Coupling[0], sc.Sdiv, sc.Vdiv[0], sc.Offset[0], sc.TrigLvl));
                // channel 2 keeps its own cache, so the same values are still sent to it
                Assert.True(await sc.Full_Write(clsScope.E_CH.CH2, clsScope.E_coupling.AC, 2e-3, 0.5, -0.25, 0.1));
                Assert.Equal((true, clsScope.E_coupling.AC, 0.5, -0.25), (sc.change_flag, sc.Coupling[1], sc.Vdiv[1], sc.Offset[1]));
                var chart = new Chart();
                chart.ChartAreas.Add(new ChartArea("ChartArea1"));
                chart.Legends.Add(new Legend("Legend1"));
                // WavDataToRolloff returns 0 and plots one series whose X is the sample index and
                // whose Y is the sample value.
                Assert.Equal(0, sc.WavDataToRolloff(new clsChart(chart)));
                Assert.Equal(new[] { (0.0, 1.0), (1, -1), (2, 0.5), (3, 0) }, chart.Series.Single().Points.Select(pt => (pt.XValue, pt.YValues[0])));
                await sc.Com.Close();
            });
            Assert.Empty(Ui.Messages);
            Assert.Contains("WAV:WIDT BYTE\nWAV:INT 3\nWAV:data?\n", pty.Received);
        }

        [Fact]
        public void L7_Scope_SetsSkippedWhenCached_Unconfirmed_OtherModel()
        {
            using var pty = Sds804x(obey: false);
            using var other = Sds804x("Siglent Technologies,SDS1104X-E,SDS1E,8.2");
            using var env = Env("VISA_RESOURCES", "USB0::1::dev::INSTR=" + pty.Path + ";USB0::2::dev::INSTR=" + other.Path);
            Ui.Run(async () =>
            {
                var sc = new clsScope();
                Assert.True(await sc.Init(Visa("USB0::1::dev::INSTR")));
                sc.Coupling[0] = clsScope.E_coupling.DC;
                // With Coupling[0] forced to DC, every requested value equals the cache, so
                // nothing is sent and change_flag stays false. The next assertion shows that only
                // "*IDN?" was ever written.
                Assert.True(await sc.Full_Write(clsScope.E_CH.CH1, clsScope.E_coupling.DC, 1e-3, 1.0, 0.0, 0.0));
                Assert.False(sc.change_flag);
                Assert.Equal("*IDN?\n", pty.Received);
                // The scope ignores the set, so Vdiv_set reports "Vdiv set error" and returns the
                // read-back 1.0 instead of 0.5.
                Assert.Equal(1.0, await sc.Vdiv_set(clsScope.E_CH.CH1, 0.5));
                Assert.Equal(clsScope.E_coupling.DC, await sc.Coupling_set(clsScope.E_CH.CH1, clsScope.E_coupling.GND));
                // A model other than SDS804X fails Init and leaves no VISA session.
                Assert.False(await sc.Init(Visa("USB0::2::dev::INSTR")));
                Assert.Null(sc.Com.mbSession);
            });
            Assert.Equal(new[] { "Vdiv set error", "coupling set error", "SDS804X init failed\r\nSiglent Technologies,SDS1104X-E,SDS1E,8.2\n" }, Ui.Messages);
        }

        // A NEAT stage: "MA n" goes to n * 2.54 encoder counts; after a move or home, "RS" answers busy twice, then "F".
        static Pty Neat()
        {
            // -254000 counts reads as 25.4 mm, so one mm is -10000 counts. MA -10000 means 100
            // mils (2.54 mm) and gives encoder -25400.
            int encoder = -254000, busy = 0;
            return Device("\r", c =>
            {
                // RE and RS return before busy is reset. Every other command, including an unknown
                // one, makes the next two RS polls answer busy.
                if (c == "RE") return "E" + encoder + "\r\n*";
                if (c == "RS") return busy-- > 0 ? "B\r\n*" : "F\r\n*";
                if (c == "MH+") encoder = 0;
                if (c.StartsWith("MA ")) encoder = (int)(int.Parse(c.Substring(3)) * 2.54);
                busy = 2;
                return "*";
            });
        }

        [Fact]
        public void L8_Stage_NeatInitHomeGotoRead()
        {
            using var pty = Neat();
            Ui.Run(async () =>
            {
                var st = new clsStage();
                Assert.True(await st.Init(Rs(pty), clsStage.E_stageType.NEAT));
                // 25.4 mm comes straight from the starting count of -254000.
                Assert.Equal(25.4, await st.ReadMM(), 6);
                Assert.True(await st.Home(false));
                Assert.Equal(0.0, await st.ReadMils());
                // GotoMills(100) sends MA -10000, and the encoder then reads back as 100 mils.
                Assert.Equal(0, await st.GotoMills(100));
                Assert.Equal(100.0, await st.ReadMils(), 6);
                // a no-contact move to 0 goes to 1 mil
                Assert.Equal(0, await st.GotoDist(0, clsUOM.E_UOM.mm, true));
                // The move to 1 mil sends MA -100, giving encoder -254, which is 0.0254 mm.
                Assert.Equal(0.0254, await st.ReadMM(), 6);
                Assert.True(await st.Wait(1000));
                await st.Com.Close();
            });
            Assert.Empty(Ui.Messages);
            // The regex folds each run of three or more RS polls into "RS..", so the check does
            // not depend on how many busy polls happened.
            Assert.StartsWith("MED\rMFD\rRE\rRE\rMH+\rRS..\rRE\rRE\rMA -10000\rRS..\rRE\rRE\rMA -100\r", Regex.Replace(pty.Received, "(RS\r){3,}", "RS..\r"));
        }

        [Fact]
        public void L8_Stage_AirMoves_RangeLimits_NeatSilent()
        {
            int moves = 0;
            using var air = Device("\r", c =>
            {
                if (!c.StartsWith("MA ")) return null;
                if (moves++ == 0) Thread.Sleep(2500);          // the first move takes 2.5 s
                return "!";
            });
            using var neat = Neat();
            using var mute = new Pty();
            Ui.Run(async () =>
            {
                var st = new clsStage();
                Assert.True(await st.Init(Rs(air, 19200), clsStage.E_stageType.AIR));
                // Init for an AIR stage sets the line to 9600, whatever rate the connection asked
                // for.
                Assert.Equal(9600, st.Com.com!.BaudRate);
                Assert.Equal(0, await st.GotoMills(100));      // position unknown: waits as for the full range
                Assert.True(await st.Home(false));
                // Homing sends STOP, PFBOFF 0 and MA 0, and the stage then knows its position. The
                // later ReadMils gives 100 without any RE in Received, so the position comes from
                // the last commanded move.
                Assert.Equal(0, await st.GotoMills(100));
                Assert.Equal(100.0, await st.ReadMils());
                // 3001 mils is refused with result 1 and no MA is sent.
                Assert.Equal(1, await st.GotoMills(3001));
                await st.Com.Close();
                st.StageType = clsStage.E_stageType.NEAT;
                Assert.True(await st.Init(Rs(neat)));
                // For NEAT, 2001 mils is refused with result 2 before any move.
                Assert.Equal(2, await st.GotoMills(2001));
                // A stage that never answers fails Init with -1 in the message, and the port is
                // left Closed.
                Assert.False(await st.Init(Rs(mute)));
                Assert.Equal(clsCom.E_OpenState.Closed, st.Com.openState);
            });
            // Both MA -127000 commands come from GotoMills(100): the one before homing and the one
            // after.
            Assert.Equal("MA -127000 3 1\rSTOP\rPFBOFF 0\rMA 0 3 1\rMA -127000 3 1\r", air.Received);
            Assert.DoesNotContain("MA", neat.Received);
            Assert.Equal(new[] { "max range exceeded", "max range exceeded", "NEAT init failed (-1)" }, Ui.Messages);
        }
    }
}
