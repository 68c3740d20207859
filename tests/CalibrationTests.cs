/*
 * Checks the calibration and configuration classes: fitting and interpolating a calibration curve,
 * building calibration tables per probe model, validating and grid-editing tables, parsing and
 * writing back device configuration, parsing telemetry lines and converting distance units. Small
 * helpers build a LineC from x,y pairs, a three-point clsCalTable and a clsConfig from a reply
 * line, so each fact starts from known numbers. Facts that expect user-facing messages put the
 * calls inside Ui.Run and then compare Ui.Messages with the expected texts, in call order.
 */
using System.Data;
using System.Globalization;
using System.Windows.Forms.DataVisualization.Charting;
using SelleLin;
using Xunit;
using static SelleLin.clsUOM;

namespace Tests;

public class CalibrationTests
{
    /// <summary>
    /// Reads the arguments as x0, y0, x1, y1, ...; an odd count would index past the end, so
    /// callers always pass whole pairs.
    /// </summary>
    static LineC Line(params double[] xy)
    {
        var ln = new LineC();
        for (int i = 0; i < xy.Length; i += 2) ln.AddPoint(xy[i], xy[i + 1]);
        return ln;
    }

    /// <summary>
    /// Point i sits at i/10 mm with SNR 100 + i and signal i/10, except point 2, whose signal 0.9
    /// makes it the peak. With the defaults the table prints as "3: Probe A", its peak is at 0.2 mm
    /// and its furthest point at 0.3 mm. The parameters let the ValidData facts push one field past
    /// a limit at a time.
    /// </summary>
    static clsCalTable Cal(int n = 3, string descr = "Probe A", int gain = 80, int slot = 3, int ch = 2)
    {
        var l = Enumerable.Range(1, n).Select(i => new clsT { calDist = new DistUOM(i / 10.0, E_UOM.mm), signal = i == 2 ? 0.9 : i / 10.0, snr = 100 + i });
        return clsCalTable.TlistToCal(l.ToList(), slot, descr, gain, ch);
    }

    /// <summary>
    /// The reply must parse with code 0; the other codes seen in the listToConfig fact (2 for a key
    /// with no value, 3 for an odd key/value list) would fail this helper.
    /// </summary>
    static clsConfig Config(string reply)
    {
        var c = new clsConfig();
        Assert.Equal(0, c.listToConfig(Util.lineSplit(reply)));
        return c;
    }

    /// <summary>
    /// Rounds to six places so computed doubles compare exactly with the written values.
    /// </summary>
    static double[] R(IEnumerable<double> v) { return v.Select(x => Math.Round(x, 6)).ToArray(); }

