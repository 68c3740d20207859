/*
 * Drives a terminal form that sends text and raw bytes either to a serial port or, as UDP packets,
 * to discovered sensors, chosen by which main tab is selected. Text boxes whose names match
 * "txtTX" send their text on Enter or double click through SendText. ComLoop owns a serial
 * session: it opens the port, polls the receive channel with a 1 ms delay between polls, batches
 * characters in a StringBuilder and flushes them to txtTerm about every 200 ms. The WiFi connect
 * button starts two UI-thread loops that share clsCom static state: one watches the loop state and
 * refreshes PC RSSI, the other drains each sensor's channel until that state becomes off.
 */
using SelleLin;
using System.Diagnostics;
using System.IO.Ports;
using System.Text;
using System.Net;
using System.Net.NetworkInformation;


namespace ComTerminal
{
	public partial class frmTerminal : Form
	{
		/// <summary>
		/// Starts as a default instance; ComLoop replaces it with one built from cmbCom each time a
		/// session starts, so every handler acts on the latest session's port.
		/// </summary>
		clsCom? com = new();

		public frmTerminal()
		{
			InitializeComponent();
		}
		private void SendTextConfig()
		{
			// number text boxes
			var tbs = Util.FindControls(this, "txtTX", "");

			foreach (var tb in tbs)
			{
				// Removing the handler before adding it means a repeated call does not make one
				// key press send the text twice.
				tb.KeyDown -= SendTextKey;
				tb.KeyDown += SendTextKey;

				tb.DoubleClick -= SendText;
				tb.DoubleClick += SendText;
			}
		}
		private void SendTextKey(object sender, KeyEventArgs e)
		{
			if (e.KeyCode != Keys.Enter)
				return;
			// Stops the Enter key from also being passed on as a KeyPress to the text box.
			e.SuppressKeyPress = true;
			SendText(sender, e);
		}
		private async void SendText(object sender, EventArgs e)
		{
			if (X_tagTab.X_tabSelected(tabcMain, "Serial"))
			{
				if (!isComOpen())
					return;
				var tb = (TextBox)sender;
				string txt = tb.Text;

				// Paced sending writes two characters and then waits 1 ms; for "abcde" that is
				// "ab", delay, "cd", delay, "e", with the loop breaking as soon as the last
				// character is written.
				if (tb.Name.EndsWith("_pace") && chkPace.Checked)
				{
					int cnt = 0;
					while (cnt < txt.Length)
					{
						com.Write(txt.Substring(cnt++, 1));
						if (cnt >= txt.Length)
							break;
						com.Write(txt.Substring(cnt++, 1));
						if (cnt >= txt.Length)
							break;
						await Task.Delay(1);
					}
				}
				else
				{
					com.Write(txt);
				}

				// The LF is written after the text on both the paced and the plain path.
				if (chkAddLF.Checked)
				{
					com.Write("\n");
				}
			}
			if (X_tagTab.X_tabSelected(tabcMain, "wDMS"))
			{
				string msgSend = ((TextBox)sender).Text;

				// When list entries are selected, only those IPs receive the packet; with none
				// selected, every non-null entry in dicWiFiRx gets one.
				List<IPAddress> lstSend = [];
				foreach (clsCom.clsIPdata? item in lsbWifi_Avail_IP.SelectedItems)
				{
					lstSend.Add(item.IP);
				}

				foreach (var i in clsCom.dicWiFiRx.Values)
				{
					if (i is null)
						continue;
					if (lstSend.Count > 0)
					{
						if (!lstSend.Contains(i.IP))
							continue;
					}
					Packet packet = new(msgSend, i.IP);
					clsCom.WifiTx.Writer.TryWrite(packet);
				}
			}
		}

		private bool isComOpen()
		{
			if (com?.openState == clsCom.E_OpenState.Open)
				return true;
			MessageBox.Show("Com port closed");
			return false;
		}

		private void txtTerm_KeyPress(object sender, KeyPressEventArgs e)
		{
			// While the port is open, every typed character goes to the port instead of into the
			// box, and Enter's CR is sent as LF; when closed, typing edits the box normally.
			if (com?.openState != clsCom.E_OpenState.Open)
				return;
			e.Handled = true;
			if (e.KeyChar == '\r')
				e.KeyChar = '\n';
			com.Write(e.KeyChar.ToString());
		}

		private void btnSendB0_Click(object sender, EventArgs e)
		{
			if (!isComOpen()) return;
			byte[] ba = new byte[1];
			ba[0] = (byte)txtB0.X_toInt("Byte out of range");
			com.WriteBA(ba);
		}

		private void btnSendB1_Click(object sender, EventArgs e)
		{
			if (!isComOpen()) return;
			byte[] ba = new byte[1];
			ba[0] = (byte)txtB1.X_toInt("Byte out of range");
			com.WriteBA(ba);
		}

