/*
 * Holds a list of X/Y points (X is distance, Y is delay) and fits straight lines to parts of it,
 * interpolates between neighbouring points and builds chart series from it. Most index-based
 * methods call SortX before reading, so an index means a position in X-ascending order. The
 * distance overloads turn each distance into the nearest point index with ClosestPntToDist and
 * then call the index overload. Regression does a least-squares fit over an index range and can
 * narrow that range to the longest run of points that lie within a relative tolerance of the fit.
 * RegAuto slides six-point windows across a range, calls Regression on each, and keeps the widest
 * one or the one with most points. RegNear, RegFar, PolyNear and PolyFar are only cleared and read
 * in this class, mainly by the chart builders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Forms;



namespace SelleLin
{
    public class LineC
    {
        /// <summary>
        /// Point x=distance, y=delay
        /// Must be sorted x low cal to high cal
        /// </summary>
        public List<PointC> Line { get; set; } = new List<PointC>();

        /// <summary>
        /// Read by ToChartSeriesCalDisplay and ToChartSeriesCalRegNearError; the error series is
        /// left empty while its Slope or Yint is NaN.
        /// </summary>
        public rtnRegression RegNear { get; set; } = new rtnRegression();

        public rtnRegression RegFar { get; set; }= new rtnRegression();

        /// <summary>
        /// Polynomial coefficients that UtilPoly.Polyval evaluates at a Y value to give an X
        /// (distance), for points up to the peak. Null means no fit, and the error plot also needs
        /// at least 3 coefficients.
        /// </summary>
        public double[] PolyNear { get; set; }

        public double[] PolyFar { get; set; }

        /// <summary>
        /// Setting the polynomials to null is what makes the display and error series skip them
        /// after a reset.
        /// </summary>
        public void ClearLine()
        {
            Line.Clear();
            RegNear.Clear();
            RegFar.Clear();
            PolyNear = null;
            PolyFar = null;
        }


        /// <summary>
        /// Points are added in list order and stay unsorted until a method that reads by index
        /// calls SortX.
        /// </summary>
        public void ClearAdd(List<(double,double)> lst)
        {
            this.ClearLine();
            foreach ((double,double) x in lst)
            {
                this.AddPoint(x.Item1, x.Item2);
            }
        }

        public void AddPoint(double X, double Y)
        {
            this.Line.Add(new PointC(X, Y));
        }

        /// <summary>
        /// Sort line by X value
        /// </summary>
        public void SortX()
        {
            // List.Sort is not a stable sort, so points with equal X may change their relative
            // order on each call.
            Line.Sort(ComparePntX);
        }

        public double[] Xarray(double startDist, double endDist)
        {
            // On an empty line ClosestPntToDist returns -1 for both ends, and the index overload
            // then returns null.
            return this.Xarray(ClosestPntToDist(startDist,Util.ROUNDING.close), ClosestPntToDist(endDist,Util.ROUNDING.close));
        }
        public double[] Xarray(int start, int end)
        {
            // The range is inclusive and is checked before sorting, against the point count; for
            // example, 5 points with start 1 and end 3 give 3 values. Out-of-range or reversed
            // indices give null, not an empty array.
            int maxidx = this.Line.Count() - 1;

            if (start < 0 || start > maxidx || end < 0 || end > maxidx || start > end)
                return null;

            List<double> lstX = new List<double>();
            this.SortX();
            for (int i = start; i <= end; i++)
            {
                lstX.Add(this.Line[i].X);
            }
            return lstX.ToArray();
        }

        public double[] Yarray(double startDist, double endDist)
        {
            return this.Yarray(ClosestPntToDist(startDist, Util.ROUNDING.close), ClosestPntToDist(endDist, Util.ROUNDING.close));
        }
        public double[] Yarray(int start, int end)
        {
            // Same bounds and sort rules as Xarray, so both arrays over the same indices line up
            // point for point.
            int maxidx = this.Line.Count() - 1;

            if (start < 0 || start > maxidx || end < 0 || end > maxidx || start > end)
                return null;

            List<double> lstY = new List<double>();
            this.SortX();
            for (int i = start; i <= end; i++)
            {
                lstY.Add(this.Line[i].Y);
            }
            return lstY.ToArray();
        }


        public PointC minpnt()
        {
            // Returns the first stored point, which has the lowest X only after SortX has run; an
            // empty line gives (0,0).
            if (this.Line.Count() > 0)
                return this.Line.First();
            else
                return new PointC(0, 0);
        }

        public PointC maxpnt()
        {
            // The last stored point, which has the highest X only once sorted; an empty line gives
            // (0,0).
            if (this.Line.Count() > 0)
                return this.Line.Last();
            else
                return new PointC(0, 0);
        }
        public int maxidx()
        {
                // Gives -1 on an empty line. Loops of the form i < maxidx() then do no work.
                return this.Line.Count() - 1;
        }

        public PointC peakpnt()
        {
            // The search starts from Y = 0, so only points with positive Y can win; if none do,
            // (0,0) comes back. On equal peaks the earliest point in list order wins.
            PointC peak=new PointC(0,0);
            foreach (PointC pnt in this.Line)
            {
                if (pnt.Y > peak.Y)
                {
                    peak.Copy(pnt);
                }
            }
            return peak;
        }

        public int peakidx()
        {
            PointC peak = new PointC(this.peakpnt());

            // The index is found by matching both X and Y, so duplicates resolve to the first
            // match. If peakpnt fell back to (0,0) and no such point exists, the result is -1.
            int idx=this.Line.FindIndex((o) => { return o.X == peak.X && o.Y == peak.Y; });

            return idx;
        }


        public class rtnPtToPtCalc
        {
            /// <summary>
            /// Startpt and Endpt stay -1, and Slope and Yint stay NaN, unless PtToPtCalc fills
            /// them; Dist defaults to 0.
            /// </summary>
            public double Dist;
            public bool StatusOK;
            public int Startpt=-1;
            public int Endpt = -1;
            public double Slope = double.NaN;
            public double Yint = double.NaN;
            public string Status = "";
        }

        public rtnPtToPtCalc PtToPtCalc(int start, int end)
        {

            // Start must be below the last index and end must be after start. A rejected pair
            // returns defaults: Dist 0 and Slope NaN.
            if (start < 0 || start >= this.Line.Count() - 1 || end >= this.Line.Count() || start >= end)
            {
                return new rtnPtToPtCalc();
            }

            rtnPtToPtCalc rtn = new rtnPtToPtCalc();

            // Sorting happens after the bounds check, so start and end refer to positions in X
            // order.
            this.SortX();
            rtn.Dist = this.Line[end].X - this.Line[start].X;
            rtn.Slope = (this.Line[end].Y - this.Line[start].Y) / rtn.Dist;
            // Chord through the two points, for example (10,2) and (30,6): Dist 20, Slope 4/20 =
            // 0.2, Yint 2 - 10*0.2 = 0.
            rtn.Yint = this.Line[start].Y - this.Line[start].X * rtn.Slope;

            return rtn;

        }

        public double RegDist(rtnRegression reg)
        {
            // The X span of a regression range. An invalid or unset range (for example -1/-1)
            // gives 0, which lets RegAuto treat such a window as no better than nothing.
            rtnPtToPtCalc p = PtToPtCalc(reg.Startpt, reg.Endpt);
            return p.Dist;
        }

        /// <summary>
        /// Compare returns lt,gt,eq=0
        /// Comparer to sort by pnt.X
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static int ComparePntX(PointC a, PointC b)
        {
            // A null sorts before any point and two nulls are equal; otherwise the order is by X
            // alone, and Y is ignored.
            if (a == null)
            {
                if (b == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                if (b == null)
                {
                    return 1;
                }
                if (a.X == b.X)
                {
                    return 0;
                }
                if (a.X > b.X)
                {
                    return 1;
                }
                return -1;
            }
        }

        public enum SideSelect
        {
            /// <summary>
            /// Near and Far decide which side of RegAuto's reference slope a window must fall on,
            /// and whether the low-end check applies.
            /// </summary>
            Near,Far
        }



        /// <summary>
        /// Find pnt on line that is closest in distance, and
        /// made sure it is the Idx.
        /// </summary>
        /// <param name="Dist"></param>
        /// <returns></returns>
        public int ClosestPntToDist(double Dist, Util.ROUNDING rnd = Util.ROUNDING.close)
        {
            // A point replaces the current best only when it is strictly closer, so on a tie the
            // lower-X point wins. For X = 10,20,30: Dist 24 gives distances 14,4,6 and picks index
            // 1; Dist 25 gives 15,5,5 and also picks index 1.
            double distAbs = double.MaxValue;

            PointC ClosestPt = new PointC();

            this.SortX();

            foreach (PointC pnta in this.Line)
            {
                if (System.Math.Abs(Dist - pnta.X) < distAbs)
                {
                    distAbs = System.Math.Abs(Dist - pnta.X);
                    ClosestPt.Copy(pnta);
                }
            }

            // The sort above makes this an index in X order. FindIndex gives -1 on an empty line.
            int idx = this.Line.FindIndex((o) => { return o.X == ClosestPt.X && o.Y==ClosestPt.Y; });


            return idx;

        }//ClosestPntToDist


        /// <summary>
        /// Linear least squares regression between the points
        /// closest to the start and end distances.
        /// </summary>
        /// <param name="StartDist"></param>
        /// <param name="EndDist"></param>
        /// <returns></returns>
        public rtnRegression Regression(double StartDist, double EndDist, bool ErrMessage, double RegTol)
        {
            // Both distances become nearest-point indices, so close distances can map to the same
            // index and fail the two-point check.
            return Regression(ClosestPntToDist(StartDist, Util.ROUNDING.close), ClosestPntToDist(EndDist, Util.ROUNDING.close), ErrMessage, RegTol);
        }

        public rtnRegression Regression(int StartX, int EndX, bool ErrMessage, double RegTol)
        {
            // This overload reads the list as stored and does not call SortX itself; callers need
            // a sorted line for the index range to mean an X range.
            int Count;

            // Sentinel indices: -1 for either end means the peak index, and -2 for the end means
            // the last index.
            if (StartX == -1)
                StartX = this.peakidx();
            if(EndX==-1) 
                EndX=this.peakidx();
            if (EndX == -2)
                EndX = this.maxidx();

            rtnRegression rtn = new rtnRegression(StartX, EndX);

            //Check that enough points present

            if ((EndX-StartX) < 1)
            {
                rtn.Status = "Regression: Less than 2 points error";
                if (ErrMessage)
                    MessageBox.Show(rtn.Status);
                return rtn;
            }

            // The start must leave at least one point after it, and the end must be a real index.
            if (StartX < 0 || StartX > (this.Line.Count - 2) || EndX < 1 || EndX > (this.Line.Count - 1))
            {
                rtn.Status = "Regression: Start/End out of range";
                if (ErrMessage)
                    MessageBox.Show(rtn.Status);
                return rtn;
            }


            //Perform regression Linear least squares

            double sumX = 0, sumY = 0, sumXY = 0, sumXX = 0;

            // Count is rtn.FitPts() for the range passed to the constructor, and is used as n in
            // the normal equations below.
            Count = rtn.FitPts();

            for (int i = StartX; i <= EndX; i++)
            {
                sumX += this.Line[i].X;
                sumY += this.Line[i].Y;
                sumXY += this.Line[i].X * this.Line[i].Y;
                sumXX += Math.Pow(this.Line[i].X, 2);
            }

            // Standard least-squares slope and intercept. For (0,1),(1,3),(2,5): n=3, sumX=3,
            // sumY=9, sumXY=13, sumXX=5, so Slope = (39-27)/(15-9) = 2 and Yint = (45-39)/6 = 1.
            // If all X are equal, the denominator is 0.
            rtn.Slope = (Count * sumXY - sumX * sumY) / (Count * sumXX - Math.Pow(sumX, 2));
            rtn.Yint = (sumY * sumXX - sumX * sumXY) / (Count * sumXX - Math.Pow(sumX, 2));


            //Regression Error check and shortening of pts

            if (RegTol > 0)
            {

                // This scan covers the whole line, not just StartX..EndX. It collects each run of
                // consecutive points within RegTol of the fitted line, then keeps the run with
                // most points. Slope and Yint stay those fitted on the original range; only
                // Startpt and Endpt change.
                List<rtnRegression> lstrng = new List<rtnRegression>();

                double yr;      //y from regression
                double diffpct; //fabs()
                bool state = false;

                for (int i = 0; i < this.Line.Count; i++)
                {

                    yr = rtn.Slope * this.Line[i].X + rtn.Yint;


                    // Guards the division below when the fitted line passes through zero.
                    if (yr==0)
                        yr=.00000001;
                    // Relative error of the point against the fit: with yr 10 and Y 10.3 it is
                    // 0.03, which is inside a RegTol of 0.05.
                    diffpct = Math.Abs((this.Line[i].Y - yr) / yr);

                    if (RegTol >= diffpct)
                    {
                        if (!state)
                        {
                            state = true;
                            rtn.Startpt=i;
                        }
                    }
                    else
                    {
                        if (state)
                        {
                            state = false;
                            rtn.Endpt = i - 1;
                            lstrng.Add(new rtnRegression(rtn.Startpt, rtn.Endpt));
                        }
                    }
                }//for

                // Closes a run that is still open at the last point.
                if (state)
                {
                    state = false;
                    rtn.Endpt = this.Line.Count() - 1;
                    lstrng.Add(new rtnRegression(rtn.Startpt, rtn.Endpt));
                }

                // If no run is found, Startpt and Endpt stay -1. The strict comparison keeps the
                // earlier run when two runs have the same length.
                rtn.Startpt = -1;
                rtn.Endpt = -1;
                foreach (rtnRegression X in lstrng)
                {
                    if (X.FitPts() > rtn.FitPts())
                    {
                        rtn.Startpt = X.Startpt;
                        rtn.Endpt = X.Endpt;
                    }

                }

            }//if RegTol>0//if


            return rtn;
        }//Reg

        public rtnRegression RegAuto(double StartD, double EndD, bool ErrMessage, double RegTol, bool SlopeCtrl, SideSelect sideSelect, bool PtCount)
        {
            // Both distances map to nearest-point indices before the index overload applies its
            // own clamping.
            int ist = this.ClosestPntToDist(StartD, Util.ROUNDING.close);
            int iend = this.ClosestPntToDist(EndD, Util.ROUNDING.close);
            return this.RegAuto(ist, iend, ErrMessage, RegTol, SlopeCtrl, sideSelect, PtCount); 
        }

        /// <summary>
        /// Setup regression for sensor cal including auto mode.
        /// </summary>
        /// <param name="StartX"></param>
        /// <param name="EndX"></param>
        /// <returns></returns>
        public rtnRegression RegAuto(int StartX, int EndX, bool ErrMessage, double RegTol, bool SlopeCtrl, SideSelect sideSelect, bool PtCount)
        {
            // p0 holds the current best window and p1 the window being tested.
            rtnRegression p0 = new rtnRegression();
            rtnRegression p1 = new rtnRegression();

            //Check that enough points present

            if ((EndX - StartX) < 1)
            {
                p0.Status = "RegAuto: Less than 2 points error:start/end=" + StartX.ToString() + "/" + EndX.ToString();

                if (ErrMessage)
                    MessageBox.Show(p0.Status);
                return p0;
            }

            // This check allows indices up to Count; the clamping below brings EndX back inside
            // the list.
            if (StartX < 0 || StartX > (this.Line.Count) || EndX < 1 || EndX > (this.Line.Count))
            {
                p0.Status = "RegAuto: Start/End out of range:start/end=" + StartX.ToString() + "/" + EndX.ToString();
                if (ErrMessage)
                    MessageBox.Show(p0.Status);
                return p0;
            }
            //Adjust end so at least 5 points in cal table high range

            if (EndX > (this.maxidx() - 5))
                EndX = this.maxidx() - 5;
            if (StartX >= EndX)
                StartX = EndX - 1;

            // With 6 points EndX clamps to 0 and StartX to -1, so this path needs at least 7
            // points.
            if(StartX<0 || EndX<0)
            {
                p0.Status = "RegAuto: Not enough points in cal table for auto mode- >=5 points needed";
                if (ErrMessage)
                    MessageBox.Show(p0.Status);
                return p0;
            }

            // Sorted before indexing, because Regression does not sort.
            SortX();

            // The chord slope across the search range is the reference slope for SlopeCtrl.
            double MinSlope = PtToPtCalc(StartX, EndX).Slope;

            //Minimize distortion at low end.

            if (sideSelect==SideSelect.Near && StartX == 0 && this.Line[StartX].Y >=(this.Line[StartX+5].Y))
            {
                MinSlope = PtToPtCalc(5, EndX).Slope;
            }

            // The reversed range makes RegDist(p0) equal 0, so in distance mode the first window
            // with a positive span wins. If p0 is never replaced, the check at the end catches it.
            p0.Startpt = this.Line.Count() - 1;
            p0.Endpt = 0;

            for (int i = StartX; i <= EndX; i++)
            {
                // Each window covers six points, i to i+5 inclusive. With RegTol > 0 the window
                // can shrink to its longest in-tolerance run, or fall back to -1/-1.
                p1 = Regression(i, i + 5, ErrMessage, RegTol);
                // && binds tighter than ||, so this means (by span when PtCount is false) or (by
                // point count when PtCount is true). The strict > keeps the earliest window on
                // ties.
                if (!PtCount && RegDist(p1)>RegDist(p0) || (PtCount && p1.FitPts() > p0.FitPts()))      //set to compare latest regression range to current winner
                {
                    if (!SlopeCtrl)
                    {
                        p0 = p1;
                    }
                    else
                    {
                        // With SlopeCtrl, a near-side window must be steeper than MinSlope and a
                        // far-side window must be shallower; a window that fails keeps the
                        // previous winner.
                        if (sideSelect == SideSelect.Near && MinSlope < p1.Slope)
                        {
                            p0 = p1;
                        }
                        if (sideSelect == SideSelect.Far && MinSlope > p1.Slope)
                        {
                            p0 = p1;
                        }
                    }
                }
            }
            // A reversed range here means no window ever won.
            if (p0.Startpt > p0.Endpt)
                return new rtnRegression();    //If null, not set
            return p0;
        }


        /// <summary>
        /// Interpolation of X to Y. Best to use closest 2 pnts instead
        /// of calibration table upper and lower for error since slope
        /// can change quite a bit.
        /// </summary>
        /// <param name="X"></param>
        /// <returns></returns>
        public double InterPol_XtoY(double X)
        {
            double rtn = double.NaN;


            // Sorts in place, since the segment search below needs neighbours in X order.
            this.Line.Sort(ComparePntX);



            PointC pnt2 = new PointC();
            PointC pnt3 = new PointC();

            //If X is greater than all cal pnts then Extrapolate using upper 2 cal pnts.

            if (X > this.maxpnt().X && this.maxidx() > 0)
            {
                pnt2 = this.Line[this.maxidx() - 1];
                pnt3 = this.Line[this.maxidx()];
            }

            //If X is less than all cal pnts then Extrapolate using lowest 2 cal pnts.
            //New needed since newer cal are flatter and old caltables interpolate too high.
            if (X < this.Line[0].X && this.maxidx() > 0)
            {
                pnt2 = this.Line[0];
                pnt3 = this.Line[1];
            }

            // Later segments overwrite earlier ones, so an X equal to an interior point's X uses
            // the segment to its right; both segments give that point's Y. For
            // (0,0),(10,5),(20,9): X=15 gives 5 + 5*4/10 = 7, and X=25 extrapolates to 5 + 15*0.4
            // = 11.
            for (int i = 0; i < this.maxidx(); i++)
            {
                if (this.Line[i].X <= X && X <= this.Line[i + 1].X)
                {
                    pnt2 = this.Line[i];
                    pnt3 = this.Line[i + 1];
                }
            }

            // pnt3 keeps its default-constructed value when no pair was chosen; the NaN test on
            // its X decides whether the result stays NaN.
            if (!double.IsNaN(pnt3.X))
            {
                rtn = pnt2.Y + (X - pnt2.X) * (pnt3.Y - pnt2.Y) / (pnt3.X - pnt2.X);
            }


            return rtn;

        }


        public class rtnInterPol
        {
            public double XNear { get; set; } = double.NaN;
            public double XFar { get; set; } = double.NaN;

            public double Y { get; set; }=double.NaN;
        }





        /// <summary>
        /// Return the series to be plotted using the name given
        /// </summary>
        /// <returns>series to be plotted</returns>
        public Series SeriesTemplate(string name, Color color, ChartDashStyle style)
        {
            // Every series names the chart area "ChartArea1" and the legend "Legend1", so the
            // chart it is added to must define both.
            Series rtn = new Series(name);
            rtn.BorderColor = color;
            rtn.BorderWidth = 2;
            rtn.ChartArea = "ChartArea1";
            rtn.ChartType = SeriesChartType.Line;
            rtn.BorderDashStyle = style;
            rtn.Color = color;
            rtn.Legend = "Legend1";
            rtn.MarkerColor = color;
            rtn.MarkerStyle = MarkerStyle.Circle;
            rtn.MarkerSize = 4;
            return rtn;
        }

        /// <summary>
        /// Return the series to be plotted using the name given
        /// </summary>
        /// <returns>series to be plotted</returns>
        public Series ToChartSeries(string name, Color color, ChartDashStyle style)
        {
            Series rtn = SeriesTemplate(name, color, style);

            // Sorting first makes the line connect the points from left to right.
            this.SortX();
            foreach (PointC PT in this.Line)
            {
                rtn.Points.AddXY(PT.X, PT.Y);
            }

            return rtn;

        }

        public Series[] ToChartSeriesCalDisplay()
        {
            this.SortX();

            // The caller receives the five series in this fixed order: Cal, RegNear, RegFar,
            // PolyNear, PolyFar.
            Series calSer = this.SeriesTemplate("Cal", System.Drawing.Color.Black, ChartDashStyle.Solid);
            Series regSerNear = this.SeriesTemplate("RegNear", System.Drawing.Color.Red, ChartDashStyle.Dash);
            Series regSerFar = this.SeriesTemplate("RegFar", System.Drawing.Color.Red, ChartDashStyle.Dash);
            Series polySerNear = this.SeriesTemplate("PolyNear", System.Drawing.Color.Blue, ChartDashStyle.Dash);
            Series polySerFar = this.SeriesTemplate("PolyFar", System.Drawing.Color.Blue, ChartDashStyle.Dash);
            polySerNear.MarkerStyle = MarkerStyle.None;
            polySerFar.MarkerStyle = MarkerStyle.None;

            foreach (PointC PT in this.Line)
            {
                calSer.Points.AddXY(PT.X, PT.Y);
            }
            //Draw the regression
            regSerNear.Points.AddXY(0, this.RegNear.Yint);
            regSerNear.Points.AddXY(this.maxpnt().X, ((this.RegNear.Slope * this.maxpnt().X) + this.RegNear.Yint));

            regSerFar.Points.AddXY(0, this.RegFar.Yint);
            regSerFar.Points.AddXY(this.maxpnt().X, ((this.RegFar.Slope * this.maxpnt().X) + this.RegFar.Yint));

            // Each calibration Y from index 0 to the peak (inclusive) is mapped back to a distance
            // by the near polynomial, so the curve lies on the cal line where the fit is good; the
            // far polynomial covers the peak to the last point.
            if (this.PolyNear != null)
            {
                for (int i = 0; i <= this.peakidx(); i++)
                {
                    double dist = UtilPoly.Polyval(this.PolyNear, this.Line[i].Y);
                    polySerNear.Points.AddXY(dist, this.Line[i].Y);
                }
            }

            if (this.PolyFar != null)
            {
                for (int i = this.peakidx(); i <= this.maxidx(); i++)
                {
                    double dist = UtilPoly.Polyval(this.PolyFar, this.Line[i].Y);
                    polySerFar.Points.AddXY(dist, this.Line[i].Y);
                }
            }



            Series[] rtn = { calSer, regSerNear, regSerFar, polySerNear, polySerFar };

            return rtn;
        }

        public Series[] ToChartSeriesCalRegNearError()
        {
            this.SortX();

            Series errSer = this.SeriesTemplate("RegNearError", System.Drawing.Color.Black, ChartDashStyle.Solid);
            Series errSerMax = this.SeriesTemplate("RegNearErrorMax1", System.Drawing.Color.Red, ChartDashStyle.Dash);
            Series errSerMin = this.SeriesTemplate("RegNearErrorMin1", System.Drawing.Color.Red, ChartDashStyle.Dash);

            if (double.IsNaN(this.RegNear.Slope) || double.IsNaN(this.RegNear.Yint))
            {
                return new Series[] { errSer, errSerMax, errSerMin };
            }

            foreach (PointC PT in this.Line)
            {
                // Percent deviation from the fit: slope 0.5, Yint 2 and X 10 give an expected 7,
                // so a Y of 7.07 plots as 1%.
                double yExpected = this.RegNear.Slope * PT.X + this.RegNear.Yint;
                double yDiff = PT.Y - yExpected;
                double yPct = (100.0 * yDiff) / yExpected;

                errSer.Points.AddXY(PT.X, yPct);
            }

            //Max & Min error lines
            errSerMax.MarkerSize = 2;
            // Dashed reference lines at +1% and -1% across the full X range.
            errSerMax.Points.AddXY(this.minpnt().X, 1);
            errSerMax.Points.AddXY(this.maxpnt().X, 1);

            errSerMin.MarkerSize = 2;
            errSerMin.Points.AddXY(this.minpnt().X, -1);
            errSerMin.Points.AddXY(this.maxpnt().X, -1);


            Series[] rtn = { errSer, errSerMax, errSerMin };

            return rtn;
        }

        public Series[] ToChartSeriesCalRegFarError()
        {
            this.SortX();

            Series sSerErr = this.SeriesTemplate("RegFarError", System.Drawing.Color.Black, ChartDashStyle.Solid);
            Series sSerErrMax = this.SeriesTemplate("RegFarErrorMax1", System.Drawing.Color.Red, ChartDashStyle.Dash);
            Series sSerErrMin = this.SeriesTemplate("RegFarErrorMin1", System.Drawing.Color.Red, ChartDashStyle.Dash);

            if (double.IsNaN(this.RegFar.Slope) || double.IsNaN(this.RegFar.Yint))
            {
                return new Series[] { sSerErr, sSerErrMax, sSerErrMin };
            }


            foreach (PointC PT in this.Line)
            {
                // Same percent error as the near series, against the far fit.
                double yExpected = this.RegFar.Slope * PT.X + this.RegFar.Yint;
                double yDiff = PT.Y - yExpected;
                double yPct = (100.0 * yDiff) / yExpected;

                sSerErr.Points.AddXY(PT.X, yPct);
            }

            //Max & Min error lines
            sSerErrMax.MarkerSize = 2;
            // The same ±1% reference lines as the near error plot.
            sSerErrMax.Points.AddXY(this.minpnt().X, 1);
            sSerErrMax.Points.AddXY(this.maxpnt().X, 1);

            sSerErrMin.MarkerSize = 2;
            sSerErrMin.Points.AddXY(this.minpnt().X, -1);
            sSerErrMin.Points.AddXY(this.maxpnt().X, -1);


            Series[] rtn = { sSerErr, sSerErrMax, sSerErrMin };

            return rtn;
        }


        public Series[] ToChartSeriesCalPolyNearError()
        {
            this.SortX();

            Series serErr = this.SeriesTemplate("PolyNearError", System.Drawing.Color.Blue, ChartDashStyle.Solid);
            Series serZero = this.SeriesTemplate("PolyZero", System.Drawing.Color.Black, ChartDashStyle.Dash);

            if (this.PolyNear == null)
                return new Series[] { serErr, serZero };
            // An error plot needs at least 3 coefficients; with fewer, two empty series come back.
            if (this.PolyNear.Count() < 3)
                return new Series[] { serErr, serZero };


            // Covers index 0 up to, but not including, the peak. The display series includes the
            // peak.
            for (int i = 0; i < this.peakidx(); i++)
            {
                // Error in X units: the distance predicted from Y minus the measured distance.
                double distError = UtilPoly.Polyval(this.PolyNear, this.Line[i].Y) - this.Line[i].X;

                serErr.Points.AddXY(this.Line[i].X, distError);
            }

            // Zero line from the lowest X to the peak X, matching the near-side range.
            serZero.Points.AddXY(this.minpnt().X, 0);
            serZero.Points.AddXY(this.peakpnt().X, 0);


            Series[] rtn = { serErr, serZero };

            return rtn;
        }

        public Series[] ToChartSeriesCalPolyFarError()
        {
            this.SortX();

            Series serErr = this.SeriesTemplate("PolyFarError", System.Drawing.Color.Blue, ChartDashStyle.Solid);
            Series serZero = this.SeriesTemplate("PolyZero", System.Drawing.Color.Black, ChartDashStyle.Dash);

            if (this.PolyFar == null)
                return new Series[] { serErr, serZero };
            // An error plot needs at least 3 coefficients; with fewer, two empty series come back.
            if (this.PolyFar.Count() < 3)
                return new Series[] { serErr, serZero };


            // Runs from the peak up to, but not including, the last index.
            for (int i = this.peakidx(); i < this.maxidx(); i++)
            {
                double distError = UtilPoly.Polyval(this.PolyFar, this.Line[i].Y) - this.Line[i].X;

                serErr.Points.AddXY(this.Line[i].X, distError);
            }

            // Zero line from the peak X to the highest X, matching the far-side range.
            serZero.Points.AddXY(this.peakpnt().X, 0);
            serZero.Points.AddXY(this.maxpnt().X, 0);


            Series[] rtn = { serErr, serZero };

            return rtn;
        }


    }//class LineC
}//namespace