    [Fact]
    public void L9_CalCurve_SortFitInterpolateAndChart()
    {
        // Delay rises 1:1 up to the peak at 4, then falls; points arrive out of order.
        var ln = Line(5, 13, 0, 10, 3, 13, 7, 9, 1, 11, 4, 14, 6, 11, 2, 12);
        // Sorted by x, the points read x 0..7 with delays 10, 11, 12, 13, 14, 13, 11, 9. The
        // bounds 1.2 and 3.9 take in x 1 through 4, so the point at 4 is included although it lies
        // past 3.9.
        ln.SortX();
        Assert.Equal(new double[] { 1, 2, 3, 4, 11, 12, 13, 14 }, ln.Xarray(1.2, 3.9).Concat(ln.Yarray(1.2, 3.9)));
        // From (0, 10) to (4, 14): distance 4, slope 1, intercept 10. 5.4 is closest to the point
        // at index 5, and the peak 14 sits at x = 4, index 4.
        var p2p = ln.PtToPtCalc(0, 4);
        Assert.Equal((5, 4.0, 4, 4.0, 1.0, 10.0), (ln.ClosestPntToDist(5.4), ln.peakpnt().X, ln.peakidx(), p2p.Dist, p2p.Slope, p2p.Yint));
        // The near regression over indices 0..4 is exact, y = x + 10. Interpolation then gives
        // 13.5 halfway between 14 and 13, and past the ends it extends the end segments: (6,
        // 11)-(7, 9) has slope -2, so x = 9 gives 5, and (0, 10)-(1, 11) gives 9 at x = -1.
        ln.RegNear = ln.Regression(0.0, 4.0, false, 0);
        Assert.Equal((0, 4, 1.0, 10.0), (ln.RegNear.Startpt, ln.RegNear.Endpt, Math.Round(ln.RegNear.Slope, 9), Math.Round(ln.RegNear.Yint, 9)));
        // between points, and past either end along the two end points
        Assert.Equal(new[] { 13.5, 5, 9 }, R(new[] { 4.5, 9, -1 }.Select(ln.InterPol_XtoY)));
        // Fitting x against y, the coefficients come lowest order first, so [-10, 1] reads x = -10
        // + 1·y, and Rcalc 1 reports the fit as exact.
        ln.PolyNear = UtilPoly.Polyfit(ln.Yarray(0.0, 4.0), ln.Xarray(0.0, 4.0), 1);   // distance from delay: x = y - 10
        Assert.Equal((-10.0, 1.0, 1.0), (Math.Round(ln.PolyNear[0], 6), Math.Round(ln.PolyNear[1], 6), Math.Round(UtilPoly.Rcalc(ln.PolyNear, ln, 0, 4), 9)));
        // Five series come back in the order Cal, RegNear, RegFar, PolyNear, PolyFar, and the Cal
        // series ends at the last sorted x, 7.
        Series[] s = ln.ToChartSeriesCalDisplay();
        Assert.Equal(("Cal RegNear RegFar PolyNear PolyFar", 7.0), (string.Join(" ", s.Select(x => x.Name)), s[0].Points.Last().XValue));
        // the near fit drawn from 0 to the last X, the near polynomial up to the peak
        Assert.Equal(new[] { 0.0, 7, 10, 17, 0, 1, 2, 3, 4 }, R(s[1].Points.Select(p => p.XValue).Concat(s[1].Points.Select(p => p.YValues[0])).Concat(s[3].Points.Select(p => p.XValue))));
        // Error points are in percent of the fit: at x = 5 the fit is 15, so (13 - 15) / 15 × 100
        // = -13.333333; at x = 2 fit and curve agree, giving 0.
        Series err = ln.ToChartSeriesCalRegNearError()[0];
        Assert.Equal(new[] { 0, -13.333333 }, R(new[] { err.Points[2].YValues[0], err.Points[5].YValues[0] }));   // 13 against 15
    }

    [Fact]
    public void L9_Regression_ToleranceRegAutoAndErrors()
    {
        // y = 2x + 10 but 20 at x = 4, 10% off the fit: within 5% are 0..3 and 5..9.
        var ln = Line(0, 10, 1, 12, 2, 14, 3, 16, 4, 20, 5, 20, 6, 22, 7, 24, 8, 26, 9, 28);
        // With tolerance 0.05 the expected range is indices 5 to 9, the run after the outlier,
        // with a reported slope of 1.988.
        var r = ln.Regression(0, 9, false, 0.05);
        Assert.Equal((5, 9, 1.988), (r.Startpt, r.Endpt, Math.Round(r.Slope, 3)));
        // The calls given true as their third argument are the ones whose texts appear in the
        // expected message list; the six-point RegAuto call passes false and is checked through
        // its Status instead.
        Ui.Run(async () =>
        {
            // Start equal to end leaves one point, so no slope can be fitted and NaN is expected;
            // end 12 lies beyond the ten points, indices 0..9.
            Assert.True(double.IsNaN(ln.Regression(3, 3, true, 0).Slope));
            Assert.Equal("Regression: Start/End out of range", ln.Regression(0, 12, true, 0).Status);
            // Called only for its message; its result is not checked.
            ln.RegAuto(5, 5, true, 0, false, LineC.SideSelect.Near, false);
            Assert.Equal(-1, ln.RegAuto(0, 30, true, 0, false, LineC.SideSelect.Near, false).Startpt);
            Assert.Equal("RegAuto: Not enough points in cal table for auto mode- >=5 points needed",
                Line(0, 10, 1, 12, 2, 14, 3, 16, 4, 18, 5, 20).RegAuto(0, 5, false, 0, false, LineC.SideSelect.Near, true).Status);
        });
        Assert.Equal(new[] { "Regression: Less than 2 points error", "Regression: Start/End out of range",
            "RegAuto: Less than 2 points error:start/end=5/5", "RegAuto: Start/End out of range:start/end=0/30" }, Ui.Messages);

        // Spacing widens from 1 to 2 at x = 6, where the slope drops to 0.25: six-point windows
        // from index 6 on span 10, the widest. With slope control the near side keeps windows
        // steeper than start to end (0.7).
        var xs = new double[] { 0, 1, 2, 3, 4, 5, 6, 8, 10, 12, 14, 16, 18, 20 };
        // Each x maps to y = x up to 6 and to 6 + (x - 6)/4 beyond, so from x = 6 on the slope is
        // 0.25; index 6 holds x = 6 and index 11 holds x = 16.
        ln = Line(xs.SelectMany(x => new[] { x, x <= 6 ? x : 6 + (x - 6) / 4 }).ToArray());
        // The two calls give the range differently: 0.0 and 20.0 match the first and last x, while
        // 0 and 13 match the first and last of the 14 indices.
        r = ln.RegAuto(0.0, 20.0, false, 0, false, LineC.SideSelect.Near, false);
        var rs = ln.RegAuto(0, 13, false, 0, true, LineC.SideSelect.Near, false);
        Assert.Equal((6, 11, 0.25, 2, 7), (r.Startpt, r.Endpt, Math.Round(r.Slope, 9), rs.Startpt, rs.Endpt));
    }

