/*
 * Turns one device reading, sent as a key/value string list, into a struct of measurements, then
 * derives SNR percentages against the configured maximum and tilt angles from the gravity vector.
 * ListStrToT clears the fields, stamps the current time, fills each recognised key and ignores
 * unknown ones; distances keep their numbers and are tagged with the caller's unit. Being a
 * struct, it changes in place only when ListStrToT is called on the stored variable itself, not on
 * a copy.
 */
using System;
using System.Collections.Generic;
using static SelleLin.clsUOM;

namespace SelleLin
{
    //clsT can call Util, however Util cannot call clsT.
    //
    public struct clsT
    {
        /// <summary>
        /// Set to DateTime.Now by ListStrToT and to DateTime.MinValue by Clear.
        /// </summary>
        public DateTime Timestamp;
        public double temp; //C
        public double signal;
        public int snr;
        public int vLedI;
        public DistUOM distn;
        public DistUOM distf;
        public double snrp;
        public int num;
        public int den;
        public double gX, gY, gZ; //Gravity in x, y,z (in G)
        /// <summary>
        /// batChg and rssi arrive with readings; clsConfig.listToConfig skips these keys.
        /// </summary>
        public int batChg;
        public int rssi;  //Wifi signal strength
        //
        public double signal2;
        public int snr2;
        public DistUOM distn2;
        public DistUOM distf2;
        public double snrp2;
        public int num2;
        public int den2;
        public double snr100, snr100_2; // as % of snrMax
        public double angleX, angleY; //angle of gX,gY wrt 'vertical':=gZ
        //
        public DistUOM distnC;   //calibrated Dist (uom)
        public DistUOM distfC;   //calibrated Dist2 (uom)
        public DistUOM distnC2;  //calibrated Dist (uom)
        public DistUOM distfC2;  //calibrated Dist2 (uom)
        //
        public DistUOM tareN;  //distnC - tareN
        public DistUOM tareF;
        public DistUOM tareN2;
        public DistUOM tareF2;
        //
        public DistUOM calDist;

