/*
 * Collects scan samples that each hold two ADC readings, Ran and Adj, at a position, in a shared
 * static list. OTgainUpdate converts the readings to gain-scaled voltages, derives a ratio channel
 * RcV, and writes peak and per-sample text into the given text boxes. chtUpdate reads the RanV and
 * AdjV that OTgainUpdate filled, rescales RcV its own way, and plots all three channels. cht,
 * ranSer, adjSer and RCser must be assigned before chtUpdate runs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Forms;



namespace SelleLin
{
    public class clsOTpnt
    {
        public clsUOM.DistUOM X { get; set; }
        public int RanAdc { get; set; }
        public int AdjAdc { get; set; }

        public double RanV { get; set; }
        public double AdjV { get; set; }
        public double RcV { get; set; }
    }
    public static class OTdata
    {
        /// <summary>
        /// Shared by every caller; AddPnt only appends, and nothing here clears the list.
        /// </summary>
        public static List<clsOTpnt> lstOTpnt = new List<clsOTpnt>();
        public static clsChart cht;
        public static Series ranSer;
        public static Series adjSer;
        public static Series RCser;

        public static void AddPnt(clsUOM.DistUOM x, int ranAdc, int adjAdc)
        {
            clsOTpnt pnt = new clsOTpnt();
            pnt.RanAdc = ranAdc;
            pnt.AdjAdc = adjAdc;
            pnt.X = x;

            lstOTpnt.Add(pnt);
        }

        public static void AddPnt(clsOTpnt pnt)
        {
            lstOTpnt.Add(pnt);
        }

        public static bool OTgainUpdate(double ranK, double adjK, TextBox txtRan, TextBox txtAdj, TextBox txtXYZ)
        {

            double peakRanV = 0;
            double peakAdjV = 0;
            int idxRan = 0;
            int idxAdj = 0;

            txtRan.Text = "";
            txtAdj.Text = "";

            if (lstOTpnt.Count == 0)
                return false;

            //Compute voltages, apply K factor (gain on instrument)
            //and find peaks, index of peaks

            for (int i = 0; i < lstOTpnt.Count; i++)
            {
                clsOTpnt pnt = lstOTpnt[i];

                // The raw count is scaled so that the full 24-bit count 0xffffff maps to 4.1 V;
                // 0x800000 gives about 2.05 V.
                pnt.RanV = 4.1 / 0xffffff * pnt.RanAdc;
                pnt.AdjV = 4.1 / 0xffffff * pnt.AdjAdc;

                // The K factor is relative to 20: K = 20 leaves the voltage unchanged and K = 40
                // doubles it.
                pnt.RanV = pnt.RanV * (ranK / 20.0);
                pnt.AdjV = pnt.AdjV * (adjK / 20.0);


                // Strict comparisons keep the first sample at each peak; if every voltage is 0,
                // both indices stay at 0.
                if (pnt.RanV > peakRanV)
                {
                    peakRanV = pnt.RanV;
                    idxRan = i;
                }
                if (pnt.AdjV > peakAdjV)
                {
                    peakAdjV = pnt.AdjV;
                    idxAdj = i;
                }


            }


            //Normalize to max voltage and RC calc

            double voltgain = lstOTpnt.Last().AdjV / (lstOTpnt.Last().RanV);

            for (int i = 0; i < lstOTpnt.Count; i++)
            {
                clsOTpnt pnt = lstOTpnt[i];
                // Ratio of AdjV to RanV, scaled so that the last sample maps to 5 V; a dark sample
                // (RanV 0) has no ratio and gets 0.
                pnt.RcV = pnt.RanV == 0 ? 0 : 5.0 / voltgain * (pnt.AdjV / pnt.RanV);
            }


            // Positions are shown in mI units with 4 decimals.
            txtRan.Text = $"peak V ={peakRanV:F4}V @ {lstOTpnt[idxRan].X.ToStr(clsUOM.E_UOM.mI,4)}";

            txtAdj.Text = $"peak V ={peakAdjV:F4}V @ {lstOTpnt[idxAdj].X.ToStr(clsUOM.E_UOM.mI,4)}";




            StringBuilder sb = new StringBuilder();

            
            foreach (clsOTpnt pnt in lstOTpnt)
            {


                // One tab-separated line per sample: position to 8 decimals, then both voltages to
                // 5 decimals.
                sb.Append($"{pnt.X.ToStr(clsUOM.E_UOM.mI,8)}\t{pnt.RanV:F5}\t{pnt.AdjV:F5}\r\n");
            }

            txtXYZ.Text = sb.ToString();

            return true;
        }

        public static bool chtUpdate()
        {

            // peakVoltage is the highest voltage on either channel and later becomes the top of
            // the Y axis.
            double peakVoltage = 0;
            double maxVoltgain = 0;

            if (lstOTpnt.Count == 0)
                return false;

            //Compute max values & find peak value

            foreach (clsOTpnt pnt in lstOTpnt)
            {

                if (pnt.RanV > peakVoltage)
                {
                    peakVoltage = pnt.RanV;
                }


                if (pnt.AdjV > peakVoltage)
                {
                    peakVoltage = pnt.AdjV;
                }

                // The ratio is computed even when RanV is 0, but the RanV test below keeps such a
                // sample out of the maximum.
                double voltgain = pnt.AdjV / pnt.RanV;

                if (pnt.RanV != 0 && voltgain > maxVoltgain)
                {
                    maxVoltgain = voltgain;
                }
            }

            for (int i = 0; i < lstOTpnt.Count; i++)
            {
                clsOTpnt pnt = lstOTpnt[i];
                // Scaled so that the largest ratio maps to peakVoltage: with a peak of 3 V and a
                // maximum ratio of 1.5, a sample with ratio 1.5 plots at 3 V.
                pnt.RcV = pnt.RanV == 0 ? 0 : peakVoltage/maxVoltgain * (pnt.AdjV / pnt.RanV);
            }


            // Points are cleared first, so repeated updates replace the curves instead of adding
            // to them.
            ranSer.Points.Clear();
            adjSer.Points.Clear();
            RCser.Points.Clear();
            foreach (clsOTpnt pnt in lstOTpnt)
            {
                ranSer.Points.AddXY(pnt.X.ToDbl(clsUOM.E_UOM.mI), pnt.RanV);
                adjSer.Points.AddXY(pnt.X.ToDbl(clsUOM.E_UOM.mI), pnt.AdjV);
                RCser.Points.AddXY(pnt.X.ToDbl(clsUOM.E_UOM.mI), pnt.RcV);
            }



            // The chart is cleared and the three series added back, so it shows only this plot.
            cht.ClearChart();
            cht.AddSeries(ranSer);
            cht.AddSeries(adjSer);
            cht.AddSeries(RCser);


            //Axis format

            cht.AxisRange(0, double.NaN, 0, peakVoltage,null,null);

            return true;
        }



    }//class OTdata
}//namespace