    [Fact]
    public void L9_Polyfit_RangeErrorsStatsAndClearData()
    {
        // For x 0..5 this gives d = 1, 6, 17, 34, 57, 86.
        double[] v = { 0, 1, 2, 3, 4, 5 };
        double[] d = v.Select(x => 1 + 2 * x + 3 * x * x).ToArray();
        Assert.Equal(new[] { 1.0, 2, 3 }, R(UtilPoly.Polyfit(v, d, 2)));
        try
        {
            // SensorData is static, so the fact resets it in the finally block for the facts that
            // follow.
            SensorData.CalTableName = "probe.cal";
            // Each cal point is stored as (d, x); the bounds 1 and 86 in the next call are the
            // first and last d, and the fit over them gives the same coefficients.
            SensorData.Cal.ClearAdd(v.Select((x, i) => (d[i], x)).ToList());
            Assert.Equal(new[] { 1.0, 2, 3 }, R(UtilPoly.Polyfit(1, 86, 2)));
            // -1 lies below the first value 1, 100 above the last value 86, and 50 to 10 runs
            // backwards; each failing call returns an empty array, so the concatenation is empty.
            Ui.Run(async () => Assert.Empty(UtilPoly.Polyfit(-1, 50, 2).Concat(UtilPoly.Polyfit(1, 100, 2)).Concat(UtilPoly.Polyfit(50, 10, 2))));
            Assert.Equal(new[] { "start range error", "end range error", "end range must be greater than start range" }, Ui.Messages);
        }
        finally
        {
            SensorData.ClearData();
        }
        // After ClearData the table name is empty and the line holds no points; Rcalc of v against
        // its negation is -1, a perfect inverse correlation.
        Assert.Equal(("", 0, -1.0), (SensorData.CalTableName, SensorData.Cal.Line.Count, Math.Round(UtilPoly.Rcalc(v, v.Select(x => -x).ToArray()), 9)));
        // residuals +1,-1,+1,-1: sample sd sqrt(4/3), over sqrt(4) for the standard error
        Assert.Equal(Math.Sqrt(4.0 / 3) / 2, UtilPoly.StandErrorCalc(new double[] { 0 }, v.Take(4).ToArray(), new double[] { 1, -1, 1, -1 }), 9);
    }

    [Fact]
    public void L10_CalRange_ModelToCalTable() => Ui.Run(async () =>
    {
        var cmb = new ComboBox();
        // cmbLoad adds one entry per model and selects the first, RC19.
        CalRange.cmbLoad(cmb);
        Assert.Equal((CalRange.ModelA.Length, "RC19", 0), (cmb.Items.Count, cmb.Text, cmb.SelectedIndex));
        // Selecting by index changes cmb.Text, which getCalTbl then reads.
        cmb.SelectedIndex = Array.FindIndex(CalRange.ModelA, m => m.Name == "RC225");
        DistUOM[] tbl = CalRange.getCalTbl(cmb.Text);
        // near 100 mils in 10 points, far 1000 in steps of 20
        Assert.Equal(Enumerable.Range(1, 10).Select(i => 10.0 * i).Concat(Enumerable.Range(6, 45).Select(i => 20.0 * i)), tbl.Select(d => d.Scalar));
        // The 10 near points and the 45 far points from 120 to 1000 make 55 entries, all in mils,
        // and getCalTblDist gives the last one, 1000.
        Assert.Equal((E_UOM.mI, 1000.0), (tbl.Select(d => d.UOM).Distinct().Single(), CalRange.getCalTblDist(cmb.Text).Scalar));
    });

