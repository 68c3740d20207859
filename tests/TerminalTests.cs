/*
 * Drives a real frmTerminal through its controls, one scenario per test. Term shows the form
 * inside Ui.Run, waits for Load, runs the steps, then closes the port and disposes the form.
 * Controls are found by name, and private members are reached by reflection through the Any flags.
 * The device side is a Pty linked under /dev through Dev, so the form's port scan lists it. Checks
 * read Pty.Received, control texts and Ui.Messages, which collects the harness-closed message
 * boxes. Tests that change environment variables or static clsCom state put them back in finally
 * blocks.
 */
using System.IO.Ports;
using System.Net;
using System.Reflection;
using ComTerminal;
using SelleLin;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The ComTerminal jobs T1 to T11, each run through a shown frmTerminal with a Pty as the device.
    /// </summary>
    public class TerminalTests
    {
        /// <summary>
        /// Public and non-public instance members, so reflection reaches private fields and
        /// protected On... methods; static members are not matched.
        /// </summary>
        const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

        /// <summary>
        /// Searches the whole control tree, and throws unless exactly one control has that name.
        /// </summary>
        static T C<T>(Form f, string name) where T : Control { return Ui.Find<T>(f, name); }

        /// <summary>
        /// Reads the form's private com field; if the field were missing, GetValue would be called
        /// on null and throw.
        /// </summary>
        static clsCom Com(frmTerminal f) { return (clsCom)typeof(frmTerminal).GetField("com", Any)!.GetValue(f)!; }

        /// <summary>
        /// Raises a protected On... method of a control, so its designer wiring runs.
        /// </summary>
        static T Raise<T>(Control c, string method, T e) where T : EventArgs
        {
            // Asks for the overload taking exactly T, so OnKeyDown(KeyEventArgs) is found. A
            // handler's exception comes back wrapped in TargetInvocationException. e is returned
            // so callers can read Handled or SuppressKeyPress as set by the form's handlers.
            c.GetType().GetMethod(method, Any, null, new[] { typeof(T) }, null)!.Invoke(c, new object[] { e });
            return e;
        }

        /// <summary>
        /// Asserts that the form's KeyDown handler marked the Enter key as consumed.
        /// </summary>
        static void Enter(Control c) { Assert.True(Raise(c, "OnKeyDown", new KeyEventArgs(Keys.Enter)).SuppressKeyPress); }

        /// <summary>
        /// Polls on the UI thread for up to 10 s and returns false on timeout, so the caller
        /// decides what to assert.
        /// </summary>
        static Task<bool> Got(Pty pty, string text) { return Ui.Until(() => pty.Received.Contains(text), 10000); }

        /// <summary>
        /// A Pty at /dev/ttyUSBterm&lt;name&gt;, so Com Scan lists it; its link goes with it.
        /// </summary>
        sealed class Dev : IDisposable
        {
            public readonly Pty Pty;
            /// <summary>
            /// socat must be able to create this link under /dev, and the test process must be
            /// allowed to write there.
            /// </summary>
            public Dev(string name) { Pty = new Pty("/dev/ttyUSBterm" + name); }
            /// <summary>
            /// Pty.Dispose already tries to delete the link. File.Delete does not throw for a
            /// missing file, so the second delete and a repeated Dispose do no harm.
            /// </summary>
            public void Dispose() { Pty.Dispose(); File.Delete(Pty.Path); }
        }

        /// <summary>
        /// Shows the terminal inside Ui.Run, waits until its Load (port scan, then the rate list)
        /// has finished, runs the steps, then closes the port and the window.
        /// </summary>
        static void Term(Func<frmTerminal, Task> steps)
        {
            Ui.Run(async () =>
            {
                var f = new frmTerminal();
                Exception? err = null;
                try
                {
                    f.Show();
                    // Load is over once cmbBps holds an int selection; the 20 s allows for the
                    // port scan that runs first.
                    Assert.True(await Ui.Until(() => C<ComboBox>(f, "cmbBps").SelectedItem is int, 20000), "Load did not finish");
                    await steps(f);
                    // A port left open is closed through the button, so the form's own close path
                    // runs before teardown.
                    if (Com(f).openState == clsCom.E_OpenState.Open) await ClosePort(f);
                }
                catch (Exception ex)
                {
                    // The error is kept, not rethrown, so the cleanup below still runs; it is
                    // rethrown at the end.
                    err = ex;
                }
                // ComUtil.g_cmbBox is static and outlives this form, so the disposed form's box is
                // taken out of it before the next test builds a new form.
                ComUtil.g_cmbBox.Remove(C<ComboBox>(f, "cmbCom"));
                // Runs whether or not the port is still open.
                await Com(f).Close();
                f.Dispose();
                // A step may have run inside a message box's modal loop; Mono ignores the host's
                // Close there and the run would hang, so it ends only from the outer loop.
                while (new System.Diagnostics.StackTrace().GetFrames().Count(m => m.GetMethod()?.Name == "RunLoop") > 1)
                {
                    await Task.Delay(10);
                }
                // ExceptionDispatchInfo rethrows with the original stack trace; Ui.Run then wraps
                // it in its own "UI test failed" exception.
                if (err != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(err).Throw();
            });
        }

        /// <summary>
        /// Picks the scanned entry of the pty in the port box and clicks Open/Close.
        /// </summary>
        static async Task OpenPort(frmTerminal f, Pty pty)
        {
            var cmb = C<ComboBox>(f, "cmbCom");
            // Single throws if the pty's path is missing from the scanned list or appears twice.
            cmb.SelectedItem = cmb.Items.Cast<clsComConnect>().Single(c => c.ConnectString == pty.Path);
            Click(f, "btnOpenClose");
            Assert.True(await Ui.Until(() => Com(f).openState == clsCom.E_OpenState.Open, 10000), "port not open");
        }

        static async Task ClosePort(frmTerminal f)
        {
            Click(f, "btnOpenClose");
            // Closing counts as done when the status label reads "closed", not when openState
            // changes.
            Assert.True(await Ui.Until(() => C<Label>(f, "lblStatus").Text == "closed", 10000));
        }

        /// <summary>
        /// Clicks a button as a user would: its tab pages come to the front first, since a hidden
        /// button takes no click.
        /// </summary>
        static void Click(Form f, string name)
        {
            var b = C<Button>(f, name);
            // Walks up from the button and selects each enclosing tab page, innermost first,
            // through its parent TabControl.
            for (Control c = b; c.Parent != null; c = c.Parent)
            {
                if (c is TabPage p) ((TabControl)p.Parent).SelectedTab = p;
            }
            b.PerformClick();
        }

        /// <summary>
        /// Answers the next Mono file dialog with path.
        /// </summary>
        static Func<Form, bool> FileAnswer(string path)
        {
            return f =>
            {
                // Any other form gets false and is left open; the harness timer offers it again on
                // its next tick.
                if (f.GetType().Name != "DialogForm") return false;
                // The exact ComboBox type filters out derived combo types, and boxes whose text
                // contains '*' are passed over; the one that is left gets the path.
                f.Controls.OfType<ComboBox>().Single(c => c.GetType() == typeof(ComboBox) && !c.Text.Contains("*")).Text = path;
                // Covers both Save and Open dialogs.
                f.Controls.OfType<Button>().Single(b => b.Text == "Save" || b.Text == "Open").PerformClick();
                // Ui.Run clears OnForm only when the run ends, so one FileAnswer answers every
                // file dialog a test opens.
                return true;
            };
        }

        static string[] Texts(Form f, params string[] names) { return names.Select(n => C<TextBox>(f, n).Text).ToArray(); }

        [Fact]
        public void T1_ComScan_ListsPortsAndVisaYellowWhileScanning()
        {
            // A VISA resource name that the scan should list as given.
            const string visa = "USB0::0xF4EC::0x1008::TERMT1::INSTR";
            try
            {
                Term(async f =>
                {
                    using var dev = new Dev("T1");
                    // Set after Load, so only the scan started by the click can pick it up.
                    Environment.SetEnvironmentVariable("VISA_RESOURCES", visa + "=/tmp/none");
                    var cmb = C<ComboBox>(f, "cmbCom");
                    bool scanning = false;
                    // The flag stays true once any BackColor change finds the box yellow and
                    // reading "Scanning...".
                    cmb.BackColorChanged += (s, e) => scanning |= cmb.BackColor == Color.Yellow && cmb.Text == "Scanning...";
                    Click(f, "btnComScan");
                    Assert.True(await Ui.Until(() => cmb.BackColor != Color.Yellow, 20000));
                    Assert.True(scanning);
                    var items = cmb.Items.Cast<object>().Select(i => i.ToString()).ToList();
                    Assert.Contains("COM: " + dev.Pty.Path, items);
                    Assert.Contains("VISA: " + visa, items);
                    // After the scan, the first entry is selected and the box allows only list
                    // choices.
                    Assert.Equal(0, cmb.SelectedIndex);
                    Assert.Equal(ComboBoxStyle.DropDownList, cmb.DropDownStyle);
                });
            }
            finally
            {
                // Cleared even on failure, so later scans in other tests do not list the fake
                // resource.
                Environment.SetEnvironmentVariable("VISA_RESOURCES", null);
            }
        }

        [Fact]
        public void T2_OpenClose_ShowsReceivedDataRateAndTotals()
        {
            using var dev = new Dev("T2");
            Term(async f =>
            {
                C<ComboBox>(f, "cmbBps").SelectedItem = 115200;
                await OpenPort(f, dev.Pty);
                // The rate chosen before opening must reach the SerialPort.
                Assert.Equal(115200, Com(f).com!.BaudRate);
                var term = C<TextBox>(f, "txtTerm");
                var rate = C<Label>(f, "lblRate");
                dev.Pty.Send("hello\nworld\n");
                // Each LF from the device is shown as CRLF.
                Assert.True(await Ui.Until(() => term.Text == "hello\r\nworld\r\n", 10000), term.Text);
                // "hello\nworld\n" is 12 bytes in 2 lines, so the live rate reads 2 L/s 12 C/s.
                Assert.True(await Ui.Until(() => rate.Text == "2 L/s 12 C/s", 10000), rate.Text);
                Assert.Matches("^[0-9]+ Sec$", C<Label>(f, "lblStatus").Text);
                await ClosePort(f);
                Assert.Equal(clsCom.E_OpenState.Closed, Com(f).openState);
                // After closing, the totals count 14 chars, the length of the shown text
                // "hello\r\nworld\r\n".
                Assert.Matches("^2 Lines 14 Chars [0-9]+ sec$", rate.Text);
            });
        }

        [Fact]
        public void OpenClose_PortThatFailsToOpen_WarnsAndCanRetry()
        {
            using var dev = new Dev("F");
            Term(async f =>
            {
                var cmb = C<ComboBox>(f, "cmbCom");
                cmb.SelectedItem = cmb.Items.Cast<clsComConnect>().Single(c => c.ConnectString == dev.Pty.Path);
                // The link is removed after the entry is selected, so the open has to fail.
                dev.Dispose();
                var btn = C<Button>(f, "btnOpenClose");
                // Two rounds show that a failed open leaves the form ready to try again.
                for (int i = 1; i <= 2; i++)
                {
                    btn.PerformClick();
                    // Waits for the i-th "com open failed" box, which the harness has already
                    // closed and recorded.
                    Assert.True(await Ui.Until(() => Ui.Messages.Count(m => m == "com open failed") == i, 10000));
                    Assert.Equal("closed", C<Label>(f, "lblStatus").Text);
                    Assert.NotEqual(Color.Yellow, btn.BackColor);
                }
                // Each attempt also shows one box starting with "Open Failed:".
                Assert.Equal(2, Ui.Messages.Count(m => m.StartsWith("Open Failed:")));
            });
        }

        [Fact]
        public void T3_SendTxBox_EnterDoubleClickAddLfAndPace()
        {
            using var dev = new Dev("T3");
            Term(async f =>
            {
                var tx = C<TextBox>(f, "txtTX00");
                tx.Text = "/idn";
                Enter(tx);
                // Enter with the port closed shows only the warning box.
                Assert.Equal(new[] { "Com port closed" }, Ui.Messages);
                await OpenPort(f, dev.Pty);
                C<CheckBox>(f, "chkAddLF").Checked = false;
                // With Add LF off, "/idn" goes out with no newline.
                Enter(tx);
                C<CheckBox>(f, "chkAddLF").Checked = true;
                C<TextBox>(f, "txtTX15").Text = "/T";
                // A double-click sends that box's text, with Add LF back on: "/T\n".
                Raise(C<TextBox>(f, "txtTX15"), "OnDoubleClick", EventArgs.Empty);
                C<CheckBox>(f, "chkPace").Checked = true;
                C<TextBox>(f, "txtTXA1_pace").Text = "abcde";
                Enter(C<TextBox>(f, "txtTXA1_pace"));
                Assert.True(await Got(dev.Pty, "abcde\n"));
                // Everything the device got is "/idn" + "/T\n" + "abcde\n", in that order.
                Assert.Equal("/idn/T\nabcde\n", dev.Pty.Received);
            });
        }

        [Fact]
        public void SendText_OnWdmsTab_QueuesPacketsForAllOrSelectedSensors()
        {
            var a = IPAddress.Parse("127.0.0.71");
            var b = IPAddress.Parse("127.0.0.72");
            // Two sensors put straight into the static receive table, standing in for found WiFi
            // devices.
            clsCom.dicWiFiRx[a] = new clsCom.clsIPdata { IP = a, serial = 71 };
            clsCom.dicWiFiRx[b] = new clsCom.clsIPdata { IP = b, serial = 72 };
            var sent = new List<Packet>();
            try
            {
                Term(f =>
                {
                    // On the WDMS tab, Enter queues packets on clsCom.WifiTx instead of writing to
                    // the serial port.
                    C<TabControl>(f, "tabcMain").SelectedTab = C<TabPage>(f, "tabw");
                    var tb = C<TextBox>(f, "txtTX01");
                    tb.Text = "/getConfig";
                    // No sensor is selected yet, so one packet goes to each of a and b.
                    Enter(tb);
                    // Refreshes the sensor list box from dicWiFiRx so that b can be selected.
                    typeof(frmTerminal).GetMethod("WiFiDataUpdate", Any)!.Invoke(f, null);
                    C<ListBox>(f, "lsbWifi_Avail_IP").SelectedItem = clsCom.dicWiFiRx[b];
                    // With b selected, only b gets a packet, giving a, b, b in all.
                    Enter(tb);
                    while (clsCom.WifiTx.Reader.TryRead(out var p)) sent.Add(p);
                    return Task.CompletedTask;
                });
            }
            finally
            {
                clsCom.dicWiFiRx.Clear();
                // Empties the static table and channel even on failure, so later tests start with
                // none.
                while (clsCom.WifiTx.Reader.TryRead(out _)) { }
            }
            // No "Com port closed" warning, though no port was ever opened.
            Assert.Empty(Ui.Messages);
            Assert.All(sent, p => Assert.Equal("/getConfig", p.Str));
            Assert.Equal(new[] { a, b, b }, sent.Select(p => p.IP).OrderBy(ip => ip.ToString()));
        }

        [Fact]
        public void SendText_ConfigTwiceSendsOnceAndPaceKeepsEveryLength()
        {
            using var dev = new Dev("S");
            Term(async f =>
            {
                await OpenPort(f, dev.Pty);
                // A second SendTextConfig call; "one|" arriving once below shows the box still
                // sends a single copy.
                typeof(frmTerminal).GetMethod("SendTextConfig", Any)!.Invoke(f, null);
                C<CheckBox>(f, "chkAddLF").Checked = false;
                C<TextBox>(f, "txtTX02").Text = "one|";
                Enter(C<TextBox>(f, "txtTX02"));
                C<CheckBox>(f, "chkPace").Checked = true;
                var pace = C<TextBox>(f, "txtTXA1_pace");
                // Lengths 1, 4 and 7 must each arrive whole through the pace box.
                foreach (var s in new[] { "x", "pqrs", "uvwxyz1" })
                {
                    pace.Text = s;
                    Enter(pace);
                    Assert.True(await Got(dev.Pty, s));
                }
                C<CheckBox>(f, "chkAddLF").Checked = true;
                pace.Text = "";
                // An empty pace box with Add LF on sends just "\n"; Got waits for it after "z1".
                Enter(pace);
                Assert.True(await Got(dev.Pty, "z1\n"));
                Assert.Equal("one|xpqrsuvwxyz1\n", dev.Pty.Received);
            });
        }

        [Fact]
        public void T4_TypeInTerminal_SendsKeysEnterAsNewline()
        {
            using var dev = new Dev("T4");
            Term(async f =>
            {
                var term = C<TextBox>(f, "txtTerm");
                // With the port closed the key is not handled, so it would go to the text box as
                // usual.
                Assert.False(Raise(term, "OnKeyPress", new KeyPressEventArgs('z')).Handled);
                await OpenPort(f, dev.Pty);
                foreach (char c in "hi\r")
                {
                    // Each key is taken while open; the Enter key's '\r' reaches the device as
                    // '\n'.
                    Assert.True(Raise(term, "OnKeyPress", new KeyPressEventArgs(c)).Handled);
                }
                Assert.True(await Got(dev.Pty, "hi\n"));
                Assert.Equal("hi\n", dev.Pty.Received);
                Assert.Empty(Ui.Messages);
            });
        }

        [Fact]
        public void T5_SendByte_RawBytesAndWarningOnBadNumber()
        {
            using var dev = new Dev("T5");
            Term(async f =>
            {
                await OpenPort(f, dev.Pty);
                C<TextBox>(f, "txtB0").Text = "65";
                Click(f, "btnSendB0");
                C<TextBox>(f, "txtB1").Text = "200";
                Click(f, "btnSendB1");
                for (int i = 0; i < 4; i++) C<TextBox>(f, "txtBa" + i).Text = (i + 1).ToString();
                Click(f, "btnSendBx4");
                Assert.True(await Got(dev.Pty, "\x04"));
                // 65 arrives as 'A', 200 as U+00C8 (Pty keeps one char per byte), then bytes 1 to
                // 4 from the four boxes.
                Assert.Equal("A\u00c8\x01\x02\x03\x04", dev.Pty.Received);
                Assert.Empty(Ui.Messages);
                C<TextBox>(f, "txtB1").Text = "x1";
                Click(f, "btnSendB1");
                C<TextBox>(f, "txtBa2").Text = "";
                Click(f, "btnSendBx4");
                // A non-number and an empty box each give one "Byte out of range" box.
                Assert.Equal(new[] { "Byte out of range", "Byte out of range" }, Ui.Messages);
            });
        }

        [Fact]
        public void T6_SaveClearOpenTx_BoxesThroughFile()
        {
            // A unique temp file, so repeated runs do not read each other's output.
            string file = Path.Combine(Path.GetTempPath(), "term_t6_" + Guid.NewGuid().ToString("N") + ".txt");
            try
            {
                Term(f =>
                {
                    C<TextBox>(f, "txtTX00").Text = "a0";
                    C<TextBox>(f, "txtTX15").Text = "b5";
                    C<TextBox>(f, "txtTXA0").Text = "c0";
                    Ui.OnForm = FileAnswer(file);
                    Click(f, "btnSaveTX");
                    var lines = File.ReadAllText(file).Split(new[] { "\r\n" }, StringSplitOptions.None);
                    // Split on CRLF only. The asserted lines map index 0 to txtTX00, 5 to txtTX05,
                    // 11 to txtTX15, 12 to txtTXA0 and 14 to txtTXx0.
                    Assert.Equal(21, lines.Length);
                    Assert.Equal(new[] { "a0", "/1", "b5", "c0", "/idn", "/reboot" }, new[] { lines[0], lines[5], lines[11], lines[12], lines[14], lines[19] });
                    Click(f, "btnClearTX");
                    // Clear empties the TX and TXA boxes, but txtTXx0 keeps "/idn".
                    Assert.Equal(new[] { "", "", "", "/idn" }, Texts(f, "txtTX00", "txtTX05", "txtTXA0", "txtTXx0"));
                    // The same FileAnswer answers this Open dialog with the file just saved.
                    Click(f, "btnOpenTX");
                    Assert.Equal(new[] { "a0", "/1", "b5", "c0" }, Texts(f, "txtTX00", "txtTX05", "txtTX15", "txtTXA0"));
                    return Task.CompletedTask;
                });
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void OpenTx_TrimsLinesBlankKeepsBoxExtraIgnored()
        {
            string file = Path.Combine(Path.GetTempPath(), "term_otx_" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(file, " n0 \r\n\r\nn2\n" + string.Concat(Enumerable.Range(3, 25).Select(i => "n" + i + "\r\n")) + "\r\n");
            try
            {
                Term(f =>
                {
                    C<TextBox>(f, "txtTX01").Text = "keep";
                    Ui.OnForm = FileAnswer(file);
                    Click(f, "btnOpenTX");
                    // " n0 " is trimmed, the blank line leaves "keep" in place, LF alone still
                    // ends a line, and index 13 lands in txtTXA1_pace, index 19 in txtTXx5.
                    Assert.Equal(new[] { "n0", "keep", "n2", "n13", "n19" }, Texts(f, "txtTX00", "txtTX01", "txtTX02", "txtTXA1_pace", "txtTXx5"));
                    return Task.CompletedTask;
                });
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void T7_Clear_EmptiesTerminal()
        {
            Term(f =>
            {
                var term = C<TextBox>(f, "txtTerm");
                term.AppendText("rx line\r\n");
                Click(f, "btnClear");
                Assert.Equal("", term.Text);
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// The modem lines as the port driver holds them (Mono's SerialPortStream.GetSignals).
        /// </summary>
        static string Lines(frmTerminal f)
        {
            // Takes SerialPort's private stream and calls its GetSignals; the flags value prints
            // as "Rts" or "Dtr".
            object st = typeof(SerialPort).GetField("stream", Any)!.GetValue(Com(f).com)!;
            return st.GetType().GetMethod("GetSignals", Any)!.Invoke(st, null)!.ToString();
        }

        [Fact]
        public void T8_ModemLines_RtsDtrResetAndStatus()
        {
            using var dev = new Dev("T8");
            Term(async f =>
            {
                var rts = C<CheckBox>(f, "chkRTS");
                rts.Checked = true;
                Click(f, "btnEspRst");
                rts.Checked = false;
                // Checking RTS, clicking reset and unchecking RTS each warn once while the port is
                // closed.
                Assert.Equal(new[] { "Com port closed", "Com port closed", "Com port closed" }, Ui.Messages);
                await OpenPort(f, dev.Pty);
                rts.Checked = true;
                Assert.Equal("Rts", Lines(f));
                C<CheckBox>(f, "chkDTR").Checked = true;
                rts.Checked = false;
                Assert.Equal("Dtr", Lines(f));
                // Right after the reset click the lines read "Rts"; within 5 s they are back to
                // "Dtr", as the check boxes set them.
                Click(f, "btnEspRst");
                Assert.Equal("Rts", Lines(f));
                Assert.True(await Ui.Until(() => Lines(f) == "Dtr", 5000));
                Click(f, "btnRdRtsDtr");
                // The read button reports both lines in one message box, the last one recorded.
                Assert.Matches("^RTS:(True|False) DTR:(True|False)$", Ui.Messages.Last());
            });
        }

        [Fact]
        public void T9_WifiConnect_NoLocalIpOnMono_LoopRefusesAndResets()
        {
            // One network flagged connected, whose name the connect path would look for.
            Environment.SetEnvironmentVariable("WIFI_NETWORKS", "wDMS-term,02:00:00:00:00:09,-50,6,connected");
            var stale = IPAddress.Parse("127.0.0.79");
            // A stale sensor entry, which a failed start must remove.
            clsCom.dicWiFiRx[stale] = new clsCom.clsIPdata { IP = stale, serial = 79 };
            try
            {
                Term(async f =>
                {
                    var btn = C<Button>(f, "btnWiFi_Connect");
                    Click(f, "btnWiFi_Connect");
                    // A failed start puts the button text back and turns the loop state off.
                    Assert.True(await Ui.Until(() => btn.Text == "WiFi Connect" && clsCom.WifiLoopState == Util.E_loopState.off, 10000));
                    Assert.Equal(new[] { "network SSID and IP not found", "WiFi loop failed to start" }, Ui.Messages);
                    Assert.Empty(clsCom.dicWiFiRx);
                    Assert.Equal(0, C<ListBox>(f, "lsbWifi_Avail_IP").Items.Count);
                    Assert.Equal(Color.Yellow, C<TextBox>(f, "txtWifi_SSID").BackColor);
                    // The scan loop must not run on after a failed start (it would show the PC RSSI).
                    Assert.False(await Ui.Until(() => C<Label>(f, "lblPCRssi").Text != "RSSI", 3000));
                });
            }
            finally
            {
                Environment.SetEnvironmentVariable("WIFI_NETWORKS", null);
                clsCom.dicWiFiRx.Clear();
                // Static loop state and table are reset even if the asserts failed.
                clsCom.WifiLoopState = Util.E_loopState.off;
            }
        }

        [Fact]
        public void T10_WifiApScan_ListsAccessPointsAnd24GhzOnly()
        {
            // Channels 6 and 14 are in the 2.4 GHz band, 36 in the 5 GHz band. Fields are SSID,
            // BSSID, RSSI, channel, then an optional state.
            Environment.SetEnvironmentVariable("WIFI_NETWORKS", "wDMS-12,02:00:00:00:00:01,-48,6,connected;Office,02:00:00:00:00:02,-71,36;Edge,02:00:00:00:00:03,-80,14");
            try
            {
                Term(f =>
                {
                    var txt = C<TextBox>(f, "txtWifi_terminal");
                    C<CheckBox>(f, "chkWifi_LowSpeedOnly").Checked = false;
                    Click(f, "btnWifi_APscan");
                    // Each row lists SSID, BSSID and RSSI, tab-separated and ending in CRLF.
                    Assert.Equal("wDMS-12\t02:00:00:00:00:01\t-48\r\nOffice\t02:00:00:00:00:02\t-71\r\nEdge\t02:00:00:00:00:03\t-80\r\n", txt.Text);
                    // Emptied, so the second scan's output is compared on its own.
                    txt.Clear();
                    C<CheckBox>(f, "chkWifi_LowSpeedOnly").Checked = true;
                    Click(f, "btnWifi_APscan");
                    // With Low Speed Only checked, Office on channel 36 is left out.
                    Assert.Equal("wDMS-12\t02:00:00:00:00:01\t-48\r\nEdge\t02:00:00:00:00:03\t-80\r\n", txt.Text);
                    return Task.CompletedTask;
                });
            }
            finally
            {
                Environment.SetEnvironmentVariable("WIFI_NETWORKS", null);
            }
        }

        [Fact]
        public void T11_WifiClear_EmptiesWifiTerminal()
        {
            Term(f =>
            {
                var txt = C<TextBox>(f, "txtWifi_terminal");
                txt.AppendText("127.0.0.1:T dist=1\r\n");
                Click(f, "btnWifi_Clear");
                Assert.Equal("", txt.Text);
                return Task.CompletedTask;
            });
        }
    }
}