		private void btnSendBx4_Click(object sender, EventArgs e)
		{
			if (!isComOpen()) return;
			// The four boxes are sent as one write in the order txtBa0, txtBa1, txtBa2, txtBa3.
			byte[] ba = new byte[4];
			ba[0] = (byte)txtBa0.X_toInt("Byte out of range");
			ba[1] = (byte)txtBa1.X_toInt("Byte out of range");
			ba[2] = (byte)txtBa2.X_toInt("Byte out of range");
			ba[3] = (byte)txtBa3.X_toInt("Byte out of range");
			com.WriteBA(ba);
		}

		private async void btnComScan_Click(object sender, EventArgs e)
		{
			await ComUtil.FindComsAsync();
		}
		private async Task<int> ComLoop(Button btn)
		{
			if (btn.X_InProg())
				return 0;
			// The button turns yellow while the port is being opened and green once it is open.
			btn.BackColor = Util.Colors.Yellow;

			com = new(cmbCom);
			com.Connect.BPS = ComUtil.cmbGetBPS(cmbBps);
			Stopwatch swTotal = Stopwatch.StartNew();

			// collect rx data into Stringbuilder for faster processing
			var sb = new StringBuilder();
			int cCnt = 0;   // char count
			int lCnt = 0;   // line count

			// Closes the port, flushes any text still in the StringBuilder, and replaces the rate
			// label with totals. The character and line counts cover the whole txtTerm text, not
			// just this session. The seconds are measured from the successful open, or from the
			// start of ComLoop if the open failed.
			async Task<int> Finish(string msg = "", int rcode = 0)
			{
				if (msg != "")
					MessageBox.Show(msg);
				await com.Close();
				btn.X_Reset();

				lblStatus.Text = "closed";
				txtTerm.AppendText(sb.ToString());
				sb.Clear();

				swTotal.Stop();
				cCnt = txtTerm.Text.Length;
				lCnt = txtTerm.Text.Count(c => c == '\n');
				var sec = (int)(swTotal.ElapsedMilliseconds / 1000);
				lblRate.Text = $"{lCnt} Lines {cCnt} Chars {sec} sec";
				return rcode;
			}
			if (!await com.Open())
				return await Finish("com open failed");

			btn.BackColor = Util.Colors.Green;

			// screen update timers
			var swSample = Stopwatch.StartNew();    // time based sample rate
			var swUIupdate = Stopwatch.StartNew();  // for UI shu down
			cCnt = 0;
			lCnt = 0;
			bool updateFlag = true; // update screen if data was received

			swTotal.Restart();
			// Main serial receive loop -----------------------------
			void capture()
			{
				// new data available ?
				while (com.qSerRXdirect.Reader.Count > 0)
				{
					// Each item read is cast to char, and a CR is inserted before every LF so the
					// TextBox breaks lines. For example, "ok\n" becomes "ok\r\n" and adds 3 to
					// cCnt and 1 to lCnt.
					com.qSerRXdirect.Reader.TryRead(out var a);
					char b = (char)a;
					cCnt++;
					if (b == '\n')
					{
						sb.Append('\r');
						lCnt++;
					}
					sb.Append(b);
				}
				updateFlag = true;  // trigger UI update once per loop
			}
			void UIupdate()
			{
				// Restarting first keeps the status and text refresh to about one every 200 ms, so
				// AppendText runs on batches rather than per character.
				swUIupdate.Restart();
				// screen update timed
				lblStatus.Text = (swTotal.ElapsedMilliseconds / 1000).ToString() + " Sec";
				// screen update if data was received
				if (updateFlag)
				{
					txtTerm.AppendText(sb.ToString());
					sb.Clear();
					updateFlag = false;
				}
				// Shows how many received items are still waiting in the channel after this pass.
				txt_debug.Text = com.qSerRXdirect.Reader.Count.ToString();
			}
			void sampleRate()
			{
				// sample rate tracking
				swSample.Restart();
				// Counters are reset about once a second, so the label reads as per-second rates
				// until Finish overwrites it with totals.
				lblRate.Text = $"{lCnt} L/s {cCnt} C/s";
				cCnt = 0; lCnt = 0;
			}

			while (true)
			{
				// The loop ends when the button reports cancel or the port leaves the Open state;
				// both paths go through Finish.
				if (btn.X_Canceled(true) || (com.openState != clsCom.E_OpenState.Open))
					break;

				if (com.qSerRXdirect.Reader.Count > 0)
					capture();

				if (swUIupdate.ElapsedMilliseconds > 200)   // UI update shut off check
					UIupdate();

				if (swSample.ElapsedMilliseconds > 1000)   // sample rate tracking
					sampleRate();

				await Task.Delay(1);
			}
			return await Finish();
		}
		private async void btnOpenClose_Click(object sender, EventArgs e)
		{
			await ComLoop((Button)sender);
		}
		private async void frmTerminal_Load(object sender, EventArgs e)
		{
			ComUtil.AddCmbBox(cmbCom);
			await ComUtil.FindComsAsync();

			SendTextConfig();

			ComUtil.cmbLoadBPSlist(cmbBps);
			// The rate is chosen by value; X_IntToIndex finds the list index holding 19200.
			cmbBps.SelectedIndex = cmbBps.X_IntToIndex(19200);
		}
		private void btnSaveTX_Click(object sender, EventArgs e)
		{
			var v = Util.FindControls(this, "txtTX");
			string s = "";
			for (int i = 0; i < v.Count; i++)
			{
				// One CRLF-terminated line per "txtTX" control in FindControls order; opening a
				// file fills boxes in that same order.
				s += v[i].Text + "\r\n";
			}
			clsLog.FileDialogWrite(s);
		}