    [Fact]
    public void L10_CalRange_EveryModelRisesIn125Steps()
    {
        // The loop covers every entry in ModelA, so any model added there must meet these rules
        // too.
        foreach (CalRange.Model m in CalRange.ModelA)
        {
            double[] d = CalRange.getCalTbl(m.Name).Select(x => x.Scalar).ToArray();
            // far is taken as the larger of near and far, so a model whose far lies below near
            // must end on near.
            double near = m.near.Scalar, far = Math.Max(near, m.far.Scalar);
            Assert.Equal((far, far, true, true), (d.Last(), CalRange.getCalTblDist(m.Name).Scalar, d.Contains(near), d.Length <= m.nearCnt + m.farCnt));
            // From zero, every step a 1-2-5 value, but the last, which may be shorter to land on far.
            var st = d.Zip(d.Skip(1), (a, b) => b - a).Prepend(d[0]).ToArray();
            // The last step is left out here and checked on its own below.
            foreach (double s in st.Take(st.Length - 1))
            {
                // k is the step over its power of ten: 20 gives 20/10 = 2, 0.5 gives 0.5/0.1 = 5.
                // The 1e-9 keeps a step such as 0.001, whose Log10 can land a hair under -3, from
                // coming out as 10 instead of 1.
                double k = Math.Round(s / Math.Pow(10, Math.Floor(Math.Log10(s) + 1e-9)), 6);
                Assert.True(k == 1 || k == 2 || k == 5, m.Name + " step " + s);
            }
            // The final step must be positive and no larger than the step before it.
            Assert.True(st.Last() > 0 && st.Last() <= st[st.Length - 2], m.Name);
        }
        // An unknown model name gives distance 0 and an empty table rather than an exception.
        Assert.Equal((60, 0.0, 0), (CalRange.getCalTbl("RC19").Length, CalRange.getCalTblDist("XX9").Scalar, CalRange.getCalTbl("XX9").Length));
    }

    [Fact]
    public void L11_CalTable_FromTracesEditAndCopy()
    {
        clsCalTable cal = Cal();
        cal.RCgain = 5;
        // ValidData(false) is the form that, in the ValidData fact, fails without adding a
        // message.
        Assert.Equal((true, 0.3, 0.2, "3: Probe A"), (cal.ValidData(false), cal.MaxDist().Scalar, cal.PeakDist().Scalar, cal.ToString()));
        // The copy keeps its own point list: adding to it leaves the original at three points.
        var copy = new clsCalTable(cal);
        Assert.True(copy.CalEqual(cal));
        copy.AddPnt(0.4, E_UOM.mm, 0.1, 1);
        Assert.Equal(3, cal.Pnts.Count);
        // In mils the first distance reads 0.1 / 0.0254 ≈ 3.937; the grid columns are Distance,
        // Signal and SNR.
        DataTable dt = cal.toDT(E_UOM.mI);
        Assert.Equal(("Distance Signal SNR", 0.1 / 0.0254, true), (string.Join(" ", dt.Columns.Cast<DataColumn>()), (double)dt.Rows[0]["Distance"], cal.Dt_CalEqual()));
        // The unit change rewrites the same DataTable in place, so dt, taken before it, now reads
        // 0.1 mm.
        cal.Dt_UOMchange(E_UOM.mm);
        Assert.Equal(0.1, (double)dt.Rows[0]["Distance"], 9);
        // Grid edits stay in the DataTable: Dt_CalEqual turns false until fromDt copies the signal
        // and description back into Pnts and Descr.
        dt.Rows[1]["Signal"] = 0.5;
        cal.Dt_Descr = "Probe B";
        Assert.Equal((false, true), (cal.Dt_CalEqual(), cal.fromDt()));
        Assert.Equal((0.5, "Probe B", 3, true), (cal.Pnts[1].signal, cal.Descr, cal.Pnts.Count, cal.Dt_CalEqual()));
    }

