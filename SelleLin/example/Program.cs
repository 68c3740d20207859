/*
 * Fills the calibration data with 40 made-up points, rising as 0.2·x up to x = 20 and falling as
 * 80/x after it. It then prints the peak, a linear fit of the near side and a polynomial fit of
 * the far side with its R value. It also prints signals interpolated at 5.5 and 30.5 mils and the
 * distances of the RC225 cal table.
 */
using SelleLin;

namespace Example
{
    /// <summary>
    /// Fits a made-up calibration curve with SelleLin and prints the results.
    /// </summary>
    internal static class Program
    {
        static void Main()
        {
            // Distance in mils against signal: rising near side up to the peak at 20, falling far side.
            SensorData.ClearData();
            // x runs 1 to 40 in steps of 1, so exactly 40 points are added.
            for (double x = 1; x <= 40; x++)
            {
                // Both branches give 4 at x = 20, so the curve is continuous and its largest y is
                // there; x = 21 already drops to 80/21 ≈ 3.81.
                double y = (x <= 20) ? 0.2 * x : 80.0 / x;
                SensorData.Cal.AddPoint(x, y);
            }
            SensorData.Cal.SortX();
            Console.WriteLine("points " + SensorData.Cal.Line.Count + ", peak at " + SensorData.Cal.peakpnt().X);

            SensorData.Cal.RegNear = SensorData.Cal.Regression(1.0, 18.0, false, 0.05);
            Console.WriteLine($"near regression: slope {SensorData.Cal.RegNear.Slope:F4}, y-intercept {SensorData.Cal.RegNear.Yint:F4}, points {SensorData.Cal.RegNear.FitPts()}");

            SensorData.Cal.PolyFar = UtilPoly.Polyfit(20.0, 40.0, 3);
            double r = UtilPoly.Rcalc(SensorData.Cal.PolyFar, SensorData.Cal, 20.0, 40.0);
            Console.WriteLine("far polynomial (distance from signal): " + string.Join(", ", SensorData.Cal.PolyFar.Select(c => c.ToString("G5"))) + $"; R = {r:F6}");
            Console.WriteLine($"signal at 5.5 mils: {SensorData.Cal.InterPol_XtoY(5.5):F4}, at 30.5 mils: {SensorData.Cal.InterPol_XtoY(30.5):F4}");

            clsUOM.DistUOM[] tbl = CalRange.getCalTbl("RC225");
            Console.WriteLine("RC225 cal table: " + tbl.Length + " distances (mils): " + string.Join(" ", tbl.Select(d => d.Scalar.ToString())));
        }
    }
}