		private void btnOpenTX_Click(object sender, EventArgs e)
		{
			var v = Util.FindControls(this, "txtTX");
			if (!FileDialogRead(clsLog.E_FileFilter.text, out var fileText))
				return;
			if (string.IsNullOrEmpty(fileText))
				return;

			// Trailing CR/LF is trimmed, the text is split on LF, and each line is trimmed of its
			// CR. For example, "a\r\n\r\nb" fills box 0 with "a", leaves box 1 unchanged and fills
			// box 2 with "b". Lines beyond the number of boxes are ignored.
			var sa = fileText.TrimEnd("\r\n".ToCharArray()).Split('\n');
			var cntL = sa.Count();
			if (cntL > v.Count)
				cntL = v.Count;
			for (int i = 0; i < cntL; i++)
			{
				if (sa[i].Trim().Length > 0)
					v[i].Text = sa[i].Trim();
			}

		}

		private void btnClearTX_Click(object sender, EventArgs e)
		{
			var v = Util.FindControls(this, "txtTX");

			foreach (var i in v)
			{
				// Boxes named "txtTXx" keep their preset commands; only the other "txtTX" boxes
				// are cleared.
				if (i.Name.StartsWith("txtTXx"))
					continue;
				i.Text = "";
			}
		}

		private void btnClear_Click(object sender, EventArgs e)
		{
			txtTerm.Clear();
		}

		private async void btnEspRst_Click(object sender, EventArgs e)
		{
			if (!isComOpen())
				return;
			// Holds DTR low and RTS high for 200 ms, then sets DTR high and RTS low.
			com.DTR(false);
			com.RTS(true);
			await Task.Delay(200);
			com.DTR(true);
			com.RTS(false);
		}
		private void btnRdRtsDtr_Click(object sender, EventArgs e)
		{
			var ms = com.getModemStatus();
			// Item1 is shown as RTS and Item2 as DTR.
			MessageBox.Show("RTS:" + ms.Item1.ToString() + " DTR:" + ms.Item2.ToString());
		}
		private void chkRTS_CheckedChanged(object sender, EventArgs e)
		{
			if (!isComOpen())
				return;
			com?.RTS(chkRTS.Checked);
		}
		private void chkDTR_CheckedChanged(object sender, EventArgs e)
		{
			if (!isComOpen())
				return;
			com?.DTR(chkDTR.Checked);
		}

		public enum E_FileFilter
		{
			all,
			hex,
			text
		}

		// Open and read a file.
		public static bool FileDialogRead(clsLog.E_FileFilter filter, out string fileText, string fileName = "")
		{
			fileText = "";
			// An empty fileName opens the dialog. The method returns false if the dialog is
			// cancelled or the file does not exist, and fileText stays "" in both cases.
			if (fileName == "")
			{
				if (!clsLog.FileDialog(filter, ref fileName, false, false))
					return false;
			}
			if (!File.Exists(fileName))
				return false;

			StreamReader sr = new(fileName);
			fileText = sr.ReadToEnd();
			sr.Close();
			sr.Dispose();
			return true;
		}

		#region WiFi Code

