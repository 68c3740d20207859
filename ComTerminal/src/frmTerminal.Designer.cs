namespace ComTerminal
{
	partial class frmTerminal
	{
		/// <summary>
		///  Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		///  Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		///  Required method for Designer support - do not modify
		///  the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmTerminal));
			this.txtTerm = new System.Windows.Forms.TextBox();
			this.btnComScan = new System.Windows.Forms.Button();
			this.btnOpenClose = new System.Windows.Forms.Button();
			this.lblStatus = new System.Windows.Forms.Label();
			this.btnClear = new System.Windows.Forms.Button();
			this.txtTXx0 = new System.Windows.Forms.TextBox();
			this.txtTXx5 = new System.Windows.Forms.TextBox();
			this.txtTXx4 = new System.Windows.Forms.TextBox();
			this.txtTXx3 = new System.Windows.Forms.TextBox();
			this.txtTXx2 = new System.Windows.Forms.TextBox();
			this.txtTXx1 = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.tabcTX = new System.Windows.Forms.TabControl();
			this.tabTX1 = new System.Windows.Forms.TabPage();
			this.txtTX01 = new System.Windows.Forms.TextBox();
			this.txtTX04 = new System.Windows.Forms.TextBox();
			this.txtTX05 = new System.Windows.Forms.TextBox();
			this.txtTX03 = new System.Windows.Forms.TextBox();
			this.txtTX02 = new System.Windows.Forms.TextBox();
			this.txtTX00 = new System.Windows.Forms.TextBox();
			this.tabTX2 = new System.Windows.Forms.TabPage();
			this.txtTX11 = new System.Windows.Forms.TextBox();
			this.txtTX15 = new System.Windows.Forms.TextBox();
			this.txtTX14 = new System.Windows.Forms.TextBox();
			this.txtTX13 = new System.Windows.Forms.TextBox();
			this.txtTX12 = new System.Windows.Forms.TextBox();
			this.txtTX10 = new System.Windows.Forms.TextBox();
			this.tabTXA = new System.Windows.Forms.TabPage();
			this.chkPace = new System.Windows.Forms.CheckBox();
			this.txtTXA0 = new System.Windows.Forms.TextBox();
			this.txtTXA1_pace = new System.Windows.Forms.TextBox();
			this.tabWDMS = new System.Windows.Forms.TabPage();
			this.chkRTS = new System.Windows.Forms.CheckBox();
			this.chkDTR = new System.Windows.Forms.CheckBox();
			this.btnRdRtsDtr = new System.Windows.Forms.Button();
			this.btnEspRst = new System.Windows.Forms.Button();
			this.tabUtil = new System.Windows.Forms.TabPage();
			this.chkAddLF = new System.Windows.Forms.CheckBox();
			this.btnClearTX = new System.Windows.Forms.Button();
			this.btnOpenTX = new System.Windows.Forms.Button();
			this.btnSaveTX = new System.Windows.Forms.Button();
			this.txtB0 = new System.Windows.Forms.TextBox();
			this.btnSendB0 = new System.Windows.Forms.Button();
			this.txtB1 = new System.Windows.Forms.TextBox();
			this.btnSendB1 = new System.Windows.Forms.Button();
			this.txtBa0 = new System.Windows.Forms.TextBox();
			this.txtBa2 = new System.Windows.Forms.TextBox();
			this.txtBa1 = new System.Windows.Forms.TextBox();
			this.txtBa3 = new System.Windows.Forms.TextBox();
			this.btnSendBx4 = new System.Windows.Forms.Button();
			this.cmbCom = new System.Windows.Forms.ComboBox();
			this.cmbBps = new System.Windows.Forms.ComboBox();
			this.lblRate = new System.Windows.Forms.Label();
			this.tabcMain = new System.Windows.Forms.TabControl();
			this.tabSerial = new System.Windows.Forms.TabPage();
			this.tabw = new System.Windows.Forms.TabPage();
			this.chkWifi_LowSpeedOnly = new System.Windows.Forms.CheckBox();
			this.btnWifi_APscan = new System.Windows.Forms.Button();
			this.btnWifi_Clear = new System.Windows.Forms.Button();
			this.lblPCRssi = new System.Windows.Forms.Label();
			this.txtWifi_BSSID = new System.Windows.Forms.TextBox();
			this.txtWifi_IPlocal = new System.Windows.Forms.TextBox();
			this.label12 = new System.Windows.Forms.Label();
			this.txtWifi_IPmask = new System.Windows.Forms.TextBox();
			this.label38 = new System.Windows.Forms.Label();
			this.txtWifi_IPbc = new System.Windows.Forms.TextBox();
			this.label36 = new System.Windows.Forms.Label();
			this.label34 = new System.Windows.Forms.Label();
			this.label35 = new System.Windows.Forms.Label();
			this.txtWifi_SSID = new System.Windows.Forms.TextBox();
			this.lsbWifi_Avail_IP = new System.Windows.Forms.ListBox();
			this.btnWiFi_Connect = new System.Windows.Forms.Button();
			this.txtWifi_terminal = new System.Windows.Forms.TextBox();
			this.txt_debug = new System.Windows.Forms.TextBox();
			this.tabcTX.SuspendLayout();
			this.tabTX1.SuspendLayout();
			this.tabTX2.SuspendLayout();
			this.tabTXA.SuspendLayout();
			this.tabWDMS.SuspendLayout();
			this.tabUtil.SuspendLayout();
			this.tabcMain.SuspendLayout();
			this.tabSerial.SuspendLayout();
			this.tabw.SuspendLayout();
			this.SuspendLayout();
			// 
			// txtTerm
			// 
			this.txtTerm.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.txtTerm.Location = new System.Drawing.Point(6, 166);
			this.txtTerm.Multiline = true;
			this.txtTerm.Name = "txtTerm";
			this.txtTerm.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtTerm.Size = new System.Drawing.Size(663, 562);
			this.txtTerm.TabIndex = 0;
			this.txtTerm.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtTerm_KeyPress);
			// 
			// btnComScan
			// 
			this.btnComScan.Location = new System.Drawing.Point(32, 25);
			this.btnComScan.Name = "btnComScan";
			this.btnComScan.Size = new System.Drawing.Size(94, 29);
			this.btnComScan.TabIndex = 1;
			this.btnComScan.Text = "Com Scan";
			this.btnComScan.UseVisualStyleBackColor = true;
			this.btnComScan.Click += new System.EventHandler(this.btnComScan_Click);
			// 
			// btnOpenClose
			// 
			this.btnOpenClose.Location = new System.Drawing.Point(32, 96);
			this.btnOpenClose.Name = "btnOpenClose";
			this.btnOpenClose.Size = new System.Drawing.Size(129, 29);
			this.btnOpenClose.TabIndex = 2;
			this.btnOpenClose.Text = "Open/Close";
			this.btnOpenClose.UseVisualStyleBackColor = true;
			this.btnOpenClose.Click += new System.EventHandler(this.btnOpenClose_Click);
			// 
			// lblStatus
			// 
			this.lblStatus.AutoSize = true;
			this.lblStatus.Location = new System.Drawing.Point(167, 100);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(52, 20);
			this.lblStatus.TabIndex = 3;
			this.lblStatus.Text = "closed";
			// 
			// btnClear
			// 
			this.btnClear.Location = new System.Drawing.Point(32, 131);
			this.btnClear.Name = "btnClear";
			this.btnClear.Size = new System.Drawing.Size(94, 29);
			this.btnClear.TabIndex = 4;
			this.btnClear.Text = "Clear";
			this.btnClear.UseVisualStyleBackColor = true;
			this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
			// 
			// txtTXx0
			// 
			this.txtTXx0.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.txtTXx0.Location = new System.Drawing.Point(702, 66);
			this.txtTXx0.Name = "txtTXx0";
			this.txtTXx0.Size = new System.Drawing.Size(316, 27);
			this.txtTXx0.TabIndex = 5;
			this.txtTXx0.Text = "/idn";
			// 
			// txtTXx5
			// 
			this.txtTXx5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.txtTXx5.Location = new System.Drawing.Point(701, 231);
			this.txtTXx5.Name = "txtTXx5";
			this.txtTXx5.Size = new System.Drawing.Size(316, 27);
			this.txtTXx5.TabIndex = 6;
			this.txtTXx5.Text = "/reboot";
			// 
			// txtTXx4
			// 
			this.txtTXx4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.txtTXx4.Location = new System.Drawing.Point(701, 198);
			this.txtTXx4.Name = "txtTXx4";
			this.txtTXx4.Size = new System.Drawing.Size(316, 27);
			this.txtTXx4.TabIndex = 7;
			this.txtTXx4.Text = "/getCal calTable all";
			// 
			// txtTXx3
			// 
			this.txtTXx3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.txtTXx3.Location = new System.Drawing.Point(701, 165);
			this.txtTXx3.Name = "txtTXx3";
			this.txtTXx3.Size = new System.Drawing.Size(316, 27);
			this.txtTXx3.TabIndex = 8;
			this.txtTXx3.Text = "/setConfig";
			// 
			// txtTXx2
			// 
			this.txtTXx2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.txtTXx2.Location = new System.Drawing.Point(702, 132);
			this.txtTXx2.Name = "txtTXx2";
			this.txtTXx2.Size = new System.Drawing.Size(316, 27);
			this.txtTXx2.TabIndex = 9;
			this.txtTXx2.Text = "/T";
			// 
			// txtTXx1
			// 
			this.txtTXx1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.txtTXx1.Location = new System.Drawing.Point(701, 99);
			this.txtTXx1.Name = "txtTXx1";
			this.txtTXx1.Size = new System.Drawing.Size(316, 27);
			this.txtTXx1.TabIndex = 10;
			this.txtTXx1.Text = "/getConfig";
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(702, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(315, 20);
			this.label1.TabIndex = 11;
			this.label1.Text = "Enter or <double click> inside textbox to send";
			// 
			// tabcTX
			// 
			this.tabcTX.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.tabcTX.Controls.Add(this.tabTX1);
			this.tabcTX.Controls.Add(this.tabTX2);
			this.tabcTX.Controls.Add(this.tabTXA);
			this.tabcTX.Controls.Add(this.tabWDMS);
			this.tabcTX.Controls.Add(this.tabUtil);
			this.tabcTX.Location = new System.Drawing.Point(702, 264);
			this.tabcTX.Name = "tabcTX";
			this.tabcTX.SelectedIndex = 0;
			this.tabcTX.Size = new System.Drawing.Size(315, 242);
			this.tabcTX.TabIndex = 12;
			// 
			// tabTX1
			// 
			this.tabTX1.Controls.Add(this.txtTX01);
			this.tabTX1.Controls.Add(this.txtTX04);
			this.tabTX1.Controls.Add(this.txtTX05);
			this.tabTX1.Controls.Add(this.txtTX03);
			this.tabTX1.Controls.Add(this.txtTX02);
			this.tabTX1.Controls.Add(this.txtTX00);
			this.tabTX1.Location = new System.Drawing.Point(4, 29);
			this.tabTX1.Name = "tabTX1";
			this.tabTX1.Padding = new System.Windows.Forms.Padding(3);
			this.tabTX1.Size = new System.Drawing.Size(307, 209);
			this.tabTX1.TabIndex = 0;
			this.tabTX1.Text = "TX1";
			this.tabTX1.UseVisualStyleBackColor = true;
			// 
			// txtTX01
			// 
			this.txtTX01.Location = new System.Drawing.Point(6, 39);
			this.txtTX01.Name = "txtTX01";
			this.txtTX01.Size = new System.Drawing.Size(295, 27);
			this.txtTX01.TabIndex = 5;
			// 
			// txtTX04
			// 
			this.txtTX04.Location = new System.Drawing.Point(9, 138);
			this.txtTX04.Name = "txtTX04";
			this.txtTX04.Size = new System.Drawing.Size(295, 27);
			this.txtTX04.TabIndex = 4;
			// 
			// txtTX05
			// 
			this.txtTX05.Location = new System.Drawing.Point(6, 171);
			this.txtTX05.Name = "txtTX05";
			this.txtTX05.Size = new System.Drawing.Size(295, 27);
			this.txtTX05.TabIndex = 3;
			this.txtTX05.Text = "/1";
			// 
			// txtTX03
			// 
			this.txtTX03.Location = new System.Drawing.Point(3, 105);
			this.txtTX03.Name = "txtTX03";
			this.txtTX03.Size = new System.Drawing.Size(295, 27);
			this.txtTX03.TabIndex = 2;
			// 
			// txtTX02
			// 
			this.txtTX02.Location = new System.Drawing.Point(3, 72);
			this.txtTX02.Name = "txtTX02";
			this.txtTX02.Size = new System.Drawing.Size(295, 27);
			this.txtTX02.TabIndex = 1;
			// 
			// txtTX00
			// 
			this.txtTX00.Location = new System.Drawing.Point(3, 6);
			this.txtTX00.Name = "txtTX00";
			this.txtTX00.Size = new System.Drawing.Size(295, 27);
			this.txtTX00.TabIndex = 0;
			// 
			// tabTX2
			// 
			this.tabTX2.Controls.Add(this.txtTX11);
			this.tabTX2.Controls.Add(this.txtTX15);
			this.tabTX2.Controls.Add(this.txtTX14);
			this.tabTX2.Controls.Add(this.txtTX13);
			this.tabTX2.Controls.Add(this.txtTX12);
			this.tabTX2.Controls.Add(this.txtTX10);
			this.tabTX2.Location = new System.Drawing.Point(4, 29);
			this.tabTX2.Name = "tabTX2";
			this.tabTX2.Padding = new System.Windows.Forms.Padding(3);
			this.tabTX2.Size = new System.Drawing.Size(307, 209);
			this.tabTX2.TabIndex = 1;
			this.tabTX2.Text = "TX2";
			this.tabTX2.UseVisualStyleBackColor = true;
			// 
			// txtTX11
			// 
			this.txtTX11.Location = new System.Drawing.Point(3, 39);
			this.txtTX11.Name = "txtTX11";
			this.txtTX11.Size = new System.Drawing.Size(295, 27);
			this.txtTX11.TabIndex = 9;
			// 
			// txtTX15
			// 
			this.txtTX15.Location = new System.Drawing.Point(3, 171);
			this.txtTX15.Name = "txtTX15";
			this.txtTX15.Size = new System.Drawing.Size(295, 27);
			this.txtTX15.TabIndex = 8;
			// 
			// txtTX14
			// 
			this.txtTX14.Location = new System.Drawing.Point(3, 138);
			this.txtTX14.Name = "txtTX14";
			this.txtTX14.Size = new System.Drawing.Size(295, 27);
			this.txtTX14.TabIndex = 7;
			// 
			// txtTX13
			// 
			this.txtTX13.Location = new System.Drawing.Point(3, 105);
			this.txtTX13.Name = "txtTX13";
			this.txtTX13.Size = new System.Drawing.Size(295, 27);
			this.txtTX13.TabIndex = 6;
			// 
			// txtTX12
			// 
			this.txtTX12.Location = new System.Drawing.Point(3, 72);
			this.txtTX12.Name = "txtTX12";
			this.txtTX12.Size = new System.Drawing.Size(295, 27);
			this.txtTX12.TabIndex = 5;
			// 
			// txtTX10
			// 
			this.txtTX10.Location = new System.Drawing.Point(3, 6);
			this.txtTX10.Name = "txtTX10";
			this.txtTX10.Size = new System.Drawing.Size(295, 27);
			this.txtTX10.TabIndex = 4;
			// 
			// tabTXA
			// 
			this.tabTXA.Controls.Add(this.chkPace);
			this.tabTXA.Controls.Add(this.txtTXA0);
			this.tabTXA.Controls.Add(this.txtTXA1_pace);
			this.tabTXA.Location = new System.Drawing.Point(4, 29);
			this.tabTXA.Name = "tabTXA";
			this.tabTXA.Size = new System.Drawing.Size(307, 209);
			this.tabTXA.TabIndex = 4;
			this.tabTXA.Text = "TXA";
			this.tabTXA.UseVisualStyleBackColor = true;
			// 
			// chkPace
			// 
			this.chkPace.AutoSize = true;
			this.chkPace.Location = new System.Drawing.Point(3, 175);
			this.chkPace.Name = "chkPace";
			this.chkPace.Size = new System.Drawing.Size(102, 24);
			this.chkPace.TabIndex = 2;
			this.chkPace.Text = "Pace (1ms)";
			this.chkPace.UseVisualStyleBackColor = true;
			// 
			// txtTXA0
			// 
			this.txtTXA0.Location = new System.Drawing.Point(3, 3);
			this.txtTXA0.Name = "txtTXA0";
			this.txtTXA0.Size = new System.Drawing.Size(301, 27);
			this.txtTXA0.TabIndex = 1;
			// 
			// txtTXA1_pace
			// 
			this.txtTXA1_pace.Location = new System.Drawing.Point(3, 36);
			this.txtTXA1_pace.Multiline = true;
			this.txtTXA1_pace.Name = "txtTXA1_pace";
			this.txtTXA1_pace.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtTXA1_pace.Size = new System.Drawing.Size(301, 133);
			this.txtTXA1_pace.TabIndex = 0;
			// 
			// tabWDMS
			// 
			this.tabWDMS.Controls.Add(this.chkRTS);
			this.tabWDMS.Controls.Add(this.chkDTR);
			this.tabWDMS.Controls.Add(this.btnRdRtsDtr);
			this.tabWDMS.Controls.Add(this.btnEspRst);
			this.tabWDMS.Location = new System.Drawing.Point(4, 29);
			this.tabWDMS.Name = "tabWDMS";
			this.tabWDMS.Size = new System.Drawing.Size(307, 209);
			this.tabWDMS.TabIndex = 3;
			this.tabWDMS.Text = "wDMS";
			this.tabWDMS.UseVisualStyleBackColor = true;
			// 
			// chkRTS
			// 
			this.chkRTS.AutoSize = true;
			this.chkRTS.Location = new System.Drawing.Point(217, 63);
			this.chkRTS.Name = "chkRTS";
			this.chkRTS.Size = new System.Drawing.Size(55, 24);
			this.chkRTS.TabIndex = 3;
			this.chkRTS.Text = "RTS";
			this.chkRTS.UseVisualStyleBackColor = true;
			this.chkRTS.CheckedChanged += new System.EventHandler(this.chkRTS_CheckedChanged);
			// 
			// chkDTR
			// 
			this.chkDTR.AutoSize = true;
			this.chkDTR.Location = new System.Drawing.Point(153, 63);
			this.chkDTR.Name = "chkDTR";
			this.chkDTR.Size = new System.Drawing.Size(58, 24);
			this.chkDTR.TabIndex = 2;
			this.chkDTR.Text = "DTR";
			this.chkDTR.UseVisualStyleBackColor = true;
			this.chkDTR.CheckedChanged += new System.EventHandler(this.chkDTR_CheckedChanged);
			// 
			// btnRdRtsDtr
			// 
			this.btnRdRtsDtr.Location = new System.Drawing.Point(3, 60);
			this.btnRdRtsDtr.Name = "btnRdRtsDtr";
			this.btnRdRtsDtr.Size = new System.Drawing.Size(144, 29);
			this.btnRdRtsDtr.TabIndex = 1;
			this.btnRdRtsDtr.Text = "Read RTS DTR";
			this.btnRdRtsDtr.UseVisualStyleBackColor = true;
			this.btnRdRtsDtr.Click += new System.EventHandler(this.btnRdRtsDtr_Click);
			// 
			// btnEspRst
			// 
			this.btnEspRst.Location = new System.Drawing.Point(3, 25);
			this.btnEspRst.Name = "btnEspRst";
			this.btnEspRst.Size = new System.Drawing.Size(144, 29);
			this.btnEspRst.TabIndex = 0;
			this.btnEspRst.Text = "wDMS Reset";
			this.btnEspRst.UseVisualStyleBackColor = true;
			this.btnEspRst.Click += new System.EventHandler(this.btnEspRst_Click);
			// 
			// tabUtil
			// 
			this.tabUtil.Controls.Add(this.chkAddLF);
			this.tabUtil.Controls.Add(this.btnClearTX);
			this.tabUtil.Controls.Add(this.btnOpenTX);
			this.tabUtil.Controls.Add(this.btnSaveTX);
			this.tabUtil.Location = new System.Drawing.Point(4, 29);
			this.tabUtil.Name = "tabUtil";
			this.tabUtil.Size = new System.Drawing.Size(307, 209);
			this.tabUtil.TabIndex = 2;
			this.tabUtil.Text = "Util";
			this.tabUtil.UseVisualStyleBackColor = true;
			// 
			// chkAddLF
			// 
			this.chkAddLF.AutoSize = true;
			this.chkAddLF.Checked = true;
			this.chkAddLF.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkAddLF.Location = new System.Drawing.Point(210, 106);
			this.chkAddLF.Name = "chkAddLF";
			this.chkAddLF.Size = new System.Drawing.Size(77, 24);
			this.chkAddLF.TabIndex = 3;
			this.chkAddLF.Text = "Add LF";
			this.chkAddLF.UseVisualStyleBackColor = true;
			// 
			// btnClearTX
			// 
			this.btnClearTX.Location = new System.Drawing.Point(3, 106);
			this.btnClearTX.Name = "btnClearTX";
			this.btnClearTX.Size = new System.Drawing.Size(94, 29);
			this.btnClearTX.TabIndex = 2;
			this.btnClearTX.Text = "Clear TX";
			this.btnClearTX.UseVisualStyleBackColor = true;
			this.btnClearTX.Click += new System.EventHandler(this.btnClearTX_Click);
			// 
			// btnOpenTX
			// 
			this.btnOpenTX.Location = new System.Drawing.Point(3, 28);
			this.btnOpenTX.Name = "btnOpenTX";
			this.btnOpenTX.Size = new System.Drawing.Size(94, 29);
			this.btnOpenTX.TabIndex = 1;
			this.btnOpenTX.Text = "Open TX";
			this.btnOpenTX.UseVisualStyleBackColor = true;
			this.btnOpenTX.Click += new System.EventHandler(this.btnOpenTX_Click);
			// 
			// btnSaveTX
			// 
			this.btnSaveTX.Location = new System.Drawing.Point(210, 28);
			this.btnSaveTX.Name = "btnSaveTX";
			this.btnSaveTX.Size = new System.Drawing.Size(94, 29);
			this.btnSaveTX.TabIndex = 0;
			this.btnSaveTX.Text = "Save TX";
			this.btnSaveTX.UseVisualStyleBackColor = true;
			this.btnSaveTX.Click += new System.EventHandler(this.btnSaveTX_Click);
			// 
			// txtB0
			// 
			this.txtB0.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.txtB0.Location = new System.Drawing.Point(706, 512);
			this.txtB0.Name = "txtB0";
			this.txtB0.Size = new System.Drawing.Size(47, 27);
			this.txtB0.TabIndex = 13;
			this.txtB0.Text = "0";
			this.txtB0.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// btnSendB0
			// 
			this.btnSendB0.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSendB0.Location = new System.Drawing.Point(750, 511);
			this.btnSendB0.Name = "btnSendB0";
			this.btnSendB0.Size = new System.Drawing.Size(94, 29);
			this.btnSendB0.TabIndex = 14;
			this.btnSendB0.Text = "Send Byte";
			this.btnSendB0.UseVisualStyleBackColor = true;
			this.btnSendB0.Click += new System.EventHandler(this.btnSendB0_Click);
			// 
			// txtB1
			// 
			this.txtB1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.txtB1.Location = new System.Drawing.Point(866, 514);
			this.txtB1.Name = "txtB1";
			this.txtB1.Size = new System.Drawing.Size(47, 27);
			this.txtB1.TabIndex = 15;
			this.txtB1.Text = "0";
			this.txtB1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// btnSendB1
			// 
			this.btnSendB1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSendB1.Location = new System.Drawing.Point(919, 512);
			this.btnSendB1.Name = "btnSendB1";
			this.btnSendB1.Size = new System.Drawing.Size(94, 29);
			this.btnSendB1.TabIndex = 16;
			this.btnSendB1.Text = "Send Byte";
			this.btnSendB1.UseVisualStyleBackColor = true;
			this.btnSendB1.Click += new System.EventHandler(this.btnSendB1_Click);
			// 
			// txtBa0
			// 
			this.txtBa0.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.txtBa0.Location = new System.Drawing.Point(712, 549);
			this.txtBa0.Name = "txtBa0";
			this.txtBa0.Size = new System.Drawing.Size(37, 27);
			this.txtBa0.TabIndex = 17;
			this.txtBa0.Text = "0";
			this.txtBa0.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// txtBa2
			// 
			this.txtBa2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.txtBa2.Location = new System.Drawing.Point(798, 549);
			this.txtBa2.Name = "txtBa2";
			this.txtBa2.Size = new System.Drawing.Size(37, 27);
			this.txtBa2.TabIndex = 18;
			this.txtBa2.Text = "0";
			this.txtBa2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// txtBa1
			// 
			this.txtBa1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.txtBa1.Location = new System.Drawing.Point(755, 549);
			this.txtBa1.Name = "txtBa1";
			this.txtBa1.Size = new System.Drawing.Size(37, 27);
			this.txtBa1.TabIndex = 19;
			this.txtBa1.Text = "0";
			this.txtBa1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// txtBa3
			// 
			this.txtBa3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.txtBa3.Location = new System.Drawing.Point(841, 549);
			this.txtBa3.Name = "txtBa3";
			this.txtBa3.Size = new System.Drawing.Size(37, 27);
			this.txtBa3.TabIndex = 20;
			this.txtBa3.Text = "0";
			this.txtBa3.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// btnSendBx4
			// 
			this.btnSendBx4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSendBx4.Location = new System.Drawing.Point(890, 547);
			this.btnSendBx4.Name = "btnSendBx4";
			this.btnSendBx4.Size = new System.Drawing.Size(120, 29);
			this.btnSendBx4.TabIndex = 21;
			this.btnSendBx4.Text = "Send Bytex4";
			this.btnSendBx4.UseVisualStyleBackColor = true;
			this.btnSendBx4.Click += new System.EventHandler(this.btnSendBx4_Click);
			// 
			// cmbCom
			// 
			this.cmbCom.FormattingEnabled = true;
			this.cmbCom.Location = new System.Drawing.Point(132, 25);
			this.cmbCom.Name = "cmbCom";
			this.cmbCom.Size = new System.Drawing.Size(341, 28);
			this.cmbCom.TabIndex = 22;
			// 
			// cmbBps
			// 
			this.cmbBps.FormattingEnabled = true;
			this.cmbBps.Items.AddRange(new object[] {
            "9600",
            "19200",
            "38400",
            "57600",
            "62500",
            "115200",
            "125000",
            "200000",
            "250000",
            "1000000"});
			this.cmbBps.Location = new System.Drawing.Point(132, 59);
			this.cmbBps.Name = "cmbBps";
			this.cmbBps.Size = new System.Drawing.Size(151, 28);
			this.cmbBps.TabIndex = 23;
			// 
			// lblRate
			// 
			this.lblRate.AutoSize = true;
			this.lblRate.Font = new System.Drawing.Font("Consolas", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblRate.Location = new System.Drawing.Point(132, 137);
			this.lblRate.Name = "lblRate";
			this.lblRate.Size = new System.Drawing.Size(144, 18);
			this.lblRate.TabIndex = 25;
			this.lblRate.Text = "Rate: 0 L/s 0 C/s";
			// 
			// tabcMain
			// 
			this.tabcMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tabcMain.Controls.Add(this.tabSerial);
			this.tabcMain.Controls.Add(this.tabw);
			this.tabcMain.Location = new System.Drawing.Point(12, 12);
			this.tabcMain.Multiline = true;
			this.tabcMain.Name = "tabcMain";
			this.tabcMain.SelectedIndex = 0;
			this.tabcMain.Size = new System.Drawing.Size(683, 767);
			this.tabcMain.TabIndex = 26;
			// 
			// tabSerial
			// 
			this.tabSerial.Controls.Add(this.txtTerm);
			this.tabSerial.Controls.Add(this.lblRate);
			this.tabSerial.Controls.Add(this.btnComScan);
			this.tabSerial.Controls.Add(this.cmbBps);
			this.tabSerial.Controls.Add(this.btnOpenClose);
			this.tabSerial.Controls.Add(this.cmbCom);
			this.tabSerial.Controls.Add(this.lblStatus);
			this.tabSerial.Controls.Add(this.btnClear);
			this.tabSerial.Location = new System.Drawing.Point(4, 29);
			this.tabSerial.Name = "tabSerial";
			this.tabSerial.Padding = new System.Windows.Forms.Padding(3);
			this.tabSerial.Size = new System.Drawing.Size(675, 734);
			this.tabSerial.TabIndex = 0;
			this.tabSerial.Text = "Serial";
			this.tabSerial.UseVisualStyleBackColor = true;
			// 
			// tabw
			// 
			this.tabw.Controls.Add(this.chkWifi_LowSpeedOnly);
			this.tabw.Controls.Add(this.btnWifi_APscan);
			this.tabw.Controls.Add(this.btnWifi_Clear);
			this.tabw.Controls.Add(this.lblPCRssi);
			this.tabw.Controls.Add(this.txtWifi_BSSID);
			this.tabw.Controls.Add(this.txtWifi_IPlocal);
			this.tabw.Controls.Add(this.label12);
			this.tabw.Controls.Add(this.txtWifi_IPmask);
			this.tabw.Controls.Add(this.label38);
			this.tabw.Controls.Add(this.txtWifi_IPbc);
			this.tabw.Controls.Add(this.label36);
			this.tabw.Controls.Add(this.label34);
			this.tabw.Controls.Add(this.label35);
			this.tabw.Controls.Add(this.txtWifi_SSID);
			this.tabw.Controls.Add(this.lsbWifi_Avail_IP);
			this.tabw.Controls.Add(this.btnWiFi_Connect);
			this.tabw.Controls.Add(this.txtWifi_terminal);
			this.tabw.Location = new System.Drawing.Point(4, 29);
			this.tabw.Name = "tabw";
			this.tabw.Padding = new System.Windows.Forms.Padding(3);
			this.tabw.Size = new System.Drawing.Size(675, 734);
			this.tabw.TabIndex = 1;
			this.tabw.Text = "wDMS";
			this.tabw.UseVisualStyleBackColor = true;
			// 
			// chkWifi_LowSpeedOnly
			// 
			this.chkWifi_LowSpeedOnly.AutoSize = true;
			this.chkWifi_LowSpeedOnly.Checked = true;
			this.chkWifi_LowSpeedOnly.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkWifi_LowSpeedOnly.Location = new System.Drawing.Point(219, 19);
			this.chkWifi_LowSpeedOnly.Name = "chkWifi_LowSpeedOnly";
			this.chkWifi_LowSpeedOnly.Size = new System.Drawing.Size(82, 24);
			this.chkWifi_LowSpeedOnly.TabIndex = 79;
			this.chkWifi_LowSpeedOnly.Text = "2.4 only";
			this.chkWifi_LowSpeedOnly.UseVisualStyleBackColor = true;
			// 
			// btnWifi_APscan
			// 
			this.btnWifi_APscan.Font = new System.Drawing.Font("Consolas", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnWifi_APscan.Location = new System.Drawing.Point(6, 7);
			this.btnWifi_APscan.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.btnWifi_APscan.Name = "btnWifi_APscan";
			this.btnWifi_APscan.Size = new System.Drawing.Size(207, 45);
			this.btnWifi_APscan.TabIndex = 78;
			this.btnWifi_APscan.Text = "WiFi AP Scan";
			this.btnWifi_APscan.UseVisualStyleBackColor = true;
			this.btnWifi_APscan.Click += new System.EventHandler(this.btnWifi_APscan_Click);
			// 
			// btnWifi_Clear
			// 
			this.btnWifi_Clear.Location = new System.Drawing.Point(547, 319);
			this.btnWifi_Clear.Name = "btnWifi_Clear";
			this.btnWifi_Clear.Size = new System.Drawing.Size(94, 29);
			this.btnWifi_Clear.TabIndex = 77;
			this.btnWifi_Clear.Text = "Clear";
			this.btnWifi_Clear.UseVisualStyleBackColor = true;
			this.btnWifi_Clear.Click += new System.EventHandler(this.btnWifi_Clear_Click);
			// 
			// lblPCRssi
			// 
			this.lblPCRssi.AutoSize = true;
			this.lblPCRssi.Location = new System.Drawing.Point(219, 73);
			this.lblPCRssi.Name = "lblPCRssi";
			this.lblPCRssi.Size = new System.Drawing.Size(38, 20);
			this.lblPCRssi.TabIndex = 75;
			this.lblPCRssi.Text = "RSSI";
			// 
			// txtWifi_BSSID
			// 
			this.txtWifi_BSSID.Font = new System.Drawing.Font("Consolas", 12F);
			this.txtWifi_BSSID.Location = new System.Drawing.Point(143, 317);
			this.txtWifi_BSSID.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.txtWifi_BSSID.Name = "txtWifi_BSSID";
			this.txtWifi_BSSID.Size = new System.Drawing.Size(242, 31);
			this.txtWifi_BSSID.TabIndex = 69;
			// 
			// txtWifi_IPlocal
			// 
			this.txtWifi_IPlocal.Font = new System.Drawing.Font("Consolas", 12F);
			this.txtWifi_IPlocal.Location = new System.Drawing.Point(140, 161);
			this.txtWifi_IPlocal.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.txtWifi_IPlocal.Name = "txtWifi_IPlocal";
			this.txtWifi_IPlocal.Size = new System.Drawing.Size(245, 31);
			this.txtWifi_IPlocal.TabIndex = 67;
			// 
			// label12
			// 
			this.label12.BackColor = System.Drawing.Color.Transparent;
			this.label12.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.label12.Font = new System.Drawing.Font("Consolas", 12F);
			this.label12.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.label12.Location = new System.Drawing.Point(52, 164);
			this.label12.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(81, 22);
			this.label12.TabIndex = 74;
			this.label12.Text = "Local";
			this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtWifi_IPmask
			// 
			this.txtWifi_IPmask.Font = new System.Drawing.Font("Consolas", 12F);
			this.txtWifi_IPmask.Location = new System.Drawing.Point(143, 200);
			this.txtWifi_IPmask.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.txtWifi_IPmask.Name = "txtWifi_IPmask";
			this.txtWifi_IPmask.Size = new System.Drawing.Size(242, 31);
			this.txtWifi_IPmask.TabIndex = 68;
			// 
			// label38
			// 
			this.label38.BackColor = System.Drawing.Color.Transparent;
			this.label38.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.label38.Font = new System.Drawing.Font("Consolas", 12F);
			this.label38.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.label38.Location = new System.Drawing.Point(52, 203);
			this.label38.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.label38.Name = "label38";
			this.label38.Size = new System.Drawing.Size(81, 22);
			this.label38.TabIndex = 73;
			this.label38.Text = "Mask";
			this.label38.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtWifi_IPbc
			// 
			this.txtWifi_IPbc.Font = new System.Drawing.Font("Consolas", 12F);
			this.txtWifi_IPbc.Location = new System.Drawing.Point(143, 239);
			this.txtWifi_IPbc.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.txtWifi_IPbc.Name = "txtWifi_IPbc";
			this.txtWifi_IPbc.Size = new System.Drawing.Size(242, 31);
			this.txtWifi_IPbc.TabIndex = 70;
			// 
			// label36
			// 
			this.label36.BackColor = System.Drawing.Color.Transparent;
			this.label36.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.label36.Font = new System.Drawing.Font("Consolas", 12F);
			this.label36.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.label36.Location = new System.Drawing.Point(-7, 240);
			this.label36.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.label36.Name = "label36";
			this.label36.Size = new System.Drawing.Size(140, 26);
			this.label36.TabIndex = 72;
			this.label36.Text = "Broadcast";
			this.label36.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label34
			// 
			this.label34.BackColor = System.Drawing.Color.Transparent;
			this.label34.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.label34.Font = new System.Drawing.Font("Consolas", 12F);
			this.label34.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.label34.Location = new System.Drawing.Point(52, 320);
			this.label34.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.label34.Name = "label34";
			this.label34.Size = new System.Drawing.Size(81, 22);
			this.label34.TabIndex = 71;
			this.label34.Text = "BSSID";
			this.label34.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label35
			// 
			this.label35.BackColor = System.Drawing.Color.Transparent;
			this.label35.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.label35.Font = new System.Drawing.Font("Consolas", 12F);
			this.label35.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.label35.Location = new System.Drawing.Point(52, 281);
			this.label35.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.label35.Name = "label35";
			this.label35.Size = new System.Drawing.Size(81, 22);
			this.label35.TabIndex = 63;
			this.label35.Text = "SSID";
			this.label35.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtWifi_SSID
			// 
			this.txtWifi_SSID.Font = new System.Drawing.Font("Consolas", 12F);
			this.txtWifi_SSID.Location = new System.Drawing.Point(143, 278);
			this.txtWifi_SSID.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.txtWifi_SSID.Name = "txtWifi_SSID";
			this.txtWifi_SSID.Size = new System.Drawing.Size(402, 31);
			this.txtWifi_SSID.TabIndex = 40;
			// 
			// lsbWifi_Avail_IP
			// 
			this.lsbWifi_Avail_IP.FormattingEnabled = true;
			this.lsbWifi_Avail_IP.Location = new System.Drawing.Point(332, 7);
			this.lsbWifi_Avail_IP.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.lsbWifi_Avail_IP.Name = "lsbWifi_Avail_IP";
			this.lsbWifi_Avail_IP.ScrollAlwaysVisible = true;
			this.lsbWifi_Avail_IP.Size = new System.Drawing.Size(316, 144);
			this.lsbWifi_Avail_IP.TabIndex = 38;
			// 
			// btnWiFi_Connect
			// 
			this.btnWiFi_Connect.Font = new System.Drawing.Font("Consolas", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnWiFi_Connect.Location = new System.Drawing.Point(6, 60);
			this.btnWiFi_Connect.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.btnWiFi_Connect.Name = "btnWiFi_Connect";
			this.btnWiFi_Connect.Size = new System.Drawing.Size(207, 45);
			this.btnWiFi_Connect.TabIndex = 24;
			this.btnWiFi_Connect.Text = "WiFi Connect";
			this.btnWiFi_Connect.UseVisualStyleBackColor = true;
			this.btnWiFi_Connect.Click += new System.EventHandler(this.btnWiFi_ScanStart_Click);
			// 
			// txtWifi_terminal
			// 
			this.txtWifi_terminal.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.txtWifi_terminal.Location = new System.Drawing.Point(6, 355);
			this.txtWifi_terminal.Multiline = true;
			this.txtWifi_terminal.Name = "txtWifi_terminal";
			this.txtWifi_terminal.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtWifi_terminal.Size = new System.Drawing.Size(663, 351);
			this.txtWifi_terminal.TabIndex = 0;
			// 
			// txt_debug
			// 
			this.txt_debug.Location = new System.Drawing.Point(706, 748);
			this.txt_debug.Name = "txt_debug";
			this.txt_debug.Size = new System.Drawing.Size(233, 27);
			this.txt_debug.TabIndex = 76;
			// 
			// frmTerminal
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 20F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1029, 802);
			this.Controls.Add(this.tabcMain);
			this.Controls.Add(this.txt_debug);
			this.Controls.Add(this.btnSendBx4);
			this.Controls.Add(this.txtBa3);
			this.Controls.Add(this.txtBa1);
			this.Controls.Add(this.txtBa2);
			this.Controls.Add(this.txtBa0);
			this.Controls.Add(this.btnSendB1);
			this.Controls.Add(this.txtB1);
			this.Controls.Add(this.btnSendB0);
			this.Controls.Add(this.txtB0);
			this.Controls.Add(this.tabcTX);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtTXx1);
			this.Controls.Add(this.txtTXx2);
			this.Controls.Add(this.txtTXx3);
			this.Controls.Add(this.txtTXx4);
			this.Controls.Add(this.txtTXx5);
			this.Controls.Add(this.txtTXx0);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "frmTerminal";
			this.Text = "Terminal (2025-12-17)";
			this.Load += new System.EventHandler(this.frmTerminal_Load);
			this.tabcTX.ResumeLayout(false);
			this.tabTX1.ResumeLayout(false);
			this.tabTX1.PerformLayout();
			this.tabTX2.ResumeLayout(false);
			this.tabTX2.PerformLayout();
			this.tabTXA.ResumeLayout(false);
			this.tabTXA.PerformLayout();
			this.tabWDMS.ResumeLayout(false);
			this.tabWDMS.PerformLayout();
			this.tabUtil.ResumeLayout(false);
			this.tabUtil.PerformLayout();
			this.tabcMain.ResumeLayout(false);
			this.tabSerial.ResumeLayout(false);
			this.tabSerial.PerformLayout();
			this.tabw.ResumeLayout(false);
			this.tabw.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.TextBox txtTerm;
		private System.Windows.Forms.Button btnComScan;
		private System.Windows.Forms.Button btnOpenClose;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.Button btnClear;
		private System.Windows.Forms.TextBox txtTXx0;
		private System.Windows.Forms.TextBox txtTXx5;
		private System.Windows.Forms.TextBox txtTXx4;
		private System.Windows.Forms.TextBox txtTXx3;
		private System.Windows.Forms.TextBox txtTXx2;
		private System.Windows.Forms.TextBox txtTXx1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TabControl tabcTX;
		private System.Windows.Forms.TabPage tabTX1;
		private System.Windows.Forms.TabPage tabTX2;
		private System.Windows.Forms.TextBox txtTX00;
		private System.Windows.Forms.TextBox txtTX01;
		private System.Windows.Forms.TextBox txtTX04;
		private System.Windows.Forms.TextBox txtTX05;
		private System.Windows.Forms.TextBox txtTX03;
		private System.Windows.Forms.TextBox txtTX02;
		private System.Windows.Forms.TabPage tabWDMS;
		private System.Windows.Forms.TabPage tabUtil;
		private System.Windows.Forms.Button btnEspRst;
		private System.Windows.Forms.CheckBox chkRTS;
		private System.Windows.Forms.CheckBox chkDTR;
		private System.Windows.Forms.Button btnRdRtsDtr;
		private System.Windows.Forms.TextBox txtTX11;
		private System.Windows.Forms.TextBox txtTX15;
		private System.Windows.Forms.TextBox txtTX14;
		private System.Windows.Forms.TextBox txtTX13;
		private System.Windows.Forms.TextBox txtTX12;
		private System.Windows.Forms.TextBox txtTX10;
		private System.Windows.Forms.TabPage tabTXA;
		private System.Windows.Forms.TextBox txtTXA0;
		private System.Windows.Forms.TextBox txtTXA1_pace;
		private System.Windows.Forms.CheckBox chkPace;
		private System.Windows.Forms.Button btnOpenTX;
		private System.Windows.Forms.Button btnSaveTX;
		private System.Windows.Forms.Button btnClearTX;
		private System.Windows.Forms.CheckBox chkAddLF;
		private System.Windows.Forms.TextBox txtB0;
		private System.Windows.Forms.Button btnSendB0;
		private System.Windows.Forms.TextBox txtB1;
		private System.Windows.Forms.Button btnSendB1;
		private System.Windows.Forms.TextBox txtBa0;
		private System.Windows.Forms.TextBox txtBa2;
		private System.Windows.Forms.TextBox txtBa1;
		private System.Windows.Forms.TextBox txtBa3;
		private System.Windows.Forms.Button btnSendBx4;
		private System.Windows.Forms.ComboBox cmbCom;
		private System.Windows.Forms.ComboBox cmbBps;
		private System.Windows.Forms.Label lblRate;
		private System.Windows.Forms.TabControl tabcMain;
		private System.Windows.Forms.TabPage tabSerial;
		private System.Windows.Forms.TabPage tabw;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtWifi_TxPort;
		private System.Windows.Forms.TextBox txtWifi_terminal;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox txtWifi_RxPort;
		private System.Windows.Forms.Button btnWiFi_Connect;
		private System.Windows.Forms.TextBox txtWifi_IP;
		private System.Windows.Forms.ListBox lsbWifi_Avail_IP;
		private System.Windows.Forms.TextBox txtWifi_SSID;
		private System.Windows.Forms.Label label35;
		private System.Windows.Forms.TextBox txtWifi_BSSID;
		private System.Windows.Forms.TextBox txtWifi_IPlocal;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.TextBox txtWifi_IPmask;
		private System.Windows.Forms.Label label38;
		private System.Windows.Forms.TextBox txtWifi_IPbc;
		private System.Windows.Forms.Label label36;
		private System.Windows.Forms.Label label34;
		private System.Windows.Forms.Label lblPCRssi;
		private System.Windows.Forms.TextBox txt_debug;
		private System.Windows.Forms.Button btnWifi_Clear;
		private System.Windows.Forms.Button btnWifi_APscan;
		private System.Windows.Forms.CheckBox chkWifi_LowSpeedOnly;
	}
}
