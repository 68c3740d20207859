/*
 * Drives one oscilloscope over the clsCom link and keeps a local copy of its settings. Init closes
 * and reopens the link, sizes the buffers and checks the identity reply. Each *_get method writes
 * a query, parses the reply and stores it in the matching property. Each *_set method skips the
 * device when the stored value already matches; otherwise it writes the command, waits 100 ms and
 * reads the value back through its getter. Because setters rely on the stored values, those values
 * must match the scope, which Full_Read or the getters ensure. Wav fetches a waveform block,
 * scales it into data and Wav_Vpp, and WavDataToRolloff plots data.
 */
using System.Globalization;
using System.IO.Ports;
using System.Text;
using System.Windows.Forms.DataVisualization.Charting;
using MathNet.Numerics;
using Series = System.Windows.Forms.DataVisualization.Charting.Series;

namespace SelleLin;

public class clsScope
{
    /// <summary>
    /// chTostr turns none into CHAN1, and the per-channel arrays store none in slot 0, the same as
    /// CH1.
    /// </summary>
    public enum E_CH
    {
        none, CH1, CH2
    }

    public enum E_coupling
    {
        none, AC, DC,GND
    }

    public enum E_TrigMode
    {
        none, Edge, NORM
    }

    public enum E_TrigSource
    {
        none, CH1, CH2, EXT
    }
    public enum E_scopeType
    {
        none, Siglent_SDS804X
    }

    //CH/coupling/div data
    public static double[] SdivAvail = [
        2e-9,
        5e-9,
        10e-9,
        20e-9,
        50e-9,
        100e-9,
        200e-9,
        500e-9,
        1e-6,
        2e-6,
        5e-6,
        10e-6,
        20e-6,
        50e-6,
        100e-6,
        200e-6,
        500e-6,
        1e-3,
        2e-3,
        5e-3,
        1e-2,
        20e-3,
        50e-3,
        100e-3 
    ];
    //ComboBox
    /// handling ///
    /// 
    public static E_scopeType cmbRead(System.Windows.Forms.ComboBox cmb,E_scopeType def = E_scopeType.Siglent_SDS804X)
    {
        // A combo with nothing selected gives def. Otherwise the cast expects a boxed E_scopeType,
        // which is what a combo filled by cmbLoad holds.
        if (cmb.SelectedIndex < 0)
            return def;
        return (E_scopeType)cmb.SelectedItem;
    }
    public static void cmbLoad(System.Windows.Forms.ComboBox cmb,E_scopeType def = E_scopeType.Siglent_SDS804X)
    {
        cmb.DataSource = Enum.GetValues(typeof(E_scopeType));
        cmb.SelectedItem = def;
        // DropDownList blocks free text, so the user can only pick one of the bound enum values.
        cmb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
}

    /// <summary>
    /// properties and constructor
    /// </summary>
    public clsCom Com { get; set; } = new clsCom();
    //avail data
    public double[] VdivAvail { get; set; } = [];
    //system setting data
    public E_scopeType ScopeType { get; set; }
    public double Sdiv { get; set; } = 1e-3;
    public E_TrigSource TrigSrc { get; set; } = E_TrigSource.CH1;
    public E_TrigMode TrigMode { get; set; } = E_TrigMode.Edge;
    public double TrigLvl { get; set; } = 0;
    public double Wav_Vpp { get; set; }
    /// <summary>
    /// Index 0 holds CH1 and index 1 holds CH2, here and in Offset and Coupling; any other E_CH
    /// lands in index 0.
    /// </summary>
    public double[] Vdiv { get; set; } = [1.0, 1.0];
    public double[] Offset { get; set; } = [0.0, 0.0];
    public E_coupling[] Coupling { get; set; } =[E_coupling.GND,E_coupling.GND];
    public double Sdelta { get; set; } = 0.0;
    //waveform data
    public byte[] datab { get; set; } = [];
    /// <summary>
    /// Init sizes this to datab.Length minus wavDataOffset (1410 − 12 = 1398), but Wav replaces it
    /// with an array as long as the received block.
    /// </summary>
    public double[] data { get; set; } = [];
    public int wavDataOffset {  get; set; } = 0  ;
    public double chartmax { get; set; }
    public double chartmin { get; set; }
    /// <summary>
    /// Set by any setter that actually writes a command; Full_Write clears it first and tests it
    /// afterwards.
    /// </summary>
    public bool change_flag {  get; set; } = false;

