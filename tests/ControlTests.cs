/*
 * Drives the WinForms side: the chart wrapper (cursor readout, context menu, zoom and the
 * calibration, confirm and history plots), the calibration grid, linking a device's configuration
 * and telemetry to named controls, the OTdata gain plot, the control extension helpers, and the
 * channel, queue and array utilities. Helpers build a 200 × 100 chart on a parent, a clsDMS with
 * three calibration tables, and named controls, while Raise calls a control's protected On...
 * handler to stand in for mouse and keyboard input. Static state that a fact sets, such as OTdata,
 * is reset in a finally block.
 */
using System.Collections.Concurrent;
using System.Drawing;
using System.Reflection;
using System.Threading.Channels;
using System.Windows.Forms.DataVisualization.Charting;
using SelleLin;
using Xunit;
using static SelleLin.clsUOM;

namespace Tests;

public class ControlTests
{
    /// <summary>
    /// Looks up the non-public instance method by name and exact argument type, e.g.
    /// OnMouseMove(MouseEventArgs); a name or type that does not match makes GetMethod return null
    /// and the call throw.
    /// </summary>
    static void Raise(Control c, string name, EventArgs e)
    {
        c.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(c, new object[] { e });
    }

    /// <summary>
    /// cm chooses the context menu; with none the chart still gets the single zoom item checked in
    /// the cursor fact.
    /// </summary>
    static clsChart NewChart(Control parent, clsChart.E_ContextMenu cm = clsChart.E_ContextMenu.none)
    {
        var chart = new Chart { Width = 200, Height = 100 };
        chart.ChartAreas.Add(new ChartArea("ChartArea1"));
        chart.Legends.Add(new Legend("Legend1"));
        parent.Controls.Add(chart);
        return chart.X_getTagCht(cm);
    }

    /// <summary>
    /// The tables at slots 2, 5 and 7 hold distances 0.1, 0.2, 0.3 mm with signal slot + i and SNR
    /// 10·i, so slot 5 reads 6, 7, 8 and slot 2 reads 3, 4, 5; only slot 7 is on channel 2.
    /// </summary>
    static clsDMS Dms(string config)
    {
        var dms = new clsDMS();
        dms.C.listToConfig(Util.lineSplit("Config " + config));
        foreach (int slot in new[] { 2, 5, 7 })
        {
            var t = new clsCalTable { Slot = slot, Channel = slot == 7 ? 2 : 1, Descr = "T" + slot, Gain = 50, RCgain = 3 };
            for (int i = 1; i <= 3; i++) t.AddPnt(i / 10.0, E_UOM.mm, slot + i, 10 * i);
            dms.CalTables[slot] = t;
        }
        return dms;
    }

    static T Add<T>(Control parent, string name) where T : Control, new()
    {
        var c = new T { Name = name };
        parent.Controls.Add(c);
        return c;
    }

    static string Names(IEnumerable<Series> s) { return string.Join(" ", s.Select(x => x.Name)); }

    // X values then Y values of a series, rounded
    static double[] XY(Series s) { return s.Points.Select(p => p.XValue).Concat(s.Points.Select(p => p.YValues[0])).Select(v => Math.Round(v, 6)).ToArray(); }

