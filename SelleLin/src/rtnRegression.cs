namespace SelleLin
{
    /// <summary>
    /// A linear fit Y = Slope * X + Yint over the points Startpt to Endpt of a LineC. Empty: both
    /// ends -1, Slope and Yint NaN.
    /// </summary>
    public class rtnRegression
    {
        public int Startpt { get; set; } = -1;
        public int Endpt { get; set; } = -1;
        public double Slope { get; set; } = double.NaN;
        public double Yint { get; set; } = double.NaN;
        public string Status { get; set; } = "";

        public rtnRegression()
        {
        }
        public rtnRegression(int start, int end)
        {
            Startpt = start;
            Endpt = end;
        }
        /// <summary>
        /// Points from Startpt to Endpt inclusive; 0 for an empty range.
        /// </summary>
        public int FitPts()
        {
            if (Startpt < 0 || Endpt < Startpt) return 0;
            return Endpt - Startpt + 1;
        }
        public void Clear()
        {
            Startpt = -1;
            Endpt = -1;
            Slope = double.NaN;
            Yint = double.NaN;
            Status = "";
        }
    }
}