    /// <summary>
    /// Every value other than CH2, including none, gives CHAN1.
    /// </summary>
    public string chTostr(E_CH ch) {
        string rtn = "CHAN1";
        if (ch == E_CH.CH1) rtn = "CHAN1";
        if (ch == E_CH.CH2) rtn = "CHAN2";
        return rtn;
    }
    public E_CH strToch(string ch)
    {
        // Because the input is trimmed and upper-cased, " ch2 " and "chan2" both give CH2;
        // anything else gives none.
        ch = ch.Trim().ToUpper();
        if (ch == "CH1" || ch == "CHAN1") return E_CH.CH1;
        if (ch == "CH2" || ch == "CHAN2") return E_CH.CH2;
        return E_CH.none;
    }
    public int chToInt(E_CH ch)
    {
        // chToInt and intToch map 1 and 2 both ways; everything else becomes 0 or none.
        if (ch == E_CH.CH1) return 1;
        if (ch == E_CH.CH2) return 2;
        return 0;
    }
    public E_CH intToch(int ch)
    {
        if (ch == 1) return E_CH.CH1;
        if (ch == 2) return E_CH.CH2;
        return E_CH.none;
    }
    public async Task<bool> Init(System.Windows.Forms.ComboBox cmb, System.Windows.Forms.ComboBox cmbType)
    {
        // Returns false without touching the link when no connection is selected. The type default
        // here is none, so an empty type combo skips the model block and Init succeeds without
        // identification.
        var comCon = ComUtil.cmbRead(cmb);
        if (comCon == null) { return false; }
        var type = cmbRead(cmbType,E_scopeType.none);
        return await Init(comCon, type);
    }

    /// <summary>
    /// Init
    /// </summary>
    /// <param name="comCon"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    public async Task<bool> Init(clsComConnect? comCon = null, E_scopeType type = E_scopeType.Siglent_SDS804X)
    {
        // Closing first lets Init run again on an open link; a null comCon keeps the previous
        // Connect settings.
        await Com.Close();
        if (comCon != null)
            Com.Connect = comCon;
        if (!await Com.Open()) return false;
        ScopeType = type;
        if(type == E_scopeType.Siglent_SDS804X)
        {
            wavDataOffset = 12;
            datab = new byte[1410];
            data = new double[datab.Length - wavDataOffset];
            Com.Write("*IDN?");
            var ret = await Com.ReadLn(1500);
            // The identity reply is matched case-insensitively. On a mismatch, Finish shows the
            // reply and closes the link before returning false.
            if (!ret.ToUpper().Contains("SDS804X")) return await Finish("SDS804X init failed\r\n" + ret, false);
        }

        return await Finish();
  }

    #region "scopeMethod"
    #region "CH send&set"
    public async Task<E_coupling> Coupling_get(E_CH ch)
    {
        string cmd = "";
        E_coupling rtn= E_coupling.none;
        // For any other ScopeType no query is sent and none is stored.
        if (ScopeType == E_scopeType.Siglent_SDS804X)
        {
            cmd = ":" + chTostr(ch) + ":COUP?";
            Com.Write(cmd);
            var ret = (await Com.ReadLn(1500)).Trim();
            // Only exact trimmed replies are recognised; anything else leaves none.
            if(ret == "DC") rtn = E_coupling.DC;
            if(ret == "AC") rtn = E_coupling.AC;
            if(ret == "GND") rtn = E_coupling.GND;
        }
        Coupling[ch == E_CH.CH2 ? 1 : 0] = rtn;
        return rtn;
    }
    public async Task<E_coupling> Coupling_set(E_CH ch,E_coupling coup)
    {
        // Returns without device traffic when the stored coupling already equals coup. Coupling
        // must therefore hold the scope's real state for the write to happen when needed.
        if (Coupling[ch == E_CH.CH2 ? 1 : 0] == coup) return coup;
        change_flag = true;
        // The enum name is the argument, e.g. DC on CH1 sends :CHAN1:COUP DC.
        string cmd = ":" + chTostr(ch) + ":COUP " + coup.ToString();
        Com.Write(cmd);
        await Task.Delay(100);
        // The getter refreshes Coupling, so the return value is what the scope reports, not what
        // was requested.
        var ret = await Coupling_get(ch);
        if (ret != coup) MessageBox.Show("coupling set error");
        return ret;
    }

