using static SelleLin.clsUOM;

namespace SelleLin
{
    /// <summary>
    /// One cal point: the distance, the signal measured there and its snr.
    /// </summary>
    public struct clsCalPnt
    {
        public DistUOM Distance;
        public double signal;
        public int snr;
    }
}
