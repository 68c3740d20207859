/*
 * Wraps the first chart area of a WinForms Chart to add mouse-wheel zoom around the cursor, a live
 * cursor-coordinate label and a right-click menu that copies the cursor X value into assigned text
 * boxes. Static template methods build Series with shared styling, and the Display methods fill
 * the chart from a calibration table, confirm errors or the history queue of a clsDMS, each
 * clearing the old series before setting axis ranges. MouseMove stores the cursor position in
 * MouseX and MouseY; the wheel zoom uses that as its focus and the menu handlers copy it out, so
 * both read whatever the last move over the chart left there. All drawing goes through
 * ChartAreas[0] of Cht, which the constructor sets and configures.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace SelleLin
{
    public class clsChart
    {
        /// <summary>
        /// Takes over the given chart: drops its series, pins the X minimum to 0, makes both axes
        /// zoomable with small-step scrollbars, hooks the wheel and move handlers, adds the
        /// position label and builds the context menu chosen by Econtext. The chart must already
        /// have at least one chart area and one legend, because index 0 of each is used directly.
        /// </summary>
        public clsChart(Chart cht, E_ContextMenu Econtext= E_ContextMenu.none)
        {
            this.Cht = cht;

            cht.Series.Clear();
            cht.ChartAreas[0].AxisX.Minimum = 0;

            cht.MouseWheel += chart_MouseWheel;
            cht.MouseMove += chart_MouseMove;

            cht.ChartAreas[0].CursorX.AutoScroll = true;
            cht.ChartAreas[0].AxisX.ScaleView.Zoomable = true;
            cht.ChartAreas[0].AxisX.ScrollBar.ButtonStyle = ScrollBarButtonStyles.SmallScroll;
            cht.ChartAreas[0].AxisX.ScaleView.MinSize =0;
            cht.ChartAreas[0].AxisX.IsMarginVisible = false;
            cht.ChartAreas[0].CursorY.AutoScroll = true;
            cht.ChartAreas[0].AxisY.ScaleView.Zoomable = true;
            cht.ChartAreas[0].AxisY.ScrollBar.ButtonStyle = ScrollBarButtonStyles.SmallScroll;
            cht.ChartAreas[0].AxisY.ScaleView.MinSize = 0;
            cht.ChartAreas[0].AxisY.IsMarginVisible = false;

            cht.ContextMenuStrip = null;
            cht.Legends[0].Enabled = false;

            // The field initializer sets lblPos to null, so each new instance creates its own
            // label here.
            if (lblPos ==null) { this.lblPos = new Label(); }

            // With no parent yet the label is never placed in any container, although mouse moves
            // still update its text.
            cht.Parent?.Controls.Add(lblPos);
            lblPos.Text = "X:88,888.888 Y:88,888.888";
            lblPos.AutoSize = true;
            lblPos.Enabled = true;
            // Places the label's right edge on the chart's right edge using the label's width, and
            // the Top|Right anchor keeps it in that corner when the form resizes.
            lblPos.Location = new Point(cht.Location.X + cht.Size.Width-lblPos.Width, cht.Location.Y );
            lblPos.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            lblPos.BringToFront();



            // Both choices replace the null menu set above: none gives a single zoom-100% item,
            // while calScan adds twelve items, each writing the current MouseX into one of the
            // public text box properties, plus the same zoom item.
            switch (Econtext)
            {
                case E_ContextMenu.none:
                    ContextMenuStrip cms = new ContextMenuStrip();

                    cms.Items.Add("zoom 100%", null, Zoom100_Click);
                    cht.ContextMenuStrip = cms;
                    break;

                case E_ContextMenu.calScan:

                    ContextMenuStrip cmsCalScan = new ContextMenuStrip();
                    cmsCalScan.Items.Add("Near Start", null, NearLinStart_Click);
                    cmsCalScan.Items.Add("Near End", null, NearLinEnd_Click);
                    cmsCalScan.Items.Add("Far Start", null, FarLinStart_Click);
                    cmsCalScan.Items.Add("Far End", null, FarLinEnd_Click);
                    cmsCalScan.Items.Add(new ToolStripSeparator());

                    ToolStripMenuItem tsmReg = new ToolStripMenuItem("Reg Range");
                    tsmReg.DropDownItems.Add("Near Reg Range Start", null, NearRegStart_Click);
                    tsmReg.DropDownItems.Add("Near Reg Range End", null, NearRegEnd_Click);
                    tsmReg.DropDownItems.Add("Far Reg Range Start", null, FarRegStart_Click);
                    tsmReg.DropDownItems.Add("Far Reg Range End", null, FarRegEnd_Click);
                    cmsCalScan.Items.Add(tsmReg);

                    ToolStripMenuItem tsmPoly = new ToolStripMenuItem("Poly Range");
                    tsmPoly.DropDownItems.Add("Near Poly Range Start", null, NearPolyStart_Click);
                    tsmPoly.DropDownItems.Add("Near Poly Range End", null, NearPolyEnd_Click);
                    tsmPoly.DropDownItems.Add("Far Poly Range Start", null, FarPolyStart_Click);
                    tsmPoly.DropDownItems.Add("Far Poly Range End", null, FarPolyEnd_Click);
                    cmsCalScan.Items.Add(tsmPoly);

                    cmsCalScan.Items.Add(new ToolStripSeparator());
                    cmsCalScan.Items.Add("zoom 100%", null, Zoom100_Click);

                    cht.ContextMenuStrip = cmsCalScan;
                    break;
            }


            // A cursor interval of 0.001 moves the cursor in thousandths of an axis unit, matching
            // the three decimals the position label shows.
            cht.ChartAreas[0].CursorX.Interval = .001;
            cht.ChartAreas[0].AxisX.LabelStyle.Format = "G5";

            cht.ChartAreas[0].CursorY.Interval = .001;
            cht.ChartAreas[0].AxisY.LabelStyle.Format = "G5";

        }

        /// <summary>
        /// Line series with circle markers and double X and Y values. It differs from TemplateCal
        /// only in that it names no data-bound members and stays visible in the legend, so its
        /// points must be added by hand.
        /// </summary>
        public static Series TemplateCalScan(string name, Color color, ChartDashStyle style = ChartDashStyle.Solid)
        {
            return new Series
            {
                Name = name,
                BorderColor = color,
                BorderWidth = 2,
                ChartArea = "ChartArea1",
                ChartType = SeriesChartType.Line,
                BorderDashStyle = style,
                Color = color,
                Legend = "Legend1",
                MarkerColor = color,
                MarkerStyle = MarkerStyle.Circle,
                MarkerSize = 4,
                XValueType = ChartValueType.Double,
                YValueType = ChartValueType.Double
            };
        }
        /// <summary>
        /// Names Distance and Signal as the member columns, so DataBind pulls points from the
        /// chart's DataSource; DisplayCal then sets YValueMembers again for each series it builds.
        /// </summary>
        public static Series TemplateCal(string name, Color color, ChartDashStyle style = ChartDashStyle.Solid)
        {
            return new Series
            {
                Name = name,
                BorderColor = color,
                BorderWidth = 2,
                ChartArea = "ChartArea1",
                ChartType = SeriesChartType.Line,
                BorderDashStyle = style,
                Color = color,
                Legend = "Legend1",
                MarkerColor = color,
                MarkerStyle = MarkerStyle.Circle,
                MarkerSize = 4,
                XValueType = ChartValueType.Double,
                YValueType = ChartValueType.Double,
                XValueMember = "Distance",
                YValueMembers = "Signal",
                IsVisibleInLegend = false,
            };
        }

        /// <summary>
        /// Markerless line series with a fixed solid dash style, used for the history traces, where
        /// each sample is one point.
        /// </summary>
        public static Series TemplateScope(string name, Color color )
        {
            return new Series
            {
                Name = name,
                BorderColor = color,
                BorderWidth = 2,
                ChartArea = "ChartArea1",
                ChartType = SeriesChartType.Line,
                BorderDashStyle = ChartDashStyle.Solid,//must have something  as a default or generates exception
                Color = color,
                Legend = "Legend1",
                MarkerColor = color,
                MarkerStyle = MarkerStyle.None,
                MarkerSize = 2,
                XValueType = ChartValueType.Double,
                YValueType = ChartValueType.Double
            };
        }


        /// <summary>
        /// Point chart rather than line, so only the circle markers are drawn and no line joins
        /// them.
        /// </summary>
        public static Series TemplatePolar(string name, Color color, ChartDashStyle style = ChartDashStyle.Solid)
        {
            return new Series
            {
                Name = name,
                BorderColor = color,
                BorderWidth = 2,
                ChartArea = "ChartArea1",
                ChartType = SeriesChartType.Point,
                BorderDashStyle = style,
                Color = color,
                Legend = "Legend1",
                MarkerColor = color,
                MarkerStyle = MarkerStyle.Circle,
                MarkerSize = 4,
                XValueType = ChartValueType.Double,
                YValueType = ChartValueType.Double
            };
        }



        public Chart Cht { get; set; }

        /// <summary>
        /// Blocks re-entry into ChartSpanZoom while a zoom is being applied; the method sets it on
        /// entry and clears it at the end.
        /// </summary>
        private bool spanZoomInProg = false;

        /// <summary>
        /// Cursor position in axis units from the last MouseMove; it stays 0 until the mouse has
        /// moved over the chart.
        /// </summary>
        private double MouseX { get; set; }
        private double MouseY { get; set; }


        /// <summary>
        /// Targets for the calScan menu items; any left null makes its menu item do nothing.
        /// </summary>
        public TextBox NearLinStart { get; set; }
        public TextBox NearLinEnd { get; set; }

        public TextBox FarLinStart { get; set; }
        public TextBox FarLinEnd { get; set; }

        public TextBox  NearRegStart { get; set; }

        public TextBox NearRegEnd { get; set; }

        public TextBox FarRegStart { get; set; }
        public TextBox FarRegEnd { get; set; }

        public TextBox NearPolyStart { get; set; }
        public TextBox NearPolyEnd { get; set; }

        public TextBox FarPolyStart { get; set; }
        public TextBox FarPolyEnd { get; set; }


        //context menu
        public enum E_ContextMenu
        {
            /// <summary>
            /// none still gets a menu, holding only the zoom-100% item.
            /// </summary>
            none,
            calScan
        }

        /// <summary>
        /// One standard wheel notch reports a Delta of 120, so each notch gives 1; a partial delta
        /// under 120 truncates to 0 and changes nothing. Rolling away from the user gives a
        /// positive value and zooms in.
        /// </summary>
        private void chart_MouseWheel(object? sender, MouseEventArgs? e)
        {
            
            if (e == null){ return;}

            int Ddelta = e.Delta/120;

            // The comparisons are exact, so Shift alone locks X and Control alone locks Y, while
            // Shift+Control locks neither.
            bool lockX = Control.ModifierKeys == Keys.Shift;
            bool lockY = Control.ModifierKeys == Keys.Control;

            ChartSpanZoom( Ddelta,  MouseX,  MouseY,  lockX,  lockY);
        }

        /// <summary>
        /// Reads the visible window, narrows or widens it by 10% per step and splits the change
        /// between the two sides in proportion to where the focus sits. For x 0..100, focus 25 and
        /// Zdelta 1: span 0.1, focus fraction 0.25, xMin rises by 2.5 and xMax falls by 7.5, giving
        /// 2.5..92.5, where 25 still sits at 25% of the width. A negative Zdelta widens the window,
        /// and the result is then clamped to the axis limits.
        /// </summary>
        private void ChartSpanZoom(int Zdelta, double focusX, double focusY, bool lockX, bool lockY)
        {
            if (spanZoomInProg) return;
            spanZoomInProg = true;

            double xMin, xMax, yMin, yMax;
            // A zoomed axis reports its window as Position plus Size; an unzoomed one shows the
            // whole axis from Minimum to Maximum.
            if (Cht.ChartAreas[0].AxisX.ScaleView.IsZoomed)
            {
                xMin = Cht.ChartAreas[0].AxisX.ScaleView.Position;
                xMax = Cht.ChartAreas[0].AxisX.ScaleView.Size + xMin;
            }
            else
            {
                xMin = Cht.ChartAreas[0].AxisX.Minimum;
                xMax = Cht.ChartAreas[0].AxisX.Maximum;
            }
            if (Cht.ChartAreas[0].AxisY.ScaleView.IsZoomed)
            {
                yMin = Cht.ChartAreas[0].AxisY.ScaleView.Position;
                yMax = Cht.ChartAreas[0].AxisY.ScaleView.Size + yMin;
            }
            else
            {
                yMin = Cht.ChartAreas[0].AxisY.Minimum;
                yMax = Cht.ChartAreas[0].AxisY.Maximum;
            }

            double xRange = xMax - xMin;
            double yRange = yMax - yMin;
            // The focus becomes a fraction of the visible width; a stored mouse position outside
            // the window gives a fraction outside 0..1 and falls back to the centre.
            double focusXProp = (focusX - xMin) / xRange;
            double focusYProp = (focusY - yMin) / yRange;
            if (focusXProp > 1 || focusXProp < 0)
                focusXProp = 0.5; // default to center
            if (focusYProp > 1 || focusYProp < 0)
                focusYProp = 0.5; // default to center
            // Clamping to ±100 keeps span within -10..10.
            if (Zdelta > 100)
                Zdelta = 100;
            if (Zdelta < -100)
                Zdelta = -100;

            double span = 0.1 * Zdelta; // 1 equates to 10% zoom
            // A locked axis gets a zero range, so both of its offsets are 0 and its window stays
            // as it was, apart from the clamping below.
            if (lockX) xRange = 0;
            if (lockY) yRange = 0;

            xMin += Math.Round(xRange * span * focusXProp, 3); // round 3 places to get rid of artifacts, especially when integer multiples of 0.1
            xMax -= Math.Round(xRange * span * (1 - focusXProp), 3); // round 3 places to get rid of artifacts, especially when integer multiples of 0.1

            yMin += Math.Round(yRange * span * focusYProp, 3);
            yMax -= Math.Round(yRange * span * (1 - focusYProp), 3);

            // don't allow zoom to extend past current min/max
            ChartArea CA = Cht.ChartAreas[0];
            // Keeps the view inside the axis limits, so zooming out stops at the full range
            // instead of going past it.
            if (xMin < CA.AxisX.Minimum)
                xMin = CA.AxisX.Minimum;
            if (xMax > CA.AxisX.Maximum)
                xMax = CA.AxisX.Maximum;
            if (yMin < CA.AxisY.Minimum)
                yMin = CA.AxisY.Minimum;
            if (yMax > CA.AxisY.Maximum)
                yMax = CA.AxisY.Maximum;

            Cht.ChartAreas[0].AxisX.ScaleView.Zoom(xMin, xMax);
            Cht.ChartAreas[0].AxisY.ScaleView.Zoom(yMin, yMax);

            // Scrollbar arrow steps become 1% of the new window, so they shrink as the view zooms
            // in.
            Cht.ChartAreas[0].AxisX.ScaleView.SmallScrollSize = (xMax - xMin)/100;
            Cht.ChartAreas[0].AxisY.ScaleView.SmallScrollSize = (yMax - yMin)/100;

            spanZoomInProg = false;

        }


        /// <summary>
        /// Removes the series one at a time, drops any bound data and resets X and Y to 0..1; the
        /// nulls leave the Y2 limits as they were.
        /// </summary>
        public void ClearChart()
        {
            while (Cht?.Series.Count > 0) { Cht?.Series?.RemoveAt(0); }
            if (Cht != null) Cht.DataSource = null;
            AxisRange(0, 1, 0,1, null, null);

        }

        /// <summary>
        /// Sets only the X limits, with the maximum left alone when not given; unlike AxisRange it
        /// does not invalidate the chart.
        /// </summary>
        public void AxisRangeX(double xmin, double? xmax = null)
        {
            
            Cht.ChartAreas[0].AxisX.Minimum = xmin;

            if (xmax.HasValue)
            {
                Cht.ChartAreas[0].AxisX.Maximum = xmax.Value;
            }

        }


        /// <summary>
        /// Only the intervals given are applied; the others keep their current values.
        /// </summary>
        public void AxisInterval(double? xInterval, double? yInterval = null, double? y2Interval = null)
        {
            if (xInterval.HasValue) { Cht.ChartAreas[0].AxisX.Interval = xInterval.Value; }
            if (yInterval.HasValue) { Cht.ChartAreas[0].AxisY.Interval = yInterval.Value; }
            if (y2Interval.HasValue) { Cht.ChartAreas[0].AxisY2.Interval = y2Interval.Value; }
        }

        /// <summary>
        /// A null argument leaves that limit untouched, while double.NaN sets it back to automatic
        /// scaling, which the Display methods use for upper limits. Invalidate makes the new limits
        /// show at once.
        /// </summary>
        public void AxisRange(double? xmin = null, double? xmax = null, double? ymin = null, double? ymax = null,
            double? y2min = null, double? y2max = null)
        {
            if (xmin.HasValue) {  Cht.ChartAreas[0].AxisX.Minimum = xmin.Value;}
            if (xmax.HasValue) { Cht.ChartAreas[0].AxisX.Maximum = xmax.Value; }
            
            if (ymin.HasValue) {   Cht.ChartAreas[0].AxisY.Minimum = ymin.Value;}
            if (ymax.HasValue) {   Cht.ChartAreas[0].AxisY.Maximum = ymax.Value;}

            if (y2min.HasValue) { Cht.ChartAreas[0].AxisY2.Minimum = y2min.Value; }
            if (y2max.HasValue) { Cht.ChartAreas[0].AxisY2.Maximum = y2max.Value; }

            Cht.Invalidate();
        }


        /// <summary>
        /// Dates are stored on the X axis as OLE Automation date doubles, the form the chart uses
        /// for date values.
        /// </summary>
        public void AxisRange(DateTime? xmin = null, DateTime? xmax = null, double? ymin = null, double? ymax = null,
            double? y2min = null, double? y2max = null)
        {
            if (xmin.HasValue)
            {
                Cht.ChartAreas[0].AxisX.Minimum = xmin.Value.ToOADate();
            }

            if (xmax.HasValue)
            {
                Cht.ChartAreas[0].AxisX.Maximum = xmax.Value.ToOADate();
            }

            if (ymin.HasValue)
            {
                Cht.ChartAreas[0].AxisY.Minimum = ymin.Value;
            }

            if (ymax.HasValue)
            {
                Cht.ChartAreas[0].AxisY.Maximum = ymax.Value;
            }

            if (y2min.HasValue)
            {
                Cht.ChartAreas[0].AxisY2.Minimum = y2min.Value;
            }

            if (y2max.HasValue)
            {
                Cht.ChartAreas[0].AxisY2.Maximum = y2max.Value;
            }

            Cht.Invalidate();
        }

        /// <summary>
        /// With nothing selected it passes slot 0, which the next overload turns into the
        /// configured table. Otherwise the configured slot is the fallback and the selected item's
        /// Slot wins, so the combo items must be clsCalTable objects.
        /// </summary>
        public void DisplayCal(clsDMS dms, ComboBox cmb, clsUOM.E_UOM? uom = null) 
        {
            if (cmb.SelectedIndex < 0){ DisplayCal(dms, 0, uom); return; }
            
            int slot = dms.C.calTable.Val;
            if (cmb.SelectedItem != null) { slot = ((clsCalTable)cmb.SelectedItem).Slot; }

            DisplayCal(dms, slot,  uom);

            return;
        }


        /// <summary>
        /// A null dms clears the chart. Slot 0 means the table named in dms.C.calTable, and the
        /// unit defaults to dms.C.uom.
        /// </summary>
        public void DisplayCal(clsDMS? dms, int slot = 0, clsUOM.E_UOM? uom = null)
        {
            if (dms == null)
            {
                ClearChart();
                return;
            }

            if (slot == 0) slot = dms.C.calTable.Val;
            
            // A slot missing from CalTables leaves c null, which sends the call below into the
            // clearing path.
            if (!dms.CalTables.TryGetValue(slot, out clsCalTable? c)) { c = null; }

            if (!uom.HasValue) uom = dms.C.uom.Val;

            DisplayCal(c, uom.Value);

            return;
        }

        /// <summary>
        /// Binds the table's DataTable to the chart and draws Signal on the primary Y axis and SNR
        /// on the secondary one. The optional controls are then filled from the table's gain, RC
        /// gain, slot, description and channel, and any that are null are skipped.
        /// </summary>
        public void DisplayCal(clsCalTable calTbl, clsUOM.E_UOM uom,  Control txtGain = null, Control txtRCgain = null, Control txtSlot = null,
            Control txtDescr = null, Control txtCh = null) 
        {
            // With no table or points this path only clears the chart.
            if (calTbl == null || calTbl.Pnts == null)
            {
                Cht.DataSource = null;
                Cht.Series.Clear();

                return;
            }


            // toDT runs before Dt is bound below; DataBind later reads its Distance, Signal and
            // SNR columns by the names set in the series members.
            calTbl.toDT(uom);

            Cht.Series.Clear();
            Cht.DataSource = calTbl.Dt;

            Series s = TemplateCal("Signal", Util.Colors.Red );
            s.YValueMembers = "Signal";

            Series sn = TemplateCal("SNR", Util.Colors.Green  );
            sn.YValueMembers = "SNR";


            Cht.Series.Add(s);
            Cht.Series.Add(sn);


            Cht.ChartAreas[0].AxisY.Title = "Signal";
            Cht.ChartAreas[0].AxisY.TitleForeColor = Util.Colors.Red;

            Cht.ChartAreas[0].AxisY2.Enabled = AxisEnabled.True;
            Cht.ChartAreas[0].AxisY2.Title = "SNR";
            Cht.ChartAreas[0].AxisY2.TitleForeColor = Util.Colors.Green;

            Cht.ChartAreas[0].AxisY2.MajorGrid.Enabled = false;
            // SNR goes on Y2, so its fixed 0..255 scale stays apart from the automatic Signal
            // scale.
            sn.YAxisType = AxisType.Secondary;

            // X and Y start at 0 with automatic upper limits (NaN), and Y2 is fixed at 0..255.
            AxisRange(0, double.NaN, 0, double.NaN,  0, 255 );

            // The series are added before binding so that DataBind fills both from the data
            // source.
            Cht.DataBind();

            if (txtGain != null) txtGain.Text = calTbl.Gain.ToString();
            if (txtRCgain != null) txtRCgain.Text = calTbl.RCgain.ToString();
            if (txtSlot != null) txtSlot.Text = calTbl.Slot.ToString();
            if (txtDescr != null) txtDescr.Text = calTbl.Descr;
            if (txtCh != null)  txtCh.Text = calTbl.Channel.ToString();

            return;
        }



        /// <summary>
        /// Plots each confirm error against its distance together with two markerless dashed lines
        /// at plus and minus the tolerance, with Y fixed at twice that. For a tolerance of 0.5 the
        /// lines sit at ±0.5 and Y spans -1..1. The loop counts lstConfirmErr and indexes lstDist
        /// with the same i, so lstDist needs at least as many entries.
        /// </summary>
        public void DisplayConfirm(clsDMS dms, clsUOM.DistUOM minMax, clsUOM.E_UOM uom )
        {
            // The bound data is dropped because these series are filled point by point rather than
            // from a table.
            Cht.DataSource = null;

            Series s = TemplateCal("Confirm", Util.Colors.Red);
            Series smin = TemplateCal("Min", Util.Colors.Red, ChartDashStyle.Dash);
            Series smax = TemplateCal("Max", Util.Colors.Red, ChartDashStyle.Dash);

            smax.MarkerSize = 0;
            smin.MarkerSize = 0;

            double dist = 0.0;
            for (int i = 0; i < dms.CalNew.lstConfirmErr.Count; i++)
            {
                dist = dms.CalNew.lstDist[i].ToDbl(uom);

                s.Points.AddXY(dist, dms.CalNew.lstConfirmErr[i].ToDbl(uom));
                smin.Points.AddXY(dist, minMax.ToDbl(uom) * -1);
                smax.Points.AddXY(dist, minMax.ToDbl(uom));
            }

            Cht.Series.Clear();
            Cht.Series.Add(s);
            Cht.Series.Add(smax);
            Cht.Series.Add(smin);

            Cht.ChartAreas[0].AxisY.Title = "Confirm";

            AxisRange(0, double.NaN, minMax.ToDbl(uom) *-2, minMax.ToDbl(uom) *2  );

            Cht.DataBind();
        }


        public enum E_Display
        {
            Signal, DistN, DistF, Temp, SNR, SNRp
        }


        /// <summary>
        /// Builds one series for the chosen quantity from the history queue, with the X value being
        /// the sample's position 0, 1, 2… in the queue's enumeration order. X starts at 0 and both
        /// Y limits become automatic.
        /// </summary>
        public void DisplayHistory(clsDMS dms,  E_Display eDis)
        {
            double Miny = double.MaxValue;
            double Maxy = double.MinValue;


            Series s=null;
            int i = 0;

            // Only the two distances are converted to this unit; signal, temperature and both SNR
            // values are plotted as stored.
            clsUOM.E_UOM uom = dms.C.uom.Val;

            switch (eDis)
            {
                case E_Display.Signal:
                    s = TemplateScope("signal", Util.Colors.Black);

                    foreach (clsT t in dms.qThistory)
                    {
                        if (t.signal > Maxy) Maxy = t.signal;
                        if ( t.signal< Miny ) Miny = t.signal;

                        s.Points.AddXY(i++, t.signal );
                    }
                    break;

                case E_Display.DistN:
                    s = TemplateScope("DistN", Util.Colors.Black);
                    foreach (clsT t in dms.qThistory)
                    {
                        if (t.distnC.ToDbl(uom) > Maxy) Maxy = t.distnC.ToDbl(uom);
                        if (t.distnC.ToDbl(uom) < Miny) Miny = t.distnC.ToDbl(uom);
                        s.Points.AddXY(i++, t.distnC.ToDbl(uom));
                    }
                    break;

                case E_Display.DistF:
                    s = TemplateScope("DistF", Util.Colors.Black);
                    foreach (clsT t in dms.qThistory)
                    {
                        if (t.distfC.ToDbl(uom) > Maxy) Maxy = t.distfC.ToDbl(uom);
                        if (t.distfC.ToDbl(uom) < Miny) Miny = t.distfC.ToDbl(uom);

                        s.Points.AddXY(i++, t.distfC.ToDbl(uom));
                    }
                    break;



                case E_Display.Temp:
                    s = TemplateScope("Temp", Util.Colors.Black);

                    foreach (clsT t in dms.qThistory)
                    {
                        if (t.temp > Maxy) Maxy = t.temp;
                        if (t.temp < Miny) Miny = t.temp;

                        s.Points.AddXY(i++, t.temp);
                    }
                    break;

                case E_Display.SNR:

                    s = TemplateScope("SNR", Util.Colors.Black);

                    foreach (clsT t in dms.qThistory)
                    {
                        if (t.snr > Maxy) Maxy = t.snr;
                        if (t.snr < Miny) Miny = t.snr;

                        s.Points.AddXY(i++, t.snr);
                    }
                    break;

                case E_Display.SNRp:

                    s = TemplateScope("SNR%", Util.Colors.Black);

                    foreach (clsT t in dms.qThistory)
                    {
                        if (t.snr100 > Maxy) Maxy = t.snr100;
                        if (t.snr100 < Miny) Miny = t.snr100;

                        s.Points.AddXY(i++, t.snr100);
                    }
                    break;
            }

            Cht.Series.Clear();
            // AddSeries skips a series with no points, so an empty history leaves the chart blank.
            if (s != null) { AddSeries(s); }

            AxisRange(0, double.NaN, double.NaN, double.NaN);

            return;
        }


        /// <summary>
        /// Adds a series only if it is not null, has at least one point and has a non-empty name.
        /// IsXValueIndexed is turned off before those checks, so X values are plotted as given
        /// rather than by point position.
        /// </summary>
        public void AddSeries(Series ser)
        {
            if (ser == null) return;
            ser.IsXValueIndexed = false;
            if (ser.Points.Count() < 1) return;
            if (ser.Name == "") return;

            Cht.Series.Add(ser);
        }

        /// <summary>
        /// A null array is ignored, and each element passes through the same filters as a single
        /// series.
        /// </summary>
        public void AddSeries(Series[] serA)
        {
            if (serA == null ) return;
            foreach (Series ser in serA)
            {
                AddSeries(ser);
            }
        }
        /// <summary>
        /// Scans every series and keeps the last one with a matching name; it returns false when
        /// none matches.
        /// </summary>
        public bool DelSeries(string SerName)
        {
            // Find the series by comparing the text values  
            Series theSeries = null;
            foreach (Series s in Cht.Series)
            {
                if (s.Name == SerName) theSeries = s;
            }

            if (theSeries == null) return false;
            Cht.Series.Remove(theSeries);
            return true;

        }


        /// <summary>
        /// Each ZoomReset call undoes one saved zoom level, so looping until IsZoomed turns false
        /// clears every stacked zoom on both axes.
        /// </summary>
        public void ZoomFull()
        {
            while (Cht.ChartAreas[0].AxisX.ScaleView.IsZoomed)
            {
                Cht.ChartAreas[0].AxisX.ScaleView.ZoomReset();
            }
            while (Cht.ChartAreas[0].AxisY.ScaleView.IsZoomed)
            {
                Cht.ChartAreas[0].AxisY.ScaleView.ZoomReset();
            }
        }
        /// <summary>
        /// Applies the window exactly as given, without the clamping to axis limits that
        /// ChartSpanZoom does.
        /// </summary>
        public void Zoom(double Xmin, double Xmax, double Ymin, double Ymax)
        {
           Cht.ChartAreas[0].AxisX.ScaleView.Zoom(Xmin, Xmax);
            Cht.ChartAreas[0].AxisY.ScaleView.Zoom(Ymin, Ymax);

        }




        /// <summary>
        /// Enlarges one point's marker to 10 or returns it to 4, the template size. It returns
        /// false for an unknown series or an index outside 0..Count-1; with 5 points, index 5 is
        /// rejected.
        /// </summary>
        public bool CirclePnt(string SerName, int Index, bool CircleOn)
        {
            // Find the series by comparing the text values  
            Series theSeries = null;
            foreach (Series s in Cht.Series)
            {
                if (s.Name == SerName) theSeries = s;
            }

            if (theSeries == null) return false;

            if (Index < 0 || Index > Cht.Series[SerName].Points.Count() - 1) return false;

            if (CircleOn)
            {
                Cht.Series[SerName].Points[Index].MarkerSize = 10;

            }
            else
            {
                Cht.Series[SerName].Points[Index].MarkerSize = 4;

            }
            return true;

        }


        /// <summary>
        /// Starts each extreme at its opposite limit so any real value replaces it; with no series
        /// it comes back unchanged, leaving Xmin greater than Xmax.
        /// </summary>
        public class MinMaxPtsRtn
        {
            public double Xmax = double.MinValue;
            public double Xmin = double.MaxValue;
            public double Ymax = double.MinValue;
            public double Ymin = double.MaxValue;
        }

        /// <summary>
        /// Takes the extremes over all series, using the first Y value of each point. A series with
        /// no points makes the LINQ Max call throw.
        /// </summary>
        public MinMaxPtsRtn MinMaxPts()
        {
            MinMaxPtsRtn r = new MinMaxPtsRtn();
            double xmax, ymax, xmin, ymin;

            foreach (Series s in Cht.Series)
            {
                xmax = s.Points.Max(o => o.XValue);
                ymax = s.Points.Max(o => o.YValues[0]);

                if (xmax > r.Xmax) r.Xmax = xmax;
                if (ymax > r.Ymax) r.Ymax = ymax;


                xmin = s.Points.Min(o => o.XValue);
                ymin = s.Points.Min(o => o.YValues[0]);

                if (xmin <  r.Xmin) r.Xmin = xmin;
                if (ymin < r.Ymin) r.Ymin = ymin;

            }

            return r;
        }

        private Label lblPos=null;
        private bool mouseMoveInProg = false;

        /// <summary>
        /// Moves both cursors to the mouse pixel, reads their axis positions into MouseX and MouseY
        /// and shows them in the label. Positions the chart cannot take throw and are ignored, so
        /// the last good position is kept. The flag blocks re-entry while this runs.
        /// </summary>
        private void chart_MouseMove(object? sender,   MouseEventArgs? e)
        {
            if (sender == null || e == null) return;

            if (mouseMoveInProg) return;
            mouseMoveInProg = true;

            // Transparent lines keep the cursors hidden while they still track the position that
            // gets read below.
            Cht.ChartAreas[0].CursorX.LineColor = Color.Transparent;
            Cht.ChartAreas[0].CursorY.LineColor = Color.Transparent;


            try
            {
                Cht.ChartAreas[0].CursorX.SetCursorPixelPosition(new Point(e.X, e.Y), true);
                Cht.ChartAreas[0].CursorY.SetCursorPixelPosition(new Point(e.X, e.Y), true);
            }
            catch (Exception) { }

            MouseX = Cht.ChartAreas[0].CursorX.Position;
            MouseY = Cht.ChartAreas[0].CursorY.Position;

            // Three decimals with thousands separators, so 1234.5 shows as "1,234.500".
            string myXval = MouseX.ToString("###,##0.000");
            string myYval = MouseY.ToString("###,##0.000");

            lblPos.Text = "X:" + myXval + "  Y:" + myYval;

            // Focus is taken so that the chart, as the focused control, receives the MouseWheel
            // events that drive zooming.
            Cht.Focus();

            mouseMoveInProg = false;
        }




       
 
        /// <summary>
        /// The menu opens in its own window, so the chart gets no MouseMove while it is open and
        /// MouseX still holds the position where the right-click happened. It is written with two
        /// decimals, so 1234.567 becomes "1,234.57".
        /// </summary>
        private void NearLinStart_Click(object? sender, EventArgs e)
        {
            if (NearLinStart != null) { NearLinStart.Text = MouseX.ToString("#,##0.00"); }
        }

        private void NearLinEnd_Click(object? sender, EventArgs e)
        {
            if (NearLinEnd != null) { NearLinEnd.Text = MouseX.ToString("#,##0.00"); }
        }

        private void FarLinStart_Click(object? sender, EventArgs e)
        {
            if (FarLinStart != null) { FarLinStart.Text = MouseX.ToString("#,##0.00"); }
        }

        private void FarLinEnd_Click(object? sender, EventArgs e)
        {
            if (FarLinEnd != null) { FarLinEnd.Text = MouseX.ToString("#,##0.00"); }
        }


        private void NearRegStart_Click(object? sender, EventArgs e)
        {
            if (NearRegStart != null) { NearRegStart.Text = MouseX.ToString("#,##0.00"); }
        }

        private void NearRegEnd_Click(object? sender, EventArgs e)
        {
            if (NearRegEnd != null) { NearRegEnd.Text = MouseX.ToString("#,##0.00"); }
        }

        private void FarRegStart_Click(object? sender, EventArgs e)
        {
            if (FarRegStart != null) { FarRegStart.Text = MouseX.ToString("#,##0.00"); }
        }

        private void FarRegEnd_Click(object? sender, EventArgs e)
        {
            if (FarRegEnd != null) { FarRegEnd.Text = MouseX.ToString("#,##0.00"); }
        }


        private void NearPolyStart_Click(object? sender, EventArgs e)
        {
            if (NearPolyStart != null) { NearPolyStart.Text = MouseX.ToString("#,##0.00"); }
        }

        private void NearPolyEnd_Click(object? sender, EventArgs e)
        {
            if (NearPolyEnd != null) { NearPolyEnd.Text = MouseX.ToString("#,##0.00"); }
        }

        private void FarPolyStart_Click(object? sender, EventArgs e)
        {
            if (FarPolyStart != null) { FarPolyStart.Text = MouseX.ToString("#,##0.00"); }
        }

        private void FarPolyEnd_Click(object? sender, EventArgs e)
        {
            if (FarPolyEnd != null) { FarPolyEnd.Text = MouseX.ToString("#,##0.00"); }
        }



        /// <summary>
        /// Clears every zoom level on both axes.
        /// </summary>
        private void Zoom100_Click(object? sender, EventArgs e)
        {
            ZoomFull();
        }



       

        /// <summary>
        /// Formats the columns of a grid showing a calibration DataTable: Distance with six
        /// significant digits (0.1234567 becomes "0.123457"), Signal with six fixed decimals and
        /// SNR as a whole number.
        /// </summary>
        public static void dgvTemplateCal(DataGridView dgv)
        {
            dgv.Columns["Distance"].DefaultCellStyle.Format = "G6";
            dgv.Columns["Signal"].DefaultCellStyle.Format = "F6";
            dgv.Columns["SNR"].DefaultCellStyle.Format = "##0";
        }

    }//end class



  


}//end namespace