        //Convert a list of key-value pairs to a Reading struct
        public int ListStrToT(List<string> lstKV, E_UOM uom, clsConfig C, bool skip0 = true)
        {
            //skip0: lstKV[0] may be empty string
            Clear();
            Timestamp = DateTime.Now;
            int i = 0;
            // Returns 1 for an empty list, 2 or 3 when the count cannot form whole pairs (an odd
            // count is needed with a header entry, an even count without), and 0 after parsing;
            // the struct is already cleared and stamped before any of these returns.
            if (lstKV.Count == 0) return 1;

            if (skip0)
            {
                i++;
                if ((lstKV.Count % 2) == 0) return 2;
            }
            else
            {
                if ((lstKV.Count % 2) != 0) return 3;
            }

            string key;
            string val;
            // Each key is checked against every field name, so a key matching none leaves the
            // struct unchanged and a repeated key keeps its last value; doubles are parsed with
            // NaN and ints with 0 as the fallback argument to Util.
            while (i < lstKV.Count)
            {
                key = lstKV[i++];
                val = lstKV[i++];
                if (key == "temp") Util.strToDbl(out temp, val, Double.NaN, double.MinValue, double.MaxValue);
                if (key == "vLedI") Util.strToInt(out vLedI, val, 0, int.MinValue, int.MaxValue);
                if (key == "signal") Util.strToDbl(out signal, val, Double.NaN, double.MinValue, double.MaxValue);
                if (key == "snr") Util.strToInt(out snr, val, 0, int.MinValue, int.MaxValue);
                if (key == "distn")
                {
                    // Reset first, so the scalar comes fresh from the text and is tagged with uom
                    // without any conversion.
                    distn = default(DistUOM);
                    Util.strToDbl(out distn.Scalar, val, Double.NaN, double.MinValue, double.MaxValue);
                    distn.UOM = uom;
                }
                if (key == "distf")
                {
                    distf = default(DistUOM);
                    Util.strToDbl(out distf.Scalar, val, Double.NaN, double.MinValue, double.MaxValue);
                    distf.UOM = uom;
                }
                if (key == "snrp") Util.strToDbl(out snrp, val, Double.NaN, double.MinValue, double.MaxValue);
                if (key == "num") Util.strToInt(out num, val, 0, int.MinValue, int.MaxValue);
                if (key == "den") Util.strToInt(out den, val, 0, int.MinValue, int.MaxValue);
                //
                if (key == "signal2") Util.strToDbl(out signal2, val, Double.NaN, double.MinValue, double.MaxValue);
                if (key == "snr2") Util.strToInt(out snr2, val, 0, int.MinValue, int.MaxValue);
                if (key == "distn2")
                {
                    distn2 = default(DistUOM);
                    Util.strToDbl(out distn2.Scalar, val, Double.NaN, double.MinValue, double.MaxValue);
                    distn2.UOM = uom;
                }
                if (key == "distf2")
                {
                    distf2 = default(DistUOM);
                    Util.strToDbl(out distf2.Scalar, val, Double.NaN, double.MinValue, double.MaxValue);
                    distf2.UOM = uom;
                }
                if (key == "snrp2") Util.strToDbl(out snrp2, val, Double.NaN, double.MinValue, double.MaxValue);
                if (key == "num2") Util.strToInt(out num2, val, 0, int.MinValue, int.MaxValue);
                if (key == "den2") Util.strToInt(out den2, val, 0, int.MinValue, int.MaxValue);
                //
                if (key == "gX") Util.strToDbl(out gX, val, double.NaN, double.MinValue, double.MaxValue);
                if (key == "gY") Util.strToDbl(out gY, val, double.NaN, double.MinValue, double.MaxValue);
                if (key == "gZ") Util.strToDbl(out gZ, val, double.NaN, double.MinValue, double.MaxValue);
                if (key == "batChg") Util.strToInt(out batChg, val, 0, int.MinValue, int.MaxValue);
                if (key == "rssi") Util.strToInt(out rssi, val, 0, int.MinValue, int.MaxValue);
            }

            // Percent of C.snrMax; the 100.0 makes the division floating point, e.g. snr 500 with
            // snrMax 1000 gives 50.0.
            snr100 = (100.0 * snr / C.snrMax.Val);
            snr100_2 = (100.0 * snr2 / C.snrMax.Val);
            double azX, azY;
            // Atan2 of the gravity components gives -180° to 180°; adding 90 and wrapping
            // negatives by 360 maps this to 0° to 360°. Example: gY = -1, gZ = -1 gives -135°,
            // then -45°, then 315°; gY = 0, gZ = 1 gives 90°.
            azY = Math.Atan2(gY, gZ);
            angleY = azY * Util.rad2deg;
            //make y-axis pivot 0 to 360 rather than -180 to 180.
            angleY += 90;
            if (angleY < 0) angleY += 360.0;

            azX = Math.Atan2(gX, gZ);
            angleX = azX * Util.rad2deg;
            //make x-axis pivot 0 to 360 rather than -180 to 180.
            angleX += 90;
            if (angleX < 0) angleX += 360.0;

            //Swap so they make sense with wrt screen.
            Util.swap(ref angleX, ref angleY);

            return 0;
        }
        /// <summary>
        /// Zeroes the parsed measurements and angles and sets distances to 0 mm; ListStrToT
        /// overwrites the DateTime.MinValue timestamp with the current time right after calling
        /// this.
        /// </summary>
        public void Clear()
        {
            Timestamp = DateTime.MinValue;
            temp = 0;
            signal = 0;
            snr = 0;
            distn.Set(0, E_UOM.mm);
            distf.Set(0, E_UOM.mm);
            snrp = 0;
            num = 0;
            den = 0;
            signal2 = 0;
            snr2 = 0;
            distn2.Set(0, E_UOM.mm);
            distf2.Set(0, E_UOM.mm);
            snrp2 = 0;
            num2 = 0;
            den2 = 0;
            //
            gX = 0;
            gY = 0;
            gZ = 0;
            angleX = 0;
            angleY = 0;
            batChg = 0; //in mA
        }
    }
}
