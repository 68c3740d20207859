/*
 * Drives channel 1 of a signal generator over a clsCom link. Init replaces the link when a
 * connection is given, opens it and accepts only an identity reply containing SDG810. Each getter
 * sends the same C1:BSWV? query, turns commas into tabs, splits the reply, takes the token after a
 * parameter name, strips its unit suffix and stores the parsed value. Each setter writes one
 * parameter, waits 100 ms and reads it back through its getter. Full_Read and Full_Write handle
 * frequency, amplitude and offset in that order.
 */
using System.Globalization;
using System.Windows.Forms.DataVisualization.Charting;
namespace SelleLin;

public class clsSigGen
{

    public enum E_SigGenType
    {
        Rigol_DG1022,Siglent_SDG810
    }

    /// <summary>
    /// methods
    /// </summary>
    /// <param name="cmb"></param>
    /// <param name="def"></param>
    /// <returns></returns>
    public clsCom Com { get; set; } = new clsCom();
    public double Freq { get; set; } = 100;
    public double Vpp { get; set; } = 1.0;
    public double Offset { get; set; }
    public E_SigGenType SigGenType { get;set; } =  E_SigGenType.Siglent_SDG810;
    public bool OutEnabled { get; set; }

    public static E_SigGenType cmbRead(System.Windows.Forms.ComboBox cmb, E_SigGenType def = E_SigGenType.Siglent_SDG810)
    {
        if (cmb.SelectedIndex < 0)
            return def;
        return (E_SigGenType)cmb.SelectedItem;
    }
    public static void cmbLoad(System.Windows.Forms.ComboBox cmb, E_SigGenType def = E_SigGenType.Siglent_SDG810)
    {
        cmb.DataSource = Enum.GetValues(typeof(E_SigGenType));
        cmb.SelectedItem = def;
        cmb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
    }

    public async Task<bool> Init(System.Windows.Forms.ComboBox cmb, System.Windows.Forms.ComboBox cmbType)
    {
        var comCon = ComUtil.cmbRead(cmb);
        if (comCon == null) { return false; }
        // No default is passed, so an empty type combo gives Siglent_SDG810.
        var type = cmbRead(cmbType);
        return await Init(comCon, type);
    }
    /// <summary>
    /// signal generator methods
    /// </summary>
    /// <param name="port"></param>
    /// <returns></returns>
    public async Task<bool> Init(clsComConnect? comCon = null, E_SigGenType stype = E_SigGenType.Siglent_SDG810)
    {
        await Com.Close();
        // A new clsCom is built from comCon to replace the closed one; with null, the old object
        // is reopened.
        if (comCon != null) Com = new clsCom(comCon); 
        if (!await Com.Open()) return false;
        Com.Write("*IDN?");
        await Task.Delay(100);
        var ret = await Com.ReadLn(1500);
        // The check looks only for SDG810 in the trimmed, upper-cased reply. A failed check
        // returns false without closing the link.
        if (!ret.Trim().ToUpper().Contains("SDG810")) return false;
        return true;
    }
    public async Task<double> Freq_get()
    {
        var cmd = "C1:BSWV?";
        Com.Write(cmd);
        await Task.Delay(100);
        var ret = (await Com.ReadLn(1500)).Trim();
        // After commas become tabs, names and values alternate as separate tokens, so each value
        // sits at the index after its name.
        List<string> lS =Util.lineSplit( ret.Replace(",", "\t").Trim());
        // A reply without the name or its value gives NaN and leaves Freq as it was.
        int ioffs = lS.IndexOf("FRQ");
        if (ioffs < 0 || ioffs + 1 >= lS.Count) return double.NaN;
        string s = lS[ioffs + 1];
        // Drops the last two characters as the unit, so a token 1000HZ becomes 1000 before
        // X_util.X_toDbl parses it.
        s = s.Substring(0, s.Length - 2);
        var rd = X_util.X_toDbl(s, "", 1e3, 10, 10000000);
        Freq = rd;
        return rd;
    }

    public async Task<double> Freq_set(double freq)
    {
        // The frequency is sent with no decimals, so 1234.6 goes out as 1235. The command is sent
        // even when freq already equals Freq.
        string cmd = "C1:bswv FRQ," + freq.ToString("#######0");
        Com.Write(cmd);
        await Task.Delay(100);
        var ret = await Freq_get();
        // A mismatch only shows a message; the read-back value is returned either way.
        if (!Util.CompApprox(freq, ret, 1))
            MessageBox.Show($"freq set error: set:{freq} confirm:{ret}");

        return ret;
    }
    public async Task<double> Vpp_get()
    {
        var cmd = "C1:BSWV?";
        Com.Write(cmd);
        await Task.Delay(100);
        var ret = (await Com.ReadLn(1500)).Trim();
        List<string> lS = Util.lineSplit(ret.Replace(",", "\t").Trim());
        int ioffs = lS.IndexOf("AMP");
        if (ioffs < 0 || ioffs + 1 >= lS.Count) return double.NaN;
        string s = lS[ioffs + 1];
        // Only one trailing unit character is removed here, e.g. 2V becomes 2.
        s = s.Substring(0, s.Length - 1);
        var rd = X_util.X_toDbl(s, "", 0, 0, 10);
        Vpp = rd;
        return rd;
    }
    public async Task<double> Vpp_set(double vpp)
    {
        // The amplitude is sent with two decimals in invariant culture, so 1.234 goes out as 1.23.
        string cmd = "C1:BSWV AMP," + vpp.ToString("#0.00", CultureInfo.InvariantCulture);
        Com.Write(cmd);
        await Task.Delay(100);
        var ret = await Vpp_get();
        if (!Util.CompApprox(vpp, ret, 1))
            MessageBox.Show($"Vpp set error. set:{vpp} confirm:{ret}");

        return ret;
    }

    public async Task<double> Offset_get()
    {
        var cmd = "C1:BSWV?";
        Com.Write(cmd);
        await Task.Delay(100);
        var ret = (await Com.ReadLn(1500)).Trim();
        List<string> lS = Util.lineSplit(ret.Replace(",", "\t").Trim());
        int ioffs = lS.IndexOf("OFST");
        if (ioffs < 0 || ioffs + 1 >= lS.Count) return double.NaN;
        string s = lS[ioffs + 1];
        s = s.Substring(0, s.Length - 1);
        var rd = X_util.X_toDbl(s, "", 0, -10, 10);
        Offset = rd;
        return rd;
    }
    public async Task<double> Offset_set(double offset)
    {
        // The offset is sent with three decimals, so −0.5 goes out as -0.500.
        string cmd = "C1:BSWV OFST," + offset.ToString("#0.000", CultureInfo.InvariantCulture);
        Com.Write(cmd);
        await Task.Delay(100);
        var ret = await Offset_get();
        if (!Util.CompApprox(offset, ret, 1))
            MessageBox.Show($"Offset set error. set:{offset} confirm:{ret}");
        return ret;
    }
    public async Task<bool> Full_Read()
    {
        await Freq_get();
        await Vpp_get();
        await Offset_get();
        return true;
    }
    public async Task<bool> Full_Write(double freq, double vpp, double offset)
    {
        // Each setter finishes its own read-back before the next one starts.
        await Freq_set(freq);
        await Vpp_set(vpp);
        await Offset_set(offset);
        return true;
    }
}