    [Fact]
    public void L11_ValidData_EachLimitWithItsMessage()
    {
        Ui.Run(async () =>
        {
            // These sit exactly on the limits: a 24-character description, gain 1 and 100, slot 24
            // by default or slot 4 with 4 passed as the second argument, and channels 1 and 2.
            Assert.True(Cal(3, new string('d', 24), 1, 24, 1).ValidData() && Cal(3, "d", 100, 4, 2).ValidData(true, 4));
            // Each entry breaks one rule: two points, a blank or 25-character description, gain 0
            // or 101, slot 0, channel 0 or 3.
            var bad = new[] { Cal(2), Cal(descr: ""), Cal(descr: new string('d', 25)), Cal(gain: 0), Cal(gain: 101), Cal(slot: 0), Cal(ch: 0), Cal(ch: 3) };
            Assert.All(bad, c => Assert.False(c.ValidData()));
            // Slot 5 fails against the 4 passed in and adds its message; channel 3 checked with
            // false fails without one, which is why nine messages are expected for ten failures.
            Assert.False(Cal(slot: 5).ValidData(true, 4) || Cal(ch: 3).ValidData(false));
        });
        string d = "Cal description must not be blank or greater than 24 characters", g = "Cal gain cannot be 0", c = "Cal channel out of range";
        // Gain 101 reports the same text as gain 0.
        Assert.Equal(new[] { "Cal point count must be 3 or greater", d, d, g, g, "Cal slot out of range", c, c, "Cal slot out of range" }, Ui.Messages);
    }

    [Fact]
    public void L11_Grid_ZeroRowsDropped_EmptyGridKept_CalEqualPerField()
    {
        clsCalTable cal = Cal();
        DataTable dt = cal.toDT(E_UOM.mm);
        // An all-zero row and a row with only SNR 7 set; the next row has every cell empty.
        dt.Rows.Add(0.0, 0.0, 0u);
        dt.Rows.Add(0.0, 0.0, 7u);
        dt.Rows.Add(dt.NewRow());                      // a new grid row, its cells empty
        // The all-zero and empty rows are dropped and the SNR-7 row is kept as a fourth point.
        Assert.True(cal.fromDt());
        Assert.Equal(new[] { 101, 102, 103, 7 }, cal.Pnts.Select(p => p.snr));
        // An empty grid is rejected: fromDt returns false, Gain stays 80 although Dt_Gain is 10,
        // and the four points stay in place.
        dt.Rows.Clear();
        cal.Dt_Gain = 10;
        Assert.Equal((false, 80, 4), (cal.fromDt(), cal.Gain, cal.Pnts.Count));

        // Each point edit is assigned back into Pnts[0], so it takes effect through the list.
        Func<clsCalPnt, clsCalPnt>[] pnt = { p => { p.signal = 0.7; return p; }, p => { p.snr = 1; return p; }, p => { p.Distance.UOM = E_UOM.mI; return p; } };
        var edits = pnt.Select(f => (Action<clsCalTable>)(c => c.Pnts[0] = f(c.Pnts[0]))).Concat(new Action<clsCalTable>[]
            { c => c.Gain++, c => c.Descr += "x", c => c.Slot++, c => c.Channel = 1, c => c.RCgain = 9, c => c.Pnts.RemoveAt(2) });
        // Every edit starts from a fresh copy of a fresh table, so each one on its own must break
        // CalEqual.
        Assert.All(edits, e =>
        {
            var c = new clsCalTable(Cal());
            e(c);
            Assert.False(c.CalEqual(Cal()));
        });
    }

