/*
 * Keeps distances as a value plus its unit, mm or mils, and converts between the two through
 * UOMconvert with the one factor mmPerMil. DistUOM's reading, formatting and comparing all go
 * through that conversion. Unit names are parsed leniently from text, and MinNoContact checks a
 * gap in mils but answers in the distance's own unit.
 */
using System;
using System.Windows.Forms;

namespace SelleLin
{
    /// <summary>
    /// Distances with a unit: mm, or mI (mils, 0.001 inch = 0.0254 mm).
    /// </summary>
    public static class clsUOM
    {
        public enum E_UOM { mm, mI }

        /// <summary>
        /// Both directions of UOMconvert use this factor: 10 mils times it is 0.254 mm, and 0.254
        /// mm divided by it is 10 mils.
        /// </summary>
        public const double mmPerMil = 0.0254;
        /// <summary>
        /// The smallest gap a no-contact move may go to.
        /// </summary>
        public const double NoContactMin_mI = 1.0;

        public struct DistUOM
        {
            public double Scalar;
            public E_UOM UOM;

            public DistUOM(double scalar, E_UOM uom)
            {
                Scalar = scalar;
                UOM = uom;
            }
            public double ToDbl(E_UOM uom)
            {
                return UOMconvert(Scalar, UOM, uom);
            }
            public string ToStr(E_UOM uom, int len)
            {
                return Util.dblToFixedLen(ToDbl(uom), len);
            }
            public void Set(double scalar, E_UOM uom)
            {
                Scalar = scalar;
                UOM = uom;
            }
            /// <summary>
            /// The right operand is converted into the left one's unit first, so 1 mm &gt; 30 mI
            /// compares 1 with 0.762 and is true.
            /// </summary>
            public static bool operator >(DistUOM a, DistUOM b) { return a.Scalar > b.ToDbl(a.UOM); }
            public static bool operator <(DistUOM a, DistUOM b) { return a.Scalar < b.ToDbl(a.UOM); }
            /// <summary>
            /// These take b as already in a's unit; no conversion is done.
            /// </summary>
            public static bool operator >(DistUOM a, double b) { return a.Scalar > b; }
            public static bool operator <(DistUOM a, double b) { return a.Scalar < b; }
            public override string ToString()
            {
                return Scalar.ToString() + " " + UOMenumStr(UOM);
            }
        }

        public static double UOMconvert(double val, E_UOM from, E_UOM to)
        {
            // With two units, any target other than mm is mils, hence the plain divide on the last
            // line.
            if (from == to) return val;
            if (to == E_UOM.mm) return val * mmPerMil;
            return val / mmPerMil;
        }
        public static string UOMenumStr(E_UOM uom)
        {
            return uom.ToString();
        }
        /// <summary>
        /// "mm" gives mm; "mi", "mil" and "mils" in any case give mI; anything else gives mm.
        /// </summary>
        public static E_UOM UOMstrEnum(string str)
        {
            if (!UOMtryStrEnum(str, out E_UOM uom)) return E_UOM.mm;
            return uom;
        }
        internal static bool UOMtryStrEnum(string str, out E_UOM uom)
        {
            uom = E_UOM.mm;
            // Null reads as empty; blanks, then quotes around the name are stripped and case is
            // ignored, so "MILS" in quotes gives mI.
            switch ((str ?? "").Trim().Trim('"').ToLower())
            {
                case "mm": return true;
                case "mi":
                case "mil":
                case "mils": uom = E_UOM.mI; return true;
                default: return false;
            }
        }
        public static void cmbLoad(ComboBox cmb, E_UOM def)
        {
            cmb.Items.Clear();
            foreach (E_UOM uom in Enum.GetValues(typeof(E_UOM)))
                cmb.Items.Add(uom);
            // Items are the enum values themselves, which is why cmbRead can cast SelectedItem
            // straight back to E_UOM.
            cmb.SelectedItem = def;
        }
        public static E_UOM cmbRead(ComboBox cmb, E_UOM def)
        {
            if (cmb == null || cmb.SelectedIndex < 0 || cmb.SelectedItem == null) return def;
            return (E_UOM)cmb.SelectedItem;
        }
        /// <summary>
        /// A distance closer than NoContactMin_mI is raised to it, in the distance's own unit.
        /// </summary>
        public static DistUOM MinNoContact(DistUOM dist)
        {
            // Checked in mils whatever the unit: 0.02 mm is about 0.79 mils, so 0.0254 mm comes
            // back; exactly 1 mil passes unchanged.
            if (dist.ToDbl(E_UOM.mI) >= NoContactMin_mI) return dist;
            return new DistUOM(UOMconvert(NoContactMin_mI, E_UOM.mI, dist.UOM), dist.UOM);
        }
    }
}