    public async Task<E_TrigMode> TrigMode_get()
    {
        string cmd = ":TRIG:MODE?";
        Com.Write(cmd);
        var ret = (await Com.ReadLn(1500)).Trim();

        E_TrigMode rtn = E_TrigMode.none;
        // EDGE must match exactly, while any reply containing NORM counts as NORM. TrigMode is
        // overwritten even when the result is none.
        if (ret == "EDGE") rtn = E_TrigMode.Edge;
        if (ret.Contains("NORM")) rtn = E_TrigMode.NORM;
        TrigMode = rtn;
        return rtn;
    }
    public async Task<E_TrigSource> TrigSource_get()
    {
        string cmd = ":TRIG:EDGE:SOUR?";
        Com.Write(cmd);
        var ret = (await Com.ReadLn(1500)).Trim();

        // The parsed source is returned without being stored in TrigSrc.
        E_TrigSource rtn= E_TrigSource.none;
        if(ret== "CH1") rtn = E_TrigSource.CH1;
        if(ret== "CH2") rtn = E_TrigSource.CH2;
        if(ret== "EXT") rtn = E_TrigSource.EXT;

        return rtn;
    }

    public async Task<double> Vdiv_get(E_CH ch)
    {
        string cmd = ":" + chTostr(ch) + ":SCAL?";
        Com.Write(cmd);
        var ret = (await Com.ReadLn(1500)).Trim();

        double dret = 0;
        // A reply that does not parse as an invariant-culture number becomes 0, and that 0 is
        // stored in Vdiv.
        if (!double.TryParse(ret, NumberStyles.Float, CultureInfo.InvariantCulture, out dret))
            dret = 0;

        Vdiv[ch == E_CH.CH2 ? 1 : 0] = dret;

        return dret;
    }
    public async Task<double> Vdiv_set(E_CH ch, double vdiv)
    {
        if (Vdiv[ch == E_CH.CH2 ? 1 : 0] == vdiv) return vdiv;
        change_flag = true;
        // The value is sent with three decimals in invariant culture: 0.05 goes out as 0.050 and 2
        // as 2.000; finer values are rounded before sending.
        string cmd = ":" + chTostr(ch) + ":SCAL " + vdiv.ToString("#0.000", CultureInfo.InvariantCulture);
        Com.Write(cmd);
        await Task.Delay(100);
        var ret = await Vdiv_get(ch);
        // The read-back is compared loosely through Util.CompApprox. A mismatch only shows a
        // message; the read-back value is still returned.
        if (!Util.CompApprox(vdiv, ret,1)) MessageBox.Show("Vdiv set error");
        return ret;
    }

