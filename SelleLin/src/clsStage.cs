/*
 * Drives a motorized linear stage over a serial port, and StageType decides what each call does:
 * AIR and NEAT stages get real commands, while NEWPORT and none only show messages or return
 * defaults. Init must run first: it closes the current port, opens a new clsCom at 9600 baud and,
 * for NEAT, sends setup commands. Moves and homing send a command and wait for an acknowledgement
 * string, with a timeout scaled by travel distance; NEAT then also polls its status until the move
 * ends. NEAT positions are read from the hardware, but AIR positions are kept in software, so an
 * AIR distance stays NaN until a home or move succeeds.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace SelleLin;

public class clsStage
{
    //  mils = 0.001 inch
    public enum E_stageType { none, NEAT, AIR, NEWPORT }
    /// <summary>
    /// Returns def when nothing is selected; otherwise the selected item is cast directly, so it
    /// must be an E_stageType as bound by cmbLoad.
    /// </summary>
    public static E_stageType cmbRead(ComboBox cmb, E_stageType def = E_stageType.NEAT) { if (cmb.SelectedIndex < 0) { return def; } else { return (E_stageType)cmb.SelectedItem; } }
    /// <summary>
    /// Binds every enum value, none included, and preselects def; DropDownList stops the user
    /// typing values outside the list.
    /// </summary>
    public static void cmbLoad(ComboBox cmb, E_stageType def = E_stageType.NEAT) { cmb.DataSource = Enum.GetValues(typeof(E_stageType)); cmb.SelectedItem = def; cmb.DropDownStyle = ComboBoxStyle.DropDownList; }
    public E_stageType StageType { get; set; } = E_stageType.AIR;
    public clsComConnect ComCon = new clsComConnect();
    /// <summary>
    /// Shows msg only when it is not empty and passes rcode through, so a caller can report and
    /// return in one step; GotoDist uses 0 for success and 1 to 4 for failures.
    /// </summary>
    internal static int FinishMove(string msg = "", int rcode = 0) { if (msg != "") { MessageBox.Show(msg); } return rcode; }
    public clsCom Com { get; set; } = new clsCom();
    public async Task<bool> Init() { return await Init(ComCon, StageType); }
    /// <summary>
    /// The selected item's text is parsed back into the enum, so Enum.Parse throws if the text is
    /// not an enum name.
    /// </summary>
    public async Task<bool> Init(ComboBox cmbCom, ComboBox cmbType) { StageType = (E_stageType)Enum.Parse(typeof(E_stageType), cmbType.SelectedItem.ToString()); return await Init(cmbCom, StageType); }
    /// <summary>
    /// Returns false without touching the port when no com entry is selected; the selected item is
    /// cast to clsComConnect.
    /// </summary>
    public async Task<bool> Init(ComboBox cmbStageCom, E_stageType stage = E_stageType.none) { if (stage == E_stageType.none) stage = StageType; if (cmbStageCom.SelectedItem == null) return false; return await Init((clsComConnect)cmbStageCom.SelectedItem, stage); }
    /// <summary>
    /// Stores the type and connection before opening the port, so later calls such as HomeX and
    /// GotoDist act on this StageType; the old port is closed in every case.
    /// </summary>
    public async Task<bool> Init(clsComConnect comCon, E_stageType stage = E_stageType.none)
    {
        if (stage == E_stageType.none) stage = StageType;
        StageType = stage;
        ComCon = comCon;
        await Com.Close();
        switch (stage)
        {
            // Reached only by values outside the declared members, which count as success.
            default:
                return true;

            case E_stageType.NEWPORT:
                return await Finish("newport init not ready", false);

            case E_stageType.AIR:
                Com           = new clsCom(ComCon);
                return await Com.Open(9600);

            case E_stageType.NEAT:
                Com           = new clsCom(ComCon);
                if (!await Com.Open(9600)) return await Finish("NEAT open failed", false);
                // NEAT setup is complete only when both "MED" and "MFD" are acknowledged with "*".
                // On any failure the port is closed again through Finish.
                if (!(await Com.SendExpect("MED\r", "*", 1500)).rtn ) return await Finish("NEAT init failed (-1)", false);
                if (!(await Com.SendExpect("MFD\r", "*", 1500)).rtn ) return await Finish("NEAT init failed (-2)", false);
                return await Finish("", true);

            case E_stageType.none:
                return await Finish("warning: stage was init with type=none", false);
        }
    }
    /// <summary>
    /// Unlike FinishMove, a false result also closes the port, so a failed Init leaves no open
    /// connection.
    /// </summary>
    async Task<bool> Finish(string msg = "", bool rtn = true) { if (msg != "") { MessageBox.Show(msg); } if (!rtn) { await Com.Close(); } return rtn; }
    /// <summary>
    /// A zero maximum distance skips the optional move-to-maximum step.
    /// </summary>
    public async Task<bool> Home(bool Warn = true) { return await Home(Warn, new clsUOM.DistUOM(0, clsUOM.E_UOM.mI)); }
    /// <summary>
    /// Homes once after an optional warning; when MaxDist is above zero, the user can also drive to
    /// MaxDist, see the read distance and home again. Cancel at any dialog returns false.
    /// </summary>
    public async Task<bool> Home(bool Warn, clsUOM.DistUOM MaxDist)
    {
        var dr = DialogResult.OK;
        if (Warn) dr = MessageBox.Show("Stage will now move to home position.\r\nLoosen sensor tip to prevent damage.", "", MessageBoxButtons.OKCancel);
        if (dr == DialogResult.Cancel) return false;
        if (!await HomeX()) return false;
        if (MaxDist > 0)
        {
            dr = MessageBox.Show("Move to Max Distance?", "", MessageBoxButtons.YesNoCancel);
            if (dr == DialogResult.Cancel) return false;
            if (dr == DialogResult.Yes)
            {
                if (await GotoDist(MaxDist, false) != 0) return false;
                var tDbl = await ReadMils();
                dr = MessageBox.Show("Stage will now move to home position.\r\nLoosen sensor tip to prevent damage.\r\nStage distance = " + tDbl.ToString("###,##0.000"), "", MessageBoxButtons.OKCancel);
                if (dr == DialogResult.Cancel) return false;
                if (!await HomeX()) return false;
            }
        }
        return true;
    }
    /// <summary>
    /// NEWPORT and unknown types report success without moving.
    /// </summary>
    public async Task<bool> HomeX()
    {
        switch (StageType)
        {
            default:
                return true;

            case E_stageType.NEWPORT:
                return true;

            case E_stageType.AIR:
                var D = await ReadMils();
                if (double.IsNaN(D)) D = 3000;
                // Example: at 100 mils the wait is 100 * 15 + 2000 = 3500 ms; an unknown position
                // counts as 3000 mils and gives 47000 ms.
                var Waitms = (int)D * 15 + 2000;        // approx 15ms per mils + extra 2s is for software resampling delays.
                Com.Write("STOP\r");
                await Task.Delay(10);
                Com.Write( "PFBOFF 0\r");
                await Task.Delay(10);

                // Same absolute-move form that GotoDist sends, here with target 0, expecting "!"
                // within Waitms.
                var RS = await Com.SendExpect("MA 0 3 1\r", "!", Waitms);
                if (RS.rtn == false)
                { 
                    MessageBox.Show("stage did not respond (H1)");
                    return false;
                }
                // The position is reset to 0 once homed, so later wait times are computed from home.
                AirX_mI = 0;
                goto default;

            case E_stageType.NEAT:
                // If the read fails, ReadDist returns 0 mm and the wait falls to the 2500 ms base;
                // at 500 mils it would be 6000 ms.
                var DmM = await ReadDist();
                var D2 = DmM.ToDbl( clsUOM.E_UOM.mI);
                var wait_ms = (int)D2 * 7 + 2500;
                // The "*" only acknowledges the command; the end of the move is found by polling
                // in Wait.
                RS = await Com.SendExpect("MH+\r", "*", 1500);
                if (RS.rtn == false) { MessageBox.Show("stage not responding (Home-1)"); return false; }
                if (!(await Wait(wait_ms))) { MessageBox.Show("stage not responding (Home-2)"); return false; }
                return true;
        }
    }

    /// <summary>
    /// For NEAT, polls the RS status query with a 100 ms reply timeout until a reply with "F"
    /// arrives, and gives up once maxWait_ms has elapsed; at least one query is sent, even for a
    /// zero limit. AIR only pauses 10 ms, and the other types return at once.
    /// </summary>
    public async Task<bool> Wait(int maxWait_ms)
    {
        switch (StageType)
        {
            default:
                return true;

            case E_stageType.NEWPORT:
                return true;

            case E_stageType.AIR:
                await Task.Delay(10);
                goto default;

            case E_stageType.NEAT:
                var sw = Stopwatch.StartNew();
                do
                {
                    var r = await Com.SendExpect("RS\r", "F", 100);
                    if (r.rtn) return true;
                } while (sw.ElapsedMilliseconds <= maxWait_ms);
                return false;
        }
    }
    /// <summary>
    /// AIR position in mils, held here because ReadDist does not query an AIR stage; NaN means
    /// unknown until HomeX or GotoDist succeeds.
    /// </summary>
    private double AirX_mI { get; set; } = double.NaN;

    public async Task<int> GotoDist(double dist, clsUOM.E_UOM uom, bool noContact = false) { var TestDist = new clsUOM.DistUOM(dist, uom); return await GotoDist(TestDist, noContact); }
    /// <summary>
    /// Returns 0 on success or a nonzero code. AIR and NEAT check an upper limit, send an absolute
    /// move in device units and wait; NEWPORT and none only show a message and return 0.
    /// </summary>
    public async Task<int> GotoDist(clsUOM.DistUOM distUOM, bool noContact = false)
    {
        if (noContact) distUOM = clsUOM.MinNoContact(distUOM);
        var mI = distUOM.ToDbl(clsUOM.E_UOM.mI);
        // The distance is taken from the current position, not from zero, so the timeout covers
        // only the travel. An AIR position still unknown (NaN) counts as the full 3000 mil range.
        var rng_mI = Math.Abs(await ReadMils() - mI);

        switch (StageType)
        {
            default:
                break;

            case E_stageType.NEWPORT:
                MessageBox.Show("newport stage driver not ready");
                await Task.Delay(1000);
                break;

            case E_stageType.AIR:
                if (mI > 3000) return FinishMove("max range exceeded", 1);
                if (double.IsNaN(rng_mI)) rng_mI = 3000;
                var Waitms = (int)rng_mI * 15 + 2000;           // 15ms per mils + 2s for resampling.
                // AIR takes -1270 units per mil, so 10 mils becomes "MA -12700 3 1".
                var NI = (int)(mI * -1270);
                var RS = await Com.SendExpect("MA " + NI.ToString("#######0") + " 3 1\r", "!", Waitms);
                if (RS.rtn == false) return FinishMove("stage did not respond -2", 2);
                // Recorded only after the stage acknowledges, so a failed move keeps the previous
                // position.
                AirX_mI = mI;
                return FinishMove("", 0);

            case E_stageType.NEAT:
                if (mI > 2000) return FinishMove("max range exceeded", 2);
                // Example: a 10 mil travel gives 10 * 7 + 1000 = 1070 ms, used both for the
                // acknowledgement and again as the status poll limit.
                Waitms = (int)rng_mI * 7 + 1000;
                // NEAT takes -100 units per mil, so 10 mils becomes "MA -1000".
                NI = (int)(mI * -100);
                RS = await Com.SendExpect("MA " + NI.ToString("#######0") + "\r", "*", Waitms);
                if (RS.rtn == false) return FinishMove("stage not responding (-3)", 3);
                {
                    var rtn = await Wait(Waitms);
                    if (!rtn) return FinishMove("stage not responding", 4);
                }
                return FinishMove("", 0);

            case E_stageType.none:
                {
                    MessageBox.Show("move command sent to stageType=none");
                    // default does nothing.
                }
                break;
        
        }
        return FinishMove();
    }
    public async Task<int> GotoMills(double mI) { return await GotoDist(mI, clsUOM.E_UOM.mI); }

    /// <summary>
    /// Shows msg when it is not empty and returns 0 mm, the result for types without a readback and
    /// for failed NEAT reads.
    /// </summary>
    internal static clsUOM.DistUOM FinishDist(string msg = "") { if (msg != "") { MessageBox.Show(msg); } return new clsUOM.DistUOM(0, clsUOM.E_UOM.mm); }
    public async Task<clsUOM.DistUOM> ReadDist()
    {
        switch (StageType)
        {
            default:
                return FinishDist();

            case E_stageType.none:
                await Task.Delay(1);
                return FinishDist();

            case E_stageType.NEWPORT:
                await Task.Delay(1);
                return FinishDist();

            case E_stageType.AIR:
                return new clsUOM.DistUOM(AirX_mI, clsUOM.E_UOM.mI);

            case E_stageType.NEAT:
                var TempS = "";
                var cnt = 0;
                // Up to three RE queries, 10 ms apart; a reply counts only if it is acknowledged
                // with "*", is at least 3 characters long and contains "E".
                while (cnt < 3)
                {
                    if (cnt > 0) await Task.Delay(10);
                    var rs = await Com.SendExpect("RE\r", "*", 2000);
                    if (rs.rtn == true)
                    {
                        if (rs.R1.Length >= 3 && (rs.R1.Contains("E")))
                        {
                            TempS = rs.R1;
                            break;
                        }
                    }
                    cnt++;
                };
                // cnt reaches 3 only when no attempt succeeded, because a good reply breaks out
                // before the increment.
                if (cnt == 3) return FinishDist("NEAT fmt error");
                // Drops the last two characters and the surrounding spaces, then keeps the text
                // after the first "E" as the count.
                var s0 = TempS.Substring(0, TempS.Length - 2).Trim();
                var s = s0.Substring(s0.IndexOf("E") + 1);
                // Example: a count of -25400 gives 2.54 mm.
                var r = Convert.ToDouble(s) / -10000;       // dividing by 10,000 results in mm.
                return new clsUOM.DistUOM(r, clsUOM.E_UOM.mm);
        }
    }
    /// <summary>
    /// Both wrappers go through ReadDist, so its type dispatch and NEAT retries apply here too.
    /// </summary>
    public async Task<double> ReadMils() { return (await ReadDist()).ToDbl(clsUOM.E_UOM.mI); }
    public async Task<double> ReadMM() { return (await ReadDist()).ToDbl(clsUOM.E_UOM.mm); }
    public bool FullRange { get; set; } = true;
}