    [Fact]
    public void L12_Config_ReadEditAndWriteBack()
    {
        // SSID arrives quoted and is stored without its quotes.
        clsConfig c = Config("Config gain 50 uom mI avgMax 3 avg 2 sampleClkPer 96E-06 SSID \"Office-7\" calTable 2 batChg 5 rssi -40");
        // findConfig hands back the field object itself; an unknown key gives null.
        Assert.Same(c.gain, c.findConfig("gain"));
        Assert.Null(c.findConfig("nope"));
        Assert.Equal(("50", E_UOM.mI, "Office-7", true, false), (c.gain.getValstr(), c.uom.Val, c.SSID.Val, c.gain.Avail, c.configWrPending()));
        Ui.Run(async () =>
        {
            var cmb = new ComboBox();
            // With sampleClkPer 96E-06 the base rate is 1/96 µs ≈ 10416.7 s/s, and each entry
            // halves it: 5208, 2604, 1302, one entry per step of avgMax 3. avg 2 selects index 1,
            // 10416.7 / 2² ≈ 2604.
            c.cmbAvgLoad(cmb);
            Assert.Equal(("5208 s/s,2604 s/s,1302 s/s", 1), (string.Join(",", cmb.Items.Cast<object>()), cmb.SelectedIndex));
            // 7 is beyond the three entries, so nothing stays selected.
            c.cmbAvgSet(cmb, 7);
            Assert.Equal(-1, cmb.SelectedIndex);
        });
        c.gain.ValW = 60;
        c.uom.ValW = E_UOM.mm;
        c.setTemp.ValW = 40;                 // never reported by the device: not written
        // configWrPending(true) looks at factory fields such as SSID, which are unchanged so far.
        Assert.Equal((true, false), (c.configWrPending(), c.configWrPending(true)));
        // Only changed fields that the device reported go into the command; setTemp, never
        // reported, is left out.
        Assert.Equal(new[] { "setConfig gain 60 uom mm" }, c.strBldSetCmd());
        c.SSID.ValW = "Office-8";
        Assert.True(c.configWrPending(true));
        // Factory fields go into their own setFactoryConfig command, with strings quoted.
        Assert.Equal(new[] { "setFactoryConfig SSID \"Office-8\"" }, c.strBldSetCmd(255, true));
        c = Config("Config uom mm");
        // ForceSet makes an unchanged field pending and writes it.
        c.uom.ForceSet = true;
        Assert.True(c.configWrPending());
        Assert.Equal(new[] { "setConfig uom mm" }, c.strBldSetCmd());
    }

    [Fact]
    public void L12_listToConfigMissingKey_strBldSetCmdSplit()
    {
        var c = new clsConfig();
        // "Config gain" leaves a key without a value (code 2), and "gain 50 x" is odd with the
        // header check off (code 3); neither applies gain, so Avail stays false.
        Assert.Equal((2, 3, false), (c.listToConfig(new List<string> { "Config", "gain" }), c.listToConfig(new List<string> { "gain", "50", "x" }, false), c.gain.Avail));
        Assert.Equal((0, 40), (c.listToConfig(new List<string> { "gain", "40" }, false), c.gain.Val));
        // An unknown key is reported, but parsing goes on: gain 30 is still applied and the code
        // is 0.
        Ui.Run(async () => Assert.Equal(0, c.listToConfig(Util.lineSplit("Config foo 1 gain 30"))));
        Assert.Equal(("listToConfig error, missing key:foo", 30), (Ui.Messages.Single(), c.gain.Val));

        c = Config("Config gain 50 uom mm setTemp 30 IP \"10.0.0.2\"");
        c.gain.ValW = 70;
        c.uom.ValW = E_UOM.mI;
        c.setTemp.ValW = 40;
        // With a 20-character limit, "setConfig gain 70" takes 17 characters and adding " uom mI"
        // would reach 24, so each change goes out in its own command; Substring(9) drops the
        // "setConfig" prefix before comparing the rest.
        List<string> cmds = c.strBldSetCmd(20);
        Assert.All(cmds, s => Assert.True(s.StartsWith("setConfig ") && s.Length <= 20, s));
        Assert.Equal(new[] { " gain 70", " setTemp 40", " uom mI" }, cmds.Select(s => s.Substring(9)).OrderBy(s => s, StringComparer.Ordinal));
        // With nothing changed the builder still returns a bare setConfig.
        Assert.Equal(new[] { "setConfig" }, Config("Config gain 50").strBldSetCmd());
    }