    public async Task<double> Offset_get(E_CH ch)
    {
        string cmd = ":" + chTostr(ch) + ":OFFS?";
        Com.Write(cmd);
        var ret = (await Com.ReadLn(1500)).Trim();

        double dret = 0;
        if (!double.TryParse(ret, NumberStyles.Float, CultureInfo.InvariantCulture, out dret))
            dret = 0;

        Offset[ch == E_CH.CH2 ? 1 : 0] = dret;

        return dret;
    }
    public async Task<double> Offset_set(E_CH ch, double offset)
    {
        // Uses the same skip, write, wait and read-back steps as Vdiv_set, applied to the channel
        // offset.
        if (Offset[ch == E_CH.CH2 ? 1 : 0] == offset) return offset;
        change_flag = true;
        string cmd = ":" + chTostr(ch) + ":OFFS " + offset.ToString("#0.000", CultureInfo.InvariantCulture);
        Com.Write(cmd);
        await Task.Delay(100);
        var ret = await Offset_get(ch);
        if (!Util.CompApprox(offset, ret, 1)) MessageBox.Show("offset set error");
        return ret;
    }
    #endregion

    #region "trigger set"
    public async Task<double> TrigLevel_get()
    {
        string cmd = ":TRIG:EDGE:LEV?";
        Com.Write(cmd);
        var ret = (await Com.ReadLn(1500)).Trim();
        double dret = 0;
        if (!double.TryParse(ret, NumberStyles.Float, CultureInfo.InvariantCulture, out dret))
            dret = 0;
        TrigLvl = dret;
        return dret;
    }
    public async Task<double> TrigLevel_set(double triglvl)
    {
        // This is an exact double comparison, so only an identical level skips the write.
        if(TrigLvl == triglvl) return triglvl;
        change_flag = true;
        string cmd = ":TRIG:EDGE:LEV " + triglvl.ToString("#0.000", CultureInfo.InvariantCulture);
        Com.Write(cmd);
        await Task.Delay(100);
        var ret = await TrigLevel_get();
        if (!Util.CompApprox(triglvl, ret, 1)) MessageBox.Show("trigger level set error");
        return ret;
    }
    #endregion

    #region "Horizontal"
    public async Task<double> Sdiv_get()
    {
        string cmd = ":TIM:SCAL?";
        Com.Write(cmd);
        var ret = (await Com.ReadLn(1500)).Trim();
        double dret = 0;
        if (!double.TryParse(ret, NumberStyles.Float, CultureInfo.InvariantCulture, out dret)) dret = 0;
        Sdiv = dret;
        return dret;
    }
    public async Task<double> Sdiv_set(double sdiv)
    {
        if(Sdiv == sdiv) return sdiv;
        change_flag = true;
        // Nine decimals keep the smallest timebase: 2e-9 is sent as 0.000000002 and 1e-3 as
        // 0.001000000.
        string cmd = ":TIM:SCAL " + sdiv.ToString("0.000000000", CultureInfo.InvariantCulture);
        Com.Write(cmd);
        await Task.Delay(100);
        var ret = await Sdiv_get();
        if (!Util.CompApprox(sdiv, ret, 1)) MessageBox.Show("sdiv set error\r\nset:" + sdiv.ToString() + ":" + ret.ToString() + "\r\n");
        return ret;
    }
    #endregion

