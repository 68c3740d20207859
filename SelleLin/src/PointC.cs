namespace SelleLin
{
    /// <summary>
    /// A point of a LineC; a new PointC() holds NaN, meaning "not set".
    /// </summary>
    public class PointC
    {
        public double X { get; set; } = double.NaN;
        public double Y { get; set; } = double.NaN;

        public PointC()
        {
        }
        public PointC(double x, double y)
        {
            X = x;
            Y = y;
        }
        public PointC(PointC pnt)
        {
            Copy(pnt);
        }
        public void Copy(PointC pnt)
        {
            X = pnt.X;
            Y = pnt.Y;
        }
    }
}
