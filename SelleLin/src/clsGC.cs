/*
 * Talks to a GC device over clsCom with slash-prefixed text commands. Init reopens the port, needs
 * an "idn" reply within two tries, clears leftover input and sends one "/test ND" whose reply it
 * discards. getND then averages the num and den values from repeated "/test ND" replies.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using static SelleLin.Util;

namespace SelleLin
  {
  //------------------------
  public class clsGC
    {
    public clsCom Com { get; set; } = new clsCom();

    // ---------
    public async Task<bool> Init(ComboBox cmb)
      {
      clsComConnect? con = ComUtil.cmbRead(cmb);
      if (con == null) { return false; }
      return await Init(con);
      }

    // ---------
    public async Task<bool> Init(clsComConnect? comCon = null)
      {
      await Com.Close();
      if (comCon != null) { Com.Connect = comCon; }

      if (!(await Com.Open())) { return await Finish("GC Open Fail", false); }

      // Each attempt sends "/idn" and waits up to 1500 ms for "idn"; a second failure closes the
      // port.
      if (!(await Com.SendExpect("/idn\n", "idn", 1500)).Item1)
        {
        if (!(await Com.SendExpect("/idn\n", "idn", 1500)).Item1)
          { return await Finish("GC IDN Fail", false); }
        }

      // The rest of the IDN line is taken, then the receive queue is cleared so the first ND
      // reply is not mistaken for leftover IDN output.
      await Com.ReadLn(1500);
      Com.RXclear();
      Com.WriteLn("/test ND"); // num den unknw
      await Com.ReadLn(1500);

      return await Finish("");
      } //Init

    //------------------
    public async Task<(int num, int den)> getND(int avg = 1)
      {
      //e.g.  /test ND ' num=0,den=26767,unkwn=-26767

      int num = 0, den = 0;
      // avg below 1 is treated as 1, which also keeps the division below from dividing by zero.
      if (avg < 1) { avg = 1; }

      if (Com.openState != clsCom.E_OpenState.Open)
        { return await FinishND("GC not open", false); }

      for (int i = 0; i < avg; i++)
        {
        Com.WriteLn("/test ND");
        var a1 = lineSplit(await Com.ReadLn(1500));

        num += keyToValInt("num", a1);
        den += keyToValInt("den", a1);
        }

      // Integer division truncates, e.g. den sums of 26767 and 26768 over avg 2 give 26767.
      num /= avg;
      den /= avg;

      return await FinishND("", false);

      //subfunc
      async Task<(int num, int den)> FinishND(string str = "", bool err = false)
        {
        if (str != "") { MessageBox.Show(str); }
        if (err) { await Com.Close(); }
        return (num, den);
        }
      } //getND

    //------------------
    private async Task<bool> Finish(string msg = "", bool rcode = true)
      {
      if (msg != "") { MessageBox.Show(msg); }
      if (!rcode) { await Com.Close(); }
      return rcode;
      }
    } //class clsGC
  }//nsp