    #region "get Waveform"
    /// <summary>
    /// converter functions
    /// </summary>
    /// <param name="bA"></param>
    /// <param name="start"></param>
    /// <param name="end"></param>
    /// <returns></returns>
    private string bAtoStr(byte[] bA, int start,int end)
    {
        StringBuilder rA = new StringBuilder();
        // end is inclusive, and a zero byte ends the string early. Each byte becomes one char.
        for(int i =start;i<=end;i++)
        {
            if (bA[i] == 0) break;
            rA.Append((char)bA[i]);
        }
        return rA.ToString();
    }
    private uint bAtoUInt(byte[] bA,int start,int end)
    {
        uint val = 0;
        // Bytes are read from end down to start, so the lowest address is the least significant
        // byte. For example, 0x10 0x27 0x00 0x00 at 116..119 gives 39*256+16 = 10000.
        for (int i = end ; i >= start;  i--)
        {
            val *= 256;
            val += bA[i];
        }
        return val;
    }
    private float bAtoSingle(byte[] bA, int start)
    {
        // Reads four bytes at start in the machine's byte order.
        return BitConverter.ToSingle(bA, start);
    }
    /// <summary>
    /// Wav
    /// </summary>
    /// <returns></returns>
    public async Task<bool> Wav()
    {
        //get waveform description

        Com.Write(":WAVeform:PREamble?");
        var abarA = Com.mbSession.ReadByteArray();
        // Dropping the first 11 received bytes makes the offsets 116, 156 and 160 below count from
        // the twelfth byte.
        var barA = abarA.Skip(11).ToArray();
        //gain offset 取得
        var vgain = bAtoSingle(barA, 156);
        var voffs = bAtoSingle(barA, 160);
        int ilen =(int) bAtoUInt(barA,116,119);
        // Picks the WAV:INT interval from the length and 5000: a length of 10000 gives 2, while
        // any length under 5000 gives 0, which is raised to 1.
        var iint = ilen / 5000;
        if (iint == 0) iint = 1;

        Com.Write("WAV:WIDT BYTE");
        string scmd = $"WAV:INT {iint}";
        Com.Write(scmd);

        Com.Write("WAV:data?");
        await Task.Delay(1);
        byte[] bar = Com.mbSession.ReadByteArray();
        // bar[1] is an ASCII digit (48 is '0') giving how many length digits follow. With '9', the
        // first sample sits at index 2 + 9 = 11.
        int noffs = bar[1] - 48;
        var sd = Encoding.ASCII.GetString(bar, 2,noffs);
        int doffset = 2+noffs;
        List<double> lD = new List<double>();
        // The last two received bytes are left out of the samples.
        for(int i = doffset; i< bar.Length - 2; i++)
        {
            // Each byte is read as signed and scaled by 4 * vgain / 128: 64 gives 2 * vgain, and
            // 0xC0 (−64) gives −2 * vgain.
            var d = (sbyte)bar[i] * 4 * vgain / 128;
            lD.Add(d);
        }
        var rd_min = lD.Min();
        var rd_max = lD.Max();
        // This is the spread of the scaled samples, e.g. a minimum of −1.5 and a maximum of 2.0
        // give 3.5.
        Wav_Vpp = rd_max - rd_min;
        data = lD.ToArray();
        return true;
    }
    /// <summary>
    /// plots the waveform data on the chart
    /// </summary>
    /// <param name="cht"></param>
    /// <returns></returns>
    public int WavDataToRolloff(clsChart cht)
    {

        Series srs_org = clsChart.TemplateScope("Rolloff", Color.Red);

        for (int i = 0; i < data.Length; i++)
        {
            // X is the sample index, not time.
            srs_org.Points.AddXY(i, data[i]);
        }
        cht.ClearChart();
        cht.AddSeries(srs_org);
        cht.AxisRange(0);
        return 0;

    }
    #endregion

    public async Task<bool> Full_Read()
    {
        // Refreshes CH1 settings and the timebase before fetching the waveform; CH2 values and the
        // trigger mode and source are not read here.
        await Coupling_get(E_CH.CH1);
        await Sdiv_get();
        await Vdiv_get(E_CH.CH1);
        await Offset_get(E_CH.CH1);
        await TrigLevel_get();
        await Wav();
        return true;
    }
    public async Task<bool> Full_Write(
    E_CH ch, E_coupling coup, double sdiv, double vdiv, double offs, double triglvl)
    {
        // Cleared first so the check below sees only writes made during this call.
        change_flag = false;
        await Coupling_set(ch, coup);
        await Sdiv_set(sdiv);
        await Vdiv_set(ch, vdiv);
        await Offset_set(ch, offs);
        await TrigLevel_set(triglvl);
        if (change_flag)
        {
            // The extra 400 ms pause happens only when at least one setter sent a command.
            await Task.Delay(400);
        }
        return true;
    }

    #endregion
    private async Task<bool> Finish(string msg = "", bool rcode = true)
    {
        // An empty msg shows nothing. A false rcode also closes the link, so a failed
        // identification leaves it closed.
        if (msg != "")
            MessageBox.Show(msg);
        if (rcode == false)
            await Com.Close();
        return rcode;
    }


}
