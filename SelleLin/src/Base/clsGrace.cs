/*
 * Drives a serial sensor through its text menu to a fixed configuration, ticking a shared checkbox
 * for each setting the device confirms. GraceSetup opens the port chosen in the combo box, reaches
 * the "1:" menu at 9600 or 19200 baud, checks the firmware version, then sends required and
 * optional settings in a fixed order. Reset clears the same checkboxes. The static checkboxes must
 * be assigned before GraceSetup runs, because it sets them without null checks. Return codes are 0
 * for success, 1 for a failed required step, 2 for a port that won't open, and 3 for no sensor.
 */
using SelleLin;
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Base
{
  public static class clsGrace 
  {
    public static  CheckBox chkFW2_615 { get; set; }
    public static  CheckBox chk39C { get; set; }
    public static  CheckBox chkAVG128 { get; set; }
    public static  CheckBox chkAVG4096 { get; set; }
    public static  CheckBox chkBinaryOFF { get; set; }
    public static  CheckBox chkBPS19200 { get; set; }
    public static  CheckBox chkBPS9600 { get; set; }
    public static  CheckBox chkRSforce { get; set; }
    public static  CheckBox chkTSOff { get; set; }
    public static  CheckBox chkGain100 { get; set; }


    /// <summary>
    /// Only assigned boxes are passed to X_tagChk.X_Reset; unassigned ones are skipped.
    /// </summary>
    public static void Reset()
    {
      if (chkFW2_615 != null) X_tagChk.X_Reset(chkFW2_615, false);
      if (chk39C != null) X_tagChk.X_Reset(chk39C, false);
      if (chkAVG128 != null) X_tagChk.X_Reset(chkAVG128, false);
      if (chkAVG4096 != null) X_tagChk.X_Reset(chkAVG4096, false);
      if (chkBinaryOFF != null) X_tagChk.X_Reset(chkBinaryOFF, false);
      if (chkBPS19200 != null) X_tagChk.X_Reset(chkBPS19200, false);
      if (chkBPS9600 != null) X_tagChk.X_Reset(chkBPS9600, false);
      if (chkRSforce != null) X_tagChk.X_Reset(chkRSforce, false);
      if (chkTSOff != null) X_tagChk.X_Reset(chkTSOff, false);
      if (chkGain100 != null) X_tagChk.X_Reset(chkGain100, false);
    }

    public static async Task<int> GraceSetup(ComboBox cmb, bool Gstatic = true)
    {
      clsCom com = new(cmb);

      // Every exit goes through here, so the port is closed on success and on each failure. A
      // message is shown only when one is given.
      async Task<int> Finish(string msg = "", int rtn = 0)
      {
        if (msg != "")
          MessageBox.Show(msg);
        if (com != null) await com.Close();
        return rtn;
      };

      if (com == null) return await Finish("check com port", 1);
      // These bytes are written before each probe for the menu prompt.
      byte[] menuOldA = { 127, 127, 127 };

      if (!await com.Open(9600)) return await Finish("open 9600 failed", 2);
      com.WriteBA(menuOldA);
      await Task.Delay(200);
      // Each baud rate gets two 1500 ms probes. Only after both fail at 9600 is the port reopened
      // at 19200, and a fourth failure returns 3.
      if (!(await com.SendExpect("//1", "1:", 1500)).Item1)
      {
        com.WriteBA(menuOldA);            //note: GRACE bug : sometimes the bin command leaving the device in state 1:2 !!
        await Task.Delay(200);
        if (!(await com.SendExpect("//1", "1:", 1500)).Item1)
        {
          if (!await com.Open(19200)) return await Finish("open 19200 failed", 2);
          com.WriteBA(menuOldA);            //note: GRACE bug : sometimes the bin command leaving the device in state 1:2 !!
          await Task.Delay(200);
          if (!(await com.SendExpect("//1", "1:", 1500)).Item1)
          {
            com.WriteBA(menuOldA);            //note: GRACE bug : sometimes the bin command leaving the device in state 1:2 !!
            await Task.Delay(200);
            if (!(await com.SendExpect("//1", "1:", 1500)).Item1) return await Finish("Sensor not found", 3);
          }
        }
      }
      // Any other version ends setup with code 1, and every checkbox after this stays unticked.
      if (!(await com.SendExpect("/1v", "version:2.615", 2000)).Item1)
        return await Finish("downgrade to firmware 2.615", 1);
      chkFW2_615.Checked = true;
      // Required steps are retried once, and a second failure ends setup with code 1.
      if (!(await com.SendExpect("/1y", "timestamp off", 1500)).Item1)
        if (!(await com.SendExpect("/1y", "timestamp off", 1500)).Item1) return await Finish("timestamp failed", 1);
      chkTSOff.Checked = true;
      if (!(await com.SendExpect("/1x", "binary mode off", 1500)).Item1)
        if (!(await com.SendExpect("/1x", "binary mode off", 1500)).Item1) return await Finish("binary mode failed", 1);
      chkBinaryOFF.Checked = true;
      // Optional steps send a value only after the prompt appears. If the prompt is missing, the
      // box is left as it was and setup goes on.
      if ((await com.SendExpect("/1n", "Enter target temperature:", 1000)).Item1)
        chk39C.Checked = (await com.SendExpect("39\n", ":39:", 1000)).Item1;
      if ((await com.SendExpect("/1r", "RS232 force:", 1000)).Item1)
        chkRSforce.Checked = (await com.SendExpect("n", "n:", 1000)).Item1;
      if ((await com.SendExpect("/1m", "Enter gain setting 0-100:", 1000)).Item1)
        chkGain100.Checked = (await com.SendExpect("100\n", ":100:", 1000)).Item1;

      // Gstatic chooses average 4096 at 9.6 Kbps, otherwise average 128 at 19.2 Kbps. These
      // replies only tick boxes, so setup still returns 0 if they fail.
      if (Gstatic)
      {
        chkAVG4096.Checked = (await com.SendExpect("/d", "average=4096:", 1000)).Item1;
        chkBPS9600.Checked = (await com.SendExpect("/a", "RS-232 speed=9.6Kbps:", 1000)).Item1;
      }
      else
      {
        chkAVG128.Checked = (await com.SendExpect("/j", "average=128:", 1000)).Item1;
        chkBPS19200.Checked = (await com.SendExpect("/b", "RS-232 speed=19.2Kbps:", 1000)).Item1;
      }
      return await Finish();
    }
  }
}
