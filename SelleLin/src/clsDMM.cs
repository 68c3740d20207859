/*
 * Drives a bench multimeter over a clsCom link, with one of two supported models chosen by
 * E_DMMtype. Init closes and reopens the port, checks the instrument's identity string and sends
 * setup commands; GetVoltMeter then dispatches by type. LastChannel is shared with the Keithley
 * read path and is reset to -1 in Init, so the first read reconfigures. Failures go through
 * Finish, which shows a message and closes the port.
 */
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace SelleLin
  {
  //------------------
  public class clsDMM
    {
    public enum E_DMMtype { none, K2700, S3055 } // K=Keithley S=Siglent
    public clsCom Com { get; set; } = new clsCom();
    private int LastChannel { get; set; }

    public static E_DMMtype cmbRead(ComboBox cmb, E_DMMtype def = E_DMMtype.K2700)
      {
      if (cmb.SelectedIndex < 0) { return def; }
      // The cast works because cmbLoad binds the enum values as the DataSource; with nothing
      // selected, def is returned.
      return (E_DMMtype)cmb.SelectedItem;
      }

    public static void cmbLoad(ComboBox cmb, E_DMMtype def = E_DMMtype.K2700)
      {
      cmb.DataSource = System.Enum.GetValues(typeof(E_DMMtype));
      cmb.SelectedItem = def;
      cmb.DropDownStyle = ComboBoxStyle.DropDownList;
      }

    public E_DMMtype DMMtype { get; set; }

    public async Task<bool> Init(ComboBox cmb, ComboBox cmbType)
      {
      clsComConnect? con = ComUtil.cmbRead(cmb);
      // Returns false silently when the connection combo yields no connection.
      if (con == null) { return false; }

      E_DMMtype type = cmbRead(cmbType, E_DMMtype.none);
      return await Init(con, type);
      }

    //-----------------------
    public async Task<bool> Init(clsComConnect? comCon = null, E_DMMtype dmmType = E_DMMtype.none)
      {
      // A null argument keeps the connection already set; likewise none keeps the current DMMtype.
      // If DMMtype is still none, neither case runs and Init returns true without opening the
      // port.
      if (comCon != null) { Com.Connect = comCon; }
      if (Com.Connect == null) { return await Finish("comCon object=null", false); }


      if (dmmType != E_DMMtype.none) { DMMtype = dmmType; }

      await Com.Close();
      // -1 matches no channel, so the next K2700 read sends its setup and channel routing.
      LastChannel = -1;

      switch (DMMtype)
        {
        // -------------------
        case E_DMMtype.K2700:
          if (!(await Com.Open(19200))) { return await Finish("DMM open failed", false); }

          // *rst resets the instrument and the pause gives it time before *idn? is sent.
          Com.Write("\r\n*rst\r\n");
          await Task.Delay(100);

          Com.Write("*idn?\r\n");
          string lin = await Com.ReadLnDirect(2000);

          if (!lin.StartsWith("KEITHLEY INSTRUMENTS"))
            { return await Finish($"Keithley not found\r\nidn string error:{lin}", false); }

          // The error queue is cleared and then queried; a SCPI reply starting with "0," means no
          // error is pending.
          Com.Write("syst:cle\r\n");
          Com.RXclear();

          Com.Write("syst:err?\r\n");
          lin = await Com.ReadLnDirect(1500);

          if (!lin.StartsWith("0,"))
            { return await Finish("Keithley control error\r\nqueue not cleared", false); }

          Com.RXclear();

          Com.Write("format:elem read\r\n");//es muss !! direkt vor dem read? gesendet werden,
          Com.Write("function 'volt:dc'\r\n");//sonst falsche Messwerte !!!
          // Integration time of 5 power line cycles.
          Com.Write("volt:dc:nplc 5\r\n");
          break;

        // -------------------
        case E_DMMtype.S3055:
          if (!(await Com.Open(comCon))) { return await Finish("Siglent open failed", false); }

          Com.WriteLn("*IDN?");
          string tmp = (await Com.ReadLn(1500)).Trim();

          // Only the reply prefix is compared, so other model or firmware text after it is
          // accepted.
          if (!tmp.StartsWith("Siglent Technologies,SDM3055"))
            { return await Finish("Siglent not found (response failed)", false); }

          break;
        }

      return await Finish("");
      } //Init

    //-----------------------
    private async Task<double> GetVoltMeterS3055(bool waitStabil = false)
      {
      double rVal = -1.0;
      // Two readings are requested and the first reply is discarded; only the second is parsed.
      Com.WriteLn("read?");
      await Com.ReadLn(1500);
      Com.WriteLn("read?");
      string str = await Com.ReadLn(1500);

      rVal = 0.0;
      // On a parse failure TryParse leaves 0.0. Readings beyond ±100 are also returned as 0.0,
      // with no message, unlike the K2700 path.
      double.TryParse(str.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out rVal);
      if (double.IsNaN(rVal)) { rVal = 0.0; }
      if (rVal > 100.0 || rVal < -100.0) { rVal = 0.0; }

      return rVal;
      }

    //-----------------------
    private async Task<double> GetVoltMeterK2700(int ch = 1, bool waitStabil = false)
      {
      Com.RXclear();
      // The setup and routing are re-sent only when the channel changes; ch 0 or below skips
      // routing.
      if (LastChannel != ch)
        {
        //es muss 'direkt' vor dem read? gesendet werden, sonst falsche Messwerte !!!
        Com.Write("format:elem read\r\n");
        Com.Write("function 'volt:dc'\r\n");
        Com.Write("volt:dc:nplc 5\r\n");

        if (ch > 0)
          {
          // Channel text is "1" followed by ch in two digits, e.g. ch 3 gives @103 and ch 12 gives
          // @112; the 300 ms pause lets the relay settle before the error queue is checked.
          Com.Write($"rout:close (@1{ch:00})\r\n");
          await Task.Delay(300);

          Com.RXclear();
          Com.Write("syst:err?\r\n");
          var s = await Com.ReadLnDirect(1500);
          if (!s.StartsWith("0,"))
            {
            MessageBox.Show("error: channel not available", "error", MessageBoxButtons.OKCancel);
            // Returns without updating LastChannel, so the next call tries this channel again.
            return 0.0;
            }
          }
        }

      Com.Write("read?\r\n");
      string str = (await Com.ReadLnDirect(1500)).Trim();

      double rVal = 0.0;
      // A parse failure becomes NaN so that the error message below fires before the value is
      // turned into 0.0.
      if (!double.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out rVal)) { rVal = double.NaN; }

      if (double.IsNaN(rVal) || rVal > 100.0 || rVal < -100.0)
        { MessageBox.Show("DMM error"); }

      if (double.IsNaN(rVal)) { rVal = 0.0; }
      if (rVal > 100.0 || rVal < -100.0) { rVal = 0.0; }
      // Recorded only after a read, so repeated reads on one channel send only read?.
      LastChannel = ch;

      return rVal;
      }

    //-----------------------
    public async Task<double> GetVoltMeter(int ch = 1)
      {
      switch (DMMtype)
        {
        case E_DMMtype.K2700:
          return await GetVoltMeterK2700(ch);

        case E_DMMtype.S3055:
          return await GetVoltMeterS3055();

        default:
          // NaN marks an unset type, unlike the 0.0 the device paths return on error.
          return double.NaN;
        }
      }

    //------------------
    private async Task<bool> Finish(string msg = "", bool rcode = true)
      {
      if (msg != "") { MessageBox.Show(msg); }
      if (!rcode) { await Com.Close(); }
      return rcode;
      }
    } //class clsDMM

  }//nsp