    [Fact]
    public void L14_Chart_CursorMenuRangesAndWheelZoom() => Ui.Run(async () =>
    {
        var form = new Form();
        clsChart cc = NewChart(form, clsChart.E_ContextMenu.calScan);
        Chart chart = cc.Cht;
        Assert.Same(cc, chart.X_getTagCht());
        var s = clsChart.TemplateCalScan("scan", Color.Blue);
        s.Points.AddXY(0, 0);
        s.Points.AddXY(100, 50);
        cc.AddSeries(s);
        cc.NearLinStart = new TextBox();
        cc.FarPolyEnd = new TextBox();
        // The series spans X 0..100 and Y 0..50; the expected readout takes pixel 40 of 200 as 20%
        // of X and pixel 50 of 100 as half of Y, giving 20 and 25.
        Raise(chart, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 40, 50, 0));
        Assert.Equal("X:20.000  Y:25.000", form.Controls.OfType<Label>().Single().Text);
        ToolStripItemCollection items = chart.ContextMenuStrip.Items;
        // Item 0, and the fourth entry under item 6, copy the cursor X into NearLinStart and
        // FarPolyEnd with two decimals.
        items[0].PerformClick();
        ((ToolStripMenuItem)items[6]).DropDownItems[3].PerformClick();
        Assert.Equal(("20.00", "20.00"), (cc.NearLinStart.Text, cc.FarPolyEnd.Text));
        // One notch in around the cursor at 20% of X and half of Y: 10% off the span.
        Raise(chart, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 40, 50, 120));
        // Zoom keeps the cursor's value in place: the X span 100 becomes 90 with position 20 -
        // 0.9·20 = 2, and the Y span 50 becomes 45 with position 25 - 0.9·25 = 2.5.
        AxisScaleView x = chart.ChartAreas[0].AxisX.ScaleView, y = chart.ChartAreas[0].AxisY.ScaleView;
        Assert.Equal((2.0, 90.0, 2.5, 45.0), (x.Position, x.Size, y.Position, y.Size));
        // Item 8 undoes the zoom on both axes.
        items[8].PerformClick();
        Assert.False(x.IsZoomed || y.IsZoomed);
        // A chart made with E_ContextMenu.none still gets one item, "zoom 100%".
        Assert.Equal("zoom 100%", NewChart(form).Cht.ContextMenuStrip.Items.Cast<ToolStripItem>().Single().Text);
    });

    [Fact]
    public void L14_DisplayCalConfirmAndHistory() => Ui.Run(async () =>
    {
        clsDMS dms = Dms("calTable 2 uom mm");
        clsChart cc = NewChart(new Form());
        double[] t5mm = { 0.1, 0.2, 0.3, 6, 7, 8 }, t2mil = { 3.937008, 7.874016, 11.811024, 3, 4, 5 };
        // Slot 5's signal goes on the primary axis and its SNR on a secondary axis topped at 255.
        cc.DisplayCal(dms, 5);
        Assert.Equal(("Signal SNR", AxisType.Secondary, 255.0), (Names(cc.Cht.Series), cc.Cht.Series[1].YAxisType, cc.Cht.ChartAreas[0].AxisY2.Maximum));
        Assert.Equal(t5mm.Concat(new[] { 0.1, 0.2, 0.3, 10, 20, 30 }), XY(cc.Cht.Series[0]).Concat(XY(cc.Cht.Series[1])));
        // 0 selects the configured calTable 2, shown in mils: 0.1 / 0.0254 = 3.937008.
        cc.DisplayCal(dms, 0, E_UOM.mI);
        Assert.Equal(t2mil, XY(cc.Cht.Series[0]));
        var txt = new TextBox();
        // Passing a table directly writes its description into the text box; slot 9 has no table,
        // so the chart is left with no series.
        cc.DisplayCal(dms.CalTables[7], E_UOM.mm, null, null, null, txt);
        cc.DisplayCal(dms, 9);
        Assert.Equal(("T7", 0), (txt.Text, cc.Cht.Series.Count));

        var cmb = new ComboBox();
        // Only channel-1 tables are listed, slots 2 and 5, and the configured table is selected.
        dms.CalTablesToComboBox(cmb, 1);
        Assert.Equal((2, "2: T2"), (cmb.Items.Count, cmb.Text));
        cmb.SelectedIndex = 1;
        cc.DisplayCal(dms, cmb);
        Assert.Equal(t5mm, XY(cc.Cht.Series[0]));
        dms.CalNew.lstDist.AddRange(new[] { new DistUOM(1, E_UOM.mm), new DistUOM(2, E_UOM.mm) });
        dms.CalNew.lstConfirmErr.AddRange(new[] { new DistUOM(0.001, E_UOM.mm), new DistUOM(-0.002, E_UOM.mm) });
        // The limit 0.005 mm draws flat Max and Min lines at ±0.005 over the confirm distances and
        // sets the Y axis to ±0.01, twice the limit.
        cc.DisplayConfirm(dms, new DistUOM(0.005, E_UOM.mm), E_UOM.mm);
        Assert.Equal(("Confirm Max Min", -0.01, 0.01), (Names(cc.Cht.Series), cc.Cht.ChartAreas[0].AxisY.Minimum, cc.Cht.ChartAreas[0].AxisY.Maximum));
        Assert.Equal(new[] { 1, 2, 0.001, -0.002, 1, 2, 0.005, 0.005, 1, 2, -0.005, -0.005 }, cc.Cht.Series.SelectMany(XY));

        // An empty history gives no series at all.
        cc.DisplayHistory(dms, clsChart.E_Display.Signal);
        Assert.Empty(cc.Cht.Series);
        // X is the sample index 0, 1, 2 in queue order.
        foreach (int i in new[] { 1, 3, 2 }) dms.qThistory.Enqueue(new clsT { signal = i, distnC = new DistUOM(i * 10, E_UOM.mI) });
        cc.DisplayHistory(dms, clsChart.E_Display.Signal);
        Assert.Equal("signal", cc.Cht.Series.Single().Name);
        Assert.Equal(new[] { 0.0, 1, 2, 1, 3, 2 }, XY(cc.Cht.Series[0]));
        // DistN is converted to the configured mm: 10, 30, 20 mils become 0.254, 0.762, 0.508.
        cc.DisplayHistory(dms, clsChart.E_Display.DistN);
        Assert.Equal(new[] { 0.254, 0.762, 0.508 }, XY(cc.Cht.Series.Single()).Skip(3));
        cmb.SelectedIndex = -1;                    // no choice: the configured table, in the unit asked for
        cc.DisplayCal(dms, cmb, E_UOM.mI);
        Assert.Equal(t2mil, XY(cc.Cht.Series[0]));
    });

    [Fact]
    public void L14_SeriesZoomAndAxes() => Ui.Run(async () =>
    {
        clsChart cc = NewChart(new Form());
        Series a = clsChart.TemplateScope("a", Color.Red), b = clsChart.TemplatePolar("b", Color.Red), noName = new Series("");
        a.Points.AddXY(1, 5);
        a.Points.AddXY(3, -2);
        b.Points.AddXY(-4, 1);
        noName.Points.AddXY(1, 1);
        // A null series, an empty series and one without a name are left out, so only a and b
        // remain; MinMaxPts spans both, X -4..3 and Y -2..5.
        cc.AddSeries((Series)null);
        cc.AddSeries(new[] { new Series("empty"), noName, a, b });
        var mm = cc.MinMaxPts();
        Assert.Equal(("a b", -4.0, 3.0, -2.0, 5.0), (Names(cc.Cht.Series), mm.Xmin, mm.Xmax, mm.Ymin, mm.Ymax));
        // Circling enlarges the point's marker to 10 and uncircling sets it to 4; an index past
        // the end or an unknown name returns false, and DelSeries returns false once the series is
        // gone.
        Assert.True(cc.CirclePnt("a", 1, true));
        int on = a.Points[1].MarkerSize;
        Assert.Equal((10, true, 4), (on, cc.CirclePnt("a", 1, false), a.Points[1].MarkerSize));
        Assert.Equal((false, false, true, false), (cc.CirclePnt("a", 2, true), cc.CirclePnt("zz", 0, true), cc.DelSeries("b"), cc.DelSeries("b")));

        Axis ax = cc.Cht.ChartAreas[0].AxisX, ay = cc.Cht.ChartAreas[0].AxisY;
        cc.Zoom(1, 2, 3, 4);
        // A second Zoom replaces the first rather than nesting inside it.
        cc.Zoom(1.5, 2, 3.5, 4);
        Assert.Equal((1.5, 3.5), (ax.ScaleView.Position, ay.ScaleView.Position));
        cc.ZoomFull();
        Assert.False(ax.ScaleView.IsZoomed || ay.ScaleView.IsZoomed);
        // The expected ranges are X 0..7, with the null leaving the minimum at 0, and Y -1..5.
        cc.AxisRange(null, 7, -1);
        Assert.Equal((0.0, 7.0, -1.0, 5.0), (ax.Minimum, ax.Maximum, ay.Minimum, ay.Maximum));
        // ClearChart removes every series and resets both axes to 0..1.
        cc.ClearChart();
        Assert.Equal((0, 0.0, 1.0, 0.0, 1.0), (cc.Cht.Series.Count, ax.Minimum, ax.Maximum, ay.Minimum, ay.Maximum));
    });

    [Fact]
    public void L15_CalGrid_ShowEditDeleteRow() => Ui.Run(async () =>
    {
        var form = new Form();
        DataGridView dgv = Add<DataGridView>(form, "dgvCal");
        form.Show();
        // X_getTagDGV returns the same wrapper on each call, and the grid starts read-only.
        clsDataGridView g = dgv.X_getTagDGV();
        Assert.Equal((g, true), (dgv.X_getTagDGV(), dgv.ReadOnly));
        clsCalTable t = Dms("").CalTables[2];
        // setCal returns the wrapper; the editable grid shows the three points plus the new-row
        // line, four rows, with 0.2 mm shown as 0.2 / 0.0254 mils.
        Assert.Same(g, g.setCal(t, E_UOM.mI));
        Assert.Equal((false, true, 4, true), (dgv.ReadOnly, dgv.AllowUserToAddRows, dgv.Rows.Count, g.CT.CalEqual(t)));
        Assert.Equal(0.2 / 0.0254, (double)dgv.Rows[1].Cells["Distance"].Value, 9);
        g.UImodChanged = false;
        dgv.CurrentCell = dgv.Rows[1].Cells[0];
        // DeleteRow removes the current cell's row from both the grid and its table and marks the
        // grid as changed.
        g.DeleteRow(dgv);
        Assert.Equal((true, 3, 2), (g.UImodChanged, dgv.Rows.Count, g.CT.Dt.Rows.Count));
        Assert.True(g.CT.fromDt());
        Assert.Equal(new[] { 0.1, 0.3 }, g.CT.Pnts.Select(p => Math.Round(p.Distance.ToDbl(E_UOM.mm), 9)));
        // dgvTemplateCal formats the Distance, Signal and SNR columns as G6, F6 and ##0.
        clsChart.dgvTemplateCal(dgv);
        Assert.Equal("G6 F6 ##0", string.Join(" ", dgv.Columns.Cast<DataGridViewColumn>().Select(c => c.DefaultCellStyle.Format)));
        form.Close();
    });

    [Fact]
    public void L15_CalGrid_InvalidTableReadOnlyAndFlag()
    {
        Ui.Run(async () =>
        {
            var form = new Form();
            DataGridView dgv = Add<DataGridView>(form, "dgvCal");
            form.Show();
            clsDataGridView g = dgv.X_getTagDGV();
            clsDMS dms = Dms("calTable 5 uom mI");
            // Two points fail validation, so setCal shows a read-only placeholder named "empty"
            // with no rows, and the single point-count message is expected at the end.
            dms.CalTables[2].Pnts.RemoveAt(0);
            g.setCal(dms.CalTables[2], E_UOM.mm, false);
            Assert.Equal(("empty", 0, true, false), (g.CT.Descr, dgv.Rows.Count, dgv.ReadOnly, dgv.AllowUserToAddRows));
            // 0 takes the configured calTable 5 in the configured mils: three rows and no new-row
            // line.
            g.setCal(dms, 0, false);
            Assert.Equal(("T5", 3, 3.937008), (g.CT.Descr, dgv.Rows.Count, Math.Round((double)dgv.Rows[0].Cells["Distance"].Value, 6)));
            // With nothing selected DeleteRow removes nothing and the changed flag stays false; a
            // key press then sets it.
            dgv.ClearSelection();
            g.UImodChanged = false;
            g.DeleteRow(dgv);
            Assert.Equal((3, false), (dgv.Rows.Count, g.UImodChanged));
            Raise(dgv, "OnKeyPress", new KeyPressEventArgs('x'));
            Assert.True(g.UImodChanged);
            form.Close();
        });
        Assert.Equal(new[] { "Cal point count must be 3 or greater" }, Ui.Messages);
    }

    [Fact]
    public void L16_LinkControls_ShowTelemetryAndWriteConfig() => Ui.Run(async () =>
    {
        var pnl = new Panel();
        // The link finds controls by prefix, "X_" and field name: labels and progress bars for
        // telemetry, text and combo boxes for configuration.
        foreach (string n in new[] { "temp", "snr100", "distn", "rssi", "angleX" }) Add<Label>(pnl, "lblX_" + n);
        var prb = Add<ProgressBar>(pnl, "prbX_snr100");
        var tempPrb = Add<ProgressBar>(pnl, "prbX_temp");
        var gain = Add<TextBox>(pnl, "txtX_gain");
        ComboBox uom = Add<ComboBox>(pnl, "cmbX_uom"), cals = Add<ComboBox>(pnl, "cmbX_cals"), avg = Add<ComboBox>(pnl, "cmbX_avg");
        clsDMS dms = Dms("gain 50 uom mI calTable 5 avgMax 3 avg 2 sampleClkPer 96E-06 snrMax 1000");
        var link = new clsDMSlinkControl(dms, pnl);
        // cmbX_cals lists the two channel-1 tables with the configured 5 selected, and avg 2 shows
        // 2604 s/s as in the configuration fact.
        Assert.Equal(("50", E_UOM.mI, "5: T5", 2, "2604 s/s"), (gain.Text, (E_UOM)uom.SelectedItem, cals.Text, cals.Items.Count, avg.Text));
        var t = new clsT();
        t.ListStrToT(Util.lineSplit("T temp=25.5 snr=420 distn=50 rssi=-50 gY=1"), E_UOM.mI, dms.C);
        // update_Controls takes its reading from qTlast.
        Assert.True(dms.qTlast.Writer.TryWrite(t));
        await link.update_Controls();
        // snr 420 over snrMax 1000 gives 42, and gY up gives the angle 180 as in the telemetry
        // fact.
        Assert.Equal("25.50|42.00|50.00000|-50| 180", string.Join("|", pnl.Controls.OfType<Label>().Select(l => l.Text)));
        Assert.Equal((42, Util.Colors.Green), (prb.Value, Ui.Find<Label>(pnl, "lblX_rssi").BackColor));
        t.temp = -5;                                   // below the bar: shown at its minimum
        dms.qTlast.Writer.TryWrite(t);
        await link.update_Controls();
        Assert.Equal(0, tempPrb.Value);

        // Control edits flow back into the write values: combo index 0 picks slot 2, avg index 2
        // gives avg 3, one above the index, and the change becomes pending.
        gain.Text = "70";
        uom.SelectedItem = E_UOM.mm;
        cals.SelectedIndex = 0;
        avg.SelectedIndex = 2;
        await link.update_Controls();
        Assert.Equal((70, E_UOM.mm, 2, 3, true), (dms.C.gain.ValW, dms.C.uom.ValW, dms.C.calTable.ValW, dms.C.avg.ValW, dms.C.configWrPending()));
        // 150 clamps to 100, and the text box is rewritten with the clamped value.
        gain.Text = "150";
        await link.update_Controls();
        Assert.Equal((100, "100"), (dms.C.gain.ValW, gain.Text));
    });

    [Fact]
    public void L16_LinkControls_SuffixPerDeviceAndNoTelemetry() => Ui.Run(async () =>
    {
        var pnl = new Panel();
        Label a = Add<Label>(pnl, "lblX_temp"), b = Add<Label>(pnl, "lblX_tempB");
        TextBox ga = Add<TextBox>(pnl, "txtX_gain"), gb = Add<TextBox>(pnl, "txtX_gainB");
        clsDMS da = Dms("gain 10"), db = Dms("gain 20");
        var la = new clsDMSlinkControl(da, pnl);
        // The suffix "B" binds the second device to the controls whose names end in B, leaving the
        // unsuffixed ones to the first.
        var lb = new clsDMSlinkControl(db, pnl, "B");
        Assert.Equal(("10", "20"), (ga.Text, gb.Text));
        db.qTlast.Writer.TryWrite(new clsT { temp = 30 });
        await lb.update_Controls();
        await la.update_Controls();                    // nothing within 500 ms: a cleared reading
        // An unparsable entry leaves gain at 20, and the text is set back to "20".
        gb.Text = "x";
        await lb.update_Controls();
        Assert.Equal(("0.000", "30.00", 10, 20, "20"), (a.Text, b.Text, da.C.gain.ValW, db.C.gain.ValW, gb.Text));
    });

    [Fact]
    public void L16_LinkControls_TwoCallsEitherOrder_UntouchedKeepsChannel2() => Ui.Run(async () =>
    {
        // Init may get the device and the panel in separate calls, in either order, and both
        // orders must bind the same way.
        foreach (bool dmsFirst in new[] { true, false })
        {
            var pnl = new Panel();
            TextBox gain2 = Add<TextBox>(pnl, "txtX_gain2");
            TrackBar trb2 = Add<TrackBar>(pnl, "trbX_gain2");
            trb2.Maximum = 100;
            Label dpeak2 = Add<Label>(pnl, "lblX_Dpeak2");
            ComboBox uom = Add<ComboBox>(pnl, "cmbX_uom");
            clsDMS dms = Dms("gain2 60 Dpeak2 12.5 uom mI");
            var link = new clsDMSlinkControl();
            if (dmsFirst) { link.Init(dms); link.Init(null, pnl); }
            else { link.Init(null, pnl); link.Init(dms); }
            // Fields ending in 2 bind to controls with the same ending: the text box and track bar
            // show 60, the Dpeak2 label 12.50000.
            Assert.Equal(("60", 60, "12.50000", E_UOM.mI), (gain2.Text, trb2.Value, dpeak2.Text, (E_UOM)uom.SelectedItem));
            await link.update_Controls();
            // Showing values does not count as an edit: after an update nothing is pending.
            Assert.Equal((60, 12.5, E_UOM.mI, false), (dms.C.gain2.ValW, dms.C.Dpeak2.Val, dms.C.uom.ValW, dms.C.configWrPending()));
        }
    });

    [Fact]
    public void L17_OTdata_GainPeaksAndChart() => Ui.Run(async () =>
    {
        // OTdata is static, so the finally block clears its points, chart and series for the facts
        // that follow.
        try
        {
            var txt = new TextBox[3].Select(_ => new TextBox { Text = "old" }).ToArray();
            // With no points OTgainUpdate returns false and blanks the text boxes, and chtUpdate
            // returns false while no chart is set.
            Assert.Equal((false, "", "", false), (OTdata.OTgainUpdate(20, 40, txt[0], txt[1], txt[2]), txt[0].Text, txt[1].Text, OTdata.chtUpdate()));
            OTdata.AddPnt(new DistUOM(10, E_UOM.mI), 0x400000, 0x100000);
            OTdata.AddPnt(new DistUOM(20, E_UOM.mI), 0x800000, 0x200000);
            // 0.762 mm is 30 mils, the third X.
            OTdata.AddPnt(new clsOTpnt { X = new DistUOM(0.762, E_UOM.mm), RanAdc = 0x200000, AdjAdc = 0x300000 });
            // The expected figures fit 2.05 V per 0x800000 counts for Ran (0x400000 → 1.025 V) and
            // Adj at 40/20 = 2 times that scale (0x300000 → 0.76875 V × 2 = 1.5375 V); the text
            // lists X, Ran V and Adj V per point, tab-separated.
            Assert.True(OTdata.OTgainUpdate(20, 40, txt[0], txt[1], txt[2]));
            Assert.Equal(("peak V =2.0500V @ 20.0", "peak V =1.5375V @ 30.0", 5.0), (txt[0].Text, txt[1].Text, Math.Round(OTdata.lstOTpnt[2].RcV, 9)));
            Assert.StartsWith("10.00000\t1.02500\t0.51250\r\n20.00000\t2.05000\t1.02500\r\n", txt[2].Text);
            OTdata.cht = NewChart(new Form());
            OTdata.ranSer = clsChart.TemplateScope("Ran", Color.Red);
            OTdata.adjSer = clsChart.TemplateScope("Adj", Color.Green);
            OTdata.RCser = clsChart.TemplateScope("RC", Color.Blue);
            // With the chart and the three series set, chtUpdate now returns true.
            Assert.True(OTdata.chtUpdate());
            Series[] s = OTdata.cht.Cht.Series.ToArray();
            // The Adj/Ran ratios are 0.5, 0.5 and 3, so RC comes out as 0.5 × 2.05 / 3 = 0.341667
            // and 3 × 2.05 / 3 = 2.05.
            Assert.Equal(("Ran Adj RC", 2.05), (Names(s), Math.Round(OTdata.cht.Cht.ChartAreas[0].AxisY.Maximum, 6)));
            // RC: peak 2.05 V over the largest Adj/Ran ratio 3
            Assert.Equal(new[] { 10, 20, 30, 1.025, 2.05, 0.5125, 0.341667, 0.341667, 2.05 }, XY(s[0]).Concat(XY(s[2]).Skip(3)));
            // a dark first sample: no ratio, the others as before
            OTdata.lstOTpnt.Insert(0, new clsOTpnt { X = new DistUOM(0, E_UOM.mI), RanAdc = 0, AdjAdc = 0x100000 });
            // A zero Ran sample gets RC 0 in place of a ratio, and the other points keep their
            // values.
            Assert.True(OTdata.OTgainUpdate(20, 40, txt[0], txt[1], txt[2]) && OTdata.chtUpdate());
            Assert.Equal(new[] { 0, 0.341667, 0.341667, 2.05 }, XY(OTdata.cht.Cht.Series[2]).Skip(4));
        }
        finally
        {
            OTdata.lstOTpnt.Clear();
            OTdata.cht = null;
            OTdata.ranSer = OTdata.adjSer = OTdata.RCser = null;
        }
    });

    [Fact]
    public void L18_TagHelpers_ScanPanel() => Ui.Run(async () =>
    {
        var tc = new TabControl();
        foreach (string n in new[] { "Setup", "Scan", "Log" }) tc.TabPages.Add(new TabPage(n) { Name = "tab" + n });
        Func<string> pages = () => string.Join(" ", tc.TabPages.Cast<TabPage>().Select(p => p.Text));
        // X_tabStatus matches by text or by name, and false removes the page; showing it again
        // puts Scan back between Setup and Log.
        Assert.Equal((false, "Setup Log"), (tc.X_tabStatus("Scan", false), pages()));
        Assert.Equal((true, "Setup Scan Log"), (tc.X_tabStatus("tabScan", true), pages()));
        // X_tabSelected matches "log" whatever its case.
        Assert.Equal((2, true), (tc.X_findPageIndex("Log"), tc.X_tabSelected("log")));

        var btn = new Button { Text = "Scan", BackColor = Color.White };
        // The first X_InProg call returns false and turns the button yellow; a second call returns
        // true, read as a cancel.
        Assert.Equal((false, Util.Colors.Yellow), (btn.X_InProg(), btn.BackColor));
        btn.X_TextPlus("3/10");
        Assert.Equal(("Scan (3/10)", true, true), (btn.Text, btn.X_InProg(), btn.X_Canceled()));   // second press: cancel
        btn.X_Reset();
        Assert.Equal(("Scan", Color.White, false), (btn.Text, btn.BackColor, btn.X_InProg()));
        var lbl = new Label();
        var prb = new ProgressBar();
        // The bar is tied to the label, so X_updateVal writes prefix, value and suffix into it.
        prb.X_getTagPrb(lbl, "pre ", " suf");
        prb.X_updateVal(42);
        // 2.5 lies inside 0.1..10 and comes back unchanged.
        Assert.Equal(("pre 42 suf", 2.5), (lbl.Text, new TextBox { Text = "2.5" }.X_toDbl("Step?", double.NaN, 0.1, 10)));
    });

    [Fact]
    public void L18_Tab_HiddenPagesAndNames()
    {
        Ui.Run(async () =>
        {
            var tc = new TabControl();
            foreach (string n in new[] { "Setup", "Scan", "Log" }) tc.TabPages.Add(new TabPage(n));
            // Hiding Setup leaves Scan and Log.
            tc.X_tabStatus("Setup", false);
            // Unknown names return -1 or false, and each call adds the "tab name not found"
            // message.
            Assert.Equal((-1, false), (tc.X_findPageIndex("Nope"), tc.X_tabStatus("Nope", true)));
            tc.X_findPageIndex("Log");                      // index 2 of the kept pages, shown as page 1
            Assert.Equal("Log", tc.SelectedTab.Text);
        });
        Assert.Equal(new[] { "tab name not found:Nope", "tab name not found:Nope" }, Ui.Messages);
    }

    [Fact]
    public void L18_Chk_Cmb_Lbl_Trb_Rules()
    {
        Ui.Run(async () =>
        {
            var chk = new CheckBox { Text = "RTS" };
            // X_getValChanged reports a change once and then clears it; with false it reports
            // without clearing, so the next call still returns true.
            chk.X_Reset(true);
            Assert.Equal((Util.Colors.Green, true, false), (chk.BackColor, chk.X_getValChanged(), chk.X_getValChanged()));
            chk.Checked = false;
            Assert.Equal((Util.Colors.Red, "RTS", true, true), (chk.BackColor, chk.Text, chk.X_getValChanged(false), chk.X_getValChanged()));

            var cmb = new ComboBox();
            cmb.Items.AddRange(new object[] { "1", "2.5", "5", "10" });
            // X_Changed is true the first time and after each selection change, here the one made
            // by X_DblToIndex(5).
            Assert.Equal((true, false, 2, true), (cmb.X_Changed(), cmb.X_Changed(), cmb.X_DblToIndex(5), cmb.X_Changed()));
            // 4 has no exact entry; with ROUNDING.close it takes 5, 1 away, over 2.5, 1.5 away.
            Assert.Equal((-1, 2, 3), (cmb.X_DblToIndex(4), cmb.X_DblToIndex(4, Util.ROUNDING.close), cmb.X_IntToIndex(10)));
            // A value that is not found returns -1 and keeps the previous selection.
            Assert.Equal((1, -1, 1), (cmb.X_setIfFound("2.5"), cmb.X_setIfFound("7"), cmb.SelectedIndex));

            var pnl = new Panel();
            var lbl = Add<Label>(pnl, "lblTemp");
            lbl.Text = "Temp";
            // With BtnAvail set, a click shows a Reset button; pressing it brings back "Temp", the
            // text the label had when it was tagged, and the button goes away.
            lbl.X_getTagLbl().BtnAvail = true;
            lbl.Text = "99";
            lbl.X_Reset();
            Raise(lbl, "OnClick", EventArgs.Empty);         // a Reset button for 2 s
            pnl.Controls.OfType<Button>().Single(b => b.Text == "Reset").PerformClick();
            Assert.True(await Ui.Until(() => !pnl.Controls.OfType<Button>().Any(), 5000));
            // X_getLblBtnClicked returns true once.
            Assert.Equal(("Temp", true, false), (lbl.Text, lbl.X_getLblBtnClicked(), lbl.X_getLblBtnClicked()));

            var trb = new TrackBar { Maximum = 20, Value = 5 };
            var num = new NumericUpDown();
            // The NumericUpDown takes the track bar's maximum and value, and the two stay linked
            // both ways; 12.7 sets the track bar to 12.
            trb.X_getTagTrb(num);
            Assert.Equal((20m, 5m), (num.Maximum, num.Value));
            trb.Value = 8;
            decimal n8 = num.Value;
            num.Value = 12.7m;
            Assert.Equal((8m, 12), (n8, trb.Value));
            // With no NumericUpDown the "trackbar init without textbox" message is expected.
            new TrackBar().X_getTagTrb();

            var range = Add<ComboBox>(pnl, "cmbRange");
            // Repeated X_enabled calls leave no TextBox in the panel.
            range.X_enabled(false);
            range.X_enabled(false);
            range.X_enabled(true);
            Assert.Empty(pnl.Controls.OfType<TextBox>());
        });
        Assert.Equal(new[] { "error: trackbar init without textbox" }, Ui.Messages);
    }

    [Fact]
    public void L18_Txt_ParseWarnLimitsUnitsAndDisplayLoop()
    {
        Ui.Run(async () =>
        {
            var form = new Form();
            TextBox t = Add<TextBox>(form, "a"), b = Add<TextBox>(form, "b");
            form.Show();
            t.Text = "abc";
            // With no message text and a default, the default 0 comes back and no message is
            // added.
            Assert.Equal((double.NaN, 0.0), (t.X_toDbl("bad step"), t.X_toDbl(def: 0)));
            t.Text = "150";
            // 150 clamps to 100 with a message in both forms; the out overload with an empty
            // message returns false without one.
            Assert.Equal((100.0, 100, false), (t.X_toDbl("step too big", 0, 0, 100), t.X_toInt("count too big", 0, 0, 100), t.X_toInt(out int v, "", 0, 0, 100)));
            t.Text = "3";
            // reflect writes the parsed value back to the box with one decimal.
            Assert.Equal((3.0, "3.0"), (t.X_toDbl(reflect: true), t.Text));
            var cmb = new ComboBox();
            clsUOM.cmbLoad(cmb, E_UOM.mI);
            // A unit in the text wins, a bare number takes the combo's mI, an unknown unit gives 0
            // mm, and blank text gives the default.
            var u = new[] { "12.5 mm", "3", "12 yd", " " }.Select(s => { t.Text = s; return t.X_to_dUOM("bad gap", cmb); });
            Assert.Equal(new[] { new DistUOM(12.5, E_UOM.mm), new DistUOM(3, E_UOM.mI), new DistUOM(0, E_UOM.mm), default }, u);

            t.Focus();
            // b must not have focus so that the display loops below rewrite it.
            Assert.True(await Ui.Until(() => t.Focused && !b.Focused));
            var c = new clsConfig();
            b.Text = "-3";
            // An unfocused box is parsed, clamped (-3 → 0) and rewritten; unparsable text is
            // replaced by the current write value, 4.
            Assert.Equal((true, 0, "0"), (b.X_DisplayLoop_toInt(c.gain), c.gain.ValW, b.Text));
            c.Dpeak.ValW = 4;
            b.Text = "x";
            Assert.Equal((true, 4.0, "4"), (b.X_DisplayLoop_toDbl(c.Dpeak), c.Dpeak.ValW, b.Text));
            t.Text = "55";                                  // focused: left as typed
            Assert.Equal((false, 4.0, "55"), (t.X_DisplayLoop_toDbl(c.Dpeak), c.Dpeak.ValW, t.Text));
            form.Close();
        });
        Assert.Equal(new[] { "bad step", "step too big", "count too big", "bad gap" }, Ui.Messages);
    }

    [Fact]
    public async Task L18_Util_QueuesTimeoutsAndArrays()
    {
        var ch = Channel.CreateUnbounded<int>();
        // On an empty channel both calls return (false, 0) after 50 ms.
        Assert.Equal(((false, 0), (false, 0)), (await ch.Reader.X_TryRead(50), await ch.Reader.X_TryPeek(50)));
        ch.Writer.TryWrite(7);
        // X_TryPeek leaves the item and X_TryRead takes it, so the plain TryPeek then finds
        // nothing.
        Assert.Equal(((true, 7), (true, 7), false), (await ch.Reader.X_TryPeek(50), await ch.Reader.X_TryRead(50), ch.Reader.TryPeek(out _)));
        var q = new ConcurrentQueue<string>();
        var pq = new ConcurrentQueue<Packet>();
        // On timeout the string queue gives "" and the packet queue a packet whose Str is "".
        Assert.Equal(("", ""), (await q.X_dqTimed(30), (await pq.X_dqTimed(30)).Str));
        q.Enqueue("a");
        pq.Enqueue(new Packet("c"));
        Assert.Equal(("a", "c"), (await q.X_dqTimed(30), (await pq.X_dqTimed(30)).Str));
        int[] arr = { 0, 1, 2, 3, 4, 5 };
        // X_SubArray(1) runs from index 1 to the end; X_SubArrayL(2, 3) takes three items from
        // index 2.
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 2, 3, 4 }, arr.X_SubArray(1).Concat(arr.X_SubArrayL(2, 3)));
        // Index 9 is past the end, so the fallback 9 comes back, while index 5 reads arr[5]; on an
        // empty list X_SafeGet returns its default "-".
        Assert.Equal((9, 5, "x", "-"), (arr.X_Index(9, 9), arr.X_Index(5, 9), new List<string> { "x" }.X_SafeGet(0), new List<string>().X_SafeGet(0, "-")));
        // Hex digits of either case convert; 'g' is not hex and gives 0.
        Assert.Equal(new[] { 10, 15, 9, 0 }, new[] { 'a', 'F', '9', 'g' }.Select(c => ((byte)c).X_HexToInt()));
    }
}