    [Fact]
    public void L12_ConfigValues_LimitsAndSync()
    {
        var c = new clsConfig();
        // gain clamps to 0..100 and still accepts the text; a text that does not parse returns
        // false and leaves 100.
        Assert.Equal(new[] { (true, 100), (true, 0), (false, 100) }, new[] { "150", "-5", "x" }.Select(s => (c.gain.setValstr(s), c.gain.Val)));
        // Dpeak reads exponent notation and clamps 1E9 to 100; the unparsable text returns false
        // and the value then reads 1.0.
        Assert.Equal(new[] { (true, 25.0), (true, 100.0), (false, 1.0) }, new[] { "2.5E+01", "1E9", "x" }.Select(s => (c.Dpeak.setValstr(s), c.Dpeak.Val)));
        // Writes through ValW clamp the same way.
        c.gain.ValW = 500;
        Assert.Equal(100, c.gain.ValW);
        // strings: under MinLen the default, cut to MaxLen, quotes and control characters dropped
        Assert.Equal(new[] { "SSID", new string('s', 32) }, new[] { "Short", new string('s', 40) }.Select(s => { c.SSID.setValstr(s); return c.SSID.Val; }));
        // The quote, the tab and the trailing space are removed, and getValstr puts quotes around
        // the result.
        c.sign.setValstr("a\"b\tc ");
        // Tuple elements run left to right: "1" sets the flag true, then "maybe" fails and the
        // flag reads "False".
        Assert.Equal(("\"abc\"", true, true, false, "False"), (c.sign.getValstr(), c.RCflag.setValstr("1"), c.RCflag.Val, c.RCflag.setValstr("maybe"), c.RCflag.getValstr()));
        // "Mils" maps to mI; an unknown unit falls back to mm.
        Assert.Equal(new[] { "mI", "mm" }, new[] { "Mils", "yards" }.Select(s => { c.uom.setValstr(s); return c.uom.getValstr(); }));

        // Val and ValW are both 100 here, so Synched is true; once ValW is 50 it is false.
        bool synched = c.gain.Synched();
        c.gain.ValW = 50;
        Assert.Equal((true, false), (synched, c.gain.Synched()));
        c.gain.ValW = c.gain.Val;
        // ForceSet keeps Synched false on every call, not only the first.
        c.gain.ForceSet = c.sign.ForceSet = true;
        // int and string alike: forced until cleared
        Assert.Equal((false, false, false, false), (c.gain.Synched(), c.gain.Synched(), c.sign.Synched(), c.sign.Synched()));
        Ui.Run(async () =>
        {
            // a comma-decimal culture: the device's dot values still read and write with a dot
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Assert.Equal((true, 2.5, "2.500000E+000"), (c.Dpeak.setValstr("2.5"), c.Dpeak.Val, c.Dpeak.getValstr()));
        });
    }

    [Fact]
    public void L13_Telemetry_ParseSnrAndAngles()
    {
        var t = new clsT();
        List<string> kv = Util.lineSplit("T temp=25.5 signal=0.125 snr=250 distn=1.5 distf=2.5 num=7 den=9 gX=0 gY=1 gZ=0 batChg=12 rssi=-50 snr2=500 xyz=1");
        // Keys and values arrive as separate tokens, "temp=25.5" split at '='; the unknown key xyz
        // does not stop the parse, which still returns 0.
        Assert.Equal(0, t.ListStrToT(kv, E_UOM.mI, Config("Config snrMax 1000")));
        Assert.Equal((25.5, 0.125, 250, 7, 9, 12, -50), (t.temp, t.signal, t.snr, t.num, t.den, t.batChg, t.rssi));
        // snr100 is snr over snrMax in percent: 250 / 1000 → 25 and 500 / 1000 → 50.
        Assert.Equal((new DistUOM(1.5, E_UOM.mI), new DistUOM(2.5, E_UOM.mI), 25.0, 50.0), (t.distn, t.distf, t.snr100, t.snr100_2));
        // gY up: Y tilt 90 + 90 = 180, shown as X after the swap
        Assert.Equal((180.0, 90.0, true), (Math.Round(t.angleX, 9), Math.Round(t.angleY, 9), t.Timestamp > DateTime.Now.AddMinutes(-1)));
    }