		private async Task<int> WiFiSensorScan(Button btn, Label lblPCrssi)
		{
			if (btn.X_InProg())
				return 1;   // connect running

			// --- Start WiFi thread, UI update 

			btnWiFi_Connect.X_BackColor(Util.Colors.Green);
			btnWiFi_Connect.Text = "Scanning...";

			// WiFiDataUpdate is passed as the callback the UDP loop uses to report new network and
			// sensor data.
			clsCom.UdpQ_TxRx_loop(WiFiDataUpdate);

			// Waits at most ten polls of 9 ms for the UDP loop to report run.
			for (int i = 0; i < 10; i++)
			{
				if (clsCom.WifiLoopState == Util.E_loopState.run)
					break;
				await Task.Delay(9);
			}

			int Finish(string msg = "", int rtn = -1)
			{
				if (msg != "")
					MessageBox.Show(msg);
				lblPCrssi.X_Reset();
				btn.X_Reset();
				// Setting the state to off also ends the drain loop in WiFiUDPscan.
				clsCom.WifiLoopState = Util.E_loopState.off;
				return rtn;
			}

			if (clsCom.WifiLoopState != Util.E_loopState.run)
				return Finish("WiFi loop failed to start");

			// --- Loop -----

			var sw = Stopwatch.StartNew();
			while (true)
			{
				await Task.Delay(100);
				if (btn.X_Canceled(true))
					break;

				// WiFi signal strenghth (UI)
				if (sw.ElapsedMilliseconds > 2000)
				{
					// The RSSI is refreshed about every 2 s; the loop itself wakes every 100 ms to
					// check for cancel.
					var RSSI = ComUtil.clsWifi.RSSI(clsCom.SSID);
					lblPCrssi.Text = "PC RSSI:" + RSSI.ToString();
					Util.RSSItoColor(RSSI, lblPCrssi);
					sw.Restart();
				}
			}
			return Finish();
		}
		private void WiFiDataUpdate()
		{
			// The callback can arrive off the UI thread, so it re-runs itself through Invoke
			// before touching any control.
			if (tabcMain.InvokeRequired)
			{
				tabcMain.Invoke(WiFiDataUpdate);
				return;
			}
			txtWifi_IPlocal.Text = clsCom.ipLocal?.ToString();
			txtWifi_IPmask.Text = clsCom.ipMask?.ToString();
			txtWifi_IPbc.Text = clsCom.ipBroadcast?.ToString();
			txtWifi_SSID.Text = clsCom.SSID?.ToString();
			// An SSID that does not start with "wDMS" is highlighted yellow.
			if (!txtWifi_SSID.Text.StartsWith("wDMS"))
				txtWifi_SSID.BackColor = Util.Colors.Yellow;
			else
				txtWifi_SSID.X_Reset();
			txtWifi_BSSID.Text = clsCom.BSSID?.ToString();

			// sensors discovered
			lsbWifi_Avail_IP.Items.Clear();
			// Clearing and refilling the list drops any selection, and SendText uses that
			// selection to narrow its recipients.
			foreach (clsCom.clsIPdata? item in clsCom.dicWiFiRx.Values)
			{
				lsbWifi_Avail_IP.Items.Add(item);
			}
		}
		/// <summary>
		/// Started from a click handler, so it resumes on the UI thread. It drains each sensor's
		/// channel every 100 ms and stops once the scan's cleanup sets the loop state to off.
		/// </summary>
		private async Task<int> WiFiUDPscan()
		{
			// output UDP packets
			while (clsCom.WifiLoopState == Util.E_loopState.run)
			{
				await Task.Delay(100);
				txt_debug.Text = clsCom.dicWiFiRx.Count.ToString();

				foreach (clsCom.clsIPdata? i in clsCom.dicWiFiRx.Values)
				{
					if (i is null)
						continue;
					while (i.WiFiRxCh.Reader.Count > 0)
					{
						i.WiFiRxCh.Reader.TryRead(out var packet);
						if (packet is not null)
							txtWifi_terminal.AppendText($"{i.IP}:{packet.Str}\r\n");
					}
				}
			}
			return 0;
		}

		private void btnWiFi_ScanStart_Click(object sender, EventArgs e)
		{
			// WiFiSensorScan runs up to its first await before WiFiUDPscan starts, so the UDP loop
			// has already been started when the drain loop first checks the state.
			_ = WiFiSensorScan((Button)sender, lblPCRssi);
			_ = WiFiUDPscan();
		}

		private void btnWifi_Clear_Click(object sender, EventArgs e)
		{
			txtWifi_terminal?.Clear();
		}

		private void btnWifi_APscan_Click(object sender, EventArgs e)
		{
			Button btn = (Button)sender;
			if (btn.X_InProg())
				return;

			btn.X_BackColor(Util.Colors.Yellow);
			// The access point scan runs on the UI thread, and each result's three fields are
			// written as one tab-separated line.
			var r = ComUtil.clsWifi.Load(chkWifi_LowSpeedOnly.Checked);
			foreach (var item in r.lstSSID)
			{
				txtWifi_terminal.AppendText(item.Item1 + "\t" + item.Item2 + "\t" + item.Item3 + "\r\n");
			}
			btn.X_Reset();
		}
		#endregion
	}
}