    [Fact]
    public void L13_Telemetry_ReturnCodesBadValuesAndWrap()
    {
        var c = new clsConfig();
        c.snrMax.setValstr("200");
        var t = new clsT();
        // Code 1 for an empty list and code 2 for a key with no value after the T header; the next
        // call gets code 3 for an odd list checked without the header.
        Assert.Equal((1, 2), (t.ListStrToT(new List<string>(), E_UOM.mm, c), t.ListStrToT(new List<string> { "T", "temp" }, E_UOM.mm, c)));
        Assert.Equal(3, t.ListStrToT(new List<string> { "temp", "1", "x" }, E_UOM.mm, c, false));
        // temp "abc" and distn "?" do not parse and read NaN; snr 50 over snrMax 200 gives 25.
        Assert.Equal(0, t.ListStrToT(Util.lineSplit("temp abc distn ? snr 50 gX -1 gY 0 gZ -1"), E_UOM.mm, c, false));
        // Y: 180 + 90; X: -135 + 90 wrapped by 360
        Assert.Equal((double.NaN, double.NaN, 25.0, 270.0, 315.0), (t.temp, t.distn.Scalar, t.snr100, Math.Round(t.angleX, 9), Math.Round(t.angleY, 9)));
        // snr is absent from this line and reads 0 afterwards, so values missing from a line are
        // not carried over from the previous parse.
        t.ListStrToT(new List<string> { "T", "gZ", "1" }, E_UOM.mm, c);
        Assert.Equal((90.0, 90.0, 0), (t.angleX, t.angleY, t.snr));
    }

    [Fact]
    public void L19_Units_DeviceReplyToDistance()
    {
        // lineSplit breaks at spaces, '=' and commas, keeps a quoted text as one token without its
        // quotes, keeps "" as an empty token and drops the CR LF.
        List<string> tok = Util.lineSplit("getConfig serial=1234, name=\"wDMS 7\" gap=\"\"\r\n");
        Assert.Equal(new[] { "getConfig", "serial", "1234", "name", "wDMS 7", "gap", "" }, tok);
        // 1.27 mm / 0.0254 = 50 mils.
        var gap = new DistUOM(1.27, UOMstrEnum("mm"));
        Assert.Equal((1234, 50.0, "50.00"), (Util.keyToValInt("serial", tok), Math.Round(gap.ToDbl(E_UOM.mI), 9), gap.ToStr(E_UOM.mI, 5)));
        // MinNoContact returns a gap above 1 mil unchanged.
        Assert.Equal((true, gap), (gap > new DistUOM(49, E_UOM.mI), MinNoContact(gap)));
    }

    [Fact]
    public void L19_UnitsAndHelpers_Rules()
    {
        DistUOM mm1 = new DistUOM(1, E_UOM.mm), mil30 = new DistUOM(30, E_UOM.mI);
        // 1 mm is about 39.37 mils, more than 30.
        Assert.Equal((true, true, false), (mm1 > mil30, (mil30 < mm1), (mil30 > mm1)));
        // Plain, plural, upper-case and quoted forms of mil map to mI; the unknown "inch" falls to
        // mm like "MM".
        Assert.Equal("mm mI mI mI mI mm mm", string.Join(" ", new[] { UOMenumStr(E_UOM.mm), UOMenumStr(E_UOM.mI), "mils", "MIL", "\"mi\"", "MM", "inch" }.Select(UOMstrEnum)));
        // Below 1 mil the result is 1 mil in the input's unit: 0.0254 mm, or 1 mI.
        Assert.Equal((new DistUOM(0.0254, E_UOM.mm), new DistUOM(1, E_UOM.mI)), (MinNoContact(new DistUOM(0.01, E_UOM.mm)), MinNoContact(new DistUOM(0.5, E_UOM.mI))));
        var kv = new List<string> { "num", "5", "den" };
        // A key with no value and a missing key both give 0; CompApprox accepts a difference of 1
        // with tolerance 1, but not a difference of 2.
        Assert.Equal((0, 0, true, false), (Util.keyToValInt("den", kv), Util.keyToValInt("snr", kv), Util.CompApprox(100, 101, 1), Util.CompApprox(100, 102, 1)));
        Ui.Run(async () =>
        {
            var pnl = new Panel();
            var inner = new Panel { Name = "pnlInner" };
            pnl.Controls.AddRange(new Control[] { new Label { Name = "lbl_b" }, inner, new Label { Name = "lblX" } });
            inner.Controls.Add(new Label { Name = "lbl_a" });
            // Names are matched by prefix through nested panels (lbl_a sits in pnlInner) and come
            // back in ordinal name order, 'X' before '_'.
            Assert.Equal("lblX lbl_a lbl_b", string.Join(" ", Util.FindControls(pnl, "lbl").Select(c => c.Name)));
        });
    }
}
